/*
 * Acts as the IExtracteur of importers. Every message and warning goes both to the console and to
 * Lignes, and one ContexteMetier, created on first request, serves the whole run and is disposed
 * with the host. Budget and Modeles validate the arguments, choose the referencier and run an
 * importer through Executer. CreationModele loads a staged model, creates it and prints what the
 * base now holds. Exit codes are 1 for usage, 2 when the import or creation fails, and 0
 * otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using mellaNia.Importateur;
using mellaNia.Utilitaire;
using RepCommon;
using RepGestionBase;
using RepGestionBase.Replication;
using TemplateObjet;

namespace App
{
    /// <summary>
    /// The console host of an import: messages and warnings printed (and kept), one base for the whole run,
    /// instructions applied at once. Executer runs an importer on a file.
    /// </summary>
    class Import : IExtracteur, IDisposable
    {
        /// <summary>
        /// This single context is shared by the host and its importer for the whole run, and
        /// Dispose releases it.
        /// </summary>
        private ContexteMetier _Contexte;

        public List<string> Lignes { get; } = new List<string>();
        public bool Graphique => false;
        public void Message(string s) { Ecrire(s); }
        public void Warning(string s) { Ecrire("ATTENTION : " + s); }
        /// <summary>
        /// The source argument is ignored, so passing null is fine and every call returns the same
        /// context.
        /// </summary>
        public ContexteMetier CreateContexteMetier(ProgressTraitment source) => _Contexte ?? (_Contexte = new ContexteMetier());

        public void SendToReplicateur(ProgressTraitment source, Instruction inst)
        {
            // Each instruction is sent as soon as it arrives, with Normal priority and the
            // Synchronization job type.
            CreateContexteMetier(source).SendToReplicateur(inst, Constantes.RepPriorities.Normal, Constantes.JobTypes.Synchronization);
        }

        private void Ecrire(string s)
        {
            Lignes.Add(s);
            Console.WriteLine(s);
        }

        /// <summary>Init, Import for each line, Fin, then Enregistrement when Fin let it continue. False when nothing was written.</summary>
        public bool Executer(Extracteur extracteur, string fichier)
        {
            ProgressTraitment source = new ProgressTraitment(null, null, null);
            // When Traitement returns false, Enregistrement is skipped, so nothing is written and
            // the warning is recorded in Lignes.
            if (!extracteur.Traitement(source, fichier))
            {
                Warning("Erreurs dans le fichier : rien n'est écrit");
                return false;
            }
            extracteur.Enregistrement(source);
            return true;
        }

        public void Dispose() { _Contexte?.Dispose(); }

        /// <summary>import-budget &lt;file&gt; [&lt;no_param_referencier&gt;] (by default the user's setting No_Param_Referencier).</summary>
        internal static int Budget(string[] args)
        {
            if (!ArgumentsValides(args))
                return 1;
            using (Import hote = new Import())
            {
                ContexteMetier ctx = hote.CreateContexteMetier(null);
                string referencier = Referencier(args, ctx);
                // This is the highest budget number before the import, or 0 on an empty table. It
                // is passed as @p0 below so that only the rows added by this run are printed; for
                // example, if avant is 40 and the import adds 41 and 42, only those two rows are
                // listed.
                object avant = ctx.SQLReader("SELECT coalesce(max(no_budget), 0) FROM budget");
                if (!hote.Executer(new IBudget(hote, ctx.UserParams, OptionImp.Normal, referencier, false, ""), args[1]))
                    return 2;
                // All five columns, the amount included, are read with the reader's typed getters
                // and formatted as "collection / supplier / code : quantity pour amount", ordered
                // by budget number.
                ctx.SQLReader(@"SELECT c.libelle, f.nom, cl.t_coderef, b.qte, b.montant FROM budget b JOIN collection c USING (no_collection)
                    LEFT JOIN fournisseur f USING (no_fournisseur) LEFT JOIN classification cl USING (no_classification) WHERE b.no_budget > @p0 ORDER BY b.no_budget",
                    data => hote.Message(string.Format("Budget {0} / {1} / {2} : {3} pour {4}", data.DataReader.GetString(0), data.DataReader.GetString(1),
                        data.DataReader.GetString(2), data.DataReader.GetInt32(3), data.DataReader.GetString(4))), avant);
                return 0;
            }
        }

        /// <summary>import-modeles &lt;file&gt; [&lt;no_param_referencier&gt;]: each model of the file staged in tmpmodele, or its staged row updated.</summary>
        internal static int Modeles(string[] args)
        {
            if (!ArgumentsValides(args))
                return 1;
            using (Import hote = new Import())
            {
                // The importer receives the host's own context settings, so staging and any
                // instructions go through the same context.
                ContexteMetier ctx = hote.CreateContexteMetier(null);
                string referencier = Referencier(args, ctx);
                return hote.Executer(new IModeleNew(hote, ctx.UserParams, OptionImp.Normal, referencier, false, ""), args[1]) ? 0 : 2;
            }
        }

        /// <summary>&lt;file&gt; [&lt;no_param_referencier&gt;] of an import command; else the usage is printed.</summary>
        private static bool ArgumentsValides(string[] args)
        {
            long no;
            // Two or three arguments are accepted, and the file must exist. A third argument must
            // parse as a long even though it is passed on as text; for example, "import-budget
            // f.csv 7" is valid while "import-budget f.csv x" prints the usage.
            if (args.Length >= 2 && args.Length <= 3 && File.Exists(args[1]) && (args.Length == 2 || long.TryParse(args[2], out no)))
                return true;
            Console.Error.WriteLine(Program.Usage);
            return false;
        }

        /// <summary>The referencier given, by default the user's setting No_Param_Referencier.</summary>
        private static string Referencier(string[] args, ContexteMetier ctx)
        {
            // With no third argument, the user's No_Param_Referencier setting is used as it
            // stands.
            return args.Length == 3 ? args[2] : ctx.UserParams.GetString("No_Param_Referencier");
        }

        /// <summary>creation-modele &lt;no_tmpmodele&gt;: the staged model created (IModeleNew.CreationModele); its messages and what it wrote printed.</summary>
        internal static int CreationModele(string[] args)
        {
            long no = 0;
            IModeleNew.StructureModele modele = null;
            using (ContexteMetier ctx = new ContexteMetier())
            {
                // A non-numeric number and a number with no staged row both leave modele null and
                // take the same usage path.
                if (args.Length == 2 && long.TryParse(args[1], out no))
                    modele = IModeleNew.StructureModele.Charger(ctx, no);
                if (modele == null)
                {
                    Console.Error.WriteLine(Program.Usage);
                    return 1;
                }
                // CreationModele returns its messages joined by "<br/>", so each non-empty piece
                // is printed on its own line.
                foreach (string ligne in IModeleNew.CreationModele(ctx, modele, false).Split(new[] { "<br/>" }, StringSplitOptions.RemoveEmptyEntries))
                    Console.WriteLine(ligne);
                // No_CritMod is read after CreationModele. While it is still null the command
                // returns 2 and prints nothing from the base.
                if (modele.No_CritMod == null)
                    return 2;
                Afficher(ctx, "Modèle {0} : {1} {2}", "SELECT no_modele, code_modele, libelle FROM modele WHERE no_modele = @p0", modele.No_Modele);
                Afficher(ctx, "Variante {0} : {1} (prix multiples : {2})", "SELECT no_critmod, libelle, pm FROM critmod WHERE no_critmod = @p0", modele.No_CritMod);
                Afficher(ctx, "Article magasin {0} taille {1} : pa {2} pv {3} pvht {4}", @"SELECT a.no_magasin, l.libelle, a.pa, a.pva, a.pvaht FROM article AS a
                    LEFT JOIN libtaille AS l USING(no_libtaille) WHERE a.no_critmod = @p0 ORDER BY a.no_magasin, l.ordre", modele.No_CritMod);
                Afficher(ctx, "Code-barre {0} taille {1}", @"SELECT co.code, l.libelle FROM critcode AS cc JOIN code AS co USING(no_code)
                    LEFT JOIN libtaille AS l USING(no_libtaille) WHERE cc.no_critmod = @p0 ORDER BY l.ordre", modele.No_CritMod);
                Afficher(ctx, "Disponibilité taille {0} : type {1} stock {2}", @"SELECT l.libelle, d.typedispo, d.stockfourn FROM disponibilite AS d
                    LEFT JOIN libtaille AS l USING(no_libtaille) WHERE d.no_critmod = @p0 ORDER BY l.ordre", modele.No_CritMod);
                return 0;
            }
        }

        /// <summary>
        /// Every column of each row is read as a string and passed positionally to the format, so
        /// placeholder {i} shows column i of the SELECT. The format and the query must keep the
        /// same column order.
        /// </summary>
        private static void Afficher(ContexteMetier ctx, string format, string sql, long? no)
        {
            ctx.SQLReader(sql, data => Console.WriteLine(format, Enumerable.Range(0, data.DataReader.FieldCount).Select(i => (object)data.DataReader.GetString(i)).ToArray()), no);
        }
    }
}
