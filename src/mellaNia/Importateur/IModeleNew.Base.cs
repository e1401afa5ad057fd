// IModeleNew, the model importer on Extracteur. Each line of the file gives one size of one model
// (a model being one variant: code, brand and levels); the lines of a model gather into one StructureModele, and
// each model then goes through RechercheExistant, which stages it in tmpmodele (its JSON from ToJSON).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LoadResources;
using mellaNia.Common;
using mellaNia.Utilitaire;
using Newtonsoft.Json;
using RepCommon;
using RepGestionBase;
using RepGestionBase.Replication;
using TemplateObjet;
using TemplateObjet.ParamsControl;

namespace mellaNia.Importateur
{
    /// <summary>Kind of a barcode (code.type): supplier's code, own codings, generated EAN-13.</summary>
    public enum TTypeDeCode { Code, Polaris, CodeBizarre, ean13 }

    public partial class IModeleNew
    {
        /// <summary>The default reference (category, classification) of a model that names none.</summary>
        private const long Defaut = 16384;

        private readonly Dictionary<string, StructureModele> _Modeles = new Dictionary<string, StructureModele>();
        private readonly Dictionary<string, GrilleImport> _DicGrille = new Dictionary<string, GrilleImport>();

        /// <summary>The season given to the lines that name none (user setting No_Saison; 0 = none).</summary>
        private readonly long _No_Saison;

        /// <summary>The supplier of the import (the first line's Code_Fournisseur).</summary>
        public GroupRef Fournisseur = new GroupRef();

        public IModeleNew(IExtracteur IExtracteur, IParamsValues UserParams, OptionImp OptionImp, string No_Param_Referencier, bool ForcerMonnaies, string No_Monnaies)
            : base(IExtracteur, UserParams, OptionImp, No_Param_Referencier, "", ForcerMonnaies, No_Monnaies)
        {
            long.TryParse(UserParams.GetString("No_Saison"), out _No_Saison);
        }

        public override TImp TypeImport { get { return TImp.Modele; } }

        protected override void Init(ProgressTraitment Source)
        {
            Source.Stats.ClearSteps();
            Source.Stats.AddStep(new ProgressStep(LoadPack.Translate("Importation des modèles"), LoadPack.Translate("Traitement du fichier"), false));
            Source.Stats.Invalidate();
            IExtracteur.Message(LoadPack.Translate("Traitement des modèles"));
        }

