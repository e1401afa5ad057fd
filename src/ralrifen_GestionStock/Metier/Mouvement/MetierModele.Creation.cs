using System;
using System.Linq;
using mellaNia.Importateur;
using RepGestionBase;
using RepGestionBase.Replication;
using RepMetier;

namespace ralrifen_GestionStock.Metier.Mouvement
{
    /// <summary>Weight unit of a model.</summary>
    public enum UnitePoid { Gramme }

    /// <summary>Length unit of a model.</summary>
    public enum UniteMettre { Centimetre }

    /// <summary>
    /// The members that create or change a model: its fields, a new variant, its barcodes (saved with the model).
    /// </summary>
    public partial class MetierModele
    {
        /// <summary>Adds a variant to the model; its MagicNumber finds it through GetCritMod.</summary>
        public MagicNumber AddCritMod()
        {
            return new TClassTable(_Modele, new Ref_CritMod(), _ContexteCMetier).MagicNumber;
        }

        public void SetModeleGrilleTaille(long? NoGrilleTaille) { _Modele["no_grille_taille"] = NoGrilleTaille; }

        /// <summary>The sub-family is the classification (modele.no_sous_famille follows no_classification).</summary>
        public void SetModeleSous_Famille(long? NoClassification) { _Modele["no_classification"] = NoClassification; }

        public void SetModeleCategorie(int n, long? NoCategorie, string Libelle) { _Modele["no_categorie" + n] = NoCategorie; }

        public void SetModeleMarque(long? NoMarque) { _Modele["no_marque"] = NoMarque; }

        public void SetModeleLibelle(string Libelle) { _Modele["libelle"] = Libelle; }

        public void SetModeleCode_Modele(string Code) { _Modele["code_modele"] = Code; }

        public void SetModeleGroupeTaxe(long? NoGroupeTaxe) { _Modele["no_groupe_taxe"] = NoGroupeTaxe; }

        public void SetModeleEtiquette(long? NoEtiquette) { _Modele["no_etiquette"] = NoEtiquette; }

        public void SetModeleEcoTaxe(decimal EcoTaxe) { _Modele["ecotaxeht"] = EcoTaxe; }

        public string GetModeleCodeRef() { return (string)_Modele["coderef"]; }

        public void SetModeleCodeRef(string CodeRef) { _Modele["coderef"] = CodeRef; }

        public string GetModeleZonage() { return (string)_Modele["zonage"]; }

        public void SetModeleZonage(string Zonage) { _Modele["zonage"] = Zonage; }

        public void SetModeleCodeDouane(string CodeDouane) { _Modele["codedouane"] = CodeDouane; }

        public void SetModelePays(long? NoPays) { _Modele["no_pays"] = NoPays; }

        public void SetModeleEncombrement(int Encombrement) { _Modele["encombrement"] = Encombrement; }

        /// <summary>The weight is stored in grams.</summary>
        public void SetModelePoids(int Poids, UnitePoid Unite) { _Modele["poids"] = Poids; }

        /// <summary>The dimensions are stored in centimetres in volume = {length, width, height}.</summary>
        public void SetModeleLongueur(int Longueur, UniteMettre Unite) { SetVolume(0, Longueur); }

        public void SetModeleLargeur(int Largeur, UniteMettre Unite) { SetVolume(1, Largeur); }

        public void SetModeleHauteur(int Hauteur, UniteMettre Unite) { SetVolume(2, Hauteur); }

        private void SetVolume(int i, int valeur)
        {
            int[] volume = ((int[])_Modele["volume"] ?? new int[3]).ToArray();
            volume[i] = valeur;
            _Modele["volume"] = volume;
        }

        /// <summary>Model property n (1..60); an HTML text is stored as it is, like any other.</summary>
        public void SetModelePropriete(byte n, string Valeur, bool Html) { _Modele["propriete" + n] = Valeur; }

        /// <summary>The barcodes of the model's variants, written in the model's save (same transaction).</summary>
        public MetierGencod AddGencod(ContexteMetier ctx, bool b, bool GenerationAuto, TTypeDeCode TypeGeneration)
        {
            MetierGencod gencod = new MetierGencod(ctx, GenerationAuto, TypeGeneration);
            EvApresSauvegardeAvantCommit += (sender, e) => gencod.Sauvegarde(e.ContexteMetier, true);
            return gencod;
        }

        /// <summary>A size of the model's grid.</summary>
        public Taille GetTaille(long NoLibTaille)
        {
            return new Taille(NoLibTaille);
        }

        public class Taille
        {
            internal Taille(long noLibTaille) { No_LibTaille = noLibTaille; }

            public long No_LibTaille { get; }
        }

        public partial class CritMod
        {
            public string CodeRef
            {
                get { return (string)_Ligne["coderef"]; }
                set { _Ligne["coderef"] = value; }
            }

            public void SetZonage(string Zonage) { _Ligne["zonage"] = Zonage; }

            public void SetNoSequencePhoto(long? NoSequencePhoto) { _Ligne["no_sequencephoto"] = NoSequencePhoto; }

            public void SetNiveau(int n, long? NoNiveau, string Libelle) { _Ligne["no_niveau" + n] = NoNiveau; }

            public void SetLibelle(string Libelle) { _Ligne["libelle"] = Libelle; }

            public void SetTag(string Tag) { _Ligne["tag"] = Tag; }

            public void SetCollection(long? NoCollection, string Libelle) { _Ligne["no_collection"] = NoCollection; }

            public void SetSaison(long? NoSaison, string Libelle) { _Ligne["no_saison"] = NoSaison; }

            /// <summary>Multiple prices: the sizes of the variant don't all have the same prices (the flag Pm reads).</summary>
            public void SetPrixDif(bool? PrixDif) { _Ligne["pm"] = PrixDif ?? false; }

            public void SetVrac(bool Vrac) { _Ligne["vrac"] = Vrac; }

            public void SetNoColisGrille(long? NoColisGrille) { _Ligne["no_colisgrille"] = NoColisGrille; }

            /// <summary>Variant property n (1..20).</summary>
            public void SetPropriete(byte n, string Valeur, bool b) { _Ligne["propriete" + n] = Valeur; }

            /// <summary>The article of that store and size, added or given these prices.</summary>
            public void AddArticle(ContexteMetier ctx, long NoMagasin, long NoLibTaille, decimal? Pcf, decimal? Pa, decimal? Pv, decimal? PvHT)
            {
                TClassTable articles = _Ligne.GetTables("article");
                TClassTable article = articles.FirstOrDefault(a => Equals(a["no_magasin"], NoMagasin) && Equals(a["no_libtaille"], NoLibTaille))
                    ?? new TClassTable(articles, articles.Ref, null);
                article["no_magasin"] = NoMagasin;
                article["no_libtaille"] = NoLibTaille;
                article["pa_hc"] = Pcf;
                article["pa"] = Pa;
                article["pva"] = Pv;
                article["pvaht"] = PvHT;
            }
        }
    }
}
