/*
 * Manages one stock movement document: an entry header (_MvtEnt) with store headers (mvtmagasin),
 * their lines (mvtlig) and their details (mvtdet). The constructor attaches handlers that run in
 * the save cycle. After load, they rebuild the order, date and store caches. Before save, they
 * auto-tag headers, prune empty new details, lines and headers, pair emission and reception
 * headers by store pair, and refresh linked orders. Before commit, they write and replicate the
 * link rows for those pairs and for links queued by AddLien, and after save they clear that queue.
 * NewClass resets state for a fresh document, and ListCheckData returns the numbered errors that
 * block a save.
 */
using Newtonsoft.Json;
using RepCommon;
using static RepCommon.Constantes;
using RepCommon.Interfaces.Global;
using RepGestionBase;
using RepGestionBase.DataManager;
using RepGestionBase.Metadata;
using RepGestionBase.Replication;
using RepGestionBase.Tokens;
using RepGestionBase.Views.Internal;
using RepGestionSQL;
using RepGestionSQL.Charges;
using RepGestionSQL.DataManager;
using RepMetier;
using RepMetier.Interfaces.Furio;
using RepMetier.Metier;
using RepMetier.Metier.Collections.Caches;
using RepMetier.Statistiques;
using RepMetier.Tarifs;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using TemplateObjet.ParamsControl;
using static RepMetier.Metier.FactureMvt;

namespace ralrifen_GestionStock.Metier.Mouvement

{
    public partial class MetierMvt : CMetier, IOptionOArondi
    {
        /// <summary>
        /// Les clefs sont : Numéro magasin, Sens du mouvement (uniquement pour TrnMvt, 1 entré, -1 sortie, 0 autre) et le numéro de magasin lié
        /// Le dictionnaire sera trié dans le constructeur de la requête
        /// Permet de récupérer les lignes des magasins lors d'une sauvegarde d'un mvtmagasin déjà existant.
        /// (deuxième sauvegarde sur soi même car avant, le numéro du magasin était à null et donc difficilement récupérable
        /// </summary>
        private Dictionary<string, MagicNumber> _DicMvtMagasin = new Dictionary<string, MagicNumber>();
        // contient les composants des clefs _DicMvtMagasin par magasin
        private Dictionary<long, InfoMagasin> _DicNomMagasins = new Dictionary<long, InfoMagasin>();
        /// <summary>
        /// clef : no_mvtmagasin - valeur ligne
        /// </summary>
        private Dictionary<string, TClassTable> _DicMvtLig = new Dictionary<string, TClassTable>();
        /// <summary>
        /// Clef : nature du mouvement (HIGHT WORD de l'option),
        /// Clef : Largeur ligne (LOW WORD de l'option),
        /// Clef : no_mag,
        /// Clef : nocolori
        /// Clef : nolign
        /// Clef : no_mvtdet
        /// </summary>
        private Dictionary<uint, Dictionary<long, Dictionary<int, Dictionary<int, Dictionary<long, TClassTable>>>>> _DicMvtDet = new Dictionary<uint, Dictionary<long, Dictionary<int, Dictionary<int, Dictionary<long, TClassTable>>>>>();
        /// <summary>
        /// Clef : no_mag,
        /// Clef : no_mod,
        /// Clef : nocolori
        /// Clef : Numéro de taille de l'article,
        /// 
        /// Valeur : ligne en cours
        /// </summary>
        private Dictionary<long, Dictionary<long, Dictionary<int, TClassTable>>> _DicMagasinPosTailleArticle = new Dictionary<long, Dictionary<long, Dictionary<int, TClassTable>>>();
        /// <summary>
        /// Clef 1 : Numéro pos
        /// Clef 2 : Numéro taille relative
        /// Valeur : Quantité demandée total mva
        /// </summary>
        private Dictionary<long, Dictionary<int, int>> _DicCritModPosTailleQteCde = new Dictionary<long, Dictionary<int, int>>();
        /// <summary>
        /// Clef 1 : No_mag
        /// Clef 2 : Numéro pos
        /// Clef 3 : Numéro taille relative
        /// Valeur : Quantité demandée total mva
        /// </summary>
        private Dictionary<long, Dictionary<long, Dictionary<int, int>>> _DicCritModMagPosTailleQteCde = new Dictionary<long, Dictionary<long, Dictionary<int, int>>>();
        /// <summary>
        /// Supplier order rows (mvtcde) keyed by no_entcde, filled once per order on load; before
        /// save each row's no_magasin is refreshed from entcde.
        /// </summary>
        private Dictionary<long, TClassTable> _DicCde = new Dictionary<long, TClassTable>();
        private Dictionary<long, TClassTable> _DicCdeParMagasin = new Dictionary<long, TClassTable>();
        private List<long> _Magasins = new List<long>();
        /// <summary>
        /// Every store number and linked store number seen on a header; it decides which stores get
        /// ActifPlan after load, and an empty set raises error 3.
        /// </summary>
        private HashSet<long> _HashMagasin = new HashSet<long>();
        /// <summary>
        /// A new reception header on a store absent from this set raises error 2 when
        /// ControlMagasin is on and a detail has a quantity.
        /// </summary>
        private HashSet<long> _HashMagRecept = new HashSet<long>();
        /// <summary>
        /// A new emitting header on a store absent from this set raises error 1 under the same
        /// conditions as the reception set.
        /// </summary>
        private HashSet<long> _HashMagEmis = new HashSet<long>();
        //Pour gérer le catalogue et récupérer le catalogue dans le mvtent
        private Dictionary<string, TClassTable> _DicDispo = new Dictionary<string, TClassTable>();
        /// <summary>
        /// Store movement fields queued by AddLien, keyed "no-" plus value or "ma-" plus MagicID;
        /// consumed before commit and cleared after save.
        /// </summary>
        private Dictionary<string, MagicField> _LienMvt = new Dictionary<string, MagicField>();
        /// <summary>
        /// Reset to empty in NewClass for each new document.
        /// </summary>
        private TypeParametre.Arrondi _Arrondi = TypeParametre.Arrondi.Empty();

