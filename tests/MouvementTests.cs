/*
 * Exercises stock transfers built by Mouvement.Transfert or directly on MetierMvt. They are run
 * through the 'mouvement' command or saved with Sauvegarde, then read back from mvtent,
 * mvtmagasin, mvtlig, mvtdet and mvtmagasinlien. The constructor runs before every test and resets
 * the three stores, the tags and the user parameters, so a test that turns a flag off or changes a
 * parameter does not affect the next. ListCheckData is checked for the rule codes it returns, and
 * auto-tagging for codes drawn from code_guid.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using App;
using ralrifen_GestionStock.Metier.Mouvement;
using RepGestionBase;
using Xunit;

/// <summary>Stock transfers through MetierMvt. Stores 3001 (code 1), 3002 (code 2), 3003 (code 0); items 30001, 30002.</summary>
public class MouvementTests
{
    public MouvementTests()
    {
        // On conflict, the store code is rewritten and emis and recept are set back to true; tags
        // T3A to T3C are cleared from earlier headers, and profile 16384 is bound to user 77.
        Sql(@"INSERT INTO magasin (no_magasin, code, nom) VALUES (3001, 1, 'A'), (3002, 2, 'B'), (3003, 0, 'C')
              ON CONFLICT (no_magasin) DO UPDATE SET code = EXCLUDED.code, emis = true, recept = true;
              UPDATE mvtmagasin SET tag = NULL WHERE tag IN ('T3A', 'T3B', 'T3C');
              INSERT INTO collection (no_collection) VALUES (3001) ON CONFLICT DO NOTHING;
              INSERT INTO profil (no_profil, no_rev_user) VALUES (16384, 77) ON CONFLICT (no_profil) DO UPDATE SET no_rev_user = 77");
        Param("NoCollectionDefaut", "3001");
        Param("PolitiqueDePrixDeCession", "1");
        // No_Profil is set to a non-numeric value, so lines are expected to carry the revision
        // user of profile 16384.
        Param("No_Profil", "x");
        Param("OptionsTransfertsAutoTagDemandeDeTransfert", "0");
    }

    [Fact]
    public void LaCommandeMouvementEnregistreUnTransfert()
    {
        Form form;
        // The arguments are the from store, the to store, then item=quantity pairs.
        Assert.Equal(0, Program.Lancer(new[] { "mouvement", "3001", "3002", "30001=5", "30002=0" }, out form));
        // The sequence's last value is the id of the transfer just saved.
        long no = (long)Sql("SELECT last_value FROM mvtent_no_mvtent_seq")[0][0];
        Assert.Equal(4, Sql("SELECT optionent FROM mvtent WHERE no_mvtent = @p0", no)[0][0]);
        // Worked: typeent 4 is the emission from 3001, with sens -1; typeent 3 is the reception at
        // 3002, with sens 1, linked back to 3001.
        List<object[]> entetes = Sql("SELECT no_mvtmagasin, typeent, no_magasin, no_magasinlien, sens FROM mvtmagasin WHERE no_mvtent = @p0 ORDER BY typeent DESC", no);
        Assert.Equal(new object[] { 4, 3001L, 3002L, -1 }, entetes[0].Skip(1));
        Assert.Equal(new object[] { 3, 3002L, 3001L, 1 }, entetes[1].Skip(1));
        // One line per header: the item of quantity 0 is dropped; the profile 16384 stands for the non-numeric one.
        List<object[]> lignes = Sql(@"SELECT l.no_critmod, d.qt_cde, l.no_rev_profil, l.heureutc IS NOT NULL FROM mvtlig l
            JOIN mvtmagasin m USING (no_mvtmagasin) LEFT JOIN mvtdet d USING (no_mvtlig) WHERE m.no_mvtent = @p0", no);
        Assert.Equal(2, lignes.Count);
        // Each header's line carries item 30001, quantity 5, revision user 77 and a UTC time.
        Assert.All(lignes, l => Assert.Equal(new object[] { 30001L, 5, 77L, true }, l));
        // The link goes from the emission header to the reception header.
        Assert.Equal(new object[] { entetes[0][0], entetes[1][0] },
            Sql("SELECT no_mvtmagasinref, no_mvtmagasinvers FROM mvtmagasinlien WHERE no_mvtmagasinvers = @p0", entetes[1][0]).Single());

        // A single argument opens an existing transfer by id; from and to stores with no items
        // return 1.
        Assert.Equal(0, Program.Lancer(new[] { "mouvement", no.ToString() }, out form));
        Assert.Equal(1, Program.Lancer(new[] { "mouvement", "3001", "3002" }, out form));
    }

    [Fact]
    public void ListCheckDataDonneLesCodesDesRegles()
    {
        using (ContexteMetier ctx = new ContexteMetier())
        {
            Assert.Empty(Codes(ctx, 3001, 3002, 1));
            // Using the same store on both sides gives code 11.
            Assert.Contains(11, Codes(ctx, 3001, 3001, 1));
            Sql("UPDATE magasin SET emis = false WHERE no_magasin = 3001; UPDATE magasin SET recept = false WHERE no_magasin = 3002");
            // With emission off at 3001 and reception off at 3002, codes 1 and 2 appear; with
            // quantity 0 the list is empty, though both flags are still off.
            Assert.Equal(new[] { 1, 2 }, Codes(ctx, 3001, 3002, 1));
            Assert.Empty(Codes(ctx, 3001, 3002, 0));
            Param("NoCollectionDefaut", "");
            Param("PolitiqueDePrixDeCession", "0");
            // With no default collection and price policy 0, the reverse transfer gives codes 5
            // and 10.
            Assert.Equal(new[] { 5, 10 }, Codes(ctx, 3002, 3001, 1));

            MetierMvt vide = new MetierMvt(ctx.UserParams);
            // An empty MetierMvt returns no codes; once typed as an emission, it returns code 3.
            Assert.Empty(vide.ListCheckData(ctx));
            vide.SetMvtEntTypeEntConfiguration(TypeRealMvt.EmissionStock);
            Assert.Contains(3, vide.ListCheckData(ctx));

            // A reception of supplier orders split by transfer, with no order and no reception store, dated before 1900.
            long no = (long)Sql("INSERT INTO mvtent (no_collection) VALUES (3001) RETURNING no_mvtent")[0][0];
            Sql("INSERT INTO mvtmagasin (no_mvtent, typeent, soustype, datevaleur, no_magasin, no_magasinlien, sens) VALUES (@p0, 3, 1, '1899-12-31', 3002, 3001, 1)", no);
            Param("PolitiqueDePrixDeCession", "1");
            // The loaded transfer yields codes 7, 8, 9 and 6, in that order.
            Assert.Equal(new[] { 7, 8, 9, 6 }, MetierMvt.LoadMvt(ctx, no).ListCheckData(ctx));
        }
    }

    [Fact]
    public void LaSauvegardeApparieEtLieLesEntetesEtLaisseLesEntetesVides()
    {
        using (ContexteMetier ctx = new ContexteMetier())
        {
            MetierMvt premier = Mouvement.Transfert(ctx, 3001, 3002, new Dictionary<long, int> { { 30001, 2 } }, null);
            // A second emission header, to 3003, with no lines.
            premier.AddMvtMagasin(3001, 3003, TypeRealMvt.EmissionStock, -1);
            premier.Sauvegarde(ctx, true);
            long e1 = (long)premier.GetMvtMagasins().First()["no_mvtmagasin"];
            // Two headers are saved; the one without lines is not written.
            Assert.Equal(2L, Sql("SELECT count(*) FROM mvtmagasin WHERE no_mvtent = @p0", (long)premier.GetMvtEnt()["no_mvtent"])[0][0]);

            // e1, the first emission, is given as the header to link from.
            MetierMvt mvt = Mouvement.Transfert(ctx, 3001, 3002, new Dictionary<long, int> { { 30001, 4 } }, new List<long> { e1 });
            mvt.Sauvegarde(ctx, true);
            List<object[]> entetes = Sql("SELECT no_mvtmagasin FROM mvtmagasin WHERE no_mvtent = @p0 ORDER BY typeent DESC", (long)mvt.GetMvtEnt()["no_mvtent"]);
            // The pair emission -> reception, and the given header -> the header of the same type (emission) only.
            Assert.Equal(new[] { new object[] { e1, entetes[0][0] }, new object[] { entetes[0][0], entetes[1][0] } },
                Sql("SELECT no_mvtmagasinref, no_mvtmagasinvers FROM mvtmagasinlien WHERE no_mvtmagasinvers = ANY(@p0) ORDER BY 1",
                    entetes.Select(r => (long)r[0]).ToArray()));
            // The save records the store pair 3001, 3002 in Envois.
            Assert.Contains(new[] { "3001", "3002" }, ctx.Envois);

            // An emission with no reception header in the same save: saved, with no pair to link.
            MetierMvt seule = new MetierMvt(ctx.UserParams);
            seule.SetMvtEntTypeEntConfiguration(TypeRealMvt.EmissionStock);
            seule.AddMvtDet(seule.AddMvtLig(seule.AddMvtMagasin(3001, 3002, TypeRealMvt.EmissionStock, -1), 30001), 3);
            seule.Sauvegarde(ctx, true);
            long e = (long)seule.GetMvtMagasins().Single()["no_mvtmagasin"];
            // No link row refers to the lone emission.
            Assert.Equal(0L, Sql("SELECT count(*) FROM mvtmagasinlien WHERE @p0 IN (no_mvtmagasinref, no_mvtmagasinvers)", e)[0][0]);
        }
    }

    [Fact]
    public void LeTagAutomatiquePrendLesCodesSuccessifs()
    {
        // The codes '*T3A*' and 'T3B*' give tags T3A and T3B, so asterisks are not kept; clearing
        // autoTag drops codes already taken in this process.
        Sql("DELETE FROM code_guid; INSERT INTO code_guid (code) VALUES ('*T3A*'), ('T3B*')");
        MetierMvt.autoTag.Clear();
        Param("OptionsTransfertsAutoTagDemandeDeTransfert", "1");
        using (ContexteMetier ctx = new ContexteMetier())
        {
            // Both headers of a transfer share one tag, and each transfer takes the next code.
            Assert.Equal(new[] { "T3A", "T3A" }, Tags(ctx, 3001, 3002));
            Assert.Equal(new[] { "T3B", "T3B" }, Tags(ctx, 3002, 3001));
            // Store 3003 is not manageable (code 0): neither its emission nor the reception from it is tagged.
            Sql("INSERT INTO code_guid (code) VALUES ('T3C')");
            Assert.Equal(new string[] { null, null }, Tags(ctx, 3003, 3001));
        }
    }

    /// <summary>
    /// Saves one transfer of one unit of 30001 and returns the tag of each of its headers.
    /// </summary>
    private static string[] Tags(ContexteMetier ctx, long de, long vers)
    {
        MetierMvt mvt = Mouvement.Transfert(ctx, de, vers, new Dictionary<long, int> { { 30001, 1 } }, null);
        mvt.Sauvegarde(ctx, true);
        return Sql("SELECT tag FROM mvtmagasin WHERE no_mvtent = @p0", (long)mvt.GetMvtEnt()["no_mvtent"])
            .Select(r => r[0] as string).ToArray();
    }

    /// <summary>
    /// Rule codes of an unsaved transfer of qt units of item 30001.
    /// </summary>
    private static List<int> Codes(ContexteMetier ctx, long de, long vers, int qt)
    {
        return Mouvement.Transfert(ctx, de, vers, new Dictionary<long, int> { { 30001, qt } }, null).ListCheckData(ctx);
    }

    /// <summary>
    /// Inserts a user parameter, or replaces its value if it exists.
    /// </summary>
    private static void Param(string nom, string valeur)
    {
        Sql("INSERT INTO parametre_user VALUES (@p0, @p1) ON CONFLICT (nom) DO UPDATE SET valeur = @p1", nom, valeur);
    }

    private static List<object[]> Sql(string sql, params object[] p) => Bd.Lignes(sql, p);
}
