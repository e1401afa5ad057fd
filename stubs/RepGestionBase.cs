// Stand-in for the outside library RepGestionBase (the data access layer and the replicator's client).
// ContexteMetier is one open Npgsql connection on ENTERPRISE_DB. The real replicator is a server that copies
// instructions to the central base and to each store's base; here SendToReplicateur applies each instruction
// once to this base (in the open transaction, if any) and only records the target stores.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Npgsql;
using NpgsqlTypes;
using RepCommon;
using RepGestionBase.Replication;
using RepGestionSQL;
using TemplateObjet.ParamsControl;

namespace RepGestionBase
{
    public class ContexteMetier : IDisposable
    {
        public static string ChaineDeConnexion =>
            Environment.GetEnvironmentVariable("ENTERPRISE_DB") ?? "Host=localhost;Database=enterprise;Username=postgres;Password=postgres";

        private readonly NpgsqlConnection _Connexion;
        private TransactionMetier _Transaction;
        private static long _NoJob;

        public ContexteMetier()
        {
            _Connexion = new NpgsqlConnection(ChaineDeConnexion);
            _Connexion.Open();
            UserParams = new ParamsValues(this);
        }

        public IParamsValues UserParams { get; set; }
        public Journal Logs { get; } = new Journal();

        /// <summary>Number of the current store (user setting RepNoMagasin).</summary>
        public string RepNoMagasin => UserParams.GetString("RepNoMagasin") == "" ? "0" : UserParams.GetString("RepNoMagasin");

        /// <summary>Target stores of each instruction block sent, as the replicator would route them.</summary>
        public List<string[]> Envois { get; } = new List<string[]>();

        internal NpgsqlCommand Commande(string sql)
        {
            return new NpgsqlCommand(sql, _Connexion, _Transaction?.Transaction);
        }

        /// <summary>Calls row once per result row, the values taken as parameters @p0, @p1…. The rows are read first, so row may query again.</summary>
        public void SQLReader(string sql, Action<SQLReaderResult> row, params object[] valeurs)
        {
            NpgsqlCommand cmd = Commande(sql);
            for (int i = 0; i < valeurs.Length; i++)
                cmd.Parameters.AddWithValue("p" + i, valeurs[i] ?? DBNull.Value);
            foreach (SQLReaderResult r in Lire(cmd))
                row(r);
        }

        /// <summary>First column of the first row, or null.</summary>
        public object SQLReader(string sql)
        {
            object v = null;
            foreach (SQLReaderResult r in Lire(Commande(sql)))
            {
                v = r.DataReader.GetValue(0);
                break;
            }
            if (v is DBNull) return null;
            if (v is int || v is short) return Convert.ToInt64(v);
            return v;
        }

        public List<T> SqlList<T>(string sql)
        {
            List<T> liste = new List<T>();
            SQLReader(sql, data => liste.Add((T)Convert.ChangeType(data.DataReader.GetValue(0), typeof(T), CultureInfo.InvariantCulture)));
            return liste;
        }

        internal static List<SQLReaderResult> Lire(NpgsqlCommand cmd)
        {
            List<SQLReaderResult> lignes = new List<SQLReaderResult>();
            using (cmd)
            using (NpgsqlDataReader r = cmd.ExecuteReader())
            {
                string[] noms = Enumerable.Range(0, r.FieldCount).Select(r.GetName).ToArray();
                while (r.Read())
                {
                    object[] valeurs = new object[r.FieldCount];
                    for (int i = 0; i < r.FieldCount; i++)
                        valeurs[i] = r.IsDBNull(i) ? null : r.GetValue(i);
                    lignes.Add(new SQLReaderResult(noms, valeurs));
                }
            }
            return lignes;
        }