        /// <summary>One size of one model: the model is created at its first line, the size at its own, the store's quantities added.</summary>
        protected override void Import(ProgressTraitment Source, int Cpt, string Ligne)
        {
            ContexteMetier ctx = _IExtracteur.CreateContexteMetier(Source);
            string cle = string.Join("|", Champ(ChampDImportation.Code_Modele), Champ(ChampDImportation.Marque), Champ(ChampDImportation.Niveau1),
                Champ(ChampDImportation.Niveau2), Champ(ChampDImportation.Niveau3), Champ(ChampDImportation.Niveau4));
            StructureModele m;
            if (!_Modeles.TryGetValue(cle, out m))
            {
                m = new StructureModele
                {
                    Code_Modele = Champ(ChampDImportation.Code_Modele),
                    LibelleModele = Champ(ChampDImportation.LibelleModele),
                    LibelleCritere = Champ(ChampDImportation.LibelleCritere),
                    Marque = Reference(ctx, "marque", "nom", ChampDImportation.Marque),
                    Classification = Reference(ctx, "classification", "t_coderef", ChampDImportation.Classification),
                    Categorie1 = Reference(ctx, "categorie1", "libelle", ChampDImportation.Categorie1),
                    Categorie2 = Reference(ctx, "categorie2", "libelle", ChampDImportation.Categorie2),
                    Categorie3 = Reference(ctx, "categorie3", "libelle", ChampDImportation.Categorie3),
                    Categorie4 = Reference(ctx, "categorie4", "libelle", ChampDImportation.Categorie4),
                    Collection = Reference(ctx, "collection", "libelle", ChampDImportation.Collection),
                    Saison = Reference(ctx, "saison", "libelle", ChampDImportation.Saison),
                    Niveau1 = Reference(ctx, "niveau1", "libelle", ChampDImportation.Niveau1),
                    Niveau2 = Reference(ctx, "niveau2", "libelle", ChampDImportation.Niveau2),
                    Niveau3 = Reference(ctx, "niveau3", "libelle", ChampDImportation.Niveau3),
                    Niveau4 = Reference(ctx, "niveau4", "libelle", ChampDImportation.Niveau4),
                    GrilleTaille = Reference(ctx, "grille_taille", "libelle", ChampDImportation.GrilleTaille),
                    Fournisseur = Reference(ctx, "fournisseur", "nom", ChampDImportation.Code_Fournisseur),
                    PCF = Prix(ChampDImportation.PCF),
                    PA_Reel = Prix(ChampDImportation.PA_Reel),
                    Pv = Prix(ChampDImportation.Pv),
                    PvHT = Prix(ChampDImportation.PvHT),
                };
                if (m.Saison.LibelleFourn == "" && _No_Saison != 0)
                    m.Saison.No = _No_Saison;
                ForceChampsDefaut(ref m.Classification);
                ForceChampsDefaut(ref m.Categorie1);
                ForceChampsDefaut(ref m.Categorie2);
                ForceChampsDefaut(ref m.Categorie3);
                ForceChampsDefaut(ref m.Categorie4);
                for (int i = 0; i < 60; i++)
                    m.ProprieteModele[i] = Champ(ChampDImportation.ProprieteModele1 + i);
                for (int i = 0; i < 20; i++)
                    m.ProprieteCritmod[i] = Champ(ChampDImportation.ProprieteCritmod1 + i);
                if (Champ(ChampDImportation.dateCdeShowroom) != "")
                    m.Dateprecde = DateTime.Parse(Champ(ChampDImportation.dateCdeShowroom), CultureInfo.InvariantCulture);
                m.clegrille = m.GrilleTaille.LibelleFourn + "|" + m.Classification.LibelleFourn;
                _DicGrille[m.clegrille] = new GrilleImport { groupeclassification = m.Classification.LibelleFourn, no_rfs = m.Classification.No };
                if (Fournisseur.No == null && m.Fournisseur.No != null)
                    Fournisseur = m.Fournisseur;
                _Modeles.Add(cle, m);
            }

            string libelle = Champ(ChampDImportation.Taille);
            structureTaille taille;
            if (!m._Tailles.TryGetValue(libelle, out taille))
                m._Tailles.Add(libelle, taille = new structureTaille
                {
                    Taille = libelle,
                    TailleFour = Champ(ChampDImportation.TailleFour),
                    Gencod = Champ(ChampDImportation.Gencod),
                    GencodBis = Champ(ChampDImportation.GencodBis),
                    PCF = Prix(ChampDImportation.PCF),
                    PA_Reel = Prix(ChampDImportation.PA_Reel),
                    Pv = Prix(ChampDImportation.Pv),
                    PvHT = Prix(ChampDImportation.PvHT),
                });

            string code = Champ(ChampDImportation.Magasin);
            if (code != "")
            {
                CdeMagasin cde;
                if (!taille._CdeMagasins.TryGetValue(code, out cde))
                    taille._CdeMagasins.Add(code, cde = new CdeMagasin { CodeMagasin = code });
                cde.Qte += _InfoImportation[ChampDImportation.qteCdeShowroom].ChampInt;
                cde.QteEcla += _InfoImportation[ChampDImportation.qteEclatShowroom].ChampInt;
                if (!m.NoMagasins.Any(g => g.LibelleFourn == code))
                    ctx.SQLReader("SELECT no_magasin FROM magasin WHERE code::text = @p0", data =>
                        m.NoMagasins.Add(new GroupRef { No = data.DataReader.GetInt64(0), LibelleFourn = code }), code);
            }
        }

        private string Champ(ChampDImportation champ)
        {
            return _InfoImportation[champ].Champ;
        }

        /// <summary>A price of the line, 0 when it gives none.</summary>
        private decimal? Prix(ChampDImportation champ)
        {
            return _InfoImportation[champ].ChampNumeric;
        }

        /// <summary>
        /// The row of that table whose column is the file's text (case ignored; an empty text finds the row of empty label, as
        /// the levels of a variant without them); No stays null when there is none.
        /// </summary>
        private GroupRef Reference(ContexteMetier ctx, string table, string colonne, ChampDImportation champ)
        {
            GroupRef g = new GroupRef { LibelleFourn = Champ(champ) };
            ctx.SQLReader(string.Format("SELECT no_{0}, {1} FROM {0} WHERE lower({1}) = lower(@p0) ORDER BY 1 LIMIT 1", table, colonne), data =>
            {
                g.No = data.DataReader.GetInt64(0);
                g.LibellePolaris = data.DataReader.GetString(1);
            }, g.LibelleFourn);
            return g;
        }