        /// <summary>
        /// Emission/reception header pairs keyed "emitting store-receiving store"; rebuilt before
        /// each save and read before commit, always under a lock on the dictionary itself.
        /// </summary>
        private Dictionary<string, InfomagasinLien> _DicMagasinLien = new Dictionary<string, InfomagasinLien>();
        /// <summary>
        /// Cleared with the other per-document caches in NewClass.
        /// </summary>
        private Dictionary<long, List<TClassTable>> _DicMagasinExist = new Dictionary<long, List<TClassTable>>();
        /// <summary>
        /// Defaults to today; after load it takes the value date of the first header with a real
        /// movement type.
        /// </summary>
        private DateTime _DateValeur = DateTime.Now.Date;
        private bool _Negatif = true;
        private bool _ReloadMonnaies = true;

        /// <summary>
        /// Display rank for each line type, filled once by OrdreDeTypeDeTrie from the constructor.
        /// </summary>
        internal Dictionary<MvtTransfert.TypeLigneAffiche, int> _OrdreDeTypeDeTrie = new Dictionary<MvtTransfert.TypeLigneAffiche, int>();

        /// <summary>
        /// Turns on transactional save, stop-on-error and user replication priority, fills the sort
        /// ranks, then attaches the handlers. The before-commit handler reads the pairs and links
        /// that the before-save handler and AddLien left in shared fields, so the handlers depend
        /// on the save cycle running in its normal order.
        /// </summary>
        protected internal MetierMvt(IParamsValues ParamsValues, TypeRealMvt TypeRealMvt = TypeRealMvt.Aucune) : base(false)
        {
            _ParamsValues = ParamsValues;
            NewMetier();
            TransactionClient = true;
            ErreurStop = true;
            RepPriorities = RepCommon.Constantes.RepPriorities.User
            ;
            OrdreDeTypeDeTrie();
            EvApresLoad += (sender, e) =>
            {
                // An order number is registered only once, but the reception store and purchase
                // coefficient are set for every row, so the last row read decides them.
                foreach (TClassTable mvtcde in (TClassTable)_MvtEnt.GetTables("mvtcde"))
                {
                    if (!_DicCde.ContainsKey((long)mvtcde["no_entcde"]))
                    {
                        _DicCde.Add((long)mvtcde["no_entcde"], mvtcde);
                    }
                    SetMagasinReception((long)mvtcde["no_magasinrec"]);
                    SetMvtCdeCoefPa((decimal)mvtcde["coefpa"]);
                }

                // Only the first header whose typeent is neither TmpReception nor 0 sets the value
                // date, configuration type and sub type; the break ignores later headers.
                foreach (TClassTable mvtmagasin in (TClassTable)_MvtEnt.GetTables("mvtmagasin"))
                {
                    if ((TypeRealMvt)mvtmagasin["typeent"] != TypeRealMvt.TmpReception && (TypeRealMvt)mvtmagasin["typeent"] != 0)
                    {
                        _DateValeur = (DateTime)mvtmagasin["datevaleur"];
                        _TypeRealMvtConfiguration = (TypeRealMvt)mvtmagasin["typeent"];
                        _SousType = (TypeUniversalMvt)mvtmagasin["soustype"];
                        break;
                    }
                }

                // Every header, of any type, feeds the store set and the header key cache.
                foreach (TClassTable mvtmagasin in (TClassTable)_MvtEnt.GetTables("mvtmagasin"))
                    CalculDicMagasinEnt(mvtmagasin);

                // ActifPlan is cleared on all known stores and then set only for stores used by
                // this document; each store in _HashMagasin must already have an entry in
                // _DicNomMagasins or the indexer throws.
                foreach (KeyValuePair<long, InfoMagasin> kvp in _DicNomMagasins)
                {
                    kvp.Value.ActifPlan = false;
                }
                foreach (long m in _HashMagasin)
                {
                    _DicNomMagasins[m].ActifPlan = true;
                }
            };

            EvAvantSauvegarde += (sender, e) =>
            {
                #region Tags
                // Auto-tagging starts from the user option and is switched off when the movement
                // already carries a tag or when the configuration type is not internal order,
                // stock reception or stock emission.
                bool autoTagDT = false;
                autoTagDT = e.ContexteMetier.UserParams.GetBool("OptionsTransfertsAutoTagDemandeDeTransfert");
                if (GetMvtAllTag() != null && GetMvtAllTag() != "")
                {
                    autoTagDT = false;
                }
                if (_TypeRealMvtConfiguration != TypeRealMvt.CommandeInterne && _TypeRealMvtConfiguration != TypeRealMvt.ReceptionStock && _TypeRealMvtConfiguration != TypeRealMvt.EmissionStock)
                {
                    autoTagDT = false;
                }

                if (autoTagDT)
                {
                    // autoTag is a pool shared across instances, so filling it, reading its first
                    // code and removing that code happen under one lock.
                    lock (autoTag)
                    {
                        if (autoTag.Count == 0)
                        {
                            // The pool is reloaded only when empty, in no_code_guid order, with
                            // surrounding asterisks trimmed from each code.
                            e.ContexteMetier.SQLReader("SELECT code FROM _view_code_guid ORDER BY no_code_guid",
                            data =>
                            {
                                string code = data.DataReader.GetString(0).Trim(new char[] { '*' });
                                autoTag.Add(code);
                            });
                        }
                        foreach (TClassTable mvtmagasin in (TClassTable)_MvtEnt.GetTables("mvtmagasin"))
                        {
                            long? no_magasin = null;
                            // For a reception the tag follows the linked (sending) store; for an
                            // internal order or an emission it follows the header's own store.
                            switch (GetMvtMagasinsTypeEnt(mvtmagasin.MagicNumber))
                            {
                                case TypeRealMvt.CommandeInterne: no_magasin = (long?)mvtmagasin["no_magasin"]; break;
                                case TypeRealMvt.ReceptionStock: no_magasin = (long?)mvtmagasin["no_magasinlien"]; break;
                                case TypeRealMvt.EmissionStock: no_magasin = (long?)mvtmagasin["no_magasin"]; break;
                            }
                            // Il faut que le magasin soit gérable
                            if (no_magasin.HasValue && e.ContexteMetier.UserParams.SystemCache.Magasins.GetByNo((long)no_magasin).Code != 0)
                            {

                                mvtmagasin["tag"] = autoTag[0];
                            }
                        }
                        // Every qualifying header in this save got the same first code; removing
                        // it hands the next code to the next save.
                        autoTag.RemoveAt(0);
                    }
                }
                #endregion

                // The configuration type is written to the entry before lines are pruned.
                _MvtEnt["optionent"] = (int)_TypeRealMvtConfiguration;

                List<TClassTable> list_delete = new List<TClassTable>();
                long no_profil;
                // When the profile id does not parse as a number, a fixed profile number is used
                // for the revision lookup.
                if (!long.TryParse(e.ContexteMetier.UserParams.No_Profil, out no_profil))
                {
                    no_profil = 16384;
                }
                // The revision is read once per save and stamped, with the current UTC time, on
                // every cached line.
                long no_rev_user = Convert.ToInt64(e.ContexteMetier.SQLReader(string.Format(@"SELECT no_rev_user FROM profil WHERE no_profil = {0}", no_profil)));

                foreach (TClassTable mvtlig in _DicMvtLig.Values)
                {
                    mvtlig["heureutc"] = DateTime.UtcNow;
                    mvtlig["no_rev_profil"] = no_rev_user;
                    // Becomes true as soon as one detail is kept. For example, a new line whose
                    // two new details both have qt_cde 0 loses both details and is then deleted
                    // itself, while an already saved line with only zero details is kept.
                    bool detailValideTransfert = false;
                    List<TClassTable> listLigDetASupprimer = new List<TClassTable>();

                    // on vérifie si les détails sont vides
                    TClassTables mvtdets = mvtlig.GetTables("mvtdet");
                    if (mvtdets != null)
                    {
                        foreach (TClassTable det in (TClassTable)mvtdets)
                        {
                            // si la qt_cde est à 0 pour les nouveaux détails, on efface et ne les save pas
                            if (((int)det["qt_cde"]) == 0 && det.IsCreation)
                            {
                                listLigDetASupprimer.Add(det);
                            }
                            else
                            {
                                detailValideTransfert = true;
                            }
                        }
                    }

                    // on supprime tous les détails inadéquates
                    foreach (TClassTable del in listLigDetASupprimer)
                    {
                        del.Delete();
                    }

                    // et si il a des details on le sauve
                    if (!detailValideTransfert && mvtlig.IsCreation)
                    {
                        // The line is only collected here; all collected lines are deleted after
                        // the scan of _DicMvtLig ends.
                        list_delete.Add(mvtlig);
                        continue;
                    }
                }

                foreach (TClassTable mvtlig in list_delete)
                {
                    mvtlig.Delete();
                }
                #region Paire
                lock (_DicMagasinLien)
                {
                    List<TClassTable> entetesVides = new List<TClassTable>();
                    _DicMagasinLien.Clear();
                    foreach (TClassTable mvtmagasin in (TClassTable)_MvtEnt.GetTables("mvtmagasin"))
                    {
                        // Only headers not yet saved (no no_mvtmagasin) are checked for emptiness
                        // and paired.
                        if (mvtmagasin["no_mvtmagasin"] == null)
                        {
                            // nb never exceeds 1: the loop stops at the first line not marked for
                            // deletion, which is enough to prove the header is not empty.
                            int nb = 0;
                            foreach (TClassTable mvtlig in (TClassTable)mvtmagasin.GetTables("mvtlig"))
                            {
                                if (!mvtlig.A_Supprimer)
                                {
                                    nb++;
                                    break;
                                }
                            }
                            // An empty new header is dropped unless _ForceSauveEntete is set; the
                            // flag is reset below, so it only applies to one save.
                            if (nb == 0 && !_ForceSauveEntete)
                            {
                                entetesVides.Add(mvtmagasin);
                            }
                            else
                            {
                                mvtmagasin.Restore(); // Car SetPointeurMemoireAutoCalcul divise possiblement par 0
                                TypeRealMvt typent = GetMvtMagasinsTypeEnt(mvtmagasin.MagicNumber);

                                if (typent == TypeRealMvt.EmissionStock)
                                {
                                    // Both sides of a transfer share one key in emitter-receiver
                                    // order. An emission from store 3 to store 7 gives "3-7", and
                                    // the reception at 7 from 3 reverses its fields to give "3-7"
                                    // too.
                                    string key = string.Format("{0}-{1}", mvtmagasin["no_magasin"], mvtmagasin["no_magasinlien"]);
                                    if (!_DicMagasinLien.ContainsKey(key))
                                    {
                                        _DicMagasinLien.Add(key, new InfomagasinLien());
                                    }
                                    _DicMagasinLien[key].MvtMagasinE = mvtmagasin;
                                }
                                else if (typent == TypeRealMvt.ReceptionStock)
                                {
                                    string key = string.Format("{0}-{1}", mvtmagasin["no_magasinlien"], mvtmagasin["no_magasin"]);
                                    if (!_DicMagasinLien.ContainsKey(key))
                                    {
                                        _DicMagasinLien.Add(key, new InfomagasinLien());
                                    }
                                    _DicMagasinLien[key].MvtMagasinR = mvtmagasin;
                                }
                            }
                        }
                    }
                    _ForceSauveEntete = false;
                    // A header with no other side in this save is no pair.
                    foreach (string cle in _DicMagasinLien.Where(p => p.Value.MvtMagasinE == null || p.Value.MvtMagasinR == null).Select(p => p.Key).ToList())
                        _DicMagasinLien.Remove(cle);
                    // Each complete pair gets its reception header linked to its emission header.
                    foreach (InfomagasinLien infoMagasinLien in _DicMagasinLien.Values)
                    {
                        infoMagasinLien.MvtMagasinR.SetPointeurMemoireAutoCalcul(infoMagasinLien.MvtMagasinE, 0, "64");
                    }

                    // Empty headers are deleted only after pairing, which already skipped them.
                    foreach (TClassTable mvtmagasin in entetesVides)
                    {
                        mvtmagasin.Delete();
                    }

                    ((TClassTable)_MvtEnt.GetTables("mvtmagasin")).Sort(new SortCreateMvtMagasin(this));

                    // Each order of this document gets its store from entcde and the reception
                    // store and coefficient held by this object; rows returned for unknown order
                    // numbers are ignored.
                    e.ContexteMetier.SQLReader(string.Format(@"SELECT no_magasin, no_entcde FROM entcde WHERE no_entcde IN({0})", StringSQL.GenerationIN(_DicCde.Keys)),
                        data =>
                        {
                            long no_magasin = data.DataReader.GetInt64(0);
                            long no_entcde = data.DataReader.GetInt64(1);

                            if (_DicCde.ContainsKey(no_entcde))
                            {
                                _DicCde[no_entcde]["no_magasin"] = no_magasin;
                                _DicCde[no_entcde]["no_magasinrec"] = _no_magasinreception;
                                _DicCde[no_entcde]["coefpa"] = _coefpareception;
                            }
                        });
                }
                #endregion
            };
            // Builds one mvtmagasinlien row per emission/reception pair. The "vers" side is set
            // only when the entry's configuration type is stock emission or reception.
            EvApresSauvegardeAvantCommit += (sender, e) =>
            {
                lock (_DicMagasinLien)
                {
                    foreach (InfomagasinLien lien in _DicMagasinLien.Values)
                    {
                        TClassTable mvtlien = new TClassTable(new Ref_MvtMagasinLien(), _ContexteCMetier);

                        mvtlien.SetPointeurMemoire(lien.MvtMagasinE, "no_mvtmagasinref", "no_mvtmagasin");
                        TypeRealMvt type = GetMvtEntTypeEntConfiguration();
                        if (type == TypeRealMvt.EmissionStock || type == TypeRealMvt.ReceptionStock)
                        {
                            mvtlien.SetPointeurMemoire(lien.MvtMagasinR, "no_mvtmagasinvers", "no_mvtmagasin");
                        }
                        // The row's instructions are written into the save context and each block
                        // is replicated to both the emitting and the receiving store.
                        BlockInstructions instructionsLien = mvtlien.Write(e.ContexteDeSauvegarde);
                        string[] idtable = new string[] { ((long)lien.MvtMagasinE["no_magasin"]).ToString(), ((long)lien.MvtMagasinR["no_magasin"]).ToString() };
                        foreach (RepMetier.BlockInstructions.InformationBlock block in instructionsLien)
                            e.NoReturns.Add(e.ContexteMetier.SendToReplicateur(block.GetInstuctions(), RepPriorities, JobTypes, idtable));
                    }
                }

                // Pour les tiroirs on doit reprendre les mouvements magasins des mouvements d'entete pour les lier
                lock (_LienMvt)
                {
                    foreach (MagicField mvtmagasinLie in _LienMvt.Values)
                    {
                        // Dans tous les cas on a le numero de magasin et le type d'enete
                        TypeRealMvt typerealmvt = TypeRealMvt.Aucune;
                        long no_magasinlien = 0;
                        // A Tag, when present, is an object array holding the linked store number
                        // and the movement type. Otherwise both are read from mvtmagasin using
                        // Value as the movement number. When Value does not parse, they stay 0 and
                        // Aucune.
                        if (mvtmagasinLie.Tag != null)
                        {
                            no_magasinlien = Convert.ToInt64(((object[])mvtmagasinLie.Tag)[0]);
                            typerealmvt = (TypeRealMvt)((object[])mvtmagasinLie.Tag)[1];
                        }
                        else
                        {
                            // Acces a la base
                            long no_mvtmagasin;
                            if (long.TryParse(Convert.ToString(mvtmagasinLie.Value), out no_mvtmagasin))
                            {
                                e.ContexteMetier.SQLReader(string.Format(@"SELECT no_magasin, typeent FROM mvtmagasin WHERE no_mvtmagasin = {0}", no_mvtmagasin), data =>
                                {
                                    no_magasinlien = data.DataReader.GetInt64(0);
                                    typerealmvt = (TypeRealMvt)data.DataReader.GetInt32(1);
                                });
                            }
                        }

                        // On passe en borrow pour retravailler les mouvements d'en cours qui viennent d'etre sauve
                        foreach (TClassTable mvtmagasin in (TClassTable)_MvtEnt.GetTables("mvtmagasin"))
                        {
                            // Every header of this document with the linked movement's type gets
                            // an insert linking the queued movement (ref) to that header (vers),
                            // replicated to that header's store.
                            if ((TypeRealMvt)mvtmagasin["typeent"] == typerealmvt)
                            {
                                Instructions inst = new Instructions();
                                MagicField field = mvtmagasin.GetMagicField("no_mvtmagasin");
                                inst.Add(new InstInsertLienMagic("mvtmagasinlien", new Field[] { new MagicField("no_mvtmagasinref", mvtmagasinLie.Value, mvtmagasinLie.GetMagicNumber()), new MagicField("no_mvtmagasinvers", field.Value, field.GetMagicNumber()) }));
                                e.NoReturns.Add(e.ContexteMetier.SendToReplicateur(inst, RepPriorities, JobTypes, new string[] { ((long)mvtmagasin["no_magasin"]).ToString() }));
                            }
                        }

                    }
                }
            };
            EvApresSauvegarde += (sender, e) =>
            {
                // Clearing after the save keeps the next save from sending the same links again.
                lock (_LienMvt)
                {
                    _LienMvt.Clear();
                }
            };
        }

