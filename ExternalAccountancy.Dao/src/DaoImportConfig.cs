/*
 * Manages import configurations stored in EAC_IMPORT_KONF, each of which pairs an import type code
 * with a source folder and a destination folder. Every method takes an optional Firebird
 * transaction. With null, it opens its own connection for CompanyName, starts a read or no-wait
 * write transaction, and commits and closes in finally. Otherwise it runs on the caller's
 * connection and transaction, which the caller commits. InsertImportConfig reserves the new key
 * from a generator before inserting, and the update and delete methods address rows by that key.
 */
using ExternalAccountancy.Dao.Common;
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Collections;
using System.Data;

namespace ExternalAccountancy.Dao
{
    public class DaoImportConfig : Connection
    {
        /// <summary>
        /// Pobierz liste konfiguracji importu
        /// </summary>
        public DataTable GetConfigurations(FbTransaction trans)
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
                // Assigning the caller's objects to the inherited SqlConn and SqlTran lets Helpers
                // run the query inside that transaction, and both are left open here.
                SqlConn = trans.Connection;
                SqlTran = trans;
            }
            try
            {
                // The CASE turns the stored type code into a display label: TYP_IMPORTU 2 gives
                // 'JPK VAT', 6 gives 'Variant Okna', and any code outside 0 to 6 shows as '???'.
                // The label takes over the TYP_IMPORTU name in the result, so the raw code is
                // returned again as TYP_IMPORTU_INT for callers that need the number.
                string sSql = $@"SELECT
                        ID,
                        CASE TYP_IMPORTU 
                            WHEN 0 THEN 'Sprzedaż Optima'
                            WHEN 1 THEN 'Zakupy Optima'
                            WHEN 2 THEN 'JPK VAT'
                            WHEN 3 THEN 'JPK FA'
                            WHEN 4 THEN 'Rayo'
                            WHEN 5 THEN 'Rayo Raport Kasowy'
                            WHEN 6 THEN 'Variant Okna'
                            ELSE '???'
                        END TYP_IMPORTU,
                        TYP_IMPORTU TYP_IMPORTU_INT,
                        FOLDER_ZRODLOWY,
                        FOLDER_DOCELOWY
                    FROM
                        EAC_IMPORT_KONF
                    WHERE
                        1=1
                    ORDER BY
                        TYP_IMPORTU";

                return Helpers.ExecuteSqlDT(this, sSql);
            }
            finally
            {
                // tylko dla lokalnie tworzonej transakcji
                if (trans == null)
                {
                    // Commit and Close apply only to the transaction opened above. They run in
                    // finally, after the return value has been computed.
                    CommitTransaction();
                    Close();
                }
            }
        }

        /// <summary>
        /// Pobierz jedną konfiguracje importu
        /// </summary>
        public DataRow GetConfiguration(FbTransaction trans, int id)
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
                // The id is an int, so interpolating it yields only digits. Unlike
                // GetConfigurations, TYP_IMPORTU here is the raw numeric code, not a label.
                string sSql = $@"SELECT
                        ID,
                        TYP_IMPORTU,
                        FOLDER_ZRODLOWY,
                        FOLDER_DOCELOWY
                    FROM
                        EAC_IMPORT_KONF
                    WHERE
                        ID={id}";

                return Helpers.ExecuteSqlDr(this, sSql);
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
        /// Dodaj konfigurację importu i zwraca index utworzonego rekordu
        /// </summary>
        public int InsertImportConfig(FbTransaction trans, int importType, string sourceFolder, string destinationFolder)
        {
            // Stays 1 only if the generator query returns no row; otherwise it becomes the newly
            // generated key.
            int result = 1;

            // jeśli transakcja nie została przekazana to ją tworzymy
            if (trans == null)
            {
                Open("company|" + CompanyName);
                FbTransactionOptions fto = new FbTransactionOptions();
                // Writes use NoWait, so a row locked by another transaction makes the statement
                // fail at once rather than block.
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
                // pobranie nowego indexu
                DataTable idDt = Helpers.ExecuteSqlDT(this, "SELECT GEN_ID(EAC_IMPORT_KONF_ID_GEN, 1) FROM rdb$database;");
                // GEN_ID(EAC_IMPORT_KONF_ID_GEN, 1) above advances the generator by one and
                // returns its new value. In Firebird a rollback does not undo a generator step, so
                // a failed insert leaves a gap in the ids.
                if (idDt.Rows.Count > 0)
                {
                    result = Convert.ToInt32(idDt.Rows[0][0]);
                }

                // The ID is supplied explicitly with the value just reserved, so the method can
                // return the key without reading it back.
                string sSql = @"INSERT INTO EAC_IMPORT_KONF (
                        ID,
                        TYP_IMPORTU,
                        FOLDER_ZRODLOWY,
                        FOLDER_DOCELOWY
                    ) VALUES (
                        @ID,
                        @TYP_IMPORTU,
                        @FOLDER_ZRODLOWY,
                        @FOLDER_DOCELOWY
                    ); ";

                SortedList sls = new SortedList();
                sls.Add("@ID", result);
                sls.Add("@TYP_IMPORTU", importType);
                sls.Add("@FOLDER_ZRODLOWY", sourceFolder);
                sls.Add("@FOLDER_DOCELOWY", destinationFolder);

                Helpers.ExecuteSql(this, sSql, sls);

                // With a caller's transaction the row is not yet committed when the id is
                // returned, so other transactions see it only after the caller commits.
                return result;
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
        /// Zaktualizuj parametry importu
        /// </summary>
        public void UpdateImportConfig(FbTransaction trans, int id, int importType, string sourceFolder, string destinationFolder)
        {
            // jeśli transakcja nie została przekazana to ją tworzymy
            if (trans == null)
            {
                Open("company|" + CompanyName);
                FbTransactionOptions fto = new FbTransactionOptions();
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
                // Overwrites all three columns of the row with this ID. An ID with no row updates
                // nothing and raises no SQL error.
                string sSql = @"UPDATE EAC_IMPORT_KONF SET 
                        TYP_IMPORTU=@TYP_IMPORTU,
                        FOLDER_ZRODLOWY=@FOLDER_ZRODLOWY,
                        FOLDER_DOCELOWY=@FOLDER_DOCELOWY
                    WHERE
                        ID=@ID";

                SortedList sls = new SortedList();
                sls.Add("@ID", id);
                sls.Add("@TYP_IMPORTU", importType);
                sls.Add("@FOLDER_ZRODLOWY", sourceFolder);
                sls.Add("@FOLDER_DOCELOWY", destinationFolder);

                Helpers.ExecuteSql(this, sSql, sls);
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
        /// Usunięcie definicji importu
        /// </summary>
        public void DeleteImportConfig(FbTransaction trans, int id)
        {
            // jeśli transakcja nie została przekazana to ją tworzymy
            if (trans == null)
            {
                Open("company|" + CompanyName);
                FbTransactionOptions fto = new FbTransactionOptions();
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
                // Removes the configuration with this ID; deleting an absent ID affects no rows.
                string sSql = @"DELETE FROM 
                        EAC_IMPORT_KONF 
                    WHERE
                        ID=@ID";

                SortedList sls = new SortedList();
                sls.Add("@ID", id);

                Helpers.ExecuteSql(this, sSql, sls);
            }
            finally
            {
                // tylko dla lokalnie tworzonej transakcji
                if (trans == null)
                {
                    // For a local transaction this commit runs in finally, so it ends the
                    // transaction on both the normal path and the exception path, and the
                    // exception still propagates.
                    CommitTransaction();
                    Close();
                }
            }
        }
    }
}
