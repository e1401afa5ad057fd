// Stand-in for the outside library RepMetier (business objects as an in-memory tree of rows).
// A RefTable names a table (key no_<table>), its child tables and the values of a new row; a child row holds
// its parent's key column. CMetier loads the tree by key, checks it (ListCheckData), and saves it: new, changed
// and deleted rows become instructions sent through ContexteMetier.SendToReplicateur, in one transaction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RepGestionBase;
using RepGestionBase.Replication;

namespace RepMetier
{
    /// <summary>Definition of a table of the tree.</summary>
    public abstract class RefTable
    {
        protected RefTable(string table, params RefTable[] enfants)
        {
            Table = table;
            Enfants = enfants;
        }

        public string Table { get; }
        public string Cle => "no_" + Table;
        public RefTable[] Enfants { get; }

        /// <summary>Values of a new row.</summary>
        public Dictionary<string, object> Defauts { get; } = new Dictionary<string, object>();
    }

    public class ContexteCMetier
    {
    }

    /// <summary>A row with its child tables; a TClassTables is one child table, enumerating its rows.</summary>
    public class TClassTable : IEnumerable<TClassTable>
    {
        private readonly Dictionary<string, object> _Valeurs = new Dictionary<string, object>();
        private readonly HashSet<string> _Modifies = new HashSet<string>();
        private readonly Dictionary<string, TClassTables> _Tables = new Dictionary<string, TClassTables>();
        private readonly Dictionary<string, KeyValuePair<TClassTable, string>> _Pointeurs = new Dictionary<string, KeyValuePair<TClassTable, string>>();
        protected readonly List<TClassTable> _Lignes;

        public TClassTable(RefTable tableRef, ContexteCMetier ctx) : this(null, tableRef, ctx) { }

        /// <summary>A new row, added to parent when given (a child table, or a row whose child table it joins).</summary>
        public TClassTable(TClassTable parent, RefTable tableRef, ContexteCMetier ctx)
        {
            Ref = tableRef;
            MagicNumber = new MagicNumber();
            MagicNumber.Affecte = cle => _Valeurs[Ref.Cle] = cle;
            if (tableRef != null)
            {
                foreach (KeyValuePair<string, object> kv in tableRef.Defauts)
                {
                    _Valeurs[kv.Key] = kv.Value;
                    _Modifies.Add(kv.Key);
                }
            }
            if (parent is TClassTables tables)
                tables.Ajouter(this);
            else if (parent != null)
                parent.GetTables(tableRef.Table).Ajouter(this);
        }

        internal TClassTable(RefTable tableRef, TClassTable parent, bool collection) : this(null, tableRef, null)
        {
            Parent = parent;
            _Lignes = new List<TClassTable>();
        }

        public RefTable Ref { get; }
        public TClassTable Parent { get; internal set; }
        public MagicNumber MagicNumber { get; }
        public bool IsCreation { get { object v; return Ref != null && (!_Valeurs.TryGetValue(Ref.Cle, out v) || v == null); } }
        public bool A_Supprimer { get; private set; }
        public bool IsModifie => _Modifies.Count > 0 || _Pointeurs.Count > 0;

        /// <summary>Value of a column; null for SQL NULL or an unknown column.</summary>
        public object this[string column]
        {
            get { object v; return _Valeurs.TryGetValue(column, out v) ? v : null; }
            set
            {
                if (!Equals(this[column], value) || !_Valeurs.ContainsKey(column))
                    _Modifies.Add(column);
                _Valeurs[column] = value;
            }
        }

        public IEnumerable<string> Colonnes => _Valeurs.Keys;

        /// <summary>The child table of that name, empty at first; null when the table has no such child.</summary>
        public TClassTables GetTables(string child)
        {
            TClassTables t;
            if (_Tables.TryGetValue(child, out t)) return t;
            RefTable r = Ref?.Enfants.FirstOrDefault(e => e.Table == child);
            if (r == null) return null;
            t = new TClassTables(r, this);
            _Tables.Add(child, t);
            return t;
        }

