/*
 * Reads and writes the import log kept in EAC_LOG_KSIEGOWANIA and its companion table
 * EAC_LOG_KSIEGOWANIA_BL, which holds the stack trace text under the same ID. Each public method
 * works in one of two modes. Without a caller transaction it opens its own connection to the
 * company database and begins a transaction, which its finally block commits and closes
 * (InsertAccountLog rolls back on failure). With a caller's FbTransaction it points the inherited
 * SqlConn and SqlTran at it and leaves commit and close to the caller. InsertAccountLog takes one
 * generator ID for both log rows and can link a KSeF invoice header to it; GetAccountLogStactrace
 * reads the detail row back by that ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using ExternalAccountancy.Dao.Common;
using FirebirdSql.Data.FirebirdClient;

namespace ExternalAccountancy.Dao
{
    /// <summary>
    /// Obsługa tablicy EAC_LOG_KSIEGOWANIA dla celów rejestrowania tego co mialo miejsce podczas importu dokumentow
    /// </summary>
    public class DaoAccountLog : Connection
    {
        /// <summary>
        /// Accepts a single identifier that is either a letter followed by letters, digits,
        /// underscore or dollar sign, or a double-quoted name, optionally qualified by one dot. For
        /// example "L.PLIK_ZRODLOWY" and "\"Name\"" match, while "UPPER(X)" or "A B" do not.
        /// </summary>
        private static readonly Regex ColumnNamePattern = new Regex(
            "^(?:[A-Za-z][A-Za-z0-9_$]*|\"[^\"]+\")(?:\\.(?:[A-Za-z][A-Za-z0-9_$]*|\"[^\"]+\"))?$",
            RegexOptions.CultureInvariant);

        /// <summary>
        /// Guards the column name that GetAccountLogs pastes unquoted into its SQL. It returns the
        /// input unchanged when it matches ColumnNamePattern and throws ArgumentException for null
        /// or any other text.
        /// </summary>
        private static string CheckColumnName(string field)
        {
            if (field == null || !ColumnNamePattern.IsMatch(field))
                throw new ArgumentException("Nieprawidłowa nazwa pola: " + field, nameof(field));
            return field;
        }
        /// <summary>
        /// Pobiera wszystkich dokumenty
        /// </summary>
        /// <param name="trans">transakcja</param>
        /// <param name="field">pole</param>
        /// <param name="keyword">slowo</param>
        /// <param name="fromDate">od daty</param>
        /// <param name="toDate">do daty</param>
        public DataTable GetAccountLogs(FbTransaction trans, string field, string keyword, string fromDate, string toDate)
        {
            // With no caller transaction, the method opens its own connection to the company
            // database and a read-only transaction, which the finally block commits and closes.
            if (trans == null)
            {
                Open("company|" + CompanyName);

                FbTransactionOptions settings = new FbTransactionOptions
                {
                    TransactionBehavior = FbTransactionBehavior.Read
                };

                BeginTransaction(settings);
            }
            else
            {
                // With a caller transaction, the inherited connection and transaction fields are
                // repointed to it, so the query joins that transaction and sees its uncommitted
                // changes; the finally block then leaves it open.
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
                string where = "";
                string whereFrom = "";
                string whereTo = "";

                // The keyword filter is a case-insensitive substring match. Keyword "o'brien" on
                // field "L.BLAD" yields AND UPPER(L.BLAD) LIKE '%O''BRIEN%', with the single quote
                // doubled to stay inside the literal. The field name is only checked, and can only
                // throw, when a keyword is given.
                if (keyword != string.Empty)
                {
                    where = string.Format("AND UPPER({0}) LIKE '%{1}%'", CheckColumnName(field), keyword.ToUpper().Replace("'", "''"));
                }

                if (fromDate != "")
                {
                    // Dates go in as string literals that Firebird converts when comparing with
                    // DATA_IMPORTU, so their text must be in a format Firebird accepts; both
                    // bounds are inclusive.
                    whereFrom = string.Format("AND L.DATA_IMPORTU >= '{0}'", fromDate?.Replace("'", "''"));
                }

                if (toDate != "")
                {
                    whereTo = string.Format("AND L.DATA_IMPORTU <= '{0}'", toDate?.Replace("'", "''"));
                }

                // The 1=1 lets every optional fragment begin with AND whether or not the others
                // are present. STATUS_IMPORTU 0 and 1 get their own labels and any other value
                // gets the error label; rows come newest operation first.
                string sql = string.Format("SELECT     L.ID,     L.DATA_IMPORTU,     L.PLIK_ZRODLOWY,     L.NR_DOK_ZRODLOWEGO,     L.ID_DOK_KSIEGOWEGO,     TRIM(CASE L.STATUS_IMPORTU         WHEN 0 THEN 'Pominięto już zaimportowany'         WHEN 1 THEN 'Zaimportowano'         ELSE 'Błąd'     END) STATUS,     L.UZYT_IMPORT,     L.BLAD FROM     EAC_LOG_KSIEGOWANIA L  WHERE     1=1 {0} {1} {2} ORDER BY     L.DATA_OPERACJI DESC ", where, whereFrom, whereTo);

                return Helpers.ExecuteSqlDT(this, sql);
            }
            finally
            {
                if (trans == null)
                {
                    // Commits only the transaction this call began; a caller's transaction is
                    // never touched here.
                    CommitTransaction();
                    Close();
                }
            }
        }

        /// <summary>
        /// Pobiera blad
        /// </summary>
        /// <param name="trans">transakcja</param>
        /// <param name="id">ID blendu</param>
        public DataRow GetAccountLogStactrace(FbTransaction trans, int id)
        {
            // Uses the same connection handling as GetAccountLogs: its own read-only transaction
            // when trans is null, otherwise the caller's.
            if (trans == null)
            {
                Open("company|" + CompanyName);

                FbTransactionOptions settings = new FbTransactionOptions
                {
                    TransactionBehavior = FbTransactionBehavior.Read
                };

                BeginTransaction(settings);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
                // The id is an int, so the formatted literal is digits only. It is the ID shared
                // with the main log row written by InsertAccountLog, and the DANE column holds the
                // stack trace text stored there.
                string sql = string.Format(@"SELECT
                        ID,
                        DANE
                    FROM
                        EAC_LOG_KSIEGOWANIA_BL
                    WHERE
                        ID={0}", id);

                return Helpers.ExecuteSqlDr(this, sql);
            }
            finally
            {
                if (trans == null)
                {
                    CommitTransaction();
                    Close();
                }
            }
        }
        /// <summary>
        /// Zapisuje operacje w logach importu
        /// </summary>
        /// <param name="accountDocId">ID dokumentu ksiegowego</param>
        /// <param name="status">Status importu</param>
        /// <param name="importDate">Data importu</param>
        /// <param name="operationDate">Data operacji</param>
        /// <param name="importFile">Plik importu</param>
        /// <param name="accountDocumentNumber">Numer dokumentu księgowego</param>
        /// <param name="sourceDocumnetNumber">Numer dokumentu źródłowego</param>
        /// <param name="error">Komunikat bledu</param>
        /// <param name="stactrace">Stactrace bledu</param>
        /// <param name="kseFInvoiceId">ID faktury KSeF</param>
        public int InsertAccountLog(
            FbTransaction trans,
            int accountDocId,
            int status,
            DateTime importDate,
            DateTime operationDate,
            string importFile,
            string accountDocumentNumber,
            string sourceDocumnetNumber,
            string error,
            string stactrace,
            string creator,
            int kseFInvoiceId
        )
        {
            int newId;
            // Set only after every statement has run; the finally block reads it to choose between
            // commit and rollback of its own transaction.
            bool completed = false;
            if (trans == null)
            {
                Open("company|" + CompanyName);

                // The method's own transaction is a write transaction with NoWait, so a lock
                // conflict makes the statement fail at once instead of waiting, and that failure
                // then leads to a rollback.
                FbTransactionOptions settings = new FbTransactionOptions
                {
                    TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait
                };

                BeginTransaction(settings);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            // Fallback ID, kept only if the generator query returns no row.
            newId = 1;

            try
            {
                // GEN_ID advances the EAC_LOG_KSIEGOWANIA_ID_GEN generator by one and returns the
                // new value. Generator increments are not undone by rollback, so each call gets a
                // distinct number even when its transaction later fails.
                DataTable dt = Helpers.ExecuteSqlDT(this,
                    string.Format("SELECT GEN_ID(EAC_LOG_KSIEGOWANIA_ID_GEN, 1) FROM rdb$database;"));

                if (dt.Rows.Count > 0)
                {
                    newId = Convert.ToInt32(dt.Rows[0][0]);
                }

                string sql = @"INSERT INTO EAC_LOG_KSIEGOWANIA (     ID,     ID_DOK_KSIEGOWEGO,     STATUS_IMPORTU,     DATA_IMPORTU,     DATA_OPERACJI,     PLIK_ZRODLOWY,     NR_DOK_KSIEGOWEGO,     NR_DOK_ZRODLOWEGO,     BLAD,     UZYT_IMPORT ) VALUES (     @ID,     @ID_DOK_KSIEGOWEGO,     @STATUS_IMPORTU,     @DATA_IMPORTU,     @DATA_OPERACJI,     @PLIK_ZRODLOWY,     @NR_DOK_KSIEGOWEGO,     @NR_DOK_ZRODLOWEGO,     @BLAD,     @UZYT_IMPORT ); ";

                // A SortedList rejects duplicate keys, so each parameter name must be added
                // exactly once across this initializer and the branches below.
                SortedList parameters = new SortedList
                {
                    { "@ID", newId },
                    
                    { "@STATUS_IMPORTU", status },
                    { "@DATA_IMPORTU", importDate },
                    { "@DATA_OPERACJI", operationDate },
                    { "@PLIK_ZRODLOWY", importFile },
                    { "@NR_DOK_ZRODLOWEGO", sourceDocumnetNumber }
                };

                // An accountDocId of -1 means no accounting document: both its ID and its number
                // are stored as NULL, and accountDocumentNumber is then ignored.
                if (accountDocId != -1)
                    parameters.Add("@ID_DOK_KSIEGOWEGO", accountDocId);
                else
                    parameters.Add("@ID_DOK_KSIEGOWEGO", DBNull.Value);

                if (accountDocId != -1)
                    parameters.Add("@NR_DOK_KSIEGOWEGO", accountDocumentNumber);
                else
                    parameters.Add("@NR_DOK_KSIEGOWEGO", DBNull.Value);

                // A null error or creator becomes DBNull, so the column gets SQL NULL.
                if (error != null)
                    parameters.Add("@BLAD", error);
                else
                    parameters.Add("@BLAD", DBNull.Value);

                if (creator != null)
                    parameters.Add("@UZYT_IMPORT", creator);
                else
                    parameters.Add("@UZYT_IMPORT", DBNull.Value);

                Helpers.ExecuteSql(this, sql, parameters);

                // The detail row reuses newId, which is how GetAccountLogStactrace finds the stack
                // trace of a log entry.
                sql = @"
                    INSERT INTO EAC_LOG_KSIEGOWANIA_BL (
                        ID,
                        DANE
                    ) VALUES (
                        @ID,
                        @DANE
                    );
                ";

                parameters = new SortedList
                {
                    { "@ID", newId },
                    { "@DANE", stactrace }
                };

                Helpers.ExecuteSql(this, sql, parameters);

                // Only positive KSeF invoice IDs are linked. The header row with that ID gets the
                // new log ID in ID_IMP_LOG_ID, and an ID that matches no row simply updates
                // nothing.
                if (kseFInvoiceId > 0)
                {
                    sql = @"
                        UPDATE EAC_KSEF_FAKT_NAG SET
                            ID_IMP_LOG_ID = @ID_IMP_LOG_ID
                        WHERE ID = @ID;
                    ";

                    parameters = new SortedList
                    {
                        { "@ID", kseFInvoiceId },
                        { "@ID_IMP_LOG_ID", newId }
                    };

                    Helpers.ExecuteSql(this, sql, parameters);
                }

                completed = true;
                // Returns the new log ID even when the caller owns the transaction and may still
                // roll it back.
                return newId;
            }
            finally
            {
                // With an own transaction, commit only when every statement succeeded;
                // otherwise roll back so no partial log entry is persisted.
                if (trans == null)
                {
                    if (completed)
                        CommitTransaction();
                    else
                        RollbackTransaction();
                    Close();
                }
            }
        }
    }
}