        /// <summary>Each model looked for in the base and staged (or its staged row updated); then the file recorded.</summary>
        public override void Enregistrement(ProgressTraitment Source)
        {
            ContexteMetier ctx = _IExtracteur.CreateContexteMetier(Source);
            foreach (StructureModele m in _Modeles.Values)
            {
                try
                {
                    RechercheExistant(ctx, m);
                }
                catch (Exception e)
                {
                    MessageErr(LoadPack.StringFormat("Erreur sur le modèle ({0}) : {1}", CodageModele(m), e.Message));
                }
            }
            _IExtracteur.SendToReplicateur(Source, AddControlFile());
        }

        private void MessageErr(string message)
        {
            CptError++;
            _IExtracteur.Warning(message);
        }

        /// <summary>The model as messages name it: its code and label.</summary>
        public static string CodageModele(StructureModele m)
        {
            return (m.Code_Modele + " " + m.LibelleModele).Trim();
        }

        /// <summary>The grid as the file gives it: its label and sizes.</summary>
        private string CodageGrille(StructureModele m)
        {
            return (m.GrilleTaille.LibelleFourn + " " + string.Join("/", getListeTaille(m))).Trim();
        }

        private List<string> getListeTaille(StructureModele m)
        {
            return m._Tailles.Keys.ToList();
        }

        /// <summary>A reference the file sets (neither missing nor the default), so the search filters on it.</summary>
        private bool _AModifier(long? no)
        {
            return !IsNullOrZero(no) && no != Defaut;
        }

        public static bool IsNullOrZero(long? v)
        {
            return v == null || v == 0;
        }

        /// <summary>A missing reference becomes the default one.</summary>
        public static void ForceChampsDefaut(ref GroupRef g)
        {
            if (g == null)
                g = new GroupRef();
            if (IsNullOrZero(g.No))
                g.No = Defaut;
        }

        /// <summary>The variant found is the model's; true when the file changes its label or its model's.</summary>
        private bool _ControleModification(ContexteMetier ctx, long noCritMod, StructureModele m)
        {
            bool modifier = false;
            m.No_CritMod = noCritMod;
            ctx.SQLReader("SELECT c.libelle, m.libelle FROM critmod AS c JOIN modele AS m USING(no_modele) WHERE c.no_critmod = @p0", data =>
                modifier = (m.LibelleCritere != "" && m.LibelleCritere != data.DataReader.GetString(0))
                    || (m.LibelleModele != "" && m.LibelleModele != data.DataReader.GetString(1)), noCritMod);
            return modifier;
        }

        /// <summary>True when every barcode of the file is already one of the variant's.</summary>
        private bool _ControlGencod(ContexteMetier ctx, List<string> gencods, StructureModele m)
        {
            string[] codes = gencods.Where(g => !string.IsNullOrEmpty(g)).Distinct().ToArray();
            long trouves = 0;
            ctx.SQLReader("SELECT count(DISTINCT co.code) FROM code AS co JOIN critcode AS cc USING(no_code) WHERE cc.no_critmod = @p0 AND co.code = ANY(@p1)",
                data => trouves = data.DataReader.GetInt64(0), m.No_CritMod, codes);
            return codes.Length > 0 && trouves == codes.Length;
        }

        /// <summary>The variant and its model into the structure (where it is empty), and the store's prices.</summary>
        public void LoadCritmod(ContexteMetier ctx, long noCritMod, long noMagasin, StructureModele m, long? noSaison)
        {
            _LoadCrimod(ctx, noCritMod, m, noSaison);
            _LoadModele(ctx, m.No_Modele.Value, m);
            ctx.SQLReader("SELECT pa_hc, pa, pva, pvaht FROM article WHERE no_critmod = @p0 AND no_magasin = @p1 ORDER BY no_article LIMIT 1", data =>
            {
                m.PCF = ZeroToNull(m.PCF) ?? data.DataReader.GetDecimal(0);
                m.PA_Reel = ZeroToNull(m.PA_Reel) ?? data.DataReader.GetDecimal(1);
                m.Pv = ZeroToNull(m.Pv) ?? data.DataReader.GetDecimal(2);
                m.PvHT = ZeroToNull(m.PvHT) ?? data.DataReader.GetDecimal(3);
            }, noCritMod, noMagasin);
        }

