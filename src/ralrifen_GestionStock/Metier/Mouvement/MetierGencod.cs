using System;
using System.Linq;
using mellaNia.Importateur;
using RepGestionBase;
using RepMetier;

namespace ralrifen_GestionStock.Metier.Mouvement
{
    /// <summary>
    /// The barcodes given to the sizes of variants: a row of code (the barcode) and its link critcode (variant, size).
    /// A barcode the variant's size already has is found, not added again; a new one is written when saved.
    /// </summary>
    public class MetierGencod : CMetier
    {
        private readonly ContexteMetier _Contexte;
        private readonly bool _GenerationAuto;
        private readonly TTypeDeCode _TypeGeneration;

        public MetierGencod(ContexteMetier ctx, bool GenerationAuto, TTypeDeCode TypeGeneration) : base(false)
        {
            _Contexte = ctx;
            _GenerationAuto = GenerationAuto;
            _TypeGeneration = TypeGeneration;
            NewMetier();
        }

        /// <summary>The given barcode for that size of the variant (type Code).</summary>
        public Gencod AddGencod(MetierModele.CritMod critmod, MetierModele.Taille taille, string code)
        {
            return _Existant(critmod, taille, code, TTypeDeCode.Code) ?? _Ajout(critmod, taille, code, TTypeDeCode.Code);
        }

        /// <summary>A generated barcode (EAN-13 when the generation asks for it) of that type, unless the size has one.</summary>
        public Gencod AddGencod(MetierModele.CritMod critmod, MetierModele.Taille taille, TTypeDeCode type)
        {
            Gencod existant = _Existant(critmod, taille, null, type);
            if (existant != null || !_GenerationAuto || _TypeGeneration != TTypeDeCode.ean13) return existant ?? new Gencod(null, null);
            return _Ajout(critmod, taille, Ean13(Convert.ToInt64(_Contexte.SQLReader("SELECT nextval('seq_ean13')"))), type);
        }

        /// <summary>Internal EAN-13: prefix 2, the number on 11 digits, then the check digit.</summary>
        private static string Ean13(long numero)
        {
            string code = "2" + numero.ToString("D11");
            int somme = code.Select((c, i) => (c - '0') * (i % 2 == 0 ? 1 : 3)).Sum();
            return code + (10 - somme % 10) % 10;
        }

        private Gencod _Existant(MetierModele.CritMod critmod, MetierModele.Taille taille, string code, TTypeDeCode type)
        {
            Gencod existant = null;
            if (critmod.No_CritMod != null)
                _Contexte.SQLReader(string.Format("SELECT co.no_code, co.code, co.type FROM critcode AS cc JOIN code AS co USING(no_code) WHERE cc.no_critmod = {0} AND cc.no_libtaille = {1} ORDER BY co.no_code", critmod.No_CritMod, taille.No_LibTaille), data =>
                {
                    if (existant == null && data.DataReader.GetInt32(2) == (int)type && (code == null || data.DataReader.GetString(1) == code))
                        existant = new Gencod(null, data.DataReader.GetInt64(0)) { Code = data.DataReader.GetString(1) };
                });
            return existant;
        }

        private Gencod _Ajout(MetierModele.CritMod critmod, MetierModele.Taille taille, string code, TTypeDeCode type)
        {
            TClassTable ligne = new TClassTable(_Racine, new Ref_Code(), _ContexteCMetier);
            ligne["code"] = code;
            ligne["type"] = (int)type;
            TClassTable lien = new TClassTable(ligne, new Ref_CritCode(), _ContexteCMetier);
            lien.SetPointeurMemoire(critmod._Ligne, "no_critmod", "no_critmod");
            lien["no_libtaille"] = taille.No_LibTaille;
            return new Gencod(ligne, null) { Code = code };
        }

        /// <summary>A barcode; No_Code is null until it is saved.</summary>
        public class Gencod
        {
            private readonly TClassTable _Ligne;
            private readonly long? _NoCode;

            internal Gencod(TClassTable ligne, long? noCode) { _Ligne = ligne; _NoCode = noCode; }

            public long? No_Code { get { return _NoCode ?? (long?)_Ligne?["no_code"]; } }

            public string Code { get; internal set; }
        }

        private class Ref_Code : RefTable
        {
            public Ref_Code() : base("code", new Ref_CritCode()) { }
        }

        private class Ref_CritCode : RefTable
        {
            public Ref_CritCode() : base("critcode") { }
        }
    }
}
