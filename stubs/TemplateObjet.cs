// Stand-in for the outside library TemplateObjet (user settings and progress objects).
// IParamsValues reads the user's settings from the table parametre_user (nom, valeur); a missing name gives
// 0, "" or false. ProgressTraitment keeps the steps of a treatment; nothing is drawn. FormatString: cell texts, numbers.
using System;
using System.Collections.Generic;
using System.Globalization;
using RepGestionBase;

namespace TemplateObjet
{
    public class ProgressStep
    {
        public ProgressStep(string title, string step, bool b) { Titre = title; Etape = step; }
        public string Titre { get; }
        public string Etape { get; }
    }

    public class ProgressTraitment
    {
        public ProgressTraitment(object a, object b, object c) { }
        public ProgressStats Stats { get; } = new ProgressStats();
    }

    public class ProgressStats
    {
        public List<ProgressStep> Steps { get; } = new List<ProgressStep>();
        public int Step { get; private set; }
        public long Count { get; private set; }
        public void ClearSteps() { Steps.Clear(); }
        public void AddStep(ProgressStep step) { Steps.Add(step); }
        public void ChangeToStep(int step, long count) { Step = step; Count = count; }
        public void Invalidate() { }
    }
}

namespace TemplateObjet.ParamsControl
{
    public interface IParamsValues
    {
        bool GetBool(string key);
        int GetInt32(string key);
        string GetString(string key);
        string No_Profil { get; }
        ComportementLocal LocalComportement { get; }
        SystemCache SystemCache { get; }
    }

    /// <summary>The settings of the user, read from parametre_user.</summary>
    public class ParamsValues : IParamsValues
    {
        private readonly ContexteMetier _Contexte;

        public ParamsValues(ContexteMetier ctx)
        {
            _Contexte = ctx;
            LocalComportement = new ComportementLocal(this);
            SystemCache = new SystemCache(ctx);
        }

        public string GetString(string key)
        {
            object v = _Contexte.Executer("SELECT valeur FROM parametre_user WHERE nom = @p0", new object[] { key });
            return v == null ? "" : v.ToString();
        }

        public int GetInt32(string key)
        {
            int v;
            return int.TryParse(GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
        }

        public bool GetBool(string key)
        {
            string v = GetString(key);
            return v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        public string No_Profil => GetString("No_Profil");
        public ComportementLocal LocalComportement { get; }
        public SystemCache SystemCache { get; }
    }

    /// <summary>The local behaviour settings, under their own names in parametre_user.</summary>
    public class ComportementLocal
    {
        private readonly IParamsValues _Params;
        public ComportementLocal(IParamsValues p) { _Params = p; }

        public string NoWebsiteDefaut => _Params.GetString("NoWebsiteDefaut");
        public long? NoCollectionDefaut
        {
            get { long v; return long.TryParse(_Params.GetString("NoCollectionDefaut"), out v) ? v : (long?)null; }
        }
        public int PolitiqueDeSaisie => _Params.GetInt32("PolitiqueDeSaisie");
        public string TaxeDefault => _Params.GetString("TaxeDefault");
        public string EtiquetteDefault => _Params.GetString("EtiquetteDefault");
        public bool ForceTaxe => _Params.GetBool("ForceTaxe");
        public bool ForceEtiquette => _Params.GetBool("ForceEtiquette");
    }

    /// <summary>Cached reference data: the stores (table magasin).</summary>
    public class SystemCache
    {
        public SystemCache(ContexteMetier ctx) { Magasins = new CacheMagasins(ctx); }
        public CacheMagasins Magasins { get; }
    }

    public class CacheMagasins
    {
        private readonly ContexteMetier _Contexte;
        public CacheMagasins(ContexteMetier ctx) { _Contexte = ctx; }

        /// <summary>The store of that number; Code 0 when it does not exist.</summary>
        public Magasin GetByNo(long no)
        {
            object code = _Contexte.Executer("SELECT code FROM magasin WHERE no_magasin = @p0", new object[] { no });
            return new Magasin { No = no, Code = code == null ? 0 : Convert.ToInt32(code) };
        }
    }

    public class Magasin
    {
        public long No { get; set; }
        public int Code { get; set; }
    }

    public static class TypeParametre
    {
        /// <summary>The rounding settings of a movement; Empty() when none is set.</summary>
        public class Arrondi
        {
            public static Arrondi Empty() => new Arrondi();
        }
    }
}

namespace TemplateObjet.API
{
    public static class FormatString
    {
        /// <summary>The text of a cell as it is shown: trimmed, "" for none.</summary>
        public static string Style(string s) => (s ?? "").Trim();

        /// <summary>True when the text reads as a number, in the user's culture or with a point as decimal separator.</summary>
        public static bool IsNumeric(string s)
        {
            decimal d;
            return decimal.TryParse(s, NumberStyles.Number, CultureInfo.CurrentCulture, out d)
                || decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out d);
        }
    }
}

namespace TemplateObjet.ParamsControl.LocalComportement
{
    public enum TypePropriete { None, CheckBox, Table, Memo, Numerique128, NumeriqueCurrency, NumeriqueEntier, ListBox, Montant, Caractere, HTML }
    public enum TypeUtilisation { Aucune, Lecture, Modification }
}