        /// <summary>Without a photo of its own, the variant takes the one of another variant of its model.</summary>
        private void _CalculPhoto(ContexteMetier ctx, StructureModele m)
        {
            if (!m.No_SequencePhoto.HasValue && m.No_Modele.HasValue)
                m.No_SequencePhoto = (long?)ctx.SQLReader(string.Format("SELECT no_sequencephoto FROM critmod WHERE no_modele = {0} AND no_sequencephoto IS NOT NULL ORDER BY no_critmod LIMIT 1", m.No_Modele));
        }

        /// <summary>
        /// The grid the file names when it exists; else the nearest one holding all the sizes (that of the classification first,
        /// then the smallest); else a new grid of these sizes.
        /// </summary>
        private GroupRef GestionTaille(ContexteMetier ctx, GroupRef grille, List<string> tailles, string codageModele, string codageGrille, string groupeclassification, long? no_rfs, long noMarque)
        {
            if (!IsNullOrZero(grille.No))
                return grille;
            GroupRef trouvee = null;
            ctx.SQLReader(@"SELECT g.no_grille_taille, g.libelle FROM grille_taille AS g JOIN libtaille AS l USING(no_grille_taille) WHERE g.quarantaine = 0
                GROUP BY g.no_grille_taille, g.libelle HAVING array_agg(l.libelle) @> @p0
                ORDER BY (g.no_grille_taille = (SELECT no_grille_taille FROM classification WHERE no_classification = @p1)) IS TRUE DESC, count(*), 1 LIMIT 1",
                data => trouvee = new GroupRef { No = data.DataReader.GetInt64(0), LibelleFourn = grille.LibelleFourn, LibellePolaris = data.DataReader.GetString(1) },
                tailles.ToArray(), no_rfs ?? 0);
            if (trouvee != null)
                return trouvee;

            string libelle = grille.LibelleFourn != "" ? grille.LibelleFourn : codageGrille;
            MagicNumber magic = new MagicNumber();
            Instructions instructions = new Instructions();
            instructions.Add(new InsInsertMagic("grille_taille", new[] { new Field("libelle", libelle) }, magic));
            for (int i = 0; i < tailles.Count; i++)
                instructions.Add(new InsInsertMagic("libtaille", new Field[] { new MagicField("no_grille_taille", null, magic), new Field("libelle", tailles[i]), new Field("ordre", i + 1) }));
            ctx.SendToReplicateur(instructions, Constantes.RepPriorities.Normal, Constantes.JobTypes.Ordonnanceur);
            _IExtracteur.Message(LoadPack.StringFormat("Création de la grille {0} : {1}", codageGrille, codageModele));
            return new GroupRef { No = magic.Cle, LibelleFourn = grille.LibelleFourn, LibellePolaris = libelle };
        }

        /// <summary>Stages the model: a new row of tmpmodele (its JSON, the group, supplier, classification, collection, brand).</summary>
        private Instruction InstTmpModele(ContexteMetier ctx, StructureModele m, GroupRef fournisseur, string groupe)
        {
            m.Fournisseur = fournisseur;
            return new InsInsertMagic("tmpmodele", new[] {
                new Field("dateModification", StringSQL.FormatSQLDateTime(DateTime.Now)), new Field("groupinsert", groupe),
                new Field("no_fournisseur", ZeroToNull(fournisseur.No)), new Field("no_classification", ZeroToNull(m.Classification.No)),
                new Field("no_collection", ZeroToNull(m.Collection.No)), new Field("no_marque", ZeroToNull(m.Marque.No)),
                new Field("modele", m.ToJSON()), new Field("no_critmod", ZeroToNull(m.No_CritMod)), new Field("no_modele", ZeroToNull(m.No_Modele)),
                new Field("quarantaine", 0) });
        }

        /// <summary>The sizes of every grid not in quarantine, by grid and by label; null when there is no grid.</summary>
        public static Dictionary<long?, Dictionary<string, _ITaille>> GetGrilles(ContexteMetier ctx)
        {
            Dictionary<long?, Dictionary<string, _ITaille>> grilles = new Dictionary<long?, Dictionary<string, _ITaille>>();
            ctx.SQLReader("SELECT g.no_grille_taille, l.libelle, l.no_libtaille FROM grille_taille AS g JOIN libtaille AS l USING(no_grille_taille) WHERE g.quarantaine = 0", data =>
            {
                Dictionary<string, _ITaille> tailles;
                if (!grilles.TryGetValue(data.DataReader.GetInt64(0), out tailles))
                    grilles.Add(data.DataReader.GetInt64(0), tailles = new Dictionary<string, _ITaille>());
                tailles[data.DataReader.GetString(1)] = new _ITaille { No_LibTaille = data.DataReader.GetString(2) };
            });
            return grilles.Count == 0 ? null : grilles;
        }

