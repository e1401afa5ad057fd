/*
 * Has two modes. A single number shows a saved movement and its check codes. Otherwise a sending
 * store, a receiving store and item=quantity or lien=number pairs build a transfer through
 * Transfert, which is checked with ListCheckData and saved only when no check code comes back.
 * Ecrire prints the store headers, their lines and their details in both modes. The command
 * returns 1 on a usage error or check codes, and 0 otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralrifen_GestionStock.Metier.Mouvement;
using RepGestionBase;
using RepMetier;

namespace App
{
    /// <summary>
    /// mouvement: a stock transfer set going through MetierMvt as a transfer screen would (checked, then saved), or a saved
    /// movement loaded and shown.
    /// </summary>
    internal static class Mouvement
    {
        internal static int Lancer(string[] args)
        {
            long de, vers, no;
            int qt;
            // Exactly one numeric argument selects display mode; for example, "mouvement 55" shows
            // movement 55.
            if (args.Length == 2 && long.TryParse(args[1], out no))
                return Afficher(no);
            List<KeyValuePair<long, int>> articles = new List<KeyValuePair<long, int>>();
            List<long> liens = new List<long>();
            if (args.Length < 4 || !long.TryParse(args[1], out de) || !long.TryParse(args[2], out vers))
                return Usage();
            // Each argument after the two stores is split on '='. "lien=9" adds link 9, "500=3"
            // adds item 500 with quantity 3, and anything else, such as "a=b=c" with three parts,
            // prints the usage. A repeated item becomes a separate entry.
            foreach (string[] p in args.Skip(3).Select(a => a.Split('=')))
            {
                if (p.Length == 2 && p[0] == "lien" && long.TryParse(p[1], out no))
                    liens.Add(no);
                else if (p.Length == 2 && long.TryParse(p[0], out no) && int.TryParse(p[1], out qt))
                    articles.Add(new KeyValuePair<long, int>(no, qt));
                else
                    return Usage();
            }
            // Links alone are not enough; at least one item is required.
            if (articles.Count == 0)
                return Usage();

            using (ContexteMetier ctx = new ContexteMetier())
            {
                MetierMvt mvt = Transfert(ctx, de, vers, articles, liens);
                // An empty list means the transfer passed the checks. Otherwise the codes are
                // printed space-separated and 1 is returned before any save.
                List<int> erreurs = mvt.ListCheckData(ctx);
                if (erreurs.Count > 0)
                {
                    Console.WriteLine("erreurs: " + string.Join(" ", erreurs));
                    return 1;
                }
                mvt.Sauvegarde(ctx, true);
                Console.WriteLine("mvtent {0}", mvt.GetMvtEnt()["no_mvtent"]);
                Ecrire(mvt);
                // Lists the links whose target is one of this movement's store headers, as "ref ->
                // vers" pairs ordered by both columns.
                ctx.SQLReader("SELECT no_mvtmagasinref, no_mvtmagasinvers FROM mvtmagasinlien WHERE no_mvtmagasinvers = ANY(@p0) ORDER BY 1, 2",
                    data => Console.WriteLine("mvtmagasinlien {0} -> {1}", data.DataReader.GetInt64(0), data.DataReader.GetInt64(1)),
                    mvt.GetMvtMagasins().Select(m => (long)m["no_mvtmagasin"]).ToArray());
                return 0;
            }
        }

        /// <summary>
        /// A new movement configured as EmissionStock: an emission header on the sending store linked to the receiving one,
        /// a reception header on the receiving store linked to the sending one, in each one line per item with one detail
        /// of its quantity; the headers given are linked after the save.
        /// </summary>
        internal static MetierMvt Transfert(ContexteMetier ctx, long de, long vers, IEnumerable<KeyValuePair<long, int>> articles, List<long> liens)
        {
            MetierMvt mvt = new MetierMvt(ctx.UserParams);
            mvt.SetMvtEntTypeEntConfiguration(TypeRealMvt.EmissionStock);
            // The emission header sits on the sending store and names the receiving one, and the
            // reception header does the reverse; their last arguments are opposite in sign.
            TClassTable emission = mvt.AddMvtMagasin(de, vers, TypeRealMvt.EmissionStock, -1);
            TClassTable reception = mvt.AddMvtMagasin(vers, de, TypeRealMvt.ReceptionStock, 1);
            foreach (KeyValuePair<long, int> article in articles)
            {
                mvt.AddMvtDet(mvt.AddMvtLig(emission, article.Key), article.Value);
                mvt.AddMvtDet(mvt.AddMvtLig(reception, article.Key), article.Value);
            }
            // The whole link list is passed to AddLien, even when it is empty.
            mvt.AddLien(liens);
            return mvt;
        }

        private static int Afficher(long no_mvtent)
        {
            using (ContexteMetier ctx = new ContexteMetier())
            {
                MetierMvt mvt = MetierMvt.LoadMvt(ctx, no_mvtent);
                // An unknown movement number prints a message on the error stream and returns 1.
                if (mvt == null)
                {
                    Console.Error.WriteLine("mvtent {0} introuvable", no_mvtent);
                    return 1;
                }
                Console.WriteLine("mvtent {0} {1}, date de valeur {2:yyyy-MM-dd}", no_mvtent, mvt.GetMvtEntTypeEntConfiguration(), mvt.GetMvtEntDateValeur());
                Ecrire(mvt);
                Console.WriteLine("politique de saisie {0}", mvt.GetMvtEntPolitiqueDeSaisie());
                // Check codes are printed even when the list is empty, as "erreurs: ", and do not
                // change the exit code.
                Console.WriteLine("erreurs: " + string.Join(" ", mvt.ListCheckData(ctx)));
                return 0;
            }
        }

        /// <summary>
        /// For each store header, prints its number, its type cast to TypeRealMvt, the store number
        /// and name, the linked store and the tag. Under it, each line shows its variant, all its
        /// detail quantities joined by spaces, and its profile.
        /// </summary>
        private static void Ecrire(MetierMvt mvt)
        {
            foreach (TClassTable m in mvt.GetMvtMagasins())
            {
                Console.WriteLine("mvtmagasin {0} {1} magasin {2} ({3}) lien {4} tag {5}", m["no_mvtmagasin"], (TypeRealMvt)m["typeent"],
                    m["no_magasin"], mvt.GetNomMagasin((long)m["no_magasin"]), m["no_magasinlien"], m["tag"]);
                foreach (TClassTable l in (TClassTable)m.GetTables("mvtlig"))
                    Console.WriteLine("  mvtlig {0} critmod {1} qt {2} (profil {3})", l["no_mvtlig"], l["no_critmod"],
                        string.Join(" ", ((TClassTable)l.GetTables("mvtdet")).Select(d => d["qt_cde"])), l["no_rev_profil"]);
            }
        }

        private static int Usage()
        {
            Console.Error.WriteLine(Program.Usage);
            return 1;
        }
    }
}
