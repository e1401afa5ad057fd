/*
 * Drives model import into the staging table tmpmodele, and the creation of real models from
 * staged rows. Both go through the command-line entry App.Program.Lancer, through the Import host
 * with an IModeleNew importer, and through IModeleNew's static CreationModele and _LoadCrimod.
 * Fichier seeds shared reference rows and writes the CSV. L builds one semicolon line in
 * referencier 97's field order, and Staged reads results back from tmpmodele by the JSON
 * Code_Modele. Each test builds its model codes and barcodes from U so runs work on new rows,
 * while reference rows with fixed keys are inserted only when absent.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using App;
using mellaNia.Importateur;
using mellaNia.Utilitaire;
using RepGestionBase;
using Xunit;

/// <summary>The model import (IModeleNew: staging in tmpmodele) and the creation of a staged model. Keys 9701-9799, referencier 97.</summary>
public class ModeleImportTests
{
    /// <summary>
    /// Returns one value from the query, or null when no row comes back; Staged and the Assert.Null
    /// checks rely on that null.
    /// </summary>
    static object Sql(string sql) => Bd.Valeur(sql);

    /// <summary>
    /// The first eight of the 32 hex digits of a fresh Guid, appended to model codes and barcodes
    /// so each run works on rows of its own.
    /// </summary>
    static string U() => Guid.NewGuid().ToString("N").Substring(0, 8);

    /// <summary>
    /// The group the import is expected to stamp in groupinsert, rebuilt from today's date at each
    /// use.
    /// </summary>
    static string Groupe => "modeles97 : " + DateTime.Now.ToString("yyyy-MM-dd");

    /// <summary>References, grids (9701 S/M/L, 9702 in quarantine), stores 9701-9702, referencier 97; the file's lines written.</summary>
    static string Fichier(params string[] lignes)
    {
        // ON CONFLICT DO NOTHING lets every call reseed without error. The referencier 97 field
        // list is deleted then rewritten so positions 1 to 13 match exactly the fields L writes.
        // Grid 9701 holds sizes 9701 S, 9702 M and 9703 L; grid 9702, flagged 1, holds only 9704
        // S.
        Sql(@"INSERT INTO magasin (no_magasin, code) VALUES (9701, 9701), (9702, 9702) ON CONFLICT DO NOTHING;
            INSERT INTO marque (no_marque, nom) VALUES (9701, 'Acme Mode') ON CONFLICT DO NOTHING;
            INSERT INTO classification (no_classification, t_coderef, libelle) VALUES (9701, 'mod-rob', 'Robes') ON CONFLICT DO NOTHING;
            INSERT INTO collection (no_collection, libelle) VALUES (9701, 'mod ete') ON CONFLICT DO NOTHING;
            INSERT INTO niveau1 VALUES (9701, 'mod bleu'), (9702, 'mod rouge') ON CONFLICT DO NOTHING;
            INSERT INTO niveau2 VALUES (9701, '') ON CONFLICT DO NOTHING; INSERT INTO niveau3 VALUES (9701, '') ON CONFLICT DO NOTHING;
            INSERT INTO niveau4 VALUES (9701, '') ON CONFLICT DO NOTHING;
            INSERT INTO grille_taille VALUES (9701, 'mod lettres', 0), (9702, 'mod quarantaine', 1) ON CONFLICT DO NOTHING;
            INSERT INTO libtaille VALUES (9701, 9701, 'S', 1), (9702, 9701, 'M', 2), (9703, 9701, 'L', 3), (9704, 9702, 'S', 1) ON CONFLICT DO NOTHING;
            DELETE FROM param_referencier_champ WHERE no_param_referencier = 97;
            INSERT INTO param_referencier_champ (no_param_referencier, champ, position) VALUES (97, 'Code_Modele', 1), (97, 'LibelleModele', 2),
                (97, 'LibelleCritere', 3), (97, 'Marque', 4), (97, 'Classification', 5), (97, 'Collection', 6), (97, 'Niveau1', 7),
                (97, 'GrilleTaille', 8), (97, 'Taille', 9), (97, 'Gencod', 10), (97, 'Pv', 11), (97, 'Magasin', 12), (97, 'qteCdeShowroom', 13);");
        // The same temp path on each call, so every call overwrites the previous file; called with
        // no lines, it only seeds the reference rows.
        string fichier = Path.Combine(Path.GetTempPath(), "modeles97.csv");
        File.WriteAllLines(fichier, lignes);
        return fichier;
    }

    /// <summary>One size of a model: code;label;variant;brand;classification;collection;level 1;grid;size;barcode;price;store;show-room qty.</summary>
    static string L(string code, string niveau1, string taille, string gencod, string pv, int magasin, int qte) =>
        $"{code};Libelle {code};;Acme Mode;mod-rob;mod ete;{niveau1};mod lettres;{taille};{gencod};{pv};{magasin};{qte}";

    /// <summary>
    /// The column text is spliced into the SELECT, so callers pass expressions or aggregates such
    /// as count(*); with no matching staged row the result is null.
    /// </summary>
    static string Staged(string colonne, string code) => Sql($"SELECT {colonne} FROM tmpmodele WHERE modele->>'Code_Modele' = '{code}'")?.ToString();

    [Fact]
    public void ImportModelesMetEnAttentePuisMetAJour()
    {
        // R has barcodes and three sizes over stores 9701 and 9702; J has none, and its size S
        // appears for two stores.
        string r = "R" + U(), j = "J" + U(), b = "B" + U();
        string[] lignes = { L(r, "mod bleu", "S", b + "1", "49.90", 9701, 2), L(r, "mod bleu", "M", b + "2", "49.90", 9701, 3),
            L(r, "mod bleu", "L", b + "3", "54.90", 9702, 1), L(j, "mod rouge", "S", "", "29.90", 9701, 4), L(j, "mod rouge", "M", "", "29.90", 9701, 0),
            L(j, "mod rouge", "S", "", "29.90", 9702, 5) };
        Form form;
        // The arguments are the command, the CSV path and the referencier number; 0 means the
        // import ran.
        Assert.Equal(0, App.Program.Lancer(new[] { "import-modeles", Fichier(lignes), "97" }, out form));
        // R resolves its brand, classification and collection labels to the 9701 rows and keeps
        // its three sizes in one staged row.
        Assert.Equal(Groupe + "|9701|9701|9701|3", Staged("groupinsert || '|' || no_classification || '|' || no_collection || '|' || no_marque || '|' || json_array_length(modele->'Tailles')", r));
        // J's two S lines merge into one size carrying both store quantities, so its staged model
        // has 2 sizes, S and M.
        Assert.Equal("2", Staged("json_array_length(modele->'Tailles')", j));

        // Again, J's show-room quantity changed: both staged rows are found (R by barcode, J by its references) and updated;
        // J's staged size M and store 9702, not in this file, are kept.
        Sql($"UPDATE tmpmodele SET groupinsert = 'ancien' WHERE modele->>'Code_Modele' IN ('{r}', '{j}')");
        // J's S line for store 9701 now asks 7 instead of 4.
        lignes[3] = L(j, "mod rouge", "S", "", "29.90", 9701, 7);
        // Take(4) keeps R's three lines and only J's S/9701 line, dropping J's M line and its
        // S/9702 line.
        Assert.Equal(0, App.Program.Lancer(new[] { "import-modeles", Fichier(lignes.Take(4).ToArray()), "97" }, out form));
        Assert.Equal("1", Staged("count(*)", r));
        // Worked: there is one J row, and its group goes from 'ancien' to today's. Size 0 (S)
        // shows 7 for store 9701 from this file and 5 for store 9702 from the first import, and
        // the row still has 2 sizes.
        Assert.Equal("1|" + Groupe + "|7|5|2", Staged("count(*) || '|' || min(groupinsert) || '|' || min(modele->'Tailles'->0->'_CdeMagasins'->'9701'->>'Qte')"
            + " || '|' || min(modele->'Tailles'->0->'_CdeMagasins'->'9702'->>'Qte') || '|' || min(json_array_length(modele->'Tailles'))", j));
        // Without the file and referencier arguments, the command returns 1.
        Assert.Equal(1, App.Program.Lancer(new[] { "import-modeles" }, out form));
    }

    [Fact]
    public void RechercheParGencodParCodeEtCasAmbigus()
    {
        // One suffix ties together a base model, a code given to two models, and two barcodes.
        string u = U(), code = "M" + u, double_ = "D" + u, b1 = "B1" + u, b2 = "B2" + u;
        // Empty file; only the reference rows are needed here.
        Fichier();
        long m = (long)Sql($"INSERT INTO modele (code_modele, codedouane, no_marque, no_classification, no_grille_taille) VALUES ('{code}', 'CD97', 9701, 9701, 9701) RETURNING no_modele");
        // Each variant of model m takes the given id as its level 1: 9701 is 'mod bleu' and 9702
        // is 'mod rouge'.
        Func<int, long> variante = n => (long)Sql($@"INSERT INTO critmod (no_modele, libelle, no_niveau1, no_niveau2, no_niveau3, no_niveau4)
            VALUES ({m}, 'Variante {n}', {n}, 9701, 9701, 9701) RETURNING no_critmod");
        long v1 = variante(9701), v2 = variante(9702);
        // Barcode b1 points to v1 only, b2 points to both v1 and v2, and two modele rows share the
        // code double_. That gives one clear barcode, one ambiguous barcode and one ambiguous
        // code.
        Sql($@"WITH c1 AS (INSERT INTO code (code) VALUES ('{b1}') RETURNING no_code), c2 AS (INSERT INTO code (code) VALUES ('{b2}') RETURNING no_code)
            INSERT INTO critcode (no_code, no_critmod, no_libtaille) SELECT no_code, {v1}, 9701 FROM c1 UNION ALL SELECT no_code, {v1}, 9701 FROM c2
            UNION ALL SELECT no_code, {v2}, 9701 FROM c2;
            INSERT INTO modele (code_modele, no_marque, no_classification) VALUES ('{double_}', 9701, 9701), ('{double_}', 9701, 9701);");
        // A is a new code found through b1. The base code, with level 'mod rouge' and no barcode,
        // is to match v2. C carries the ambiguous b2, and double_ matches two models.
        string[] lignes = { L("A" + u, "mod bleu", "S", b1, "10", 9701, 1), L(code, "mod rouge", "S", "", "10", 9701, 1),
            L("C" + u, "mod bleu", "S", b2, "10", 9701, 1), L(double_, "mod bleu", "S", "", "10", 9701, 1) };
        using (Import hote = new Import())
        {
            // Executer runs the importer over the file and collects its messages in hote.Lignes:
            // the heading first, then the messages in file order.
            hote.Executer(new IModeleNew(hote, hote.CreateContexteMetier(null).UserParams, OptionImp.Normal, "97", false, ""), Fichier(lignes));
            Assert.Equal(new[] { "Traitement des modèles", $"Ajout à la liste : A{u} Libelle A{u}", $"Ajout à la liste : {code} Libelle {code}",
                $"ATTENTION : Critère en double sur la lecture par gencod : (C{u} Libelle C{u}) ",
                $"ATTENTION : Des modèles de type : ({double_} Libelle {double_}) existent déjà mais il est impossible de déterminer le bon" }, hote.Lignes);
        }
        // The barcode's variant (and its model) loaded before staging; the code's variant found by its level.
        Assert.Equal($"{v1}|{m}|Variante 9701|CD97", Staged("no_critmod || '|' || no_modele || '|' || (modele->>'LibelleCritere') || '|' || (modele->>'CodeDouane')", "A" + u));
        // The code line had no barcode, so its variant came from the model code plus the level 1
        // label 'mod rouge', which is v2.
        Assert.Equal(v2.ToString(), Staged("no_critmod", code));
        // Both ambiguous lines are reported but not staged.
        Assert.Null(Staged("no_tmpmodele", "C" + u));
        Assert.Null(Staged("no_tmpmodele", double_));

        // The staged variant again: its row is updated with the group and the show-room quantity of the file.
        Sql($"UPDATE tmpmodele SET groupinsert = 'ancien' WHERE no_critmod = {v1}");
        using (Import hote = new Import())
        {
            hote.Executer(new IModeleNew(hote, hote.CreateContexteMetier(null).UserParams, OptionImp.Normal, "97", false, ""),
                Fichier(L("A" + u, "mod bleu", "S", b1, "10", 9701, 6)));
            // Index 1 is the first message after the heading.
            Assert.Equal($"Modification du groupe : A{u} Libelle A{u}", hote.Lignes[1]);
        }
        // There is still one row for A; its group is back to today's, and store 9701's quantity is
        // now 6.
        Assert.Equal($"1|{Groupe}|6", Staged("count(*) || '|' || min(groupinsert) || '|' || min(modele->'Tailles'->0->'_CdeMagasins'->'9701'->>'Qte')", "A" + u));

        // A photo sequence already given is kept when the variant has one in the base.
        Sql($"UPDATE critmod SET no_sequencephoto = 97001 WHERE no_critmod = {v1}");
        // This StructureModele already carries sequence 97002 and is loaded from v1, whose base
        // sequence is 97001.
        IModeleNew.StructureModele donne = new IModeleNew.StructureModele { No_SequencePhoto = 97002 };
        using (ContexteMetier ctx = new ContexteMetier())
            IModeleNew._LoadCrimod(ctx, v1, donne);
        Assert.Equal(97002L, donne.No_SequencePhoto);
    }

    [Fact]
    public void CreationModeleDepuisLaListe()
    {
        // Same R and J as the import test, except that J has no S line for store 9702.
        string r = "R" + U(), j = "J" + U(), b = "B" + U();
        Form form;
        App.Program.Lancer(new[] { "import-modeles", Fichier(L(r, "mod bleu", "S", b + "1", "49.90", 9701, 2), L(r, "mod bleu", "M", b + "2", "49.90", 9701, 3),
            L(r, "mod bleu", "L", b + "3", "54.90", 9702, 1), L(j, "mod rouge", "S", "", "29.90", 9701, 4), L(j, "mod rouge", "M", "", "29.90", 9701, 0)), "97" }, out form);
        // creation-modele takes a staged row id and returns 0 when the model is made.
        foreach (string code in new[] { r, j })
            Assert.Equal(0, App.Program.Lancer(new[] { "creation-modele", Staged("no_tmpmodele", code) }, out form));
        // Replaces @c with a subquery giving the variant id of the model with that code; the
        // subquery must return a single row.
        Func<string, string, string> cree = (sql, code) => Sql(sql.Replace("@c", $"(SELECT no_critmod FROM critmod JOIN modele USING(no_modele) WHERE code_modele = '{code}')"))?.ToString();
        // One 'store:size:price' item per article, ordered by store, then size id.
        string articles = "SELECT string_agg(no_magasin || ':' || no_libtaille || ':' || pva, ' ' ORDER BY no_magasin, no_libtaille) FROM article WHERE no_critmod = @c";
        string codes = "SELECT string_agg(code, ' ' ORDER BY no_libtaille) FROM critcode JOIN code USING(no_code) WHERE no_critmod = @c";
        // Worked: R gets all three sizes in both staged stores, six articles in all, though the
        // file gave L only for 9702 and S, M only for 9701; L keeps its own price of 54.90.
        Assert.Equal("9701:9701:49.90 9701:9702:49.90 9701:9703:54.90 9702:9701:49.90 9702:9702:49.90 9702:9703:54.90", cree(articles, r));
        // R's file barcodes are attached in size order S, M, L.
        Assert.Equal($"{b}1 {b}2 {b}3", cree(codes, r));
        // pm reads True here because the boolean goes through ToString, while the J check below
        // concatenates it in SQL and reads 'false'; R's sizes carry two prices, J's one.
        Assert.Equal("True", cree("SELECT pm FROM critmod WHERE no_critmod = @c", r));
        // J: one price, a code generated for the size with a quantity only, availabilities per size.
        Assert.Equal("9701:9701:29.90 9701:9702:29.90", cree(articles, j));
        // J had no barcodes, so a single code of 13 digits starting with 2 is made for S (quantity
        // 4); M, with quantity 0, gets none.
        Assert.Matches("^2[0-9]{12}$", cree(codes, j));
        // Two disponibilite rows, one per size, S and M.
        Assert.Equal("false|2", cree("SELECT pm || '|' || (SELECT count(*) FROM disponibilite WHERE no_critmod = @c) FROM critmod WHERE no_critmod = @c", j));

        // Created again: the variant is found, not made twice.
        Assert.Equal(0, App.Program.Lancer(new[] { "creation-modele", Staged("no_tmpmodele", j) }, out form));
        // J still has one variant after the second creation.
        Assert.Equal("1", Sql($"SELECT count(*) FROM critmod JOIN modele USING(no_modele) WHERE code_modele = '{j}'").ToString());

        // Imported again after creation: the staged row is bound to the model and variant found in the base.
        Assert.Equal(0, App.Program.Lancer(new[] { "import-modeles", Fichier(L(j, "mod rouge", "S", "", "29.90", 9701, 4)), "97" }, out form));
        // The staged row's ids equal those of the variant created earlier.
        Assert.Equal(cree("SELECT no_modele || '|' || no_critmod FROM critmod WHERE no_critmod = @c", j), Staged("no_modele || '|' || no_critmod", j));
        // Staged id 0 matches no row, and the command returns 1.
        Assert.Equal(1, App.Program.Lancer(new[] { "creation-modele", "0" }, out form));
    }

    /// <summary>A staged model of the grid, its sizes given as "size=price", for store 9701.</summary>
    static IModeleNew.StructureModele Modele(long grille, params string[] tailles)
    {
        // Seeds the reference rows only.
        Fichier();
        // Labels in mixed case, so the case functions of the property formulas show their effect.
        IModeleNew.StructureModele m = new IModeleNew.StructureModele
        {
            Code_Modele = "F" + U(), LibelleModele = "robe ETE longue", LibelleCritere = "bLEU nuit",
            Marque = new IModeleNew.GroupRef { No = 9701, LibellePolaris = "Acme Mode" }, GrilleTaille = new IModeleNew.GroupRef { No = grille },
            Niveau1 = new IModeleNew.GroupRef { No = 9701, LibellePolaris = "mod bleu" }, Niveau2 = new IModeleNew.GroupRef { No = 9701 },
            Niveau3 = new IModeleNew.GroupRef { No = 9701 }, Niveau4 = new IModeleNew.GroupRef { No = 9701 },
        };
        m.NoMagasins.Add(new IModeleNew.GroupRef { No = 9701 });
        // Each 'size=price' splits at '='; the price parses with the invariant culture, so '12.5'
        // reads with a dot on any machine.
        foreach (string[] t in tailles.Select(t => t.Split('=')))
            m._Tailles.Add(t[0], new IModeleNew.structureTaille { Taille = t[0], Pv = decimal.Parse(t[1], CultureInfo.InvariantCulture) });
        return m;
    }

    /// <summary>
    /// Returns CreationModele's message: empty on success, otherwise the error text.
    /// </summary>
    static string Creer(IModeleNew.StructureModele m)
    {
        using (ContexteMetier ctx = new ContexteMetier())
            return IModeleNew.CreationModele(ctx, m, false);
    }

    [Fact]
    public void FormulesEtMontantsDesProprietes()
    {
        // Property types 9 (Caractere) and 8 (Montant); an empty value takes its formula, a given one is kept.
        string[][] parametres = {
            new[] { "51", "9", "<Code_Modele>-<Marque:upper>" }, new[] { "52", "9", "<Marque:lower>|<LibelleCritere:capitalize>|<LibelleModele:title>" },
            new[] { "53", "9", "<Marque:cases:Acme Mode§AM§Zed>" }, new[] { "54", "9", "[<Marque:cases:Zed§Z§Acme Mode>]" },
            new[] { "55", "9", "<Inconnu>/<ProprieteModele1>/<ProprieteCritmod99>" }, new[] { "56", "9", "<Code_Modele>" },
            new[] { "57", "8", "" }, new[] { "58", "8", "" } };
        // Upserts a type and a formula parameter for properties 51 to 58, so reruns replace the
        // values.
        foreach (string[] p in parametres)
            Sql($@"INSERT INTO parametre_user VALUES ('ParamsModTypePropriete{p[0]}', '{p[1]}'), ('ParamsModFormulePropriete{p[0]}', '{p[2]}')
                ON CONFLICT (nom) DO UPDATE SET valeur = EXCLUDED.valeur");
        IModeleNew.StructureModele m = Modele(9701, "S=10");
        // Index 0 is what <ProprieteModele1> resolves to, so index n holds property n+1. Index 55
        // gives property 56 a value over its formula, index 56 feeds amount 57, and index 57 feeds
        // amount 58.
        m.ProprieteModele[0] = "P1";
        m.ProprieteModele[55] = "donnée";
        m.ProprieteModele[56] = "12.5";
        m.ProprieteModele[57] = "abc";
        // Empty text means the model was created.
        Assert.Equal("", Creer(m));
        // Worked: 51 upper-cases the brand. 52 lower-cases it, turns 'bLEU nuit' into 'Bleu nuit'
        // and title-cases the model label. 53 maps Acme Mode to AM, while 54 finds no match and
        // leaves its brackets empty. 55 keeps unknown tokens literally. 57's '12.5' is stored as
        // the decimal's text. 58's 'abc' becomes empty, and since concat_ws skips NULLs, the
        // trailing '~' shows it is an empty string.
        Assert.Equal(string.Join("~", $"{m.Code_Modele}-ACME MODE", "acme mode|Bleu nuit|Robe Ete Longue", "AM", "[]", "<Inconnu>/P1/<ProprieteCritmod99>",
            "donnée", 12.5m.ToString(), ""), Sql("SELECT concat_ws('~', propriete51, propriete52, propriete53, propriete54, propriete55, propriete56, propriete57, propriete58) FROM modele WHERE code_modele = '" + m.Code_Modele + "'"));
    }

    [Fact]
    public void PrixMultiplesTailleAbsenteEtGrilles()
    {
        IModeleNew.StructureModele m = Modele(9701, "S=10", "M=12", "XXL=10");
        // XXL is not in grid 9701; the message names it, yet the model is still created.
        Assert.Equal($"La taille (XXL) n'existe pas pour le modèle ({m.Code_Modele} robe ETE longue)", Creer(m));
        string variante = $"FROM critmod JOIN modele USING(no_modele) WHERE code_modele = '{m.Code_Modele}'";
        // Its variant holds only S and M, with prices 10 and 12, and pm is true.
        Assert.Equal("true|2", Sql($"SELECT pm || '|' || (SELECT count(*) FROM article a WHERE a.no_critmod = critmod.no_critmod) {variante}"));

        // Its variant found again: a new size is added to it.
        IModeleNew.StructureModele encore = Modele(9701, "S=10", "M=12", "L=14");
        // Same code, so creation finds the existing variant instead of making another.
        encore.Code_Modele = m.Code_Modele;
        Assert.Equal("", Creer(encore));
        // There is still one variant, now with 3 articles: L was added beside S and M.
        Assert.Equal("1|3", Sql($"SELECT count(*) || '|' || (SELECT count(*) FROM article WHERE no_critmod = min(critmod.no_critmod)) {variante}"));

        m = Modele(9702, "S=10");
        // Grid 9702 carries the quarantine flag from Fichier's seed, and creation stops with this
        // message.
        Assert.Equal($"La grille de taille du modèle est en quarantaine : {m.Code_Modele} robe ETE longue", Creer(m));
        // No modele row is written for it.
        Assert.Null(Sql($"SELECT no_modele FROM modele WHERE code_modele = '{m.Code_Modele}'"));
        // Grid 0 is not a seeded grid; the message contains this fragment between <br/> breaks.
        Assert.Contains("<br/>16777319 : Grille de taille<br/>", Creer(Modele(0, "S=10")));
    }
}