        public IEnumerator<TClassTable> GetEnumerator() => (_Lignes ?? new List<TClassTable>()).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Sort(IComparer<TClassTable> comparer) { _Lignes?.Sort(comparer); }

        /// <summary>Marks the row (and its children) to be deleted; a new row is then never written.</summary>
        public void Delete()
        {
            A_Supprimer = true;
            foreach (TClassTables t in _Tables.Values)
                foreach (TClassTable r in t)
                    r.Delete();
        }

        /// <summary>Takes back a deletion.</summary>
        public void Restore() { A_Supprimer = false; }

        /// <summary>The column takes the other row's column (its key, once saved) when this row is written.</summary>
        public void SetPointeurMemoire(TClassTable source, string column, string sourceColumn)
        {
            _Pointeurs[column] = new KeyValuePair<TClassTable, string>(source, sourceColumn);
        }

        /// <summary>Links this row to the source row for the values computed from it; the row keeps its own values here.</summary>
        public void SetPointeurMemoireAutoCalcul(TClassTable source, int n, string s)
        {
            LienAutoCalcul = source;
        }

        public TClassTable LienAutoCalcul { get; private set; }

        public MagicField GetMagicField(string column)
        {
            return new MagicField(column, this[column] ?? "", column == Ref.Cle ? MagicNumber : null);
        }

        /// <summary>The instructions of this row: insert when new, update when changed, delete when marked.</summary>
        public BlockInstructions Write(ContexteMetier ctx)
        {
            BlockInstructions block = new BlockInstructions();
            Instruction inst = null;
            if (A_Supprimer)
            {
                if (!IsCreation) inst = new InsDeleteMagic(Ref.Table, Convert.ToInt64(this[Ref.Cle]));
            }
            else if (IsCreation)
            {
                inst = new InsInsertMagic(Ref.Table, Champs(_Valeurs.Keys.Where(c => c != Ref.Cle)), MagicNumber);
            }
            else if (IsModifie)
            {
                inst = new InsUpdateMagic(Ref.Table, Champs(_Modifies), Convert.ToInt64(this[Ref.Cle]));
            }
            if (inst != null)
            {
                Instructions i = new Instructions();
                i.Add(inst);
                block.Add(new BlockInstructions.InformationBlock(i));
            }
            return block;
        }

        private Field[] Champs(IEnumerable<string> colonnes)
        {
            List<Field> champs = colonnes.Where(c => !_Pointeurs.ContainsKey(c)).Select(c => (Field)new Field(c, _Valeurs[c])).ToList();
            foreach (KeyValuePair<string, KeyValuePair<TClassTable, string>> p in _Pointeurs)
                champs.Add(new MagicField(p.Key, p.Value.Key[p.Value.Value] ?? "", p.Value.Value == p.Value.Key.Ref.Cle ? p.Value.Key.MagicNumber : null));
            TClassTable parentRow = Parent?.Parent;
            if (parentRow?.Ref != null && !_Pointeurs.ContainsKey(parentRow.Ref.Cle) && (IsCreation || _Modifies.Contains(parentRow.Ref.Cle)))
            {
                champs.RemoveAll(f => f.Name == parentRow.Ref.Cle);
                champs.Add(new MagicField(parentRow.Ref.Cle, parentRow[parentRow.Ref.Cle] ?? "", parentRow.MagicNumber));
            }
            return champs.ToArray();
        }

        /// <summary>Values as read from the base: nothing is pending.</summary>
        internal void Charger(Dictionary<string, object> valeurs)
        {
            _Valeurs.Clear();
            foreach (KeyValuePair<string, object> kv in valeurs) _Valeurs[kv.Key] = kv.Value;
            _Modifies.Clear();
            _Pointeurs.Clear();
            _Tables.Clear();
            A_Supprimer = false;
        }

        internal void Accepter()
        {
            _Modifies.Clear();
            _Pointeurs.Clear();
            foreach (TClassTables t in _Tables.Values)
            {
                t.RetirerSupprimes();
                foreach (TClassTable r in t) r.Accepter();
            }
        }
    }

