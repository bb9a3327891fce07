/*
 * Wraps one Firebird connection and at most one current transaction. The connection string is
 * taken by name from ExternalConfig when it is set, or from the application configuration
 * otherwise, and its DB_USER and DB_PASS placeholders are filled from Config. The parameterless
 * Open and each Begin method reuse the name stored by the last Open(string) call. Commit and
 * Rollback clear the stored transaction. GenDocNumber takes over a caller's transaction, locks and
 * advances a counter row in RS_GENERATORY, and builds a document number from that row's mask.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Configuration;
using FirebirdSql.Data.FirebirdClient;

namespace ExternalAccountancy.Dao.Common;

public class Connection : IDisposable
{
    /// <summary>
    /// Replaced, not closed, when SqlConn is set, as GenDocNumber does.
    /// </summary>
    private FbConnection sqlConn;
    /// <summary>
    /// Null until a Begin method runs, and set back to null after a commit or rollback.
    /// </summary>
    private FbTransaction sqlTran;
    private bool disposed;
    private string configurationName;
    
    /// <summary>
    /// When non-null, this takes priority over ConfigurationManager for every Connection instance.
    /// </summary>
    public static System.Configuration.Configuration? ExternalConfig { get; set; }
    public static string? CompanyName { get; set; }

    public Connection()
    {
        sqlConn = new FbConnection();
    }

    public void Open()
    {
        Open(configurationName);
    }

    public void Open(string configurationName)
    {
        this.configurationName = configurationName;
        // The name is stored even on this early return, but an already open connection keeps its
        // old connection string.
        if (sqlConn.State == ConnectionState.Open)
        {
            return;
        }

        string strConn = "";
        
        if (ExternalConfig != null)
        {
            strConn = ExternalConfig.ConnectionStrings.ConnectionStrings[configurationName].ConnectionString;
        }
        else
        {
            strConn = ConfigurationManager.ConnectionStrings[configurationName].ConnectionString;
        }
        
        strConn = strConn.Replace("DB_USER", Config.User);
        strConn = strConn.Replace("DB_PASS", Config.Password);
        sqlConn.ConnectionString = strConn;
        sqlConn.Open();
    }

    public void BeginTransaction()
    {
        Open(configurationName);
        FbTransactionOptions options = new FbTransactionOptions();
        options.TransactionBehavior = FbTransactionBehavior.Read;
        sqlTran = sqlConn.BeginTransaction(options);
    }

    public void BeginTransaction(FbTransactionOptions mode)
    {
        Open(configurationName);
        sqlTran = sqlConn.BeginTransaction(mode);
    }

    public FbTransaction BeginWritableTransaction()
    {
        Open(configurationName);
        sqlTran = sqlConn.BeginTransaction();
        return sqlTran;
    }

    public FbTransaction BeginLockTransaction()
    {
        Open(configurationName);
        FbTransactionOptions o = new FbTransactionOptions
        {
            TransactionBehavior = FbTransactionBehavior.ReadCommitted | FbTransactionBehavior.RecVersion | FbTransactionBehavior.NoWait
        };
        sqlTran = sqlConn.BeginTransaction(o);
        return sqlTran;
    }
    
    public FbTransaction BeginNoRecordVersionTransaction()
    {
        Open(configurationName);
        FbTransactionOptions o = new FbTransactionOptions
        {
            TransactionBehavior = FbTransactionBehavior.NoWait | FbTransactionBehavior.NoRecVersion
                                                               | FbTransactionBehavior.ReadCommitted
        };
        sqlTran = sqlConn.BeginTransaction(o);
        return sqlTran;
    }


    public void CommitTransaction()
    {
        // Throws NullReferenceException if no transaction is current.
        sqlTran.Commit();
        sqlTran = null;
    }

    public void RollbackTransaction()
    {
        sqlTran.Rollback();
        sqlTran = null;
    }

    public void Close()
    {
        if (sqlConn != null)
        {
            sqlConn.Close();
        }
    }

    public string GenDocNumber(FbTransaction trans, int genId) 
    {
        string result = "";
        // Points this object at the caller's connection and transaction before it is handed to
        // Helpers.
        SqlConn = trans.Connection;
        SqlTran = trans;
        // FOR UPDATE WITH LOCK holds the generator row until trans ends, so concurrent callers
        // cannot read the same WARTOSC.
        string sqlusename = string.Format("SELECT G.ID, G.DATA, G.WARTOSC, G.OKRES, G.MASKA, CURRENT_TIMESTAMP DATA_BIEZ FROM  RS_GENERATORY G WHERE  G.ID = {0} FOR UPDATE WITH LOCK", genId);
        var data = Helpers.ExecuteSqlDT(this, sqlusename);
        if (data.Rows.Count == 0)
        {
            throw new Exception("Błąd generatora numerów dokumentów");
        }
        var row = data.Rows[0];
        // A null DATA becomes MinValue, so the "M" and "R" checks fail and the counter restarts at
        // 1.
        DateTime dataGen = (row["DATA"] != DBNull.Value ? Convert.ToDateTime(row["DATA"]) : DateTime.MinValue);
        DateTime now = Convert.ToDateTime(row["DATA_BIEZ"]);
        int wartosc = Convert.ToInt32(row["WARTOSC"]);
        string okres = Convert.ToString(row["OKRES"]);
        string maska= Convert.ToString(row["MASKA"]);
        int DGWartosc = 0;

        // For "M", WARTOSC 41 gives 42 in the same server year and month, and 1 otherwise. "R"
        // does the same by year only, and any other value always increments.
        if (okres == "M")
        {
            if (dataGen.Year == now.Year && dataGen.Month == now.Month)
                DGWartosc = wartosc + 1;
            else
                DGWartosc = 1;
        }
        else if (okres == "R")
        {
            if (dataGen.Year == now.Year)
                DGWartosc = wartosc + 1;
            else
                DGWartosc = 1;
        }
        else
        {
            DGWartosc = wartosc + 1;
        }
        // Every value except "C" stores CURRENT_DATE, so the next call compares against today.
        if (okres != "C")
        {
            sqlusename = string.Format("UPDATE RS_GENERATORY SET DATA = CURRENT_DATE, WARTOSC = {1} WHERE ID = {0}", genId, DGWartosc);
        }
        else
        {
            sqlusename = string.Format("UPDATE RS_GENERATORY SET WARTOSC = {1} WHERE ID = {0}", genId, DGWartosc);
        }
        
        Helpers.ExecuteSql(this, sqlusename, null);
        // "$$$$" becomes the server's year and "@@" its month, padded to two digits.
        result = maska.Replace("$$$$", now.Year.ToString());
        result = result.Replace("@@", now.Month.ToString().PadLeft(2, '0'));

        string kropkimska = "";
        // Gathers every '#' in the result into one run, which is then replaced as a single
        // contiguous block. With "####" and counter 42 the block becomes "0042", and 12345 stays
        // "12345" because PadLeft never truncates. If there is no '#', Replace gets an empty
        // string and throws ArgumentException.
        foreach (char znak in result)
		{
			if (znak == '#')
				kropkimska += "#";
		}
        result = result.Replace(kropkimska, DGWartosc.ToString().PadLeft(kropkimska.Length, '0'));

        return result;
    }
    
    public FbConnection SqlConn
    {
        get { return sqlConn; }
        set { sqlConn = value; }
    }

    public FbTransaction SqlTran
    {
        get { return sqlTran; }
        set { sqlTran = value; }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Closes the connection only on the Dispose() path. The disposed flag makes repeated calls do
    /// nothing.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (!disposed)
        {
            if (disposing)
            {
                if (sqlConn != null)
                {
                    sqlConn.Close();
                }
            }

            disposed = true;
        }
    }
}