        /// <summary>Runs a statement whose values are parameters @p0, @p1…; returns the first column of the first row, if any.</summary>
        internal object Executer(string sql, IList<object> valeurs)
        {
            using (NpgsqlCommand cmd = Commande(sql))
            {
                for (int i = 0; i < valeurs.Count; i++)
                {
                    object v = valeurs[i] is Enum ? Convert.ToInt32(valeurs[i]) : valeurs[i];
                    NpgsqlParameter p = new NpgsqlParameter("p" + i, v ?? DBNull.Value);
                    if (v == null || v is string)
                        p.NpgsqlDbType = NpgsqlDbType.Unknown;
                    cmd.Parameters.Add(p);
                }
                object res = cmd.ExecuteScalar();
                return res is DBNull ? null : res;
            }
        }

        /// <summary>The open transaction, opened first when there is none.</summary>
        public TransactionMetier Transaction(bool b)
        {
            if (_Transaction == null)
                _Transaction = new TransactionMetier(_Connexion.BeginTransaction());
            return _Transaction;
        }

        public bool EnTransaction => _Transaction != null;

        public void Commit()
        {
            TransactionMetier t = _Transaction;
            if (t == null) return;
            _Transaction = null;
            t.Transaction.Commit();
            t.Cloture(this);
        }

        public void RollBack()
        {
            TransactionMetier t = _Transaction;
            if (t == null) return;
            _Transaction = null;
            t.Transaction.Rollback();
        }

        public long SendToReplicateur(Instruction inst, Constantes.RepPriorities prio, Constantes.JobTypes job, string[] ids = null, bool b = false)
        {
            inst.Appliquer(this);
            Envois.Add(ids ?? new string[0]);
            return ++_NoJob;
        }

        /// <summary>The same, the first number being the size of the blocks the replicator would cut.</summary>
        public long SendToReplicateur(int n, Instruction inst, Constantes.RepPriorities prio, Constantes.JobTypes job, string[] ids, bool b)
        {
            return SendToReplicateur(inst, prio, job, ids, b);
        }

        public void Dispose()
        {
            RollBack();
            _Connexion.Dispose();
        }

        public class ContextEventCommitArgs : EventArgs
        {
        }

        public delegate void ContextEventCommitHandler(object sender, ContextEventCommitArgs e);

        public class TransactionMetier
        {
            internal readonly NpgsqlTransaction Transaction;
            internal TransactionMetier(NpgsqlTransaction t) { Transaction = t; }

            /// <summary>Raised after the commit.</summary>
            public event ContextEventCommitHandler EvCloture;

            internal void Cloture(ContexteMetier ctx) { EvCloture?.Invoke(ctx, new ContextEventCommitArgs()); }
        }

        /// <summary>The log of the business objects: written to the console, the lines kept.</summary>
        public class Journal
        {
            public List<string> Lignes { get; } = new List<string>();
            public void Info(string s, params object[] args) { Ecrire("INFO", s, args); }
            public void Warning(string s, params object[] args) { Ecrire("WARNING", s, args); }

            private void Ecrire(string niveau, string s, object[] args)
            {
                string ligne = args.Length == 0 ? s : string.Format(s, args);
                Lignes.Add(ligne);
                Console.WriteLine(niveau + ": " + ligne);
            }
        }
    }
}

namespace RepGestionBase.Replication
{
    /// <summary>Identity of a row before it is saved; it takes the row's key when its insert is applied.</summary>
    public class MagicNumber
    {
        private static int _Compteur;
        public int Id { get; } = ++_Compteur;
        public long? Cle { get; internal set; }
        internal Action<long> Affecte;
        internal void Affecter(long cle) { Cle = cle; Affecte?.Invoke(cle); }
    }

    public class Field
    {
        public Field(string name, object value) { Name = name; Value = value; }
        public string Name { get; }
        public object Value { get; }
        /// <summary>The value written: what the field names, resolved at the time the instruction is applied.</summary>
        internal virtual object Valeur => Value;
    }

    /// <summary>A field that may name a row not saved yet; it resolves to that row's key when applied.</summary>
    public class MagicField : Field
    {
        private readonly MagicNumber _Magic;
        public MagicField(string column, object value) : base(column, value) { }
        public MagicField(string column, object value, MagicNumber magic) : base(column, value) { _Magic = magic; }
        public object Tag { get; set; }
        public int MagicID => _Magic?.Id ?? 0;
        public MagicNumber GetMagicNumber() => _Magic;
        internal override object Valeur => (Value == null || "".Equals(Value)) && _Magic?.Cle != null ? _Magic.Cle : Value;
    }