    public class TClassTables : TClassTable
    {
        internal TClassTables(RefTable tableRef, TClassTable parent) : base(tableRef, parent, true) { }

        internal void Ajouter(TClassTable ligne)
        {
            ligne.Parent = this;
            _Lignes.Add(ligne);
        }

        internal void RetirerSupprimes() { _Lignes.RemoveAll(l => l.A_Supprimer); }

        public int Count => _Lignes.Count;
    }

    public class BlockInstructions : IEnumerable<BlockInstructions.InformationBlock>
    {
        private readonly List<InformationBlock> _Blocks = new List<InformationBlock>();
        public void Add(InformationBlock b) { _Blocks.Add(b); }
        public IEnumerator<InformationBlock> GetEnumerator() => _Blocks.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public class InformationBlock
        {
            private readonly Instructions _Instructions;
            public InformationBlock(Instructions i) { _Instructions = i; }
            public Instructions GetInstuctions() => _Instructions;
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ErreurAttribut : Attribute
    {
        public ErreurAttribut(string text) { Text = text; }
        public string Text { get; }
    }

    public class SauvegardeEventArgs : EventArgs
    {
        public ContexteMetier ContexteMetier { get; internal set; }
        public ContexteMetier ContexteDeSauvegarde => ContexteMetier;
        public List<long> NoReturns { get; } = new List<long>();
    }

    public delegate void SauvegardeEventHandler(object sender, SauvegardeEventArgs e);

    public class ErreurEventArgs : EventArgs
    {
        public ErreurEventArgs(int erreur) { Erreur = erreur; }
        public int Erreur { get; }
    }

    public delegate void ErreurEventHandler(object sender, ErreurEventArgs e);

    /// <summary>A business object: a tree of rows under one root table.</summary>
    public abstract class CMetier
    {
        protected CMetier(bool b) { }

        protected internal ContexteCMetier _ContexteCMetier = new ContexteCMetier();
        protected TClassTables _Racine;

        public bool TransactionClient { get; set; }
        public bool ErreurStop { get; set; }
        public RepCommon.Constantes.RepPriorities RepPriorities { get; set; } = RepCommon.Constantes.RepPriorities.Normal;
        public RepCommon.Constantes.JobTypes JobTypes { get; set; } = RepCommon.Constantes.JobTypes.Replication;

        public event EventHandler EvApresLoad;
        public event SauvegardeEventHandler EvAvantSauvegarde;
        public event SauvegardeEventHandler EvApresSauvegardeAvantCommit;
        public event SauvegardeEventHandler EvApresSauvegarde;

        /// <summary>A new tree: the rows NewClass gives under a fresh root.</summary>
        public void NewMetier()
        {
            TClassTable[] lignes = NewClass(null, _ContexteCMetier);
            _Racine = new TClassTables(lignes.Length > 0 ? lignes[0].Ref : null, null);
            foreach (TClassTable l in lignes)
                if (l.Parent == null) _Racine.Ajouter(l);
        }

        protected virtual TClassTable[] NewClass(TClassTable parent, ContexteCMetier ctx) => new TClassTable[0];

        public bool IsCreation() => _Racine.All(r => r.IsCreation);

        /// <summary>Reads the root row of that key into the first root row, then its child tables; raises EvApresLoad. False when not found.</summary>
        public bool Load(ContexteMetier ctx, long cle)
        {
            TClassTable racine = _Racine.First();
            List<Dictionary<string, object>> lignes = LireLignes(ctx, racine.Ref, racine.Ref.Cle, cle);
            if (lignes.Count == 0) return false;
            racine.Charger(lignes[0]);
            ChargerEnfants(ctx, racine);
            EvApresLoad?.Invoke(this, EventArgs.Empty);
            return true;
        }

        private static void ChargerEnfants(ContexteMetier ctx, TClassTable ligne)
        {
            foreach (RefTable r in ligne.Ref.Enfants)
            {
                TClassTables t = ligne.GetTables(r.Table);
                foreach (Dictionary<string, object> v in LireLignes(ctx, r, ligne.Ref.Cle, Convert.ToInt64(ligne[ligne.Ref.Cle])))
                {
                    TClassTable enfant = new TClassTable(t, r, null);
                    enfant.Charger(v);
                    ChargerEnfants(ctx, enfant);
                }
            }
        }

        private static List<Dictionary<string, object>> LireLignes(ContexteMetier ctx, RefTable r, string colonne, long valeur)
        {
            List<Dictionary<string, object>> lignes = new List<Dictionary<string, object>>();
            ctx.SQLReader(string.Format("SELECT * FROM {0} WHERE {1} = {2} ORDER BY {3}", r.Table, colonne, valeur, r.Cle), data =>
            {
                Dictionary<string, object> v = new Dictionary<string, object>();
                for (int i = 0; i < data.DataReader.FieldCount; i++)
                    v[data.DataReader.GetName(i)] = data.DataReader.IsDBNull(i) ? null : data.DataReader.GetValue(i);
                lignes.Add(v);
            });
            return lignes;
        }

        /// <summary>The error codes that stop a save; none by default.</summary>
        public virtual List<int> ListCheckData(ContexteMetier ctx) => new List<int>();

        /// <summary>Raises onError once per error code of ListCheckData; true when there is none.</summary>
        public bool CheckData(ContexteMetier ctx, ErreurEventHandler onError)
        {
            List<int> erreurs = ListCheckData(ctx);
            foreach (int e in erreurs)
                onError?.Invoke(this, new ErreurEventArgs(e));
            return erreurs.Count == 0;
        }

        /// <summary>
        /// Writes the tree: EvAvantSauvegarde, the rows (parents first, deletions children first), EvApresSauvegardeAvantCommit,
        /// the commit, EvApresSauvegarde. Inside a transaction the caller opened, the caller commits.
        /// </summary>
        public void Sauvegarde(ContexteMetier ctx, bool b)
        {
            bool propre = !ctx.EnTransaction;
            ctx.Transaction(true);
            try
            {
                SauvegardeEventArgs e = new SauvegardeEventArgs { ContexteMetier = ctx };
                EvAvantSauvegarde?.Invoke(this, e);
                foreach (TClassTable r in _Racine) Ecrire(ctx, r, e);
                EvApresSauvegardeAvantCommit?.Invoke(this, e);
                if (propre) ctx.Commit();
                _Racine.RetirerSupprimes();
                foreach (TClassTable r in _Racine) r.Accepter();
                EvApresSauvegarde?.Invoke(this, e);
            }
            catch
            {
                if (propre) ctx.RollBack();
                throw;
            }
        }

        private void Ecrire(ContexteMetier ctx, TClassTable ligne, SauvegardeEventArgs e)
        {
            if (ligne.A_Supprimer)
            {
                foreach (RefTable r in ligne.Ref.Enfants)
                    foreach (TClassTable enfant in ligne.GetTables(r.Table)) Ecrire(ctx, enfant, e);
            }
            foreach (BlockInstructions.InformationBlock block in ligne.Write(ctx))
                e.NoReturns.Add(ctx.SendToReplicateur(block.GetInstuctions(), RepPriorities, JobTypes));
            if (!ligne.A_Supprimer)
            {
                foreach (RefTable r in ligne.Ref.Enfants)
                    foreach (TClassTable enfant in ligne.GetTables(r.Table)) Ecrire(ctx, enfant, e);
            }
        }
    }
}

namespace RepMetier.Metier
{
    /// <summary>Imported by `using static`; nothing is used through it.</summary>
    public static class FactureMvt
    {
    }
}

// Namespaces MetierMvt.cs imports, nothing used from them.
namespace RepMetier.Interfaces.Furio { class Vide { } }
namespace RepMetier.Metier.Collections.Caches { class Vide { } }
namespace RepMetier.Statistiques { class Vide { } }
namespace RepMetier.Tarifs { class Vide { } }
