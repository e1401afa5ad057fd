using System;
using System.Collections.Generic;
using System.Linq;
using RepGestionBase;
using RepGestionBase.Replication;
using RepMetier;
using TemplateObjet.ParamsControl;

namespace ralrifen_GestionStock.Metier.Mouvement
{
    /// <summary>
    /// The state of a movement and what fills it: the stores (table magasin, whose columns emis / recept say where
    /// the user may emit from / receive into), the loading, and the adders of headers, lines and details.
    /// </summary>
    public partial class MetierMvt
    {
        private IParamsValues _ParamsValues;
        private TClassTable _MvtEnt;
        private TypeRealMvt _TypeRealMvtConfiguration = TypeRealMvt.Aucune;
        private TypeUniversalMvt _SousType = TypeUniversalMvt.Aucun;
        private bool _ForceSauveEntete;
        private long? _no_magasinreception;
        private decimal _coefpareception = 1;
        /// <summary>Codes of _view_code_guid not yet given as tags, shared by all movements.</summary>
        internal static List<string> autoTag = new List<string>();

        /// <summary>Checks of the stores allowed to emit / receive (codes 1 and 2).</summary>
        public bool ControlMagasin { get; set; } = true;

        /// <summary>The movement of that number, or null when there is none.</summary>
        public static MetierMvt LoadMvt(ContexteMetier ctx, long no_mvtent)
        {
            MetierMvt mvt = new MetierMvt(ctx.UserParams);
            if (!mvt.Load(ctx, no_mvtent))
                return null;
            foreach (TClassTable mvtmagasin in mvt.GetMvtMagasins())
                foreach (TClassTable mvtlig in (TClassTable)mvtmagasin.GetTables("mvtlig"))
                    mvt._DicMvtLig["ma-" + mvtlig.GetMagicField("no_mvtlig").MagicID] = mvtlig;
            return mvt;
        }

        /// <summary>Per-movement state is cleared; with b the stores are read again.</summary>
        private void _InitMagasin(bool b)
        {
            _HashMagasin.Clear();
            _DicCde.Clear();
            _DicMvtLig.Clear();
            _no_magasinreception = null;
            if (!b)
                return;
            _DicNomMagasins.Clear();
            _HashMagEmis.Clear();
            _HashMagRecept.Clear();
            using (ContexteMetier ctx = new ContexteMetier())
            {
                ctx.SQLReader("SELECT no_magasin, nom, emis, recept FROM magasin", data =>
                {
                    long no_magasin = data.DataReader.GetInt64(0);
                    _DicNomMagasins[no_magasin] = new InfoMagasin { Nom = data.DataReader.GetString(1) };
                    if (data.DataReader.GetBoolean(2)) _HashMagEmis.Add(no_magasin);
                    if (data.DataReader.GetBoolean(3)) _HashMagRecept.Add(no_magasin);
                });
            }
        }

        private void _AddExist(TClassTable mvtmagasin)
        {
            long no_magasin = (long)mvtmagasin["no_magasin"];
            if (!_DicMagasinExist.ContainsKey(no_magasin))
                _DicMagasinExist.Add(no_magasin, new List<TClassTable>());
            _DicMagasinExist[no_magasin].Add(mvtmagasin);
        }

        private string _CleMag(long no_magasin, int sens, object no_magasinlien)
        {
            return string.Format("{0}|{1}|{2}", no_magasin, sens, no_magasinlien);
        }

