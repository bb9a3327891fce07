/*
 * Reads sales documents from a Firebird company database: headers come back as single DataRows,
 * while items, VAT breakdowns, payments, warehouse releases, linked orders and prepayment
 * documents come back as DataTables. Every public method takes an optional FbTransaction. With
 * null it opens a connection for Connection.CompanyName and a read-only transaction for that one
 * call; otherwise it runs on the caller's connection and transaction. The connection and
 * transaction sit in the inherited SqlConn and SqlTran fields, which all methods share and each
 * call overwrites, and the Helpers calls receive the instance itself rather than a connection. The
 * same GM_SPRZEDAZ_VAT table is read by different key columns: ID_FS for sales invoices, ID_KS for
 * corrections and ID_FZL for prepayment documents.
 */
using ExternalAccountancy.Dao.Common;
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;

namespace ExternalAccountancy.Dao
{
    /// <summary>
    /// Read-only queries over sales documents. Each method either runs in the caller's transaction
    /// or opens, commits and closes its own connection.
    /// </summary>
    public class DaoInvoice : Connection
    {
        /// <summary>
        /// Reads one GM_FS row, matched on its ID, and returns it as a DataRow through
        /// Helpers.ExecuteSqlDr; what comes back for an id with no row depends on that helper.
        /// Callers look values up by these column names, so renaming or dropping a column here
        /// changes what they find. The list covers number, dates, payer and recipient blocks, the
        /// WAL_* totals, settlement flags and the KSeF fields. The correction and prepayment
        /// headers return similar but not identical column sets.
        /// </summary>
        public DataRow GetInvoiceHeader(FbTransaction trans, int id)
        {
            if (trans == null)
            {
                // Without a caller transaction the method opens its own connection and a read-only
                // transaction, and the finally block commits and closes them. Every other method
                // in this class follows the same pattern.
                Open("company|" + Connection.CompanyName);
                var transactionOptions = new FbTransactionOptions();
                transactionOptions.TransactionBehavior = FbTransactionBehavior.Read;
                // A call without a caller transaction begins its own transaction, so values read
                // by separate calls do not come from one shared transaction. To read a header and
                // its items together, pass one transaction to both calls.
                BeginTransaction(transactionOptions);
            }
            else
            {
                // With a caller transaction, this instance takes over the caller's connection and
                // transaction. The finally block leaves both open because the caller owns them.
                // The fields keep pointing at them after the call returns.
                this.SqlConn = trans.Connection;
                // SqlConn is taken from trans.Connection rather than kept from an earlier call, so
                // the command and its transaction belong to the same connection, which the
                // Firebird ADO.NET client requires.
                this.SqlTran = trans;
            }
            // Open and BeginTransaction run before the try, so if either of them throws, the
            // finally block does not run for that failure.
            try
            {

                // The id is formatted straight into the text; for id 42 the condition reads F.ID =
                // 42.
                string query = string.Format(@"SELECT
                            F.NUMER,
                            F.DATA_WYSTAWIENIA,
                            F.DATA_SPRZEDAZY,
                            F.ID_PLATNIKA,
                            F.NIP_PLATNIKA,
                            F.NAZWA_PELNA_PLATNIKA,
                            F.ULICA_PLATNIKA,
                            F.NRDOMU_PLATNIKA,
                            F.NRLOKALU_PLATNIKA,
                            F.MIEJSCOWOSC_PLATNIKA,
                            F.KOD_PLATNIKA,
                            F.PANSTWO_PLATNIKA,
                            F.NIP_KOD_KRAJU_PLATNIKA,
                            F.ID_ODBIORCY,
                            F.NIP_ODBIORCY,
                            F.NAZWA_PELNA_ODBIORCY,
                            F.ULICA_ODBIORCY,
                            F.NRDOMU_ODBIORCY,
                            F.NRLOKALU_ODBIORCY,
                            F.MIEJSCOWOSC_ODBIORCY,
                            F.KOD_ODBIORCY,
                            F.PANSTWO_ODBIORCY,
                            F.WAL_WARTOSC_NETTO,
                            F.WAL_KWOTA_VAT,
                            F.WAL_WARTOSC_BRUTTO,
                            F.ID_WALUTY,
                            F.SPOSOB_LICZENIA,
                            F.TYP_DOK_MAGAZYNOWEGO,
                            F.CZY_METODA_KASOWA,
                            F.MECHANIZM_PODZIELONEJ_PLATNOSCI,
                            F.UWAGI,
                            F.KSEF_ODBIORCA_ROLA_PODMIOT3,
                            F.KSEF_ODBIORCA_ID_WEW_PODMIOT3,
                            F.GLN_PLATNIKA,
                            F.GLN_ODBIORCY,
                            F.SYGNATURA,
                            F.PODSTAWA_ZWOL_VAT_RODZAJ,
                            F.PODSTAWA_ZWOL_VAT_OPIS,
                            F.PROCEDURY_VAT,
                            F.KSEF_INF_DODATKOWE
                        FROM
                            GM_FS F
                        WHERE
                            F.ID = {0}", id);
                var dr = Helpers.ExecuteSqlDr(this, query);

                return dr;
            }
            finally
            {
                // Runs after the return value has been produced, so the row is fetched before the
                // transaction ends. Only the transaction opened above is committed and closed.
                if (trans == null)
                {
                    // Commit is used rather than rollback. The transaction was opened for reading
                    // only, so committing just ends it.
                    CommitTransaction();
                    Close();
                }
            }
        }

        /// <summary>
        /// Reads the KSEF_INF_DODATKOWE column of the given row from any table that has that
        /// column, as bytes. The return type allows null.
        /// </summary>
        public byte[]? GetKSeFExtraData(FbTransaction trans, int id, string table)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                var transactionOptions = new FbTransactionOptions();
                transactionOptions.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(transactionOptions);
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            // Unlike every other method here, the caller picks the source table. Among the queries
            // in this class, GM_FS, GM_KS and GM_FZL all select a KSEF_INF_DODATKOWE column. The
            // pattern also accepts lower-case names and a $ after the first character. Firebird
            // folds unquoted identifiers to upper case, so gm_fs addresses the same table as
            // GM_FS.
            try
            {
                // A table name cannot be passed as a parameter, so it is checked against a plain
                // identifier pattern before it goes into the text. For example, "GM_FS" passes,
                // while null, "GM FS" or "GM_FS;X" throw ArgumentException. The check is inside
                // the try, so a transaction opened above is still committed and closed.
                if (table == null || !Regex.IsMatch(table, @"^[A-Za-z_][A-Za-z0-9_$]*$"))
                    throw new ArgumentException("Invalid table name.", nameof(table));

                // The id is an int, so the formatted text holds only digits and an optional minus
                // sign.
                string query = string.Format(@"SELECT KSEF_INF_DODATKOWE FROM {0} WHERE ID = {1}", table, id);
                // The value comes from Helpers.ExecuteSqlScalarBinary. The nullable return type
                // lets a null from that helper pass to the caller unchanged, so callers must check
                // for it before using the bytes.
                var extraData = Helpers.ExecuteSqlScalarBinary(this, query);

                return extraData;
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
        /// Returns the item lines of one sales invoice from GM_FSPOZ, selected by ID_GLOWKI (the
        /// header id) rather than by their own ID. Each line is joined with its product in
        /// GM_TOWARY for PKWIU, GTIN, TYP and KOD_CN, and with GM_MIARY for the unit code returned
        /// as JEDNOSTKA. Both are inner joins, so a line whose product or chosen unit has no row is
        /// left out of the result. No ORDER BY is given, so callers that need LP order must sort
        /// the rows themselves.
        /// </summary>
        public DataTable GetInvoiceItems(FbTransaction trans, int id)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                var transactionOptions = new FbTransactionOptions();
                transactionOptions.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(transactionOptions);
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {
                // The unit id is JEDNOSTKA_ALT when that is set and the product's JEDNOSTKA
                // otherwise; an item with JEDNOSTKA_ALT 7 takes unit 7 whatever its product holds.
                // The GTU join is a left join, so a product with no matching ID_GTU_VAT keeps its
                // row with GTU null.
                string query = string.Format(@"SELECT
                            F.ID,
                            F.GUID,
                            F.LP,
                            F.SKROT_ALTERNATYWNY,
                            F.NAZWA_ALTERNATYWNA,
                            F.DATA_WYDANIA,
                            M.SKROT JEDNOSTKA,
                            F.CENA_SP_WAL_NETTO_ALT,
                            F.CENA_SP_WAL_BRUTTO_ALT,
                            F.ID_STAWKI,
                            F.ILOSC_ALT,
                            T.PKWIU,
                            T.GTIN,
                            F.UWAGI,
                            F.KURS,
                            F.PROCEDURA_VAT,
                            F.MECHANIZM_PODZIELONEJ_PLATNOSCI,
                            GTU.OZNACZENIE GTU,
                            F.KSEF_ID_STAWKI,
                            T.TYP,
                            F.ID_TOWARU,
                            T.KOD_CN
                        FROM
                            GM_FSPOZ F
                            JOIN GM_TOWARY T ON T.ID = F.ID_TOWARU
                            JOIN GM_MIARY M ON M.ID = (CASE WHEN F.JEDNOSTKA_ALT IS NOT NULL THEN F.JEDNOSTKA_ALT ELSE T.JEDNOSTKA END)
                            LEFT JOIN R3_VAT_GRUPY_TOWAROW_I_USLUG GTU ON GTU.ID = T.ID_GTU_VAT 
                        WHERE
                            F.ID_GLOWKI = {0}", id);
                var taxValues = Helpers.ExecuteSqlDT(this, query);

                return taxValues;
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
        /// Returns the VAT breakdown rows of a sales invoice from GM_SPRZEDAZ_VAT. The flag chooses
        /// which TYP codes are read.
        /// </summary>
        public DataTable GetInvoiceTaxValues(FbTransaction trans, int id, bool isSettlementInvoice)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                var transactionOptions = new FbTransactionOptions();
                transactionOptions.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(transactionOptions);
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {
                // The query selects tax rows with TYP 3 or 7 by default, and with TYP 11 or 10 for
                // a settlement invoice.
                string taxType = "3, 7";
                if (isSettlementInvoice)
                {
                    taxType = "11, 10";
                }

                // Only the TYP list changes with the flag; the key stays ID_FS either way. For id
                // 42 and a settlement invoice the condition becomes ID_FS = 42 AND TYP IN (11,
                // 10). Each matching row is returned on its own with its ID and GUID, and no ORDER
                // BY is applied.
                string query = string.Format(@"SELECT
                            ID,
                            ID_FS,
                            TYP,
                            GUID,
                            ID_STAWKI,
                            WARTOSC_STAWKI,
                            NETTO,
                            VAT,
                            BRUTTO,
                            ID_ZAPISU_WALUTOWEGO
                        FROM
                            GM_SPRZEDAZ_VAT 
                        WHERE
                            ID_FS = {0} AND TYP IN ({1})", id, taxType);
                var taxValues = Helpers.ExecuteSqlDT(this, query);

                return taxValues;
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
        /// Returns the payment rows of one document. The document type list narrows the rows to
        /// those whose TYP_DOKUMENTU matches, because ID_DOKUMENTU alone does not identify the
        /// document.
        /// </summary>
        public DataTable GetInvoicePayments(FbTransaction trans, int id, List<int> docTypes)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                var transactionOptions = new FbTransactionOptions();
                transactionOptions.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(transactionOptions);
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {
                // The list is joined with commas into the IN clause; for id 42 and docTypes {1, 4}
                // the condition reads ID_DOKUMENTU = 42 AND TYP_DOKUMENTU IN (1,4). A null list
                // makes string.Join throw ArgumentNullException inside the try, so a transaction
                // opened by this call is still committed and closed. Repeated values in the list
                // change nothing, because IN matches a value once.
                string query = string.Format(@"SELECT 
                        ID,
                        ID_DOKUMENTU,
                        ID_KONTRAHENTA,
                        ID_SPOSOBU_ZAPLATY,
                        ID_ROZRACHUNKU,
                        ID_DOK_KASOWEGO,
                        ID_KODU_DOK_KASOWEGO,
                        NAZWA_SPOSOBU_ZAPLATY,
                        NAZWA_DRUK_FISKAL,
                        RODZAJ_PLATNOSCI,
                        TYP_DOKUMENTU,
                        ID_WALUTY,
                        ID_WALUTY_RESZTA,
                        ID_TABELI_KURSOWEJ,
                        KURS,
                        KWOTA_PLN,
                        KWOTA_WAL,
                        WPLATA_PLN,
                        WPLATA_WAL,
                        DATA_PLATNOSCI,
                        DATA_DOK_KASOWEGO,
                        GUID,
                        ZNACZNIKI,
                        UWAGI,
                        NUMER_KONTA,
                        SWIFT_CODE,
                        BANK_ID,
                        BANK_NAZWA
                    FROM R3_SP_PLATNOSCI
                    WHERE 
                        ID_DOKUMENTU = {0} AND TYP_DOKUMENTU IN ({1})", id, string.Join(",", docTypes));
                var payments = Helpers.ExecuteSqlDT(this, query);

                return payments;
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
        /// Lists the warehouse releases that point at the invoice through ID_FS.
        /// </summary>
        public DataTable GetInvoiceReleases(FbTransaction trans, int id)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                var transactionOptions = new FbTransactionOptions();
                transactionOptions.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(transactionOptions);
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {
                // Returns only ID, DATA_WYSTAWIENIA and NUMER of each GM_WZ row whose ID_FS equals
                // the id. No ORDER BY is given, so the rows come in whatever order the database
                // produces. An invoice with no linked release gives a query with no rows.
                string query = string.Format(@"SELECT 
                        ID,
                        DATA_WYSTAWIENIA,
                        NUMER
                    FROM GM_WZ
                    WHERE 
                        ID_FS = {0}", id);
                var releases = Helpers.ExecuteSqlDT(this, query);

                return releases;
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
        /// Returns one row per pair of invoice item and release line for the given invoice. Each
        /// row is keyed by ITEM_LP and ITEM_ID, so callers can attach release dates and serial
        /// numbers to the invoice's own lines. Rows are sorted by item LP and then by release line
        /// LP, which keeps all rows of one item next to each other.
        /// </summary>
        public DataTable GetInvoiceReleaseItems(FbTransaction trans, int invoiceId)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                var transactionOptions = new FbTransactionOptions();
                transactionOptions.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(transactionOptions);
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {
                // The LEFT JOIN keeps invoice items that have no release line. Those rows have a
                // null ID, TERMIN_PRZYD and a serial number only if the item itself holds one. An
                // item released in several lines appears once per line.
                string query = string.Format(@"SELECT 
                        WP.ID,
                        FP.LP ITEM_LP,
                        FP.ID ITEM_ID,
                        WP.TERMIN_PRZYD,
                        CASE 
                            WHEN FP.NUMER_SERYJNY_SPRZEDAZY IS NOT NULL AND FP.NUMER_SERYJNY_SPRZEDAZY <> '' 
                                THEN FP.NUMER_SERYJNY_SPRZEDAZY 
                            WHEN WP.NUMER_SERYJNY_SPRZEDAZY IS NOT NULL AND WP.NUMER_SERYJNY_SPRZEDAZY <> '' 
                                THEN WP.NUMER_SERYJNY_SPRZEDAZY 
                            WHEN WP.NUMER_SERYJNY_DOSTAWCY IS NOT NULL AND WP.NUMER_SERYJNY_DOSTAWCY <> '' 
                                THEN WP.NUMER_SERYJNY_DOSTAWCY
                            ELSE NULL
                        END SERIAL_NO
                    FROM GM_FSPOZ FP 
                        LEFT JOIN GM_WZPOZ WP ON FP.ID = WP.ID_FSPOZ
                    WHERE 
                        FP.ID_GLOWKI = {0}
                    ORDER BY
                        FP.LP, WP.LP", invoiceId);
                // SERIAL_NO takes the first value that is neither null nor empty. It checks the
                // invoice item's sales serial, then the release line's sales serial, then the
                // release line's supplier serial. For example, an item holding '' with a release
                // line holding sales serial null and supplier serial 'S9' gives 'S9'. If all three
                // are null or empty, the column is NULL.
                var releases = Helpers.ExecuteSqlDT(this, query);

                return releases;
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
        /// The result has the same columns, SERIAL_NO rule and ordering as GetInvoiceReleaseItems.
        /// Here invoiceId is the correction header id, matched against GM_KSPOZ.ID_GLOWKI.
        /// </summary>
        public DataTable GetInvoiceCorrectionReleaseItems(FbTransaction trans, int invoiceId)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                var transactionOptions = new FbTransactionOptions();
                transactionOptions.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(transactionOptions);
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {
                // Same shape as the invoice variant, but it reads correction items and joins
                // release lines through ID_KSPOZ instead of ID_FSPOZ.
                string query = string.Format(@"SELECT 
                        WP.ID,
                        FP.LP ITEM_LP,
                        FP.ID ITEM_ID,
                        WP.TERMIN_PRZYD,
                        CASE 
                            WHEN FP.NUMER_SERYJNY_SPRZEDAZY IS NOT NULL AND FP.NUMER_SERYJNY_SPRZEDAZY <> '' 
                                THEN FP.NUMER_SERYJNY_SPRZEDAZY 
                            WHEN WP.NUMER_SERYJNY_SPRZEDAZY IS NOT NULL AND WP.NUMER_SERYJNY_SPRZEDAZY <> '' 
                                THEN WP.NUMER_SERYJNY_SPRZEDAZY 
                            WHEN WP.NUMER_SERYJNY_DOSTAWCY IS NOT NULL AND WP.NUMER_SERYJNY_DOSTAWCY <> '' 
                                THEN WP.NUMER_SERYJNY_DOSTAWCY
                            ELSE NULL
                        END SERIAL_NO
                    FROM GM_KSPOZ FP 
                        LEFT JOIN GM_WZPOZ WP ON FP.ID = WP.ID_KSPOZ
                    WHERE 
                        FP.ID_GLOWKI = {0}
                    ORDER BY
                        FP.LP, WP.LP", invoiceId);
                // A correction item with several release lines yields one row per line. A
                // correction item with none yields a single row whose WP columns are null.
                var releases = Helpers.ExecuteSqlDT(this, query);

                return releases;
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
        /// Reads one correction header from GM_KS together with data of the corrected document: its
        /// warehouse type from GM_FS, the reason name from GM_POWODY_KOREKTY and the corrected
        /// invoice's KSeF number from GM_KSEF. Totals come in pairs, WAL_*_PRZED and WAL_*_PO,
        /// instead of the single totals of GetInvoiceHeader. All three joins are left joins, so a
        /// correction with no linked invoice or reason still returns its row, with those columns
        /// null.
        /// </summary>
        public DataRow GetInvoiceCorrectionHeader(FbTransaction trans, int id)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                var transactionOptions = new FbTransactionOptions();
                transactionOptions.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(transactionOptions);
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {

                // TYP_DOK_MAGAZYNOWEGO is derived. A correction with ID_FAKTURY null gets 'ZBR';
                // otherwise it takes the linked GM_FS row's value, which is null if that row is
                // absent. Both branches are cast to VARCHAR(3) so they share one type.
                // NR_KSEF_FAKTURY_KORYGOWANEJ is matched by ID_FS = ID_FAKTURY, so if GM_KSEF
                // holds two rows for that invoice, the query yields two rows for one correction.
                string query = string.Format(@"SELECT
                        F.NUMER,
                        F.DATA_WYSTAWIENIA,
                        F.DATA_FAKTURY,
                        F.NUMER_FAKTURY,
                        F.ID_PLATNIKA,
                        F.NIP_PLATNIKA,
                        F.NAZWA_PELNA_PLATNIKA,
                        F.ULICA_PLATNIKA,
                        F.NRDOMU_PLATNIKA,
                        F.NRLOKALU_PLATNIKA,
                        F.MIEJSCOWOSC_PLATNIKA,
                        F.KOD_PLATNIKA,
                        F.PANSTWO_PLATNIKA,
                        F.NIP_KOD_KRAJU_PLATNIKA,
                        F.ID_ODBIORCY,
                        F.NIP_ODBIORCY,
                        F.NAZWA_PELNA_ODBIORCY,
                        F.ULICA_ODBIORCY,
                        F.NRDOMU_ODBIORCY,
                        F.NRLOKALU_ODBIORCY,
                        F.MIEJSCOWOSC_ODBIORCY,
                        F.KOD_ODBIORCY,
                        F.PANSTWO_ODBIORCY,
                        F.WAL_WARTOSC_NETTO_PRZED,
                        F.WAL_KWOTA_VAT_PRZED,
                        F.WAL_WARTOSC_BRUTTO_PRZED,
                        F.WAL_WARTOSC_NETTO_PO,
                        F.WAL_KWOTA_VAT_PO,
                        F.WAL_WARTOSC_BRUTTO_PO,
                        F.ID_WALUTY,
                        F.SPOSOB_LICZENIA,
                        CAST (CASE WHEN F.ID_FAKTURY IS NULL THEN 'ZBR' ELSE FS.TYP_DOK_MAGAZYNOWEGO END AS VARCHAR(3)) TYP_DOK_MAGAZYNOWEGO,
                        F.CZY_METODA_KASOWA,
                        F.MECHANIZM_PODZIELONEJ_PLATNOSCI,
                        PK.NAZWA POWOD_KOREKTY,
                        K.NR_KSEF NR_KSEF_FAKTURY_KORYGOWANEJ,
                        F.UWAGI,
                        F.KSEF_ODBIORCA_ROLA_PODMIOT3,
                        F.KSEF_ODBIORCA_ID_WEW_PODMIOT3,
                        F.GLN_PLATNIKA,
                        F.GLN_ODBIORCY,
                        F.ID_FAKTURY,
                        F.SYGNATURA,
                        F.PODSTAWA_ZWOL_VAT_RODZAJ,
                        F.PODSTAWA_ZWOL_VAT_OPIS,
                        F.PROCEDURY_VAT,
                        F.KSEF_INF_DODATKOWE
                    FROM
                        GM_KS F
                        LEFT JOIN GM_FS FS ON FS.ID = F.ID_FAKTURY
                        LEFT JOIN GM_POWODY_KOREKTY PK ON PK.ID = F.ID_POWODU_KOREKTY
                        LEFT JOIN GM_KSEF K ON K.ID_FS = F.ID_FAKTURY
                    WHERE
                        F.ID = {0}", id);

                var dr = Helpers.ExecuteSqlDr(this, query);

                return dr;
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
        /// Returns the item lines of one correction from GM_KSPOZ, selected by ID_GLOWKI. Each row
        /// carries before and after values side by side for issue date, prices, rate id, quantity,
        /// exchange rate and KSeF rate id.
        /// </summary>
        public DataTable GetInvoiceCorrectionItems(FbTransaction trans, int id)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                var transactionOptions = new FbTransactionOptions();
                transactionOptions.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(transactionOptions);
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {

                // The unit and GTU rules are the same as in GetInvoiceItems, and so is the inner
                // join that drops lines without a product or unit. GUID_PRZED and LP_PRZED come
                // from a GM_FSPOZ row whose ID_POZYCJI_KOREKTY points back at this correction
                // item. With no such row both are null; with two such rows the correction item
                // appears twice.
                string query = string.Format(@"SELECT
                            F.ID,
                            F.GUID,
                            F.LP,
                            F.SKROT_ALTERNATYWNY,
                            F.NAZWA_ALTERNATYWNA,
                            F.DATA_WYDANIA_PRZED,
                            F.DATA_WYDANIA_PO,
                            M.SKROT JEDNOSTKA,
                            F.CENA_SP_WAL_NETTO_ALT_PRZED,
                            F.CENA_SP_WAL_BRUTTO_ALT_PRZED,
                            F.CENA_SP_WAL_NETTO_ALT_PO,
                            F.CENA_SP_WAL_BRUTTO_ALT_PO,
                            F.ID_STAWKI_PRZED,
                            F.ILOSC_ALT_PRZED,
                            F.ID_STAWKI_PO,
                            F.ILOSC_ALT_PO,
                            T.PKWIU,
                            T.GTIN,
                            T.TYP,
                            T.KOD_CN,
                            FP.GUID GUID_PRZED,
                            FP.LP LP_PRZED,
                            F.UWAGI,
                            F.KURS_PRZED,
                            F.KURS_PO,
                            F.PROCEDURA_VAT,
                            F.MECHANIZM_PODZIELONEJ_PLATNOSCI,
                            GTU.OZNACZENIE GTU,
                            F.KSEF_ID_STAWKI_PRZED,
                            F.KSEF_ID_STAWKI_PO
                        FROM
                            GM_KSPOZ F
                            JOIN GM_TOWARY T ON T.ID = F.ID_TOWARU
                            JOIN GM_MIARY M ON M.ID = (CASE WHEN F.JEDNOSTKA_ALT IS NOT NULL THEN F.JEDNOSTKA_ALT ELSE T.JEDNOSTKA END)
                            LEFT JOIN GM_FSPOZ FP ON FP.ID_POZYCJI_KOREKTY = F.ID
                            LEFT JOIN R3_VAT_GRUPY_TOWAROW_I_USLUG GTU ON GTU.ID = T.ID_GTU_VAT 
                        WHERE
                            F.ID_GLOWKI = {0}", id);

                var dt = Helpers.ExecuteSqlDT(this, query);

                return dt;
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

        public DataTable GetInvoiceCorrectionTaxValues(FbTransaction trans, int id, bool before)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                var transactionOptions = new FbTransactionOptions();
                transactionOptions.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(transactionOptions);
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {
                // The before flag switches between TYP 1,5 and TYP 3,7 for the same correction.
                string taxType = before ? "1,5" : "3,7";
                // Example: id 42 with before true gives ID_KS = 42 AND TYP IN (1,5), and with
                // before false it gives TYP IN (3,7). The columns match GetInvoiceTaxValues except
                // that ID_KS replaces ID_FS, so code reading the rows must use that name.
                string query = string.Format(@"SELECT
                            ID,
                            ID_KS,
                            TYP,
                            GUID,
                            ID_STAWKI,
                            WARTOSC_STAWKI,
                            NETTO,
                            VAT,
                            BRUTTO,
                            ID_ZAPISU_WALUTOWEGO
                        FROM
                            GM_SPRZEDAZ_VAT 
                        WHERE
                            ID_KS = {0} AND TYP IN ({1})", id, taxType);
                var taxValues = Helpers.ExecuteSqlDT(this, query);

                return taxValues;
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
        /// Returns summed VAT values of one prepayment document, keyed by ID_FZL, for the TYP pair
        /// picked by the two flags. forPositions defaults to false, so callers that omit it get the
        /// 3,9 or 5,11 pair.
        /// </summary>
        public DataTable GetPrepaymentInvoiceCorrectionTaxValues(FbTransaction trans, int id, bool before, bool forPositions = false)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                var transactionOptions = new FbTransactionOptions();
                transactionOptions.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(transactionOptions);
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {
                // forPositions and before together choose one of four TYP pairs: 0,6 / 1,7 for
                // positions, and 3,9 / 5,11 otherwise.
                string taxType = "";
                // Example: before true with forPositions false gives TYP IN (3,9), and
                // forPositions true with before false gives TYP IN (1,7).
                if (forPositions)
                    taxType = before ? "0,6" : "1,7";
                else
                    taxType = before ? "3,9" : "5,11";
                // Rows are summed per TYP, rate id and rate value, so several tax rows at the same
                // rate come back as one row. Unlike the other tax queries, no ID or GUID is
                // returned.
                string query = string.Format(@"SELECT
                            TYP,
                            ID_STAWKI,
                            WARTOSC_STAWKI,
                            SUM(NETTO) NETTO,
                            SUM(VAT) VAT,
                            SUM(BRUTTO) BRUTTO 
                        FROM
                            GM_SPRZEDAZ_VAT 
                        WHERE
                            ID_FZL = {0} AND TYP IN ({1})
                        GROUP BY
                            TYP,
                            ID_STAWKI,
                            WARTOSC_STAWKI
                            ", id, taxType);
                // Because of the GROUP BY, two TYP 3 rows at rate id 2 with NETTO 100 and 50 come
                // back as one row with NETTO 150. Rows of TYP 3 and TYP 9 at the same rate stay
                // separate because TYP is a grouping column, and so do rows with the same
                // ID_STAWKI but different WARTOSC_STAWKI.
                var taxValues = Helpers.ExecuteSqlDT(this, query);

                return taxValues;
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
        /// Reads a prepayment invoice or its correction. The same columns serve both, and the
        /// correction-only columns are null for a plain one.
        /// </summary>
        public DataRow GetPrepaymentInvoiceHeader(FbTransaction trans, int id)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                var transactionOptions = new FbTransactionOptions();
                transactionOptions.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(transactionOptions);
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            // TYP_DOK_MAGAZYNOWEGO is computed here rather than stored: KOREKTA = 1 gives 'KZL',
            // and any other value, null included, gives 'ZL'. The joins for the corrected document
            // and its KSeF record put F.KOREKTA = 1 in ON rather than in WHERE. As a result, a
            // plain prepayment invoice still returns its row, and its K and KS columns stay null
            // even when ID_FZL is set. For a correction, NUMER_FAKTURY and DATA_FAKTURY come from
            // the GM_FZL row named by its ID_FZL.
            try
            {

                // GLN values come from the payer and recipient rows in R3_CONTACTS, not from
                // document columns as in the other headers. Those two joins are inner joins, so a
                // document whose ID_PLATNIKA or ID_ODBIORCY has no R3_CONTACTS row returns no row
                // at all. A correction with more than one GM_KSEF row for its ID_FZL yields more
                // than one row.
                string query = string.Format(@"SELECT
                            F.NUMER,
                            F.DATA_WYSTAWIENIA,
                            F.DATA_SPRZEDAZY,
                            F.ID_PLATNIKA,
                            F.NIP_PLATNIKA,
                            F.NAZWA_PELNA_PLATNIKA,
                            F.ULICA_PLATNIKA,
                            F.NRDOMU_PLATNIKA,
                            F.NRLOKALU_PLATNIKA,
                            F.MIEJSCOWOSC_PLATNIKA,
                            F.KOD_PLATNIKA,
                            F.PANSTWO_PLATNIKA,
                            F.NIP_KOD_KRAJU_PLATNIKA,
                            F.ID_ODBIORCY,
                            F.NIP_ODBIORCY,
                            F.NAZWA_PELNA_ODBIORCY,
                            F.ULICA_ODBIORCY,
                            F.NRDOMU_ODBIORCY,
                            F.NRLOKALU_ODBIORCY,
                            F.MIEJSCOWOSC_ODBIORCY,
                            F.KOD_ODBIORCY,
                            F.PANSTWO_ODBIORCY,
                            F.PLN_WARTOSC_NETTO_ZALICZKI,
                            F.PLN_KWOTA_VAT_ZALICZKI,
                            F.PLN_WARTOSC_BRUTTO_ZALICZKI,
                            F.WAL_WARTOSC_NETTO_ZALICZKI,
                            F.WAL_KWOTA_VAT_ZALICZKI,
                            F.WAL_WARTOSC_BRUTTO_ZALICZKI,
                            F.WAL_WARTOSC_BRUTTO_PRZED,
                            F.WAL_WARTOSC_BRUTTO_PO,
                            F.WAL_WARTOSC_NETTO_PRZED,
                            F.WAL_WARTOSC_NETTO_PO, 
                            F.ID_WALUTY,
                            F.MECHANIZM_PODZIELONEJ_PLATNOSCI,
                            F.KURS_ZALICZKI,
                            F.UWAGI,
                            F.KSEF_ODBIORCA_ROLA_PODMIOT3,
                            F.KSEF_ODBIORCA_ID_WEW_PODMIOT3,
                            CASE WHEN F.KOREKTA = 1 THEN 'KZL' ELSE 'ZL' END TYP_DOK_MAGAZYNOWEGO,
                            P.GLN GLN_PLATNIKA,
                            O.GLN GLN_ODBIORCY,
                            F.ID_FZL,
                            PK.NAZWA POWOD_KOREKTY,
                            K.NUMER NUMER_FAKTURY,
                            K.DATA_WYSTAWIENIA DATA_FAKTURY,
                            KS.NR_KSEF NR_KSEF_FAKTURY_KORYGOWANEJ,
                            F.SYGNATURA,
                            F.PODSTAWA_ZWOL_VAT_RODZAJ,
                            F.PODSTAWA_ZWOL_VAT_OPIS,
                            F.PROCEDURY_VAT,
                            F.KSEF_INF_DODATKOWE
                        FROM
                            GM_FZL F
                            JOIN R3_CONTACTS P ON P.ID = F.ID_PLATNIKA
                            JOIN R3_CONTACTS O ON O.ID = F.ID_ODBIORCY
                            LEFT JOIN GM_POWODY_KOREKTY PK ON F.ID_POWODU_KOREKTY = PK.ID
                            LEFT JOIN GM_FZL K ON (F.KOREKTA = 1 AND K.ID = F.ID_FZL)
                            LEFT JOIN GM_KSEF KS ON (F.KOREKTA = 1 AND KS.ID_FZL = F.ID_FZL)
                        WHERE
                            F.ID = {0}", id);

                var dr = Helpers.ExecuteSqlDr(this, query);

                return dr;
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
        /// Returns the description rows of one prepayment document from GM_FZL_OPISY, optionally
        /// narrowed to one tax rate id, each with its own MECHANIZM_PODZIELONEJ_PLATNOSCI and
        /// PROCEDURA_VAT.
        /// </summary>
        public DataTable GetPrepaymentInvoiceItemsByTaxes(FbTransaction trans, int id, int taxrateId = -1)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                var transactionOptions = new FbTransactionOptions();
                transactionOptions.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(transactionOptions);
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {
                string addFilter = "";
                // Only a positive id adds the filter, so the default of -1 and also 0 return every
                // description row. For example, 5 gives "AND ID_STAWKI = 5".
                if (taxrateId > 0)
                {
                    addFilter = string.Format("AND ID_STAWKI = {0}", taxrateId);
                }

                // The optional filter is appended right after the id condition, so it must start
                // with AND. Rows come in ID order.
                string query = string.Format(@"SELECT
                            ID,
                            ID_GLOWKI,
                            ID_STAWKI,
                            NAZWA,
                            OPIS,
                            MECHANIZM_PODZIELONEJ_PLATNOSCI,
                            PROCEDURA_VAT
                        FROM 
                            GM_FZL_OPISY
                        WHERE
                            ID_GLOWKI = {0} {1}
                        ORDER BY ID", id, addFilter);

                // For id 42 and taxrateId 5 the condition reads ID_GLOWKI = 42 AND ID_STAWKI = 5.
                // With the default, the filter slot is empty and the condition is just ID_GLOWKI =
                // 42.
                var dt = Helpers.ExecuteSqlDT(this, query);

                return dt;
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
        /// Returns the VAT rows of one prepayment document, keyed by ID_FZL. Each record comes back
        /// on its own with its ID and GUID, unlike the summed rows of
        /// GetPrepaymentInvoiceCorrectionTaxValues.
        /// </summary>
        public DataTable GetPrepaymentInvoiceTaxValues(FbTransaction trans, int id, bool fullAmount)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                var transactionOptions = new FbTransactionOptions();
                transactionOptions.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(transactionOptions);
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {
                // fullAmount selects TYP 1,7; otherwise TYP 4,10 is used.
                string taxType = fullAmount ? "1,7" : "4,10";
                // For id 42 and fullAmount false the condition reads ID_FZL = 42 AND TYP IN
                // (4,10). The pair 1,7 is also one of the pairs in
                // GetPrepaymentInvoiceCorrectionTaxValues, so the two methods can read the same
                // rows, one row by row and one summed.
                string query = string.Format(@"SELECT
                            ID,
                            ID_FZL,
                            TYP,
                            GUID,
                            ID_STAWKI,
                            WARTOSC_STAWKI,
                            NETTO,
                            VAT,
                            BRUTTO,
                            ID_ZAPISU_WALUTOWEGO
                        FROM
                            GM_SPRZEDAZ_VAT 
                        WHERE
                            ID_FZL = {0} AND TYP IN ({1})", id, taxType);
                var taxValues = Helpers.ExecuteSqlDT(this, query);

                return taxValues;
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
        /// Lists the orders that point at the given prepayment invoice through ID_FZL, sorted by
        /// number.
        /// </summary>
        public DataTable GetPrepaymentInvoiceOrders(FbTransaction trans, int id)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                var transactionOptions = new FbTransactionOptions();
                transactionOptions.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(transactionOptions);
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {
                // Each GM_ZK row holds a single ID_FZL, so every order appears at most once and no
                // grouping is needed, unlike in GetInvoiceOrders. The columns are the same as
                // those returned by GetInvoiceOrders and GetOrderPrepaymentInvoices.
                string query = string.Format(@"SELECT
                        Z.ID,
                        Z.NUMER,
                        Z.DATA_WYSTAWIENIA
                    FROM
                        GM_ZK Z
                    WHERE
                        Z.ID_FZL = {0}
                    ORDER BY
                        Z.NUMER",  id);
                var items = Helpers.ExecuteSqlDT(this, query);

                return items;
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
        /// Returns prepayment items with both the before and after values, so callers can pick
        /// either side.
        /// </summary>
        public DataTable GetPrepaymentInvoiceItems(FbTransaction trans, int id)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                var transactionOptions = new FbTransactionOptions();
                transactionOptions.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(transactionOptions);
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {

                // Lines are taken from GM_FZLPOZ by ID_GLOWKI, with the same unit and GTU joins as
                // GetInvoiceItems, so a line without a matching product or unit is left out.
                // Unlike the sales invoice items, the rate value itself (STAWKA_PRZED, STAWKA_PO)
                // comes next to its id, and the exchange rate columns are KURS_WAL_CENY_KAT_PRZED
                // and _PO. There is no TYP column and no issue date.
                string query = string.Format(@"SELECT
                            F.ID,
                            F.GUID,
                            F.LP,
                            F.SKROT_ALTERNATYWNY,
                            F.NAZWA_ALTERNATYWNA,
                            M.SKROT JEDNOSTKA,
                            F.CENA_SP_WAL_NETTO_ALT_PO,
                            F.CENA_SP_WAL_BRUTTO_ALT_PO,
                            F.ID_STAWKI_PO,
                            F.STAWKA_PO,
                            F.ILOSC_ALT_PO,
                            T.PKWIU,
                            T.GTIN,
                            T.KOD_CN,
                            F.UWAGI,
                            F.KURS_WAL_CENY_KAT_PO,
                            F.PROCEDURA_VAT,
                            F.MECHANIZM_PODZIELONEJ_PLATNOSCI,
                            GTU.OZNACZENIE GTU,
                            F.CENA_SP_WAL_NETTO_ALT_PRZED,
                            F.CENA_SP_WAL_BRUTTO_ALT_PRZED,
                            F.ID_STAWKI_PRZED,
                            F.STAWKA_PRZED,
                            F.ILOSC_ALT_PRZED,
                            F.KURS_WAL_CENY_KAT_PRZED,
                            F.KSEF_ID_STAWKI_PRZED,
                            F.KSEF_ID_STAWKI_PO
                        FROM
                            GM_FZLPOZ F
                            JOIN GM_TOWARY T ON T.ID = F.ID_TOWARU
                            JOIN GM_MIARY M ON M.ID = (CASE WHEN F.JEDNOSTKA_ALT IS NOT NULL THEN F.JEDNOSTKA_ALT ELSE T.JEDNOSTKA END)
                            LEFT JOIN R3_VAT_GRUPY_TOWAROW_I_USLUG GTU ON GTU.ID = T.ID_GTU_VAT 
                        WHERE
                            F.ID_GLOWKI = {0}", id);
                var items = Helpers.ExecuteSqlDT(this, query);

                return items;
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
        /// Lists the prepayment invoices settled by the given sales invoice, matched through ID_FS.
        /// </summary>
        public DataTable GetSettlementPrepaymentInvoices(FbTransaction trans, int invoiceId)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                var transactionOptions = new FbTransactionOptions();
                transactionOptions.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(transactionOptions);
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {

                // The LEFT JOIN keeps prepayment invoices that have no KSeF record yet. NR_KSEF is
                // null for them.
                string query = string.Format(@"SELECT
                        F.ID,
                        F.NUMER,
                        K.NR_KSEF,
                        F.KSEF_TRYB
                    FROM
                        GM_FZL F
                        LEFT JOIN GM_KSEF K ON K.ID_FZL = F.ID     
                    WHERE
                        F.ID_FS = {0}", invoiceId);
                // A prepayment invoice with more than one GM_KSEF row appears once per row.
                // KSEF_TRYB is read from GM_FZL itself, so it is present even when NR_KSEF is
                // null. No ORDER BY is given.
                var items = Helpers.ExecuteSqlDT(this, query);

                return items;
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
        /// Returns the GM_ZK orders tied to the prepayment invoices that the given sales invoice
        /// settles. It first finds the GM_FZL rows whose ID_FS equals the id, then the orders whose
        /// ID_FZL names one of them. The columns are the same as those returned by GetInvoiceOrders
        /// and GetPrepaymentInvoiceOrders.
        /// </summary>
        public DataTable GetOrderPrepaymentInvoices(FbTransaction trans, int invoiceId)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                var transactionOptions = new FbTransactionOptions();
                transactionOptions.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(transactionOptions);
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {

                // Orders are reached through the prepayment invoices linked to this invoice, not
                // through its items. No ordering is applied.
                string query = string.Format(@"SELECT
                            Z.ID,
                            Z.NUMER,
                            Z.DATA_WYSTAWIENIA
                        FROM
                            GM_FZL F
                            JOIN GM_ZK Z ON Z.ID_FZL = F.ID    
                        WHERE
                            F.ID_FS = {0}", invoiceId);
                // Each order holds one ID_FZL, so it can match at most one prepayment invoice and
                // appears at most once. A prepayment invoice with no order adds no row, because
                // the join is inner.
                var items = Helpers.ExecuteSqlDT(this, query);

                return items;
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
        /// Returns the distinct orders whose lines were taken into the given sales invoice, each as
        /// ID, NUMER and DATA_WYSTAWIENIA.
        /// </summary>
        public DataTable GetInvoiceOrders(FbTransaction trans, int invoiceId)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);
                var transactionOptions = new FbTransactionOptions();
                transactionOptions.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(transactionOptions);
            }
            else
            {
                this.SqlConn = trans.Connection;
                this.SqlTran = trans;
            }
            try
            {

                // Orders are reached through the order item each invoice item came from. Items not
                // taken from an order drop out of the inner join.
                string query = string.Format(@"SELECT
                        Z.ID,
                        Z.NUMER,
                        Z.DATA_WYSTAWIENIA
                    FROM
                        GM_FSPOZ FP
                        JOIN GM_ZKPOZ ZP ON ZP.ID = FP.ID_POZYCJI_ZAMOWIENIA
                        JOIN GM_ZK Z ON Z.ID = ZP.ID_GLOWKI    
                    WHERE
                        FP.ID_GLOWKI = {0}
                    GROUP BY
                        Z.ID,
                        Z.NUMER,
                        Z.DATA_WYSTAWIENIA
                    ORDER BY
                        Z.DATA_WYSTAWIENIA, Z.NUMER
                    ", invoiceId);
                // The GROUP BY on all three selected columns collapses repeats. For example, an
                // invoice with five items, two from order 10, one from order 11 and two from no
                // order, returns two rows. Rows are sorted by date and then by number, so orders
                // issued on the same day come in NUMER order.
                var items = Helpers.ExecuteSqlDT(this, query);

                return items;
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
    }
}
