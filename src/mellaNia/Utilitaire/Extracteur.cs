// The importers' base: reads an import file line by line, each line's fields placed by the referencier
// (table param_referencier_champ, its options in param_referencier_option), and hands every line to the importer:
// Init, Import for each line, Fin. A line whose reading fails counts as an error.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using LoadResources;
using mellaNia.Common;
using RepGestionBase;
using RepGestionBase.Replication;
using TemplateObjet;
using TemplateObjet.ParamsControl;

namespace mellaNia.Utilitaire
{
    public enum OptionImp { Normal }

    public enum TImp { Budget, Modele }

    /// <summary>The program that hosts an import: where its messages go, its base and its replicator.</summary>
    public interface IExtracteur
    {
        bool Graphique { get; }
        void Message(string s);
        void Warning(string s);
        ContexteMetier CreateContexteMetier(ProgressTraitment source);
        void SendToReplicateur(ProgressTraitment source, Instruction inst);
    }

    public abstract class Extracteur
    {
        protected readonly IExtracteur _IExtracteur;
        protected readonly IParamsValues _UserParams;
        protected readonly InfoImportation _InfoImportation = new InfoImportation();
        protected readonly long _No_Param_Referencier;
        protected string _FileName;
        protected int CptError;
        protected bool _ToBeContinue = true;
        private int _NbLignes;

        protected Extracteur(IExtracteur iExtracteur, IParamsValues userParams, OptionImp optionImp, string noParamReferencier, string s, bool forcerMonnaies, string noMonnaies)
        {
            _IExtracteur = iExtracteur;
            _UserParams = userParams;
            long.TryParse(noParamReferencier, out _No_Param_Referencier);
        }

        protected IExtracteur IExtracteur => _IExtracteur;
        public abstract TImp TypeImport { get; }
        protected abstract void Init(ProgressTraitment source);
        protected abstract void Import(ProgressTraitment source, int cpt, string ligne);
        /// <summary>After the lines: with errors nothing is written; a graphical host writes at once.</summary>
        protected virtual void Fin(ProgressTraitment source)
        {
            if (CptError != 0)
            {
                _ToBeContinue = false;
                return;
            }
            if (_IExtracteur.Graphique)
                Enregistrement(source);
        }

        public abstract void Enregistrement(ProgressTraitment source);

        /// <summary>Reads the file: Init, Import for each line with its fields set, Fin. True when the writing may follow.</summary>
        public bool Traitement(ProgressTraitment source, string fileName)
        {
            _FileName = fileName;
            ContexteMetier ctx = _IExtracteur.CreateContexteMetier(source);
            string separateur = ";";
            ctx.SQLReader("SELECT champ, position, separateur FROM param_referencier_champ WHERE no_param_referencier = @p0", data =>
            {
                InfoChamp c = _InfoImportation[(ChampDImportation)Enum.Parse(typeof(ChampDImportation), data.DataReader.GetString(0), true)];
                c.Actif = true;
                c.Position = data.DataReader.GetInt32(1);
                separateur = data.DataReader.GetString(2);
            }, _No_Param_Referencier);
            ctx.SQLReader("SELECT option, valeur FROM param_referencier_option WHERE no_param_referencier = @p0", data =>
                _InfoImportation[(OptionImportion)Enum.Parse(typeof(OptionImportion), data.DataReader.GetString(0), true)].TBool =
                    data.DataReader.GetBoolean(1) ? TBool.True : TBool.False, _No_Param_Referencier);

            Init(source);
            foreach (string ligne in File.ReadLines(fileName))
            {
                _NbLignes++;
                if (ligne.Trim() == "")
                    continue;
                string[] champs = ligne.Split(new[] { separateur }, StringSplitOptions.None);
                foreach (InfoChamp c in _InfoImportation.Champs)
                    c.Champ = c.Actif && c.Position >= 1 && c.Position <= champs.Length ? champs[c.Position - 1].Trim().Trim('"') : "";
                try
                {
                    Import(source, _NbLignes, ligne);
                }
                catch (Exception e)
                {
                    CptError++;
                    _IExtracteur.Warning(LoadPack.StringFormat("Erreur ligne {0} ({1}) : {2}", _NbLignes, ligne, e.Message));
                }
            }
            Fin(source);
            return _ToBeContinue;
        }

        /// <summary>The record of the imported file.</summary>
        protected Instruction AddControlFile()
        {
            return new InsInsertMagic("fichier_import", new[] {
                new Field("nom", Path.GetFileName(_FileName)), new Field("typeimport", (int)TypeImport),
                new Field("no_param_referencier", _No_Param_Referencier), new Field("lignes", _NbLignes) });
        }

        /// <summary>One field of the current line: Actif when the referencier places it.</summary>
        public class InfoChamp
        {
            public bool Actif;
            public int Position;
            public string Champ = "";
            public int ChampInt => Champ == "" ? 0 : int.Parse(Champ, NumberStyles.Integer, CultureInfo.InvariantCulture);
            public decimal ChampNumeric => Champ == "" ? 0 : decimal.Parse(Champ.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>One option of the import, as the referencier sets it (False when it does not).</summary>
        public class InfoOption
        {
            public TBool TBool = TBool.False;
        }

        /// <summary>The fields of the current line and the options, by their names.</summary>
        public class InfoImportation
        {
            private readonly Dictionary<ChampDImportation, InfoChamp> _Champs = new Dictionary<ChampDImportation, InfoChamp>();
            private readonly Dictionary<OptionImportion, InfoOption> _Options = new Dictionary<OptionImportion, InfoOption>();

            public InfoImportation()
            {
                foreach (ChampDImportation c in Enum.GetValues(typeof(ChampDImportation)))
                    _Champs[c] = new InfoChamp();
                foreach (OptionImportion o in Enum.GetValues(typeof(OptionImportion)))
                    _Options[o] = new InfoOption();
            }

            public InfoChamp this[ChampDImportation c] => _Champs[c];
            public InfoOption this[OptionImportion o] => _Options[o];
            public IEnumerable<InfoChamp> Champs => _Champs.Values;
        }
    }
}
