/*
 * Stores and reads the data for the KSeF import: headers in EAC_KSEF_FAKT_NAG, the raw invoice
 * bytes in EAC_KSEF_FAKT_DANE under the same ID, subjects in EAC_KSEF_FAKT_NAG_PDT, per-item
 * groups in EAC_KSEF_FAKT_GRUPY, and document kinds with XML rules in EAC_KSEF_RODZAJE_DOK. Every
 * method either borrows a caller's FbTransaction, which leaves commit or rollback to the caller,
 * or opens its own connection for Connection.CompanyName and ends that transaction itself before
 * returning. Passing the same trans to several calls groups them into one unit of work. An import
 * inserts a header first to get its generated ID, then stores the data and subjects under that ID.
 * Headers then move through INTERNALSTATUS values, and GetInvoicesForImport hands out only status
 * 1 rows that have a document kind. Registration writes status 3 and an accounting document ID,
 * which CanDeleteInvoice and GetNoneRegisteredInvoicesMarkedAsRegistered check against
 * R3_ACCOUNT_DOCUMENTS.
 */
using ExternalAccountancy.Dao.Common;
using ExternalAccountancy.DaoCore;
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace ExternalAccountancy.Dao
{
    /// <summary>
    /// SqlConn, SqlTran and the Open, BeginTransaction, CommitTransaction, RollbackTransaction and
    /// Close calls come from Connection. Each method below overwrites SqlConn and SqlTran at its
    /// start, so the instance always holds the connection state of the call that ran last.
    /// </summary>
    public class DaoKSeFImport : Connection
    {
        /// <summary>
        /// Builds one SELECT over the headers from optional filters and returns every match ordered
        /// by issue date. Each column is labelled for display, and each header is marked as
        /// seller-side or buyer-side relative to taxid.
        /// </summary>
        public DataTable GetInvoices(FbTransaction? trans, string field, string keyword, string fromDate, string toDate, List<int>? statuses, string taxid, int docKind)
        {
            // With no transaction given, a read-only transaction is started on a new connection
            // for the current company. The finally block commits and closes it, so the DataTable
            // returned is the only thing that outlives the call.
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                this.BeginTransaction(new FbTransactionOptions { TransactionBehavior = FbTransactionBehavior.Read });
            }
            else
            {
                // Borrowing the caller's connection and transaction means the finally block does
                // nothing. The caller decides when this read becomes part of a committed or
                // rolled-back unit.
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {
                string whereKeyword = "";
                string whereFromDate = "";
                string whereToDate = "";
                string whereStatuses = "";
                string joinRodzajeDok = "";
                string whereDocKind = "";
                // Single quotes in taxid are doubled so the value stays inside the SQL literal it
                // is placed in below. A null taxid stays null.
                string safeTaxid = taxid?.Replace("'", "''");

                // The filter is skipped only for an empty keyword. field is placed into the SQL as
                // written, as the column expression to upper-case. For example, field
                // "I.SELLER_NAME" with keyword "ab'c" gives "AND UPPER(I.SELLER_NAME) LIKE
                // '%AB''C%'", a case-insensitive substring match.
                if (keyword != string.Empty)
                    whereKeyword = string.Format("AND UPPER({0}) LIKE '%{1}%'", field, keyword.ToUpper().Replace("'", "''"));

                if (fromDate != "")
                {
                    // Dates arrive as strings and are compared inside the SQL literal, so they
                    // must be in a form Firebird can cast to the ISSUEDATE type. Both bounds are
                    // inclusive.
                    whereFromDate = string.Format("AND I.ISSUEDATE >= '{0}'", fromDate?.Replace("'", "''"));
                }

                if (toDate != "")
                {
                    whereToDate = string.Format("AND I.ISSUEDATE <= '{0}'", toDate?.Replace("'", "''"));
                }

                if (statuses != null && statuses.Count > 0)
                {
                    // The status codes are joined as plain integers. For example, the list [0, 1]
                    // gives "AND I.INTERNALSTATUS IN (0,1)". A null or empty list applies no
                    // status filter at all.
                    whereStatuses = string.Format("AND I.INTERNALSTATUS IN ({0})", string.Join(",", statuses));
                }

                if (docKind > 0)
                {
                    // The seller's tax number is normalised by removing dashes and spaces before
                    // it is compared, but taxid is not, so taxid must already be in that bare
                    // form. For example, SELLER_NIP "123-456-78 90" with taxid "1234567890" yields
                    // 1, so the row passes when docKind is 1 and is dropped when docKind is 2. A
                    // docKind of 0 or less skips the filter.
                    whereDocKind = string.Format("AND (CASE WHEN REPLACE(REPLACE(I.SELLER_NIP, '-', ''), ' ', '') = '{0}' THEN 1 ELSE 2 END = {1}) ", safeTaxid, docKind);
                }

                // Uses the same normalised comparison as the docKind filter to add the RODZAJ_DOK
                // display column. Rows whose seller matches taxid get the first label, and all
                // other rows get the second.
                joinRodzajeDok = string.Format("CASE WHEN REPLACE(REPLACE(I.SELLER_NIP, '-', ''), ' ', '') = '{0}' THEN 'Sprzedaż' ELSE 'Zakupy  ' END RODZAJ_DOK ", safeTaxid);

                // The LEFT JOINs keep headers that have no document kind or no log entry, showing
                // NULL in KOD, OPIS_KODU and BLAD_KSIEGOWANIA. INTERNALSTATUS_NAME maps the codes
                // -1 to 3 to fixed texts, with a fallback text for any other value. "1=1" lets
                // every optional filter start with AND, whether or not the others are present.
                string sql = @"SELECT
                        I.ID,
                        I.ISSUEDATE,
                        I.PERMANENTSTORAGEDATE,
                        I.INVOICINGDATE,
                        I.ACQUISITIONDATE,
                        I.KSEFNUMBER,
                        I.INVOICENUMBER,
                        I.SELLER_NIP,
                        I.SELLER_NAME,
                        I.BUYER_IDENTIFIER_TYPE,
                        I.BUYER_IDENTIFIER_VALUE,
                        I.BUYER_NAME,
                        I.NETAMOUNT,
                        I.GROSSAMOUNT,
                        I.VATAMOUNT,
                        I.CURRENCY,
                        I.INVOICINGMODE,
                        I.INVOICETYPE,
                        I.FORMCODE_SYSTEMCODE,
                        I.FORMCODE_SCHEMAVERSION,
                        I.FORMCODE_VALUE,
                        I.ISSELFINVOICING,
                        I.HASATTACHMENT,
                        I.INVOICEHASH,
                        CASE I.INTERNALSTATUS 
                            WHEN -1 THEN 'Błędy zapisu nagłówka'
                            WHEN 0 THEN 'Poprawnie pobrano z KSeF'
                            WHEN 1 THEN 'Gotowe do rejestracji'
                            WHEN 2 THEN 'Ignoruj'
                            WHEN 3 THEN 'Zarejestrowano'
                            ELSE 'Nieznany status'
                        END INTERNALSTATUS_NAME,
                        I.INTERNALSTATUS,
                        I.INTERNALSTATUSDATE,
                        I.INTERNALSTATUSUSER,
                        I.INTERNALERROR,
                        RD.KOD,
                        RD.OPIS OPIS_KODU,
                        L.BLAD BLAD_KSIEGOWANIA,
                        I.UWAGI,
                        {0}
                    FROM
                        EAC_KSEF_FAKT_NAG I
                        LEFT JOIN EAC_KSEF_RODZAJE_DOK RD ON RD.ID = I.ID_RODZAJU_DOK
                        LEFT JOIN EAC_LOG_KSIEGOWANIA L ON L.ID = I.ID_IMP_LOG_ID
                    WHERE
                        1=1 {1} {2} {3} {4} {5}
                    ORDER BY
                        I.ISSUEDATE
                    ";

                // {0} receives the RODZAJ_DOK column, and {1} to {5} receive the keyword,
                // from-date, to-date, status and docKind filters. A filter that was not requested
                // expands to an empty string and drops out.
                var sqlExpand = string.Format(sql, joinRodzajeDok, whereKeyword, whereFromDate, whereToDate, whereStatuses, whereDocKind);
                return Helpers.ExecuteSqlDT(this, sqlExpand);
            }
            finally
            {
                // Only a transaction opened by this method is committed and closed here; a
                // borrowed one is left open.
                if (trans == null)
                {
                    this.CommitTransaction();
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Returns the rows ready to be posted: headers in status 1 that have a document kind, each
        /// with its stored data bytes, the kind's code, description and REGULY rules, and a
        /// one-letter side marker. Rows are ordered by header ID.
        /// </summary>
        public DataTable GetInvoicesForImport(FbTransaction? trans, string taxid, List<int>? ids = null)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                this.BeginTransaction(new FbTransactionOptions { TransactionBehavior = FbTransactionBehavior.Read });
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {
                // The marker is 'S' when the normalised SELLER_NIP equals taxid and 'Z' otherwise.
                // taxid has its quotes doubled, and it must be given without dashes or spaces to
                // match.
                string dokSprzedazyExpanded = string.Format("CASE WHEN REPLACE(REPLACE(I.SELLER_NIP, '-', ''), ' ', '') = '{0}' THEN 'S' ELSE 'Z' END RODZAJ_DOK ", taxid?.Replace("'", "''"));

                string whereIds = "";

                // A null or empty ids list leaves the query unrestricted, so every eligible header
                // is returned. Otherwise the IDs are joined as integers, for example [7, 9] gives
                // "AND I.ID IN (7,9)".
                if (ids != null && ids.Count > 0)
                {
                    whereIds = string.Format("AND I.ID IN ({0})", string.Join(",", ids));
                }

                // Both joins are inner joins. A header with no EAC_KSEF_FAKT_DANE row, or with an
                // ID_RODZAJU_DOK that matches no kind, is silently left out even when it is in
                // status 1.
                var sql = string.Format(@"SELECT
                        D.ID,
                        D.DANE,
                        I.KSEFNUMBER,
                        I.ISSUEDATE,
                        RD.KOD,
                        RD.OPIS,
                        RD.REGULY,
                        {0}
                    FROM
                        EAC_KSEF_FAKT_NAG I
                        JOIN EAC_KSEF_FAKT_DANE D ON D.ID = I.ID
                        JOIN EAC_KSEF_RODZAJE_DOK RD ON RD.ID = I.ID_RODZAJU_DOK 
                    WHERE
                       I.INTERNALSTATUS = 1 AND I.ID_RODZAJU_DOK IS NOT NULL {1}
                    ORDER BY I.ID
                    ", dokSprzedazyExpanded, whereIds);
                return Helpers.ExecuteSqlDT(this, sql);
            }
            finally
            {
                if (trans == null)
                {
                    this.CommitTransaction();
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Loads one header together with its stored data bytes and its document kind's code,
        /// description and rules, returning the DataRow from Helpers.ExecuteSqlDr.
        /// </summary>
        public DataRow GetInvoice(FbTransaction? trans, int id, bool rulesOptional = false)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                this.BeginTransaction(new FbTransactionOptions { TransactionBehavior = FbTransactionBehavior.Read });
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {
                // When rulesOptional is true, the kind join becomes a LEFT JOIN, so a header
                // without a document kind is still returned with NULL KOD, OPIS and REGULY. When
                // it is false, such a header yields no row.
                var optional = rulesOptional ? "LEFT" : "";
                // {0} is the integer id, and {1} is either "LEFT" or empty, placed in front of the
                // JOIN keyword. The data join stays inner in both cases, so a header without
                // stored data never returns a row.
                var sql = string.Format(@"SELECT
                        D.ID,
                        D.DANE,
                        I.KSEFNUMBER,
                        I.ISSUEDATE,
                        I.SELLER_NIP,
                        I.BUYER_IDENTIFIER_TYPE,
                        I.BUYER_IDENTIFIER_VALUE,
                        I.CURRENCY,
                        I.INVOICETYPE,
                        I.NETAMOUNT,
                        I.GROSSAMOUNT,
                        I.VATAMOUNT,
                        I.INTERNALSTATUS,
                        RD.KOD,
                        RD.OPIS,
                        RD.REGULY
                    FROM
                        EAC_KSEF_FAKT_NAG I
                        JOIN EAC_KSEF_FAKT_DANE D ON D.ID = I.ID
                        {1} JOIN EAC_KSEF_RODZAJE_DOK RD ON RD.ID = I.ID_RODZAJU_DOK 
                    WHERE
                       I.ID = {0}
                   
                    ", id, optional);

                // Callers in this class treat a null DataRow from ExecuteSqlDr as "no matching
                // row", so a missing id should be expected to come back as null here.
                return Helpers.ExecuteSqlDr(this, sql);
            }
            finally
            {
                if (trans == null)
                {
                    this.CommitTransaction();
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Returns the item-position to group map for one invoice, read from EAC_KSEF_FAKT_GRUPY in
        /// position order.
        /// </summary>
        public Dictionary<int, string> GetInvoiceItemGroups(FbTransaction? trans, int id)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                this.BeginTransaction(new FbTransactionOptions { TransactionBehavior = FbTransactionBehavior.Read });
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {               
                var sql = string.Format(@"SELECT
                        G.LP_POZYCJI,
                        G.GRUPA
                    FROM
                        EAC_KSEF_FAKT_GRUPY G
                    WHERE
                       G.ID_FAKTURY = {0}
                    ORDER BY
                        G.LP_POZYCJI
                    ", id);

                var data = Helpers.ExecuteSqlDT(this, sql);
                // Dictionary.Add would throw on a repeated LP_POZYCJI. UpdateInvoiceItemGroup
                // writes with MATCHING (ID_FAKTURY, LP_POZYCJI), which keeps at most one row per
                // position for an invoice.
                var result = new Dictionary<int, string>();

                foreach (DataRow row in data.Rows)
                {
                    result.Add(Convert.ToInt32(row["LP_POZYCJI"]), Convert.ToString(row["GRUPA"]));
                }

                return result;
            }
            finally
            {
                if (trans == null)
                {
                    this.CommitTransaction();
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Returns the raw DANE bytes stored for a header ID by InsertInvoiceData, or null when no
        /// row exists for that ID.
        /// </summary>
        public byte[] GetInvoiceXml(FbTransaction? trans, int id)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                this.BeginTransaction(new FbTransactionOptions { TransactionBehavior = FbTransactionBehavior.Read });
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {
                var sql = string.Format(@"SELECT
                        D.ID,
                        D.DANE                        
                    FROM
                        EAC_KSEF_FAKT_DANE D 
                    WHERE
                       D.ID = {0}
                   
                    ", id);

                var data = Helpers.ExecuteSqlDr(this, sql);
                // A missing row comes back from ExecuteSqlDr as null, and the method returns null
                // instead of casting.
                if (data != null)
                {
                    return (byte[])data["DANE"];
                }
                return null;
            }
            finally
            {
                if (trans == null)
                {
                    this.CommitTransaction();
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Reports whether any header already carries the given KSeF number, so the import can skip
        /// invoices it has already stored.
        /// </summary>
        public bool IsInvoiceImported(FbTransaction? trans, string ksefNumber)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                this.BeginTransaction(new FbTransactionOptions { TransactionBehavior = FbTransactionBehavior.Read });
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {
                // FIRST 1 stops the scan at the first match, because only existence matters.
                // Quotes in the number are doubled. A null ksefNumber throws before any query
                // runs.
                var sql = string.Format(@"SELECT FIRST 1 ID FROM EAC_KSEF_FAKT_NAG WHERE KSEFNUMBER = '{0}'", ksefNumber.Replace("'", "''"));

                var result = Helpers.ExecuteSqlDr(this, sql);
                // Any returned row, whatever its ID, means the number is already present.
                if(result != null) return true;

                return false;
            }
            finally
            {
                if (trans == null)
                {
                    this.CommitTransaction();
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Inserts a full header row under a freshly generated ID and returns that ID. Callers pass
        /// the ID on to InsertInvoiceData and InsertInvoiceHeaderSubject, because those rows are
        /// keyed by it.
        /// </summary>
        public int InsertInvoiceHeader(FbTransaction? trans, DateTime? issueDate, DateTime? permanentStorageDate, DateTime? invoicingDate, DateTime? acquisitionDate, string ksefNumber, string invoiceNumber, string seller_nip,
                       string seller_name, string buyer_identifier_type, string buyer_identifier_value, string buyer_name,
                       decimal netAmount, decimal grossAmount, decimal vatAmount, string currency, string invoicingMode,
                       string invoiceType, string formCode_systemCode, string formCode_schemaVersion, string formCode_value, bool isSelfInvoicing, bool hasAttachment,
                       string invoiceHash, int internalStatus, DateTime internalStatusDate, string internalStatusUser, int docKindId)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                // Write combined with NoWait makes a lock conflict with another transaction raise
                // an error at once instead of blocking until the other transaction finishes.
                this.BeginTransaction(new FbTransactionOptions { TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait });
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }

            // r3Id keeps the value 1 only if the generator query returns no row. In normal
            // operation it is replaced by the generated value.
            var r3Id = 1;

            try
            {
                // GEN_ID with step 1 advances the sequence and returns the new value. Because
                // generators are not rolled back, a failed insert leaves a gap in the IDs.
                var sql = "SELECT GEN_ID(EAC_KSEF_FAKT_NAG_ID_GEN, 1) FROM rdb$database;";

                var data = Helpers.ExecuteSqlDT(this, sql);
                if (data.Rows.Count > 0)
                {
                    r3Id = Convert.ToInt32(data.Rows[0][0]);
                }

                var insertSql = @"INSERT INTO EAC_KSEF_FAKT_NAG (
                        ID,
                        ISSUEDATE,
                        PERMANENTSTORAGEDATE,
                        INVOICINGDATE,
                        ACQUISITIONDATE,
                        KSEFNUMBER,
                        INVOICENUMBER,
                        SELLER_NIP,
                        SELLER_NAME,
                        BUYER_IDENTIFIER_TYPE,
                        BUYER_IDENTIFIER_VALUE,
                        BUYER_NAME,
                        NETAMOUNT,
                        GROSSAMOUNT,
                        VATAMOUNT,
                        CURRENCY,
                        INVOICINGMODE,
                        INVOICETYPE,
                        FORMCODE_SYSTEMCODE,
                        FORMCODE_SCHEMAVERSION,
                        FORMCODE_VALUE,
                        ISSELFINVOICING,
                        HASATTACHMENT,
                        INVOICEHASH,
                        INTERNALSTATUS,
                        INTERNALSTATUSDATE,
                        INTERNALSTATUSUSER,
                        ID_RODZAJU_DOK
                    ) VALUES (
                        @ID,
                        @ISSUEDATE,
                        @PERMANENTSTORAGEDATE,
                        @INVOICINGDATE,
                        @ACQUISITIONDATE,
                        @KSEFNUMBER,
                        @INVOICENUMBER,
                        @SELLER_NIP,
                        @SELLER_NAME,
                        @BUYER_IDENTIFIER_TYPE,
                        @BUYER_IDENTIFIER_VALUE,
                        @BUYER_NAME,
                        @NETAMOUNT,
                        @GROSSAMOUNT,
                        @VATAMOUNT,
                        @CURRENCY,
                        @INVOICINGMODE,
                        @INVOICETYPE,
                        @FORMCODE_SYSTEMCODE,
                        @FORMCODE_SCHEMAVERSION,
                        @FORMCODE_VALUE,
                        @ISSELFINVOICING,
                        @HASATTACHMENT,
                        @INVOICEHASH,
                        @INTERNALSTATUS,
                        @INTERNALSTATUSDATE,
                        @INTERNALSTATUSUSER,
                        @ID_RODZAJU_DOK
                    );";

                // Parameters go into a SortedList keyed by their SQL names. Adding the same key
                // twice throws, so each parameter is added exactly once.
                var eparams = new SortedList();
                eparams.Add("@ID", r3Id);
                eparams.Add("@ISSUEDATE", issueDate);
                eparams.Add("@PERMANENTSTORAGEDATE", permanentStorageDate);
                eparams.Add("@INVOICINGDATE", invoicingDate);
                eparams.Add("@ACQUISITIONDATE", acquisitionDate);
                eparams.Add("@KSEFNUMBER", ksefNumber);
                eparams.Add("@INVOICENUMBER", invoiceNumber);
                eparams.Add("@SELLER_NIP", seller_nip);
                eparams.Add("@SELLER_NAME", seller_name);
                eparams.Add("@BUYER_IDENTIFIER_TYPE", buyer_identifier_type);
                eparams.Add("@BUYER_IDENTIFIER_VALUE", buyer_identifier_value);
                eparams.Add("@BUYER_NAME", buyer_name);
                eparams.Add("@NETAMOUNT", netAmount);
                eparams.Add("@GROSSAMOUNT", grossAmount);
                eparams.Add("@VATAMOUNT", vatAmount);
                eparams.Add("@CURRENCY", currency);
                eparams.Add("@INVOICINGMODE", invoicingMode);
                eparams.Add("@INVOICETYPE", invoiceType);
                eparams.Add("@FORMCODE_SYSTEMCODE", formCode_systemCode);
                eparams.Add("@FORMCODE_SCHEMAVERSION", formCode_schemaVersion);
                eparams.Add("@FORMCODE_VALUE", formCode_value);
                // The two flags are stored as integers, 1 for true and 0 for false.
                eparams.Add("@ISSELFINVOICING", isSelfInvoicing ? 1 : 0);
                eparams.Add("@HASATTACHMENT", hasAttachment ? 1 : 0);
                eparams.Add("@INVOICEHASH", invoiceHash);
                eparams.Add("@INTERNALSTATUS", internalStatus);
                eparams.Add("@INTERNALSTATUSDATE", internalStatusDate);
                eparams.Add("@INTERNALSTATUSUSER", internalStatusUser);
                // A docKindId of -1 marks an invoice with no document kind and stores NULL. Such a
                // header is excluded by GetInvoicesForImport until UpdateInvoiceHeaderDocKindId
                // sets a kind.
                if (docKindId != -1)
                {
                    eparams.Add("@ID_RODZAJU_DOK", docKindId);
                }
                else
                {
                    eparams.Add("@ID_RODZAJU_DOK", DBNull.Value);
                }

                Helpers.ExecuteSql(this, insertSql, eparams);

                // The value returned is the ID that was written, so callers can link data and
                // subject rows to it in the same transaction.
                return r3Id;
            }
            finally
            {
                if (trans == null)
                {
                    this.CommitTransaction();
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Inserts a minimal header with only its KSeF number and status fields, and returns the
        /// generated ID from the same generator as the full overload.
        /// </summary>
        public int InsertInvoiceHeader(FbTransaction? trans, string ksefNumber, int internalStatus, DateTime internalStatusDate, string internalStatusUser)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                this.BeginTransaction(new FbTransactionOptions { TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait });
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            var r3Id = 1;

            try
            {
                var sql = "SELECT GEN_ID(EAC_KSEF_FAKT_NAG_ID_GEN, 1) FROM rdb$database;";

                var data = Helpers.ExecuteSqlDT(this, sql);
                if (data.Rows.Count > 0)
                {
                    r3Id = Convert.ToInt32(data.Rows[0][0]);
                }

                // Every column not listed here receives the table's default or NULL. This includes
                // ID_RODZAJU_DOK, so the row is not picked up for import.
                var insertSql = @"INSERT INTO EAC_KSEF_FAKT_NAG (
                        ID,
                        KSEFNUMBER,
                        INTERNALSTATUS,
                        INTERNALSTATUSDATE,
                        INTERNALSTATUSUSER
                    ) VALUES (
                        @ID,                        
                        @KSEFNUMBER,                        
                        @INTERNALSTATUS,
                        @INTERNALSTATUSDATE,
                        @INTERNALSTATUSUSER
                    );";

                var eparams = new SortedList();
                eparams.Add("@ID", r3Id);
                eparams.Add("@KSEFNUMBER", ksefNumber);
                eparams.Add("@INTERNALSTATUS", internalStatus);
                eparams.Add("@INTERNALSTATUSDATE", internalStatusDate);
                eparams.Add("@INTERNALSTATUSUSER", internalStatusUser);

                Helpers.ExecuteSql(this, insertSql, eparams);

                return r3Id;
            }
            finally
            {
                if (trans == null)
                {
                    this.CommitTransaction();
                    this.Close();
                }
            }
        }

        public void UpdateInvoiceHeaderField(FbTransaction? trans, int invoiceHeaderId, string field, object data)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                this.BeginTransaction(new FbTransactionOptions { TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait });
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {
                // Only the row with the given ID changes. An unknown ID updates nothing and raises
                // no error.
                var sql = string.Format(@"UPDATE EAC_KSEF_FAKT_NAG SET
                        {0} = @VAL
                        WHERE ID = @ID;", field);

                var eparams = new SortedList();
                eparams.Add("@ID", invoiceHeaderId);
                eparams.Add("@VAL", data);

                Helpers.ExecuteSql(this, sql, eparams);
            }
            finally
            {
                if (trans == null)
                {
                    this.CommitTransaction();
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Stores the group for one item position of an invoice, overwriting any group already set
        /// for that position.
        /// </summary>
        public void UpdateInvoiceItemGroup(FbTransaction? trans, int invoiceHeaderId, int itemPosition, string group)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                this.BeginTransaction(new FbTransactionOptions { TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait });
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {
                // UPDATE OR INSERT with MATCHING on (ID_FAKTURY, LP_POZYCJI) updates the existing
                // row for that pair or inserts a new one. This keeps the pair unique, which
                // GetInvoiceItemGroups depends on.
                var sql = string.Format(@"UPDATE OR INSERT INTO EAC_KSEF_FAKT_GRUPY (ID_FAKTURY, LP_POZYCJI, GRUPA)
                        VALUES (@ID_FAKTURY, @LP_POZYCJI, @GRUPA)
                        MATCHING (ID_FAKTURY, LP_POZYCJI);");

                var eparams = new SortedList();
                eparams.Add("@ID_FAKTURY", invoiceHeaderId);
                eparams.Add("@LP_POZYCJI", itemPosition);
                eparams.Add("@GRUPA", group);

                Helpers.ExecuteSql(this, sql, eparams);
            }
            finally
            {
                if (trans == null)
                {
                    this.CommitTransaction();
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Removes the group of one item position. When no row exists for the pair, nothing happens
        /// and no error is raised.
        /// </summary>
        public void ClearInvoiceItemGroup(FbTransaction? trans, int invoiceHeaderId, int itemPosition)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                this.BeginTransaction(new FbTransactionOptions { TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait });
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {
                var sql = string.Format(@"DELETE FROM EAC_KSEF_FAKT_GRUPY 
                        WHERE ID_FAKTURY = @ID_FAKTURY AND LP_POZYCJI = @LP_POZYCJI;");

                var eparams = new SortedList();
                eparams.Add("@ID_FAKTURY", invoiceHeaderId);
                eparams.Add("@LP_POZYCJI", itemPosition);                

                Helpers.ExecuteSql(this, sql, eparams);
            }
            finally
            {
                if (trans == null)
                {
                    this.CommitTransaction();
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Adds a "field: error" entry to the header's INTERNALERROR text without losing the
        /// entries already stored there.
        /// </summary>
        public void AppendInvoiceHeaderError(FbTransaction? trans, int invoiceHeaderId, string field, string error)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                this.BeginTransaction(new FbTransactionOptions { TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait });
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {
                // A NULL or empty INTERNALERROR is replaced by the new entry; otherwise the entry
                // is appended after "; ". For example, with "A: x" stored, field "B" and error "y"
                // give "A: x; B: y".
                var sql = string.Format(@"UPDATE EAC_KSEF_FAKT_NAG SET
                        INTERNALERROR = CASE 
                            WHEN INTERNALERROR IS NULL OR INTERNALERROR = '' THEN @INTERNALERROR
                            ELSE INTERNALERROR || '; ' || @INTERNALERROR
                        END
                        WHERE ID = @ID;", field);

                var eparams = new SortedList();
                eparams.Add("@ID", invoiceHeaderId);
                // The field name and the message are joined as "field: error" in C#, and the
                // result is bound as a single parameter.
                eparams.Add("@INTERNALERROR", string.Format("{0}: {1}", field, error));

                Helpers.ExecuteSql(this, sql, eparams);
            }
            finally
            {
                if (trans == null)
                {
                    this.CommitTransaction();
                    this.Close();
                }
            }
        }

        /// <summary>
        /// From 0 to 1
        /// From 0 to 2
        /// From 1 to 2
        /// From 2 to 1
        /// </summary>
        public void UpdateInvoiceHeaderStatus(FbTransaction? trans, int invoiceHeaderId, int status, DateTime date, string modifier)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                this.BeginTransaction(new FbTransactionOptions { TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait });
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {
                // The WHERE clause lets a row in status 0 take any new status. Outside status 0,
                // only the 1 to 2 and 2 to 1 moves are allowed. For example, a row in status 1
                // asked for status 3 matches nothing and stays unchanged.
                var sql = string.Format(@"UPDATE EAC_KSEF_FAKT_NAG SET
                        INTERNALSTATUS = @INTERNALSTATUS,
                        INTERNALSTATUSDATE = @INTERNALSTATUSDATE,
                        INTERNALSTATUSUSER = @INTERNALSTATUSUSER
                        WHERE ID = @ID AND (
                            INTERNALSTATUS = 0 OR 
                            (INTERNALSTATUS = 2 AND @INTERNALSTATUS = 1) OR
                            (INTERNALSTATUS = 1 AND @INTERNALSTATUS = 2)
                        )
                    ");

                var eparams = new SortedList();
                eparams.Add("@ID", invoiceHeaderId);
                eparams.Add("@INTERNALSTATUS", status);
                eparams.Add("@INTERNALSTATUSDATE", date);
                eparams.Add("@INTERNALSTATUSUSER", modifier);

                // A refused transition updates zero rows and raises no error, so callers cannot
                // tell from this method whether the status actually changed.
                Helpers.ExecuteSql(this, sql, eparams);
            }
            finally
            {
                if (trans == null)
                {
                    this.CommitTransaction();
                    this.Close();
                }
            }
        }


        /// <summary>
        /// Marks a header as registered with status 3, records the accounting document ID and the
        /// change date and user, and clears ID_IMP_LOG_ID.
        /// </summary>
        public void SetInvoiceHeaderStatusAsRegistered(FbTransaction? trans, int invoiceHeaderId, int accountDocId, DateTime date, string modifier)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                this.BeginTransaction(new FbTransactionOptions { TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait });
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {
                // No status guard is applied, so any header ID is updated. Clearing ID_IMP_LOG_ID
                // removes the log join that GetInvoices uses to show BLAD_KSIEGOWANIA, so an
                // earlier posting error stops appearing.
                var sql = string.Format(@"UPDATE EAC_KSEF_FAKT_NAG SET
                        INTERNALSTATUS = 3,
                        INTERNALSTATUSDATE = @INTERNALSTATUSDATE,
                        INTERNALSTATUSUSER = @INTERNALSTATUSUSER,
                        ID_DOK_KSIEG = @ID_DOK_KSIEG,
                        ID_IMP_LOG_ID = NULL
                        WHERE ID = @ID
                    ");

                var eparams = new SortedList();
                eparams.Add("@ID", invoiceHeaderId);
                eparams.Add("@ID_DOK_KSIEG", accountDocId);
                eparams.Add("@INTERNALSTATUSDATE", date);
                eparams.Add("@INTERNALSTATUSUSER", modifier);

                Helpers.ExecuteSql(this, sql, eparams);
            }
            finally
            {
                if (trans == null)
                {
                    this.CommitTransaction();
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Returns a header to status 1 and clears both the accounting document link and the log
        /// link.
        /// </summary>
        public void SetInvoiceHeaderStatusAsReadyForRegister(FbTransaction? trans, int invoiceHeaderId, DateTime date, string modifier)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                this.BeginTransaction(new FbTransactionOptions { TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait });
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {
                // Like the registered variant, this ignores the current status. Afterwards the row
                // is offered by GetInvoicesForImport again, provided it has a document kind.
                var sql = string.Format(@"UPDATE EAC_KSEF_FAKT_NAG SET
                        INTERNALSTATUS = 1,
                        INTERNALSTATUSDATE = @INTERNALSTATUSDATE,
                        INTERNALSTATUSUSER = @INTERNALSTATUSUSER,
                        ID_DOK_KSIEG = NULL,
                        ID_IMP_LOG_ID = NULL
                        WHERE ID = @ID
                    ");

                var eparams = new SortedList();
                eparams.Add("@ID", invoiceHeaderId);
                eparams.Add("@INTERNALSTATUSDATE", date);
                eparams.Add("@INTERNALSTATUSUSER", modifier);

                Helpers.ExecuteSql(this, sql, eparams);
            }
            finally
            {
                if (trans == null)
                {
                    this.CommitTransaction();
                    this.Close();
                }
            }
        }


        /// <summary>
        /// Assigns a document kind to a header, but only while the header is still in status 0 or
        /// 1.
        /// </summary>
        public void UpdateInvoiceHeaderDocKindId(FbTransaction? trans, int invoiceHeaderId, int docKindId)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                this.BeginTransaction(new FbTransactionOptions { TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait });
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {
                // Headers in status -1, 2 or 3 match nothing, so the call leaves them unchanged
                // without an error.
                var sql = string.Format(@"UPDATE EAC_KSEF_FAKT_NAG SET
                        ID_RODZAJU_DOK = @ID_RODZAJU_DOK
                        WHERE ID = @ID AND INTERNALSTATUS IN (0, 1)
                    ");

                var eparams = new SortedList();
                eparams.Add("@ID", invoiceHeaderId);
                eparams.Add("@ID_RODZAJU_DOK", docKindId);

                Helpers.ExecuteSql(this, sql, eparams);
            }
            finally
            {
                if (trans == null)
                {
                    this.CommitTransaction();
                    this.Close();
                }
            }
        }




        /// <summary>
        /// Inserts one subject row linked to a header through ID_KSEF_FAKT_NAG and returns its new
        /// ID.
        /// </summary>
        public int InsertInvoiceHeaderSubject(FbTransaction? trans, int invoiceHeaderId, string identifier_type, string identifier_value, string sName, int sRrole)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                this.BeginTransaction(new FbTransactionOptions { TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait });
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }

            var r3Id = 1;

            try
            {
                // Subject IDs come from their own generator, separate from the header generator.
                // Each subject therefore has an ID independent of its header's ID.
                var sql = "SELECT GEN_ID(EAC_KSEF_FAKT_NAG_PDT_ID_GEN, 1) FROM rdb$database;";

                var data = Helpers.ExecuteSqlDT(this, sql);
                if (data.Rows.Count > 0)
                {
                    r3Id = Convert.ToInt32(data.Rows[0][0]);
                }

                var insertSql = @"INSERT INTO EAC_KSEF_FAKT_NAG_PDT (
                        ID,
                        ID_KSEF_FAKT_NAG,
                        IDENTIFIER_TYPE,
                        IDENTIFIER_VALUE,
                        SNAME,
                        SRROLE
                    ) VALUES (
                        @ID,
                        @ID_KSEF_FAKT_NAG,
                        @IDENTIFIER_TYPE,
                        @IDENTIFIER_VALUE,
                        @SNAME,
                        @SRROLE
                    );";

                var eparams = new SortedList();
                eparams.Add("@ID", r3Id);
                eparams.Add("@ID_KSEF_FAKT_NAG", invoiceHeaderId);
                eparams.Add("@IDENTIFIER_TYPE", identifier_type);
                eparams.Add("@IDENTIFIER_VALUE", identifier_value);
                eparams.Add("@SNAME", sName);
                eparams.Add("@SRROLE", sRrole);

                Helpers.ExecuteSql(this, insertSql, eparams);

                return r3Id;
            }
            finally
            {
                if (trans == null)
                {
                    this.CommitTransaction();
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Stores the raw invoice bytes under the header's own ID. GetInvoice, GetInvoiceXml and
        /// GetInvoicesForImport all find these bytes by joining D.ID to I.ID.
        /// </summary>
        public void InsertInvoiceData(FbTransaction? trans, int invoiceHeaderId, byte[] data)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                this.BeginTransaction(new FbTransactionOptions { TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait });
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {
                // The ID is not generated here. The header must be inserted first, and a second
                // call for the same header would insert a second row with that same ID.
                var insertSql = @"INSERT INTO EAC_KSEF_FAKT_DANE (
                        ID,
                        DANE
                    ) VALUES (
                        @ID,
                        @DANE
                    );";

                var eparams = new SortedList();
                eparams.Add("@ID", invoiceHeaderId);
                eparams.Add("@DANE", data);

                Helpers.ExecuteSql(this, insertSql, eparams);
            }
            finally
            {
                if (trans == null)
                {
                    this.CommitTransaction();
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Lists document kinds as ID, code and description, filtered the same way as GetInvoices
        /// and ordered by code.
        /// </summary>
        public DataTable GetInvoiceKinds(FbTransaction? trans, string field, string keyword)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                this.BeginTransaction(new FbTransactionOptions { TransactionBehavior = FbTransactionBehavior.Read });
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {
                string whereKeyword = "";              

                // As in GetInvoices, an empty keyword disables the filter, and field is placed
                // into the SQL as the column expression to match.
                if (keyword != string.Empty)
                    whereKeyword = string.Format("AND UPPER({0}) LIKE '%{1}%'", field, keyword.ToUpper().Replace("'", "''"));

                var sql = string.Format(@"SELECT
                        R.ID,
                        R.KOD,
                        R.OPIS                        
                    FROM
                        EAC_KSEF_RODZAJE_DOK R
                    WHERE
                        1=1 {0} 
                    ORDER BY
                        R.KOD
                    ", whereKeyword);

                return Helpers.ExecuteSqlDT(this, sql);
            }
            finally
            {
                if (trans == null)
                {
                    this.CommitTransaction();
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Loads every document kind and deserializes its REGULY bytes into
        /// DaoKSeFInvoiceKindRules, keyed by kind ID.
        /// </summary>
        public Dictionary<int, DaoKSeFInvoiceKindRules> GetInvoiceKinds(FbTransaction? trans)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                this.BeginTransaction(new FbTransactionOptions { TransactionBehavior = FbTransactionBehavior.Read });
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {
                var sql = string.Format(@"SELECT
                        R.ID,
                        R.KOD,
                        R.OPIS,
                        R.REGULY                    
                    FROM
                        EAC_KSEF_RODZAJE_DOK R
                    WHERE
                        1=1  
                    ORDER BY
                        R.KOD
                    ");

                var data = Helpers.ExecuteSqlDT(this, sql);

                var result = new Dictionary<int, DaoKSeFInvoiceKindRules>();

                foreach (DataRow row in data.Rows)
                {
                    // REGULY is decoded as UTF-8 text before XML deserialization. A NULL REGULY,
                    // or text that does not deserialize into the rules type, throws and fails the
                    // whole call.
                    var sxml = Encoding.UTF8.GetString((Byte[])row["REGULY"]);
                    var xmlSerializer = new XmlSerializer(typeof(DaoKSeFInvoiceKindRules));
                    using (var reader = new StringReader(sxml))
                    {
                        // IDs come from the table key, so Add never meets a duplicate.
                        result.Add(Convert.ToInt32(row["ID"]), (DaoKSeFInvoiceKindRules)xmlSerializer.Deserialize(reader));
                    }
                }

                return result;
            }
            finally
            {
                if (trans == null)
                {
                    this.CommitTransaction();
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Does the same as the rules-only GetInvoiceKinds, but also keeps each source DataRow next
        /// to its parsed rules, so callers can read the code and description without a second
        /// query.
        /// </summary>
        public Dictionary<int, (DaoKSeFInvoiceKindRules Rules, DataRow DataRow)> GetInvoiceKindsFull(FbTransaction? trans)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                this.BeginTransaction(new FbTransactionOptions { TransactionBehavior = FbTransactionBehavior.Read });
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {
                var sql = string.Format(@"SELECT
                        R.ID,
                        R.KOD,
                        R.OPIS,
                        R.REGULY                    
                    FROM
                        EAC_KSEF_RODZAJE_DOK R
                    WHERE
                        1=1  
                    ORDER BY
                        R.KOD
                    ");

                var data = Helpers.ExecuteSqlDT(this, sql);

                var result = new Dictionary<int, (DaoKSeFInvoiceKindRules Rules, DataRow DataRow)>();

                foreach (DataRow row in data.Rows)
                {
                    var sxml = Encoding.UTF8.GetString((Byte[])row["REGULY"]);
                    var xmlSerializer = new XmlSerializer(typeof(DaoKSeFInvoiceKindRules));
                    using (var reader = new StringReader(sxml))
                    {
                        var rules = (DaoKSeFInvoiceKindRules)xmlSerializer.Deserialize(reader);

                        // The DataRow belongs to the DataTable filled by Helpers.ExecuteSqlDT. It
                        // stays readable after this method has closed its connection.
                        result.Add(Convert.ToInt32(row["ID"]), (rules, row));
                    }
                }

                return result;
            }
            finally
            {
                if (trans == null)
                {
                    this.CommitTransaction();
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Returns the ID, code, description and raw REGULY bytes of one document kind, or whatever
        /// ExecuteSqlDr yields when the ID does not exist.
        /// </summary>
        public DataRow GetInvoiceKindDetails(FbTransaction? trans, int id)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                this.BeginTransaction(new FbTransactionOptions { TransactionBehavior = FbTransactionBehavior.Read });
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {
                var sql = string.Format(@"SELECT
                        R.ID,
                        R.KOD,
                        R.OPIS,
                        R.REGULY
                    FROM
                        EAC_KSEF_RODZAJE_DOK R
                    WHERE
                        R.ID = {0}                    
                    ", id);

                var data = Helpers.ExecuteSqlDr(this, sql);

                return data;
            }
            finally
            {
                if (trans == null)
                {
                    this.CommitTransaction();
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Inserts a document kind under a new generated ID and returns that ID. The rules bytes
        /// are stored unchanged.
        /// </summary>
        public int InsertInvoiceKind(FbTransaction? trans, string code, string description, byte[] rules)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                this.BeginTransaction(new FbTransactionOptions { TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait });
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }

            var r3Id = 1;

            try
            {
                var sql = "SELECT GEN_ID(EAC_KSEF_RODZAJE_DOK_ID_GEN, 1) FROM rdb$database;";

                var data = Helpers.ExecuteSqlDT(this, sql);
                if (data.Rows.Count > 0)
                {
                    r3Id = Convert.ToInt32(data.Rows[0][0]);
                }

                var insertSql = @"INSERT INTO EAC_KSEF_RODZAJE_DOK (
                        ID,
                        KOD,
                        OPIS,
                        REGULY
                    ) VALUES (
                        @ID,
                        @KOD,
                        @OPIS,
                        @REGULY
                    );";

                var eparams = new SortedList();
                eparams.Add("@ID", r3Id);
                eparams.Add("@KOD", code);
                eparams.Add("@OPIS", description);
                // The rules loaders decode REGULY as UTF-8 XML, so these bytes must be UTF-8 XML
                // of DaoKSeFInvoiceKindRules for the kind to load later.
                eparams.Add("@REGULY", rules);

                Helpers.ExecuteSql(this, insertSql, eparams);

                return r3Id;
            }
            finally
            {
                if (trans == null)
                {
                    this.CommitTransaction();
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Overwrites the code, description and rules of an existing kind. The same UTF-8 XML
        /// requirement for rules applies as on insert.
        /// </summary>
        public void UpdateInvoiceKind(FbTransaction? trans, int id, string code, string description, byte[] rules)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                this.BeginTransaction(new FbTransactionOptions { TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait });
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {
                var insertSql = @"UPDATE EAC_KSEF_RODZAJE_DOK SET                        
                        KOD = @KOD,
                        OPIS = @OPIS,
                        REGULY = @REGULY
                     WHERE ID=@ID;";

                var eparams = new SortedList();
                eparams.Add("@ID", id);
                eparams.Add("@KOD", code);
                eparams.Add("@OPIS", description);
                eparams.Add("@REGULY", rules);

                Helpers.ExecuteSql(this, insertSql, eparams);
            }
            finally
            {
                if (trans == null)
                {
                    this.CommitTransaction();
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Deletes a document kind by ID without checking whether any header still uses it.
        /// CanDeleteInvoiceKind performs that check.
        /// </summary>
        public void DeleteInvoiceKind(FbTransaction? trans, int id)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                this.BeginTransaction(new FbTransactionOptions { TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait });
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {
                var insertSql = @"DELETE FROM EAC_KSEF_RODZAJE_DOK 
                     WHERE ID=@ID;";

                var eparams = new SortedList();
                eparams.Add("@ID", id);

                Helpers.ExecuteSql(this, insertSql, eparams);
            }
            finally
            {
                if (trans == null)
                {
                    this.CommitTransaction();
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Returns false as soon as any header still points to this kind through ID_RODZAJU_DOK,
        /// and true when none does.
        /// </summary>
        public bool CanDeleteInvoiceKind(FbTransaction? trans, int id)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                this.BeginTransaction(new FbTransactionOptions { TransactionBehavior = FbTransactionBehavior.Read });
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {
                var sql = string.Format(@"SELECT FIRST 1 ID FROM EAC_KSEF_FAKT_NAG WHERE ID_RODZAJU_DOK = {0}", id);

                var result = Helpers.ExecuteSqlDr(this, sql);
                if (result != null) return false;

                return true;
            }
            finally
            {
                if (trans == null)
                {
                    this.CommitTransaction();
                    this.Close();
                }
            }
        }


        /// <summary>
        /// Returns false when the header's ID_DOK_KSIEG points to an existing row in
        /// R3_ACCOUNT_DOCUMENTS. A header with no link, or with a link to a document that no longer
        /// exists, can be deleted.
        /// </summary>
        public bool CanDeleteInvoice(FbTransaction? trans, int id)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                this.BeginTransaction(new FbTransactionOptions { TransactionBehavior = FbTransactionBehavior.Read });
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {
                // The inner join only produces a row when the linked accounting document still
                // exists, so a missing document yields true.
                var sql = string.Format(@"SELECT FIRST 1
                        1
                    FROM
                        R3_ACCOUNT_DOCUMENTS A
                        JOIN EAC_KSEF_FAKT_NAG K ON K.ID_DOK_KSIEG = A.ID
                    WHERE
                        K.ID = {0}", id);

                var result = Helpers.ExecuteSqlDr(this, sql);
                if (result != null) return false;

                return true;
            }
            finally
            {
                if (trans == null)
                {
                    this.CommitTransaction();
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Deletes a header together with its subjects and its data row. Unlike the other writers,
        /// it commits only after all three deletes succeed and rolls back its own transaction on
        /// failure.
        /// </summary>
        public void DeleteInvoice(FbTransaction? trans, int id)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                this.BeginTransaction(new FbTransactionOptions { TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait });
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {
                // Subjects go first, then the data row, and the header last. This order never
                // leaves a subject or data row pointing at a header that is already gone.
                var insertSql = @"DELETE FROM EAC_KSEF_FAKT_NAG_PDT 
                     WHERE ID_KSEF_FAKT_NAG=@ID;";

                var eparams = new SortedList();
                eparams.Add("@ID", id);

                Helpers.ExecuteSql(this, insertSql, eparams);

                insertSql = @"DELETE FROM EAC_KSEF_FAKT_DANE 
                     WHERE ID=@ID;";

                eparams = new SortedList();
                eparams.Add("@ID", id);

                Helpers.ExecuteSql(this, insertSql, eparams);

                insertSql = @"DELETE FROM EAC_KSEF_FAKT_NAG 
                     WHERE ID=@ID;";

                eparams = new SortedList();
                eparams.Add("@ID", id);

                Helpers.ExecuteSql(this, insertSql, eparams);

                // The commit sits inside the try block, so it runs only when every delete has
                // succeeded. A borrowed transaction is never committed here.
                if (trans == null)
                    this.CommitTransaction();
            }
            catch
            {
                // On any exception, a transaction this method opened is rolled back before the
                // exception is rethrown. A borrowed one is left for the caller to roll back.
                if (trans == null)
                    this.RollbackTransaction();
                throw;
            }
            finally
            {
                if (trans == null)
                {
                    // Only the connection is closed here, because commit and rollback have already
                    // been handled in the try and catch blocks.
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Returns the IDs of headers that carry an ID_DOK_KSIEG for which no accounting document
        /// exists any more. These are headers that look registered but have nothing behind them.
        /// </summary>
        public DataTable GetNoneRegisteredInvoicesMarkedAsRegistered(FbTransaction? trans)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                this.BeginTransaction(new FbTransactionOptions { TransactionBehavior = FbTransactionBehavior.Read });
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {

                // The correlated subquery returns an empty set when the linked document is
                // missing, so NOT IN holds only for such headers. Headers with a NULL link are
                // excluded by the first condition.
                var sql = string.Format(@"SELECT
                        K.ID  
                    FROM 
                        EAC_KSEF_FAKT_NAG K  
                    WHERE
                        K.ID_DOK_KSIEG IS NOT NULL AND
                        K.ID_DOK_KSIEG NOT IN(SELECT A.ID FROM R3_ACCOUNT_DOCUMENTS A WHERE A.ID = K.ID_DOK_KSIEG)
                    ");

                return Helpers.ExecuteSqlDT(this, sql);
            }
            finally
            {
                if (trans == null)
                {
                    this.CommitTransaction();
                    this.Close();
                }
            }
        }
    }
}
