/*
 * Exercises the model business objects directly against the base, each test with one
 * ContexteMetier. A model built by NouveauModele is saved, reloaded from its critmod key with
 * LoadFromCritMod, changed and saved again. The rows written are read back as "|"-joined strings
 * through Lignes and compared with expected lists in query order. Codes carry a Guid fragment so
 * runs don't clash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using mellaNia.Importateur;
using ralrifen_GestionStock.Metier.Mouvement;
using RepGestionBase;
using Xunit;

public class CreationTests
{
    /// <summary>
    /// AddCritMod returns a key that GetCritMod turns into the colour entry. The colour is returned
    /// through out because the tests add articles and codes to it. The model code is "T8-" plus
    /// eight hex characters, and the size grid is 1.
    /// </summary>
    private static MetierModele NouveauModele(out MetierModele.CritMod critmod)
    {
        MetierModele metier = new MetierModele();
        critmod = metier.GetCritMod(metier.AddCritMod());
        metier.SetModeleCode_Modele("T8-" + Guid.NewGuid().ToString("N").Substring(0, 8));
        metier.SetModeleGrilleTaille(1);
        critmod.SetLibelle("Bleu");
        return metier;
    }

    private static List<string> Lignes(ContexteMetier ctx, string sql)
    {
        List<string> l = new List<string>();
        // Each row becomes its columns joined by "|". A NULL column shows as an empty field, as in
        // "4||S" below.
        ctx.SQLReader(sql, d => l.Add(string.Join("|", Enumerable.Range(0, d.DataReader.FieldCount).Select(d.DataReader.GetString))));
        return l;
    }

    [Fact]
    public void LesArticlesSontAjoutesPuisMisAJourParMagasinEtTaille()
    {
        using (ContexteMetier ctx = new ContexteMetier())
        {
            MetierModele.CritMod critmod;
            MetierModele metier = NouveauModele(out critmod);
            metier.SetModeleLongueur(30, UniteMettre.Centimetre);
            metier.SetModeleHauteur(10, UniteMettre.Centimetre);
            // The arguments are store 1, size 11 and four prices. The expected rows show the
            // prices land in pa_hc, pa, pva and pvaht, in that order.
            critmod.AddArticle(ctx, 1, 11, 5m, 6m, 20m, 16.67m);
            critmod.AddArticle(ctx, 1, 12, 5m, 6m, 20m, 16.67m);
            metier.Sauvegarde(ctx, true);
            long no = critmod.No_CritMod.Value;
            // A length of 30 and a height of 10, with no width set, give the stored volume
            // {30,0,10}.
            Assert.Equal("{30,0,10}", Lignes(ctx, "SELECT m.volume::text FROM modele m JOIN critmod c USING(no_modele) WHERE c.no_critmod = " + no)[0]);

            metier = MetierModele.LoadFromCritMod(ctx, no, null);
            critmod = metier.GetCritMod(no);
            // Size 12 already has an article in store 1. After the save it still has only one,
            // carrying the new prices 25 and 20.83, not a third row.
            critmod.AddArticle(ctx, 1, 12, 5m, 6m, 25m, 20.83m);
            critmod.SetPrixDif(true);
            metier.Sauvegarde(ctx, true);
            Assert.Equal(new[] { "1|11|5|6|20|16.67", "1|12|5|6|25|20.83" },
                Lignes(ctx, "SELECT no_magasin, no_libtaille, pa_hc, pa, pva, pvaht FROM article WHERE no_critmod = " + no + " ORDER BY no_libtaille"));
            // SetPrixDif(true) is stored in the critmod's pm column.
            Assert.Equal("True", Lignes(ctx, "SELECT pm FROM critmod WHERE no_critmod = " + no)[0]);
        }
    }

    [Fact]
    public void LesGencodsGenereEtDonneSontSauvesAvecLeModelePuisRetrouves()
    {
        using (ContexteMetier ctx = new ContexteMetier())
        {
            MetierModele.CritMod critmod;
            MetierModele metier = NouveauModele(out critmod);
            // default(TTypeDeCode) as the last argument asks for a generated code, while a string
            // is taken as the code itself. Neither has a key before Sauvegarde.
            MetierGencod gencod = metier.AddGencod(ctx, true, true, TTypeDeCode.ean13);
            MetierGencod.Gencod genere = gencod.AddGencod(critmod, metier.GetTaille(11), default(TTypeDeCode));
            string donneCode = "G8-" + Guid.NewGuid().ToString("N");
            MetierGencod.Gencod donne = gencod.AddGencod(critmod, metier.GetTaille(12), donneCode);
            Assert.Null(genere.No_Code);
            Assert.Null(donne.No_Code);
            metier.Sauvegarde(ctx, true);
            Assert.NotNull(genere.No_Code);

            // The generated code: 13 digits, prefix 2, the weighted sum (1, 3, 1, 3…) of all 13 digits a multiple of 10.
            string code = genere.Code;
            Assert.Matches("^2[0-9]{12}$", code);
            // Weights are 1 at even positions and 3 at odd ones. For example "2000000000008" gives
            // 2×1 + 8×1 = 10, a multiple of 10.
            Assert.Equal(0, code.Select((c, i) => (c - '0') * (i % 2 == 0 ? 1 : 3)).Sum() % 10);
            long no = critmod.No_CritMod.Value;
            string sql = "SELECT co.code, co.type, cc.no_libtaille FROM critcode cc JOIN code co USING(no_code) WHERE cc.no_critmod = " + no + " ORDER BY cc.no_libtaille";
            // Both codes are stored with type 0, one row per size, ordered by size.
            Assert.Equal(new[] { code + "|0|11", donneCode + "|0|12" }, Lignes(ctx, sql));

            // Loaded again, the sizes keep their codes: nothing new to save.
            metier = MetierModele.LoadFromCritMod(ctx, no, null);
            critmod = metier.GetCritMod(no);
            gencod = metier.AddGencod(ctx, true, true, TTypeDeCode.ean13);
            // On the reloaded model, the same size with the same code returns the saved key. A
            // different code for size 12 gives a new entry with no key yet.
            Assert.Equal(genere.No_Code, gencod.AddGencod(critmod, metier.GetTaille(11), default(TTypeDeCode)).No_Code);
            Assert.Equal(donne.No_Code, gencod.AddGencod(critmod, metier.GetTaille(12), donneCode).No_Code);
            Assert.Null(gencod.AddGencod(critmod, metier.GetTaille(12), donneCode + "x").No_Code);
        }
    }

    [Fact]
    public void LesDisponibilitesEtLeColisSontParTailleEtParLibelle()
    {
        using (ContexteMetier ctx = new ContexteMetier())
        {
            MetierModele.CritMod critmod;
            MetierModele metier = NouveauModele(out critmod);
            string libelle = "Colis " + Guid.NewGuid();
            // The libelle carries a Guid, so looking it up by libelle finds this row; an unknown
            // libelle gives a null key.
            object noColis = ctx.SQLReader("INSERT INTO colisgrille (libelle) VALUES ('" + libelle + "') RETURNING no_colisgrille");
            critmod.SetNoColisGrille(MetierColis.LoadFromColisGrilleLibelle(ctx, libelle).GetColisGrilleNoColisGrille());
            Assert.Null(MetierColis.LoadFromColisGrilleLibelle(ctx, libelle + "x").GetColisGrilleNoColisGrille());
            metier.Sauvegarde(ctx, true);
            long no = critmod.No_CritMod.Value;
            Assert.Equal(noColis.ToString(), Lignes(ctx, "SELECT no_colisgrille FROM critmod WHERE no_critmod = " + no)[0]);

            MetierDisponibilite dispo = MetierDisponibilite.LoadFromCritmod(ctx, no, true);
            dispo.AddDispo(11, 1, new DateTime(2024, 3, 1), 4, 0, null, null, null, "S");
            // The arguments are size, type, date and supplier stock; the last two are the vrac
            // flag and the supplier size.
            dispo.AddDispo(12, 1, new DateTime(2024, 3, 1), 0, 0, null, null, true, "M");
            dispo.Sauvegarde(ctx, true);
            dispo = MetierDisponibilite.LoadFromCritmod(ctx, no, true);
            // Adding size 12 again after a reload replaces its row: the expected rows hold one
            // line per size, with size 12 now type 2, April and stock 7.
            dispo.AddDispo(12, 2, new DateTime(2024, 4, 1), 7, 0, null, new DateTime(2024, 5, 1), true, "M");
            dispo.Sauvegarde(ctx, true);
            Assert.Equal(new[] { "11|1|2024-03-01 00:00:00|4||S", "12|2|2024-04-01 00:00:00|7|True|M" },
                Lignes(ctx, "SELECT no_libtaille, typedispo, datedispo, stockfourn, vrac, taillefour FROM disponibilite WHERE no_critmod = " + no + " ORDER BY no_libtaille"));
        }
    }
}