        private void OrdreDeTypeDeTrie()
        {
            // Ranks run from 0 (Cde) to 13 (QteStockFinAttente) in the order added. Dictionary.Add
            // throws on a repeated key, so this must run only once per instance.
            int cpt = 0;
            _OrdreDeTypeDeTrie.Add(MvtTransfert.TypeLigneAffiche.Cde, cpt++);
            _OrdreDeTypeDeTrie.Add(MvtTransfert.TypeLigneAffiche.QciM, cpt++);
            _OrdreDeTypeDeTrie.Add(MvtTransfert.TypeLigneAffiche.Liv, cpt++);
            _OrdreDeTypeDeTrie.Add(MvtTransfert.TypeLigneAffiche.PerfVte, cpt++);
            _OrdreDeTypeDeTrie.Add(MvtTransfert.TypeLigneAffiche.Vte, cpt++);
            _OrdreDeTypeDeTrie.Add(MvtTransfert.TypeLigneAffiche.Stock, cpt++);

            _OrdreDeTypeDeTrie.Add(MvtTransfert.TypeLigneAffiche.QtTotalCdeTra, cpt++);
            _OrdreDeTypeDeTrie.Add(MvtTransfert.TypeLigneAffiche.QtCdeTra, cpt++);

            _OrdreDeTypeDeTrie.Add(MvtTransfert.TypeLigneAffiche.Demande, cpt++);
            _OrdreDeTypeDeTrie.Add(MvtTransfert.TypeLigneAffiche.DemandeMagUnique, cpt++);

            _OrdreDeTypeDeTrie.Add(MvtTransfert.TypeLigneAffiche.QtCdeTraRes, cpt++);
            _OrdreDeTypeDeTrie.Add(MvtTransfert.TypeLigneAffiche.QtTotalCdeTraRes, cpt++);

            _OrdreDeTypeDeTrie.Add(MvtTransfert.TypeLigneAffiche.StockFin, cpt++);
            _OrdreDeTypeDeTrie.Add(MvtTransfert.TypeLigneAffiche.QteStockFinAttente, cpt++);
        }

