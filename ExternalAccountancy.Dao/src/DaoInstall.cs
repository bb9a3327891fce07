/*
 * Supports setting up and upgrading the company database. It tests raw connection parameters,
 * detects whether the schema exists, reads the upgrade log in EAC_APP_VERSION, runs arbitrary SQL
 * and reads the server clock. With a null transaction, the transactional methods open their own
 * connection for CompanyName, run, then commit and close in finally. With a caller's transaction
 * they reuse its connection and leave the commit to the caller, which lets several checks and
 * ExecuteSql calls share one transaction.
 */
using ExternalAccountancy.Dao.Common;
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Data;

namespace ExternalAccountancy.Dao
{
    public class DaoInstall : Connection
    {
        public void TestConnection(string host, string database, string user, string pswd)
        {
            // The format indices are not in parameter order: {0} is host, {1} is database, {2} is
            // user and {3} is password. The connection uses the WIN1250 character set with
            // pooling.
            SqlConn.ConnectionString = string.Format("Server={0};User={2};Password={3};Database={1};Charset=WIN1250;Pooling=true;", host, database, user, pswd);
            // Opening and immediately closing is the whole test. Bad parameters surface as the
            // exception thrown by Open, and no transaction is started.
            SqlConn.Open();
            SqlConn.Close();
        }

        /// <summary>
        /// Sprawdz czy schemat jest pełny?
        /// </summary>
        public bool DbSchemaExists(FbTransaction trans)
        {
            // jeśli transakcja nie została przekazana to ją tworzymy
            if (trans == null)
            {
                Open("company|" + CompanyName);
                FbTransactionOptions fto = new FbTransactionOptions();
                fto.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(fto);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }
            try
            {
                // The schema counts as present when the system catalog has an entry for
                // EAC_APP_VERSION; no other table is checked.
                string sSql = $@"SELECT 1 FROM rdb$relations WHERE rdb$relation_name = 'EAC_APP_VERSION' ";

                DataTable dt = Helpers.ExecuteSqlDT(this, sSql);

                if (dt.Rows.Count > 0)
                    return true;
                else
                    return false;
            }
            finally
            {
                // tylko dla lokalnie tworzonej transakcji
                if (trans == null)
                {
                    CommitTransaction();
                    Close();
                }
            }
        }

        /// <summary>
        /// Sprawdzenie czy ostatni rekord mówi o nieukończonym uaktualnieniu?
        /// </summary>
        public bool DbIsLocked(FbTransaction trans)
        {
            // jeśli transakcja nie została przekazana to ją tworzymy
            if (trans == null)
            {
                Open("company|" + CompanyName);
                FbTransactionOptions fto = new FbTransactionOptions();
                fto.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(fto);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }
            try
            {
                // Looks only at the row with the highest ID, which is the latest upgrade attempt.
                string sSql = $"SELECT FIRST 1 IS_FINISHED FROM EAC_APP_VERSION ORDER BY ID DESC ";

                DataTable dt = Helpers.ExecuteSqlDT(this, sSql);

                // Locked means the latest attempt is unfinished: IS_FINISHED 0 gives true and 1
                // gives false. An empty log also counts as locked, and a NULL IS_FINISHED makes
                // Convert.ToBoolean throw.
                if (dt.Rows.Count > 0)
                    return !Convert.ToBoolean(dt.Rows[0]["IS_FINISHED"]);
                else
                    return true;
            }
            finally
            {
                // tylko dla lokalnie tworzonej transakcji
                if (trans == null)
                {
                    CommitTransaction();
                    Close();
                }
            }
        }

        /// <summary>
        /// Uaktualnienie wykonane w ostatnim czasie
        /// </summary>
        public DataRow GetCurrentAppVersion(FbTransaction trans)
        {
            // jeśli transakcja nie została przekazana to ją tworzymy
            if (trans == null)
            {
                Open("company|" + CompanyName);
                FbTransactionOptions fto = new FbTransactionOptions();
                fto.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(fto);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }
            try
            {
                // Skips unfinished attempts, so after a failed attempt this still returns the last
                // completed one, or null when none has completed.
                string sSql = $"SELECT FIRST 1 DB_VERSION, BIN_VERSION, UPGRADE_DATE, USER_NAME FROM EAC_APP_VERSION WHERE IS_FINISHED = 1 ORDER BY ID DESC ";

                DataTable dt = Helpers.ExecuteSqlDT(this, sSql);

                if (dt.Rows.Count > 0)
                    return dt.Rows[0];
                else
                    return null;
            }
            finally
            {
                // tylko dla lokalnie tworzonej transakcji
                if (trans == null)
                {
                    CommitTransaction();
                    Close();
                }
            }
        }

        /// <summary>
        /// Wykonanie polecenia sql z przekazaną transakcją
        /// </summary>
        /// <param name="sql"></param>
        public void ExecuteSql(FbTransaction trans, string sql)
        {
            // jeśli transakcja nie została przekazana to ją tworzymy
            if (trans == null)
            {
                Open("company|" + CompanyName);
                FbTransactionOptions fto = new FbTransactionOptions();
                // A NoWait write transaction makes a lock conflict fail at once instead of
                // waiting.
                fto.TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait;
                BeginTransaction(fto);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }
            try
            {
                // The statement runs with no parameters, so sql must be complete text. With a
                // caller's transaction, nothing is committed here.
                Helpers.ExecuteSql(this, sql, null);
            }
            finally
            {
                // tylko dla lokalnie tworzonej transakcji
                if (trans == null)
                {
                    CommitTransaction();
                    Close();
                }
            }
        }


        /// <summary>
        /// Pobierz datę z serwera Firebirda
        /// </summary>
        public DateTime GetCurrentDate(FbTransaction trans)
        {
            // jeśli transakcja nie została przekazana to ją tworzymy
            if (trans == null)
            {
                Open("company|" + CompanyName);
                FbTransactionOptions fto = new FbTransactionOptions();
                fto.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(fto);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }
            try
            {
                // The server evaluates current_timestamp, so the result follows the database
                // server's clock rather than this machine's. rdb$database always holds exactly one
                // row.
                string sSql = $"SELECT current_timestamp FROM rdb$database ";

                DataTable dt = Helpers.ExecuteSqlDT(this, sSql);

                if (dt.Rows.Count > 0)
                    return Convert.ToDateTime(dt.Rows[0][0]);
                else
                    return DateTime.MinValue;
            }
            finally
            {
                // tylko dla lokalnie tworzonej transakcji
                if (trans == null)
                {
                    CommitTransaction();
                    Close();
                }
            }
        }
    }
}