    public abstract class Instruction
    {
        internal abstract void Appliquer(ContexteMetier ctx);
    }

    public class Instructions : Instruction
    {
        private readonly List<Instruction> _Liste = new List<Instruction>();
        public void Add(Instruction inst) { if (inst != null) _Liste.Add(inst); }
        public int Count => _Liste.Count;
        internal override void Appliquer(ContexteMetier ctx) { foreach (Instruction i in _Liste) i.Appliquer(ctx); }
    }

    /// <summary>Inserts a row; the key column is no_&lt;table&gt;, and the row's MagicNumber takes the new key.</summary>
    public class InsInsertMagic : Instruction
    {
        protected readonly string _Table;
        protected readonly Field[] _Fields;
        private readonly MagicNumber _Magic;

        public InsInsertMagic(string table, Field[] fields, MagicNumber magic = null) { _Table = table; _Fields = fields; _Magic = magic; }

        internal override void Appliquer(ContexteMetier ctx)
        {
            string cols = string.Join(", ", _Fields.Select(f => f.Name));
            string vals = string.Join(", ", _Fields.Select((f, i) => "@p" + i));
            string sql = _Fields.Length == 0
                ? string.Format("INSERT INTO {0} DEFAULT VALUES RETURNING no_{0}", _Table)
                : string.Format("INSERT INTO {0} ({1}) VALUES ({2}) RETURNING no_{0}", _Table, cols, vals);
            object cle = ctx.Executer(sql, _Fields.Select(f => f.Valeur).ToList());
            _Magic?.Affecter(Convert.ToInt64(cle));
        }
    }

    /// <summary>Inserts a link row between two rows, each named by a MagicField.</summary>
    public class InstInsertLienMagic : InsInsertMagic
    {
        public InstInsertLienMagic(string table, Field[] fields) : base(table, fields) { }
    }

    /// <summary>Updates the row no_&lt;table&gt; = key.</summary>
    public class InsUpdateMagic : Instruction
    {
        private readonly string _Table;
        private readonly Field[] _Fields;
        private readonly MagicNumber _Magic;
        private readonly long? _Cle;

        public InsUpdateMagic(string table, Field[] values, long key) { _Table = table; _Fields = values; _Cle = key; }
        public InsUpdateMagic(string table, Field[] values, MagicNumber magic) { _Table = table; _Fields = values; _Magic = magic; }

        internal override void Appliquer(ContexteMetier ctx)
        {
            if (_Fields.Length == 0) return;
            string set = string.Join(", ", _Fields.Select((f, i) => f.Name + " = @p" + i));
            List<object> valeurs = _Fields.Select(f => f.Valeur).ToList();
            valeurs.Add(_Cle ?? _Magic.Cle);
            ctx.Executer(string.Format("UPDATE {0} SET {1} WHERE no_{0} = @p{2}", _Table, set, _Fields.Length), valeurs);
        }
    }

    /// <summary>Deletes the row no_&lt;table&gt; = key.</summary>
    public class InsDeleteMagic : Instruction
    {
        private readonly string _Table;
        private readonly long _Cle;

        public InsDeleteMagic(string table, long key) { _Table = table; _Cle = key; }

        internal override void Appliquer(ContexteMetier ctx)
        {
            ctx.Executer(string.Format("DELETE FROM {0} WHERE no_{0} = @p0", _Table), new object[] { _Cle });
        }
    }
}

// Namespaces MetierMvt.cs imports, nothing used from them.
namespace RepGestionBase.DataManager { class Vide { } }
namespace RepGestionBase.Metadata { class Vide { } }
namespace RepGestionBase.Tokens { class Vide { } }
namespace RepGestionBase.Views.Internal { class Vide { } }
// Imported by the model importer (IModeleNew), nothing used.
namespace RepGestionBase.Replication.Client { class Vide { } }
