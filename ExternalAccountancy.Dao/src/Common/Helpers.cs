using System;
using System.Collections;
using System.Data;
using FirebirdSql.Data.FirebirdClient;

namespace ExternalAccountancy.Dao.Common;

/// <summary>
/// Runs SQL on the connection and transaction that the caller has set on the Connection.
/// </summary>
public static class Helpers
{
    /// <summary>
    /// Parameters are keyed by their names in the SQL ("@NAME"); a null value is sent as NULL.
    /// </summary>
    public static void ExecuteSql(Connection c, string sql, SortedList prms = null)
    {
        using FbCommand cmd = CreateCommand(c, sql, prms);
        cmd.ExecuteNonQuery();
    }

    public static DataTable ExecuteSqlDT(Connection c, string sql, SortedList prms = null)
    {
        using FbCommand cmd = CreateCommand(c, sql, prms);
        using FbDataAdapter da = new FbDataAdapter(cmd);
        DataTable dt = new DataTable();
        da.Fill(dt);
        return dt;
    }

    /// <summary>
    /// The first row, or null when the query returns none.
    /// </summary>
    public static DataRow ExecuteSqlDr(Connection c, string sql, SortedList prms = null)
    {
        DataTable dt = ExecuteSqlDT(c, sql, prms);
        return dt.Rows.Count > 0 ? dt.Rows[0] : null;
    }

    public static byte[]? ExecuteSqlScalarBinary(Connection c, string sql)
    {
        using FbCommand cmd = CreateCommand(c, sql, null);
        object value = cmd.ExecuteScalar();
        return value == null || value == DBNull.Value ? null : (byte[])value;
    }

    private static FbCommand CreateCommand(Connection c, string sql, SortedList prms)
    {
        FbCommand cmd = new FbCommand(sql, c.SqlConn, c.SqlTran);
        if (prms != null)
        {
            foreach (DictionaryEntry p in prms)
            {
                object value = p.Value ?? DBNull.Value;
                if (!(value is DBNull || value is string || value is byte[] || value is DateTime || value is bool
                      || value is int || value is short || value is long || value is decimal || value is double
                      || value is float || value is char || value is Guid))
                {
                    throw new InvalidParameterTypeException(string.Format("Nieobsługiwany typ parametru {0}: {1}", p.Key, value.GetType()));
                }
                cmd.Parameters.AddWithValue((string)p.Key, value);
            }
        }
        return cmd;
    }
}