        /// <summary>A model (one variant) as the file gives it and the base completes it; staged as its JSON.</summary>
        public class StructureModele
        {
            public string Code_Modele = "", LibelleModele = "", LibelleCritere = "", TagCritere = "", ZoneModele = "", ZoneCritmod = "", CodeDouane = "";
            public string Indices = "", Poids = "", Longueurs = "", Largeurs = "", Hauteurs = "", MCodeReg, CCodeReg, clegrille;
            public long? No_Modele, No_CritMod, No_SequencePhoto;
            public GroupRef Marque = new GroupRef(), Classification = new GroupRef(), Categorie1 = new GroupRef(), Categorie2 = new GroupRef(),
                Categorie3 = new GroupRef(), Categorie4 = new GroupRef(), Collection = new GroupRef(), Saison = new GroupRef(),
                Niveau1 = new GroupRef(), Niveau2 = new GroupRef(), Niveau3 = new GroupRef(), Niveau4 = new GroupRef(), Pays = new GroupRef(),
                GrilleTaille = new GroupRef(), GrilleCollis = new GroupRef(), Fournisseur = new GroupRef();
            public List<GroupRef> NoMagasins = new List<GroupRef>();
            public string[] ProprieteModele = new string[60], ProprieteCritmod = new string[20];
            public decimal Ecotaxe;
            public decimal? PCF, Pv, PvHT, PA_Reel;
            public bool DejaImporter, Pm;
            public bool? Vrac;
            public DateTime? Dateprecde { get; set; }

            [JsonIgnore]
            public Dictionary<string, structureTaille> _Tailles = new Dictionary<string, structureTaille>();

            /// <summary>The sizes, in the order of the file.</summary>
            public structureTaille[] Tailles
            {
                get { return _Tailles.Values.ToArray(); }
                set
                {
                    _Tailles = new Dictionary<string, structureTaille>();
                    foreach (structureTaille t in value)
                        _Tailles[t.Taille] = t;
                }
            }

            public string ToJSON()
            {
                return JsonConvert.SerializeObject(this);
            }

            /// <summary>The model staged under that number (tmpmodele); null when there is none.</summary>
            public static StructureModele Charger(ContexteMetier ctx, long noTmpModele)
            {
                StructureModele m = null;
                ctx.SQLReader("SELECT modele::text FROM tmpmodele WHERE no_tmpmodele = @p0",
                    data => m = JsonConvert.DeserializeObject<StructureModele>(data.DataReader.GetString(0)), noTmpModele);
                return m;
            }
        }

        /// <summary>One size of a model: its barcodes, prices, quantities per store and availability.</summary>
        public class structureTaille
        {
            public string Taille = "", Gencod = "", GencodBis = "", TailleFour = "";
            public Dictionary<string, CdeMagasin> _CdeMagasins = new Dictionary<string, CdeMagasin>();
            /// <summary>0 = the model's price.</summary>
            public decimal? PCF = 0, Pv = 0, PvHT = 0, PA_Reel = 0;
            public int TypeDispo, TypeDispoPack;
            public DateTime? DateDispo, DateDispoPack, DateMEP;
            public int? StockFourn = 0;
            public bool? VracTaille;

            [JsonIgnore]
            public IEnumerable<CdeMagasin> CdeMagasins { get { return _CdeMagasins.Values; } }
        }

        /// <summary>The show-room quantities of a size for one store (by its code).</summary>
        public class CdeMagasin
        {
            public string CodeMagasin;
            public int Qte { get; set; }
            public int QteEcla { get; set; }
        }

        /// <summary>A reference: its number, the supplier's label and the base's.</summary>
        public class GroupRef
        {
            public long? No;
            public string LibelleFourn = "";
            public string LibellePolaris = "";
        }

        /// <summary>A size of a grid: its number (libtaille.no_libtaille) as text.</summary>
        public class _ITaille
        {
            public string No_LibTaille;
        }

        /// <summary>What the file gives with a grid: its classification (code and number).</summary>
        private class GrilleImport
        {
            public string groupeclassification;
            public long? no_rfs;
        }
    }
}