        /// <summary>
        /// Records the header's store and linked store in _HashMagasin, registers it through
        /// _AddExist, and caches its MagicNumber under the store/sens/linked-store key. The first
        /// header with a given key keeps it.
        /// </summary>
        private void CalculDicMagasinEnt(TClassTable mvtmagasin)
        {
            long no_magasin = (long)mvtmagasin["no_magasin"];
            if (!_HashMagasin.Contains(no_magasin))
            {
                _HashMagasin.Add(no_magasin);
            }

            object no_magasinlien = mvtmagasin["no_magasinlien"];
            if (no_magasinlien != null)
            {
                if (!_HashMagasin.Contains((long)no_magasinlien))
                {
                    _HashMagasin.Add((long)no_magasinlien);
                }
            }
            _AddExist(mvtmagasin);
            string cle = _CleMag(no_magasin, (int)mvtmagasin["sens"], mvtmagasin["no_magasinlien"]);
            if (!_DicMvtMagasin.ContainsKey(cle))
            {
                _DicMvtMagasin.Add(cle, mvtmagasin.MagicNumber);
            }
        }

        /// <summary>
        /// Clears the store, link, pair and key caches and the sub type and rounding so nothing
        /// from a previous document leaks in, then creates the new entry with the default
        /// collection from local settings.
        /// </summary>
        protected override TClassTable[] NewClass(TClassTable Parent, ContexteCMetier ContexteCMetier)
        {
            _InitMagasin(true);
            _LienMvt.Clear();
            _DicMagasinLien.Clear();
            _DicMvtMagasin.Clear();
            _DicMagasinExist.Clear();

            _SousType = TypeUniversalMvt.Aucun;
            _Arrondi = TypeParametre.Arrondi.Empty();
            _MvtEnt = new TClassTable(Parent, new Ref_MvtEnt(_ParamsValues.LocalComportement.NoCollectionDefaut), ContexteCMetier);
            return new TClassTable[] { _MvtEnt };
        }