        /// <summary>
        /// The header of that store, direction (1 in, -1 out) and linked store; a new one, of that type, when there is none.
        /// </summary>
        public TClassTable AddMvtMagasin(long no_magasin, long? no_magasinlien, TypeRealMvt type, int sens)
        {
            MagicNumber magic;
            if (_DicMvtMagasin.TryGetValue(_CleMag(no_magasin, sens, no_magasinlien), out magic))
                return _GetMvtMagasin(magic);
            TClassTable mvtmagasin = new TClassTable(_MvtEnt, new Ref_MvtMagasin(), _ContexteCMetier);
            mvtmagasin["typeent"] = (int)type;
            mvtmagasin["soustype"] = (int)_SousType;
            mvtmagasin["datevaleur"] = _DateValeur;
            mvtmagasin["no_magasin"] = no_magasin;
            mvtmagasin["no_magasinlien"] = no_magasinlien;
            mvtmagasin["sens"] = sens;
            CalculDicMagasinEnt(mvtmagasin);
            return mvtmagasin;
        }

        /// <summary>A new line of that item in the header.</summary>
        public TClassTable AddMvtLig(TClassTable mvtmagasin, long no_critmod)
        {
            TClassTable mvtlig = new TClassTable(mvtmagasin, new Ref_MvtLig(), _ContexteCMetier);
            mvtlig["no_critmod"] = no_critmod;
            _DicMvtLig["ma-" + mvtlig.GetMagicField("no_mvtlig").MagicID] = mvtlig;
            return mvtlig;
        }

        /// <summary>A new detail of that quantity in the line.</summary>
        public TClassTable AddMvtDet(TClassTable mvtlig, int qt_cde)
        {
            TClassTable mvtdet = new TClassTable(mvtlig, new Ref_MvtDet(), _ContexteCMetier);
            mvtdet["qt_cde"] = qt_cde;
            return mvtdet;
        }

        public TClassTable GetMvtEnt() => _MvtEnt;

        public IEnumerable<TClassTable> GetMvtMagasins() => (TClassTable)_MvtEnt.GetTables("mvtmagasin");

        private TClassTable _GetMvtMagasin(MagicNumber magic) => GetMvtMagasins().First(m => m.MagicNumber == magic);

        public string GetNomMagasin(long no_magasin)
        {
            InfoMagasin info;
            return _DicNomMagasins.TryGetValue(no_magasin, out info) ? info.Nom : "";
        }

        public void SetMvtEntTypeEntConfiguration(TypeRealMvt type) { _TypeRealMvtConfiguration = type; }

        public TypeRealMvt GetMvtEntTypeEntConfiguration() => _TypeRealMvtConfiguration;

        public TypeRealMvt GetMvtMagasinsTypeEnt(MagicNumber mvtmagasin) => (TypeRealMvt)_GetMvtMagasin(mvtmagasin)["typeent"];

        /// <summary>The tags of the headers, comma-separated; "" when none has one.</summary>
        public string GetMvtAllTag() =>
            string.Join(",", GetMvtMagasins().Select(m => m["tag"] as string).Where(t => !string.IsNullOrEmpty(t)).Distinct());

        /// <summary>Reception of supplier orders split by transfer: for that header, or (null) for the whole movement.</summary>
        public bool IsRecCdeParTra(MagicNumber mvtmagasin) =>
            (mvtmagasin == null ? _SousType : (TypeUniversalMvt)_GetMvtMagasin(mvtmagasin)["soustype"]) == TypeUniversalMvt.RecCdeParTra;

        /// <summary>The supplier orders (entcde) selected for the movement.</summary>
        public ICollection<long> GetNoCdes() => _DicCde.Keys;

        public void SetMagasinReception(long no_magasin) { _no_magasinreception = no_magasin; }

        public long? GetMagasinReception() => _no_magasinreception;

        public void SetMvtCdeCoefPa(decimal coefpa) { _coefpareception = coefpa; }

        /// <summary>The single supplier of the movement (mvtent.no_fournisseur); null when it has several or none.</summary>
        public long? GetMvtEntNoFournisseur() => (long?)_MvtEnt["no_fournisseur"];

        public DateTime GetMvtEntDateValeur() => _DateValeur;

        public PolitiqueDePrixDeCession GetMvtEntPolitiquePrixCession() =>
            (PolitiqueDePrixDeCession)_ParamsValues.GetInt32("PolitiqueDePrixDeCession");
    }
}
