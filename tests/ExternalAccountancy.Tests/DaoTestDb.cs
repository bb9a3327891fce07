using ExternalAccountancy.Dao.Common;
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Collections;
using System.Data;
using System.Linq;

namespace ExternalAccountancy.Tests;

/// <summary>
/// A database of the test company (DEMO, user EAC) with a writable transaction that Dispose rolls
/// back: what a test stores through Tran leaves no trace.
/// </summary>
public sealed class DaoTestDb : IDisposable
{
    private readonly Connection db = new Connection();
    public FbTransaction Tran { get; }

    public DaoTestDb(string connection = "company|DEMO")
    {
        Connection.CompanyName = "DEMO";
        Config.User = "EAC";
        Config.Password = "eac";
        db.Open(connection);
        Tran = db.BeginWritableTransaction();
    }

    public void Dispose()
    {
        Tran.Rollback();
        db.Close();
    }

    /// <summary>Runs SQL in Tran; the values bind to @P0, @P1, ...</summary>
    public void Sql(string sql, params object[] values) => Helpers.ExecuteSql(db, sql, Params(values));

    /// <summary>
    /// Runs SQL in a transaction of its own and commits it (set-up and clean-up around Dao calls
    /// that commit); returns the rows it selects.
    /// </summary>
    public static DataTable Commit(string sql, params object[] values)
    {
        var c = new Connection();
        c.Open("company|DEMO");
        var t = c.BeginWritableTransaction();
        try
        {
            DataTable rows = Helpers.ExecuteSqlDT(c, sql, Params(values));
            t.Commit();
            return rows;
        }
        finally
        {
            c.Close();
        }
    }

    public static int NewId() => 1000000 + Math.Abs(Guid.NewGuid().GetHashCode() % 1000000000);

    public static string NewName() => "T" + Guid.NewGuid().ToString("N").Substring(0, 12).ToUpper();

    public static string[] Column(DataTable dt, string name) => dt.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[name])).ToArray();

    private static SortedList Params(object[] values)
    {
        var sl = new SortedList();
        for (int i = 0; i < values.Length; i++)
            sl.Add("@P" + i, values[i]);
        return sl;
    }
}