        /// <summary>
        /// Renvoi la liste des erreurs de controles à corriger pour la sauvegarde pour le mouvement en cours
        /// </summary>
        /// 1 : Un des magasins n'est pas autorisé au niveau des émissions
        /// 2 : Un des magasins n'est pas autorisé au niveau des réceptions
        /// 3 : Un des magasins n'est pas autorisé au niveau des réceptions
        /// 4 : un client doit être défini pour ce type de bon
        /// 5 : La collection n'est pas definie
        /// 6 : les dates ne sont pas correctes 
        /// 7 : Aucune commande de sélection pour une réception de commande fournisseur par éclatement de transfert
        /// 8 : Le magasin de réception n'est pas défini pour une réception de commande fournisseur par éclatement de transfert
        /// 9 : La réception sur commande par transfert a plus d'un fournisseur
        /// 10 : Vous n'avez pas le droit d'utiliser les tarifications
        /// 11 : Les magasins sont itdentiques
        [ErreurAttribut(@"1 : Un des magasins n'est pas autorisé au niveau des émissions
                          2 : Un des magasins n'est pas autorisé au niveau des réceptions
                         3 : Un des magasins n'est pas autorisé au niveau des réceptions
                         4 : un client doit être défini pour ce type de bon
                         5 : La collection n'est pas definie
                         6 : les dates ne sont pas correctes 
                         7 : Aucune commande de sélection pour une réception de commande fournisseur par éclatement de transfert
                         8 : Le magasin de réception n'est pas défini pour une réception de commande fournisseur par éclatement de transfert
                         9 : La réception sur commande par transfert a plus d'un fournisseur
                         10 : Vous n'avez pas le droit d'utiliser les tarifications
                         11 : Les magasins sont itdentiques")]
        public override List<int> ListCheckData(RepGestionBase.ContexteMetier ContexteMetier)
        {
            // A movement with no configuration type is never blocked.
            if (GetMvtEntTypeEntConfiguration() == TypeRealMvt.Aucune)
            {
                return new List<int>();
            }

            List<int> listErreur = new List<int>();
            bool erreurEmise = false;
            bool erreurRecu = false;

            TypeRealMvt typerealmvt;
            foreach (TClassTable mvtmagasin in (TClassTable)_MvtEnt.GetTables("mvtmagasin"))
            {
                typerealmvt = GetMvtMagasinsTypeEnt(mvtmagasin.MagicNumber);

                switch (typerealmvt)
                {
                    case TypeRealMvt.CommandeInterne:
                    case TypeRealMvt.Devis:
                    case TypeRealMvt.CommmandeClient:
                    case TypeRealMvt.VenteClient:
                        // Error 1 needs a new header, store control on, a store outside
                        // _HashMagEmis and a detail whose qt_cde is not 0; a null qt_cde also
                        // counts, since null != 0 is true for int?.
                        if ((!_HashMagEmis.Contains((long)mvtmagasin["no_magasin"])) && mvtmagasin.IsCreation && ControlMagasin)
                        {
                            foreach (TClassTable mvtlig in (TClassTable)mvtmagasin.GetTables("mvtlig"))
                            {
                                foreach (TClassTable mvtdet in (TClassTable)mvtlig.GetTables("mvtdet"))
                                {
                                    if ((int?)mvtdet["qt_cde"] != 0)
                                    {
                                        erreurEmise = true;
                                        break;
                                    }
                                }
                            }
                        }
                        break;
                    case TypeRealMvt.ReceptionStock:
                        if ((!_HashMagRecept.Contains((long)mvtmagasin["no_magasin"])) && mvtmagasin.IsCreation && ControlMagasin)
                        {
                            foreach (TClassTable mvtlig in (TClassTable)mvtmagasin.GetTables("mvtlig"))
                            {
                                foreach (TClassTable mvtdet in (TClassTable)mvtlig.GetTables("mvtdet"))
                                {
                                    if ((int?)mvtdet["qt_cde"] != 0)
                                    {
                                        erreurRecu = true;
                                        break;
                                    }
                                }
                            }
                        }

                        // Pas deux fois le meme magasin au niveau des receptions et emissions
                        if ((long)mvtmagasin["no_magasin"] == (long)mvtmagasin["no_magasinlien"])
                        {
                            listErreur.Add(11);
                        }

                        break;
                    case TypeRealMvt.EmissionStock:
                        if ((!_HashMagEmis.Contains((long)mvtmagasin["no_magasin"])) && mvtmagasin.IsCreation && ControlMagasin)
                        {
                            // Apart from the condition being tested twice, this is the same
                            // emission check as for the other sending types.
                            if ((!_HashMagEmis.Contains((long)mvtmagasin["no_magasin"])) && mvtmagasin.IsCreation && ControlMagasin)
                            {
                                foreach (TClassTable mvtlig in (TClassTable)mvtmagasin.GetTables("mvtlig"))
                                {
                                    foreach (TClassTable mvtdet in (TClassTable)mvtlig.GetTables("mvtdet"))
                                    {
                                        if ((int?)mvtdet["qt_cde"] != 0)
                                        {
                                            erreurEmise = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        // Pas deux fois le meme magasin au niveau des receptions et emissions
                        if ((long)mvtmagasin["no_magasin"] == (long)mvtmagasin["no_magasinlien"])
                        {
                            listErreur.Add(11);
                        }
                        break;
                }

                // For a reception of supplier orders by transfer, 7 (no order selected) and 8 (no
                // reception store) are each added at most once, thanks to IndexOf.
                if (IsRecCdeParTra(mvtmagasin.MagicNumber))
                {
                    if (GetNoCdes().Count == 0 && listErreur.IndexOf(7) < 0)
                    {
                        listErreur.Add(7);
                    }

                    if (GetMagasinReception().HasValue == false && listErreur.IndexOf(8) < 0)
                    {
                        listErreur.Add(8);
                    }
                }
            }

            // The same checks run at entry level. When a reception store is set, the supplier must
            // also be set, or error 9 is added.
            if (IsRecCdeParTra(null))
            {
                if (GetNoCdes().Count == 0 && listErreur.IndexOf(7) < 0)
                {
                    listErreur.Add(7);
                }

                if (GetMagasinReception().HasValue == false && listErreur.IndexOf(8) < 0)
                {
                    listErreur.Add(8);
                }
                else
                {
                    if (!GetMvtEntNoFournisseur().HasValue)
                    {
                        listErreur.Add(9);
                    }
                }
            }

            if (_HashMagasin.Count == 0)
            {
                listErreur.Add(3);
            }

            if (erreurEmise)
            {
                listErreur.Add(1);
            }
            if (erreurRecu)
            {
                listErreur.Add(2);
            }

            // Only quote, client order and client sale require a member (error 4); the other types
            // add nothing here.
            typerealmvt = GetMvtEntTypeEntConfiguration();

            switch (typerealmvt)
            {
                case TypeRealMvt.Devis:
                case TypeRealMvt.CommmandeClient:
                case TypeRealMvt.VenteClient:
                    if (_MvtEnt["no_membre"] == null)
                    {
                        listErreur.Add(4);
                    }
                    break;
                case TypeRealMvt.CommandeInterne:
                    break;
                case TypeRealMvt.EmissionStock:
                    break;
                case TypeRealMvt.ReceptionStock:
                    break;
                default:
                    break;
            }

            // Equals(0L) only matches a boxed long zero, so a collection stored as another numeric
            // type is not seen as 0.
            if (_MvtEnt["no_collection"] == null || _MvtEnt["no_collection"].Equals(0L))
            {
                listErreur.Add(5);
            }

            if (GetMvtEntDateValeur() < new DateTime(1900, 1, 1))
            {
                listErreur.Add(6);
            }

            // A cession pricing policy of Aucun raises error 10.
            if (GetMvtEntPolitiquePrixCession() == PolitiqueDePrixDeCession.Aucun)
            {
                listErreur.Add(10);
            }

            // Codes appear in the order the checks ran, not in numeric order.
            return listErreur;
        }

        public bool IsCreationMvtEnt()
        {
            // True while the entry has no number, that is, before its first save.
            return _MvtEnt["no_mvtent"] == null;
        }

        public void AddLien(List<long> No_MvtMagasins)
        {
            if (No_MvtMagasins != null)
            {
                List<MagicField> list = new List<MagicField>();
                foreach (long no_mvtmagasin in No_MvtMagasins)
                {
                    // Each number is wrapped as a no_mvtmagasin field with no Tag, so its store
                    // and type are read from the database before commit.
                    list.Add(new MagicField("no_mvtmagasin", no_mvtmagasin));
                }
                AddLien(list);
            }
        }

        public void AddLien(List<MagicField> No_MvtMagasins)
        {
            if (No_MvtMagasins != null)
            {
                foreach (MagicField no_mvtmagasin in No_MvtMagasins)
                {
                    string key = "";

                    // A field with a value is keyed by that value; one without is keyed by its
                    // MagicID. A repeated key is ignored, so the first field queued wins.
                    if (no_mvtmagasin.Value != "")
                    {
                        key = string.Format("no-{0}", no_mvtmagasin.Value);
                    }
                    else
                    {
                        key = string.Format("ma-{0}", no_mvtmagasin.MagicID);
                    }

                    if (!_LienMvt.ContainsKey(key))
                    {
                        _LienMvt.Add(key, no_mvtmagasin);
                    }
                }
            }
        }

        public PolitiqueDeSaisie GetMvtEntPolitiqueDeSaisie()
        {
            // A header set to Aucune falls back to the saisie policy from local settings.
            if ((PolitiqueDeSaisie)_MvtEnt["politiquedesaisie"] == PolitiqueDeSaisie.Aucune)
            {
                return (PolitiqueDeSaisie)_ParamsValues.LocalComportement.PolitiqueDeSaisie;
            }
            return (PolitiqueDeSaisie)_MvtEnt["politiquedesaisie"];
        }
    }
}
