// Stand-in for the outside library RepGestionSQL (query results): SQLReaderResult hands one row to
// a reader callback through a lenient DataReader (text for any value, numbers converted, 0/"" for NULL).
// SQLDirectReader is the reader of a record's loading step: the contexts opened on it are closed with it.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace RepGestionSQL
{
    public class SQLReaderResult
    {
        public SQLReaderResult(string[] noms, object[] valeurs)
        {
            DataReader = new LecteurSouple(noms, valeurs);
        }

        public LecteurSouple DataReader { get; }
    }

    /// <summary>One buffered row, read leniently as the program's code expects.</summary>
    public class LecteurSouple
    {
        private readonly string[] _Noms;
        private readonly object[] _Valeurs;

        public LecteurSouple(string[] noms, object[] valeurs)
        {
            _Noms = noms;
            _Valeurs = valeurs;
        }

        public int FieldCount => _Valeurs.Length;
        public string GetName(int i) => _Noms[i];
        public bool IsDBNull(int i) => _Valeurs[i] == null;
        public object GetValue(int i) => _Valeurs[i] ?? DBNull.Value;

        public string GetString(int i)
        {
            object v = _Valeurs[i];
            if (v == null) return "";
            if (v is DateTime d) return d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        public long GetInt64(int i) => _Valeurs[i] == null || "".Equals(_Valeurs[i]) ? 0 : Convert.ToInt64(_Valeurs[i], CultureInfo.InvariantCulture);
        public int GetInt32(int i) => _Valeurs[i] == null || "".Equals(_Valeurs[i]) ? 0 : Convert.ToInt32(_Valeurs[i], CultureInfo.InvariantCulture);
        public decimal GetDecimal(int i) => _Valeurs[i] == null || "".Equals(_Valeurs[i]) ? 0 : Convert.ToDecimal(_Valeurs[i], CultureInfo.InvariantCulture);
        public DateTime GetDateTime(int i) => _Valeurs[i] == null ? DateTime.MinValue : Convert.ToDateTime(_Valeurs[i], CultureInfo.InvariantCulture);

        public bool GetBoolean(int i)
        {
            object v = _Valeurs[i];
            if (v == null) return false;
            if (v is string s) return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
            return Convert.ToBoolean(v, CultureInfo.InvariantCulture);
        }
    }

    public class SQLDirectReader : IDisposable
    {
        private readonly List<IDisposable> _Contextes = new List<IDisposable>();

        internal void Attacher(IDisposable contexte) { _Contextes.Add(contexte); }

        public void Dispose()
        {
            foreach (IDisposable c in _Contextes) c.Dispose();
            _Contextes.Clear();
        }
    }
}

// Namespaces MetierMvt.cs imports, nothing used from them.
namespace RepGestionSQL.Charges { class Vide { } }
namespace RepGestionSQL.DataManager { class Vide { } }
// Imported by the model importer (IModeleNew), which aliases IColumn_IData; nothing used.
namespace RepGestionSQL.PresqlPartielle
{
    public interface IColumn_IData { }
}
