using System.Collections.Generic;
using System.Linq;
using Npgsql;
using RepGestionBase;

// The tests share one base and the signed-in user's settings: one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Test data straight through Npgsql: the rows of every statement (values as parameters @p0…), NULL as null.</summary>
static class Bd
{
    public static List<object[]> Lignes(string sql, params object[] p)
    {
        List<object[]> lignes = new List<object[]>();
        using (NpgsqlConnection cn = new NpgsqlConnection(ContexteMetier.ChaineDeConnexion))
        using (NpgsqlCommand cmd = new NpgsqlCommand(sql, cn))
        {
            cn.Open();
            for (int i = 0; i < p.Length; i++)
                cmd.Parameters.AddWithValue("p" + i, p[i] ?? System.DBNull.Value);
            using (NpgsqlDataReader r = cmd.ExecuteReader())
                do
                    while (r.Read())
                    {
                        object[] v = new object[r.FieldCount];
                        r.GetValues(v);
                        lignes.Add(v.Select(x => x is System.DBNull ? null : x).ToArray());
                    }
                while (r.NextResult());
        }
        return lignes;
    }

    /// <summary>The first column of the first row, or null.</summary>
    public static object Valeur(string sql, params object[] p) => Lignes(sql, p).Select(l => l[0]).FirstOrDefault();
}
