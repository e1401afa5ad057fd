// Stand-in for the outside library RepCommon (shared constants and SQL text helpers):
// the priorities and job kinds of the replicator, and the helpers that build SQL text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace RepCommon
{
    public static class Constantes
    {
        public enum RepPriorities { Normal, User, Serveur }
        public enum JobTypes { Replication, Synchronization, Ordonnanceur }
    }

    /// <summary>How a list column formats its text.</summary>
    public enum ColumnCasing { None, UpCase, AllInitiaux, NumeriqueCurrency, NumeriqueEntier }

    /// <summary>Transformation of a cell's data, handed to a column's style procedure.</summary>
    public interface IDonneeTransform
    {
    }

    public static class StringSQL
    {
        /// <summary>Numbers for an IN(...) list; "NULL" when there is none, so the list stays valid.</summary>
        public static string GenerationIN(IEnumerable<long> values)
        {
            string liste = string.Join(", ", values);
            return liste == "" ? "NULL" : liste;
        }

        /// <summary>Quoted texts for an IN(...) list.</summary>
        public static string GenerationINCote(List<string> values)
        {
            return values.Count == 0 ? "NULL" : string.Join(", ", values.Select(v => "'" + AddSlash(v) + "'"));
        }

        /// <summary>Escapes a text put between quotes in SQL.</summary>
        public static string AddSlash(string s)
        {
            return (s ?? "").Replace("'", "''");
        }

        public static string FormatSQLDateTime(DateTime d)
        {
            return d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}

// Namespaces MetierMvt.cs imports, nothing used from them.
namespace RepCommon.Interfaces.Global { class Vide { } }
// Imported by the model importer (IModeleNew), nothing used.
namespace RepCommon.Haccess { class Vide { } }
