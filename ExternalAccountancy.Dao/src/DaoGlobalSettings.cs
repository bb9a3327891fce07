/*
 * Reads and writes name/value rows of EAC_GLOBAL_SETTINGS in the company database. The read
 * methods take an optional Firebird transaction. With null they open their own connection and read
 * transaction, then commit and close it in finally. Otherwise they reuse the caller's connection
 * and transaction through the inherited SqlConn and SqlTran and leave both open. The three write
 * methods always run in their own write transaction: they commit on success, or roll back and
 * rethrow on failure. GetSettings loads the whole table once so that the static GetSettingItem can
 * look values up in memory.
 */
using ExternalAccountancy.Dao.Common;
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Collections;
using System.Data;

namespace ExternalAccountancy.Dao
{
    public class DaoGlobalSettings : Connection
    {
        public DataTable GetSettings(FbTransaction trans)
        {
            // jeśli transakcja nie została przekazana to ją tworzymy
            if (trans == null)
            {
                // The key passed to Open is built from the inherited CompanyName, so the database
                // that is read depends on that value at call time.
                Open("company|" + CompanyName);
                FbTransactionOptions fto = new FbTransactionOptions();
                fto.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(fto);
            }
            else
            {
                // Reusing the caller's transaction lets this read see that transaction's
                // uncommitted changes. This instance's SqlConn and SqlTran now point at the
                // caller's objects.
                SqlConn = trans.Connection;
                SqlTran = trans;
            }
            try
            {
                // Rows come back sorted by name and carry the PARAM_NAME and PARAM_VALUE columns
                // that GetSettingItem expects.
                string sSql = $"SELECT ID, PARAM_NAME, PARAM_VALUE FROM EAC_GLOBAL_SETTINGS ORDER BY PARAM_NAME ";

                return Helpers.ExecuteSqlDT(this, sSql);
            }
            finally
            {
                // tylko dla lokalnie tworzonej transakcji
                if (trans == null)
                {
                    // This commit ends only the read transaction this method started; a passed-in
                    // transaction is never committed or closed here.
                    CommitTransaction();
                    Close();
                }
            }
        }


        public bool SettingExists(FbTransaction trans, string paramName)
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
                // The name is inlined as a literal with each single quote doubled, so a'b becomes
                // 'a''b'. A null paramName throws on Replace before any query runs.
                string sSql = $"SELECT ID FROM EAC_GLOBAL_SETTINGS WHERE PARAM_NAME = '{paramName.Replace("'", "''")}' ";

                DataTable dt = Helpers.ExecuteSqlDT(this, sSql);

                // Any matching row counts, so duplicate names also give true.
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

        public string GetSettingItemDb(FbTransaction trans, string paramName)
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
                string sSql = $"SELECT PARAM_VALUE FROM EAC_GLOBAL_SETTINGS WHERE PARAM_NAME = '{paramName.Replace("'", "''")}' ";

                DataRow dr = Helpers.ExecuteSqlDr(this, sSql);

                // Returns null both when no row matches and when PARAM_VALUE is NULL, so the
                // result alone cannot tell the two apart.
                if (dr != null && dr["PARAM_VALUE"] != DBNull.Value)
                    return Convert.ToString(dr["PARAM_VALUE"]);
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
        /// Używane do odczytu wartości z tabeli, bez dostępu do DB
        /// </summary>
        public static string GetSettingItem(DataTable dt, string paramName)
        {
            // Scans rows in table order and returns on the first exact, case-sensitive name match.
            // Unlike GetSettingItemDb, it gives an empty string rather than null for a missing
            // name or a NULL value.
            foreach (DataRow row in dt.Rows)
            {
                if (Convert.ToString(row["PARAM_NAME"]) == paramName)
                {
                    return row["PARAM_VALUE"] != DBNull.Value ? Convert.ToString(row["PARAM_VALUE"]) : "";
                }
            }

            return "";
        }

        public void UpdateSettingItem(string paramName, string paramValue)
        {
            Open("company|" + CompanyName);
            FbTransactionOptions fto = new FbTransactionOptions();
            // NoWait makes a lock conflict with another transaction fail at once with an exception
            // instead of waiting.
            fto.TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait;
            BeginTransaction(fto);
            try
            {
                // If no row has this PARAM_NAME, the UPDATE matches nothing and no setting is
                // created; InsertOrUpdateSettingItem covers that case.
                string sSql = $"UPDATE EAC_GLOBAL_SETTINGS SET PARAM_VALUE = @PARAM_VALUE WHERE PARAM_NAME = @PARAM_NAME";
                SortedList sls = new SortedList();
                sls.Add("@PARAM_VALUE", paramValue);
                sls.Add("@PARAM_NAME", paramName);
                Helpers.ExecuteSql(this, sSql, sls);
                CommitTransaction();
            }
            catch
            {
                // Rollback undoes the partial write before the original exception is rethrown, and
                // Close in finally runs on both paths.
                RollbackTransaction();
                throw;
            }
            finally
            {
                Close();
            }
        }

        public void InsertSettingItem(string paramName, string paramValue)
        {
            Open("company|" + CompanyName);
            FbTransactionOptions fto = new FbTransactionOptions();
            fto.TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait;
            BeginTransaction(fto);
            try
            {
                // Adds a row without first checking whether the name already exists.
                string sSql = $"INSERT INTO EAC_GLOBAL_SETTINGS (PARAM_NAME, PARAM_VALUE )VALUES(@PARAM_NAME, @PARAM_VALUE)";
                SortedList sls = new SortedList();
                sls.Add("@PARAM_VALUE", paramValue);
                sls.Add("@PARAM_NAME", paramName);
                Helpers.ExecuteSql(this, sSql, sls);
                CommitTransaction();
            }
            catch
            {
                RollbackTransaction();
                throw;
            }
            finally
            {
                Close();
            }
        }

        public void InsertOrUpdateSettingItem(string paramName, string paramValue)
        {
            Open("company|" + CompanyName);
            FbTransactionOptions fto = new FbTransactionOptions();
            fto.TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait;
            BeginTransaction(fto);
            try
            {
                // Firebird's UPDATE OR INSERT with MATCHING(PARAM_NAME) updates the row with this
                // PARAM_NAME, or inserts a new row when none matches, in one statement.
                string sSql = $"UPDATE OR INSERT INTO EAC_GLOBAL_SETTINGS (PARAM_NAME, PARAM_VALUE )VALUES(@PARAM_NAME, @PARAM_VALUE)MATCHING(PARAM_NAME)";
                SortedList sls = new SortedList();
                sls.Add("@PARAM_VALUE", paramValue);
                sls.Add("@PARAM_NAME", paramName);
                Helpers.ExecuteSql(this, sSql, sls);
                CommitTransaction();
            }
            catch
            {
                RollbackTransaction();
                throw;
            }
            finally
            {
                Close();
            }
        }
    }
}
