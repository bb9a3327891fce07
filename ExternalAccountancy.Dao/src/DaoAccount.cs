/*
 * Writes accounting documents and the rows that hang off them into a Firebird database, and reads
 * the lookup data those writes need. A caller creates a document with InsertAccountDocument, which
 * numbers it and returns its new ID. That ID is then passed to InsertDecree, InsertSettlement,
 * InsertVatRegister and insertBookEntry, and the VAT entry ID from InsertVatRegister feeds the
 * item, procedure and GTU inserts. All methods share the SqlConn and SqlTran state inherited from
 * Connection. The insert methods run on whatever transaction the object currently holds, while
 * each read method either adopts the caller's transaction or opens and closes its own. Each insert
 * that has an ID column takes it from a database generator before it builds its INSERT statement.
 */
using System;
using System.Collections.Generic;
using System.Data;
using FirebirdSql.Data.FirebirdClient;
using System.Collections;
using ExternalAccountancy.Dao.Common;

namespace ExternalAccountancy.Dao
{
    /// <summary>
    /// Holds no fields of its own. Every query goes through Helpers, with this instance as the
    /// carrier of the connection and transaction, so setting SqlConn or SqlTran in one method
    /// changes where later calls run until something sets them again.
    /// </summary>
    public class DaoAccount : ExternalAccountancy.Dao.Common.Connection
    {

        /// <summary>
        /// Numbers a new document header, inserts it and returns its generated ID. The full
        /// formatted number is passed back through accountDocFullNo. Only state "W" gets a number;
        /// any other state stores ACCOUNT_NUM 0, a NULL ACCOUNT_NUM_FULL and an empty out string.
        /// The insert uses the object's current connection with trans as its transaction, so a
        /// caller that needs the decrees, settlements and VAT rows in the same unit of work should
        /// call this first.
        /// </summary>
        public int InsertAccountDocument(FbTransaction trans, int docKindId, string documentNo, DateTime documentDate,  string accountCode, int accountCodeId, int financialYearId,DateTime accountDate, string accountDocState, DateTime documentOpDate, int customerId, string customerTaxid, string customerEuCode, string customerShortName, string customerFullName, string customerZipcode, string customerPlace, string customerAddress, string customerBuildingNo, string customerApartmentNo, string customerCountyry, bool flagKH, bool flagKR, bool flagRC, bool flagRS, bool flagRZ, string ksefInvoiceNo, string ksefCorrectedInvoiceNo, DateTime? ksefInvoiceDate, int documentDesignationId, string creator, out string accountDocFullNo)
        {
            // Fallback ID used only if the generator query returns no row.
            int id = 1;
            // Starts at 1 so that the first document in an empty numbering period gets number 1,
            // because the MAX query below leaves it alone when it finds nothing.
            int num = 1;
            string num_mask = "";
            string accountDocNo = "";
            int num_sposob = 0;
            bool rok_obrachunkowy = false;

            // Only the transaction is switched here. The connection is whatever the object already
            // holds, which must be the one trans belongs to.
            SqlTran = trans;

            DataTable tmp = null;

            // Only state "W" is numbered. The lookups and the MAX query below run only in this
            // branch, so other states never touch the numbering tables.
            if (accountDocState == "W")
            {

                // Reads the numbering rule for the document code. NUM_MASKA is the text pattern,
                // NUM_SPOSOB picks the reset period, and ROK_OBRACHUNKOWY says whether the rule is
                // overridden per financial year. Only rows with DOSTEPNY = 1 count, so an
                // unavailable code falls through to the exception below.
                DataTable dt = Helpers.ExecuteSqlDT(this, String.Format("SELECT  NUM_MASKA, NUM_SPOSOB, ROK_OBRACHUNKOWY FROM R3_KODY_DOK WHERE ID = {0} AND  DOSTEPNY = 1;", accountCodeId));

                if (dt.Rows.Count > 0)
                {
                    num_sposob = Convert.ToInt32(dt.Rows[0]["NUM_SPOSOB"]);
                    num_mask = Convert.ToString(dt.Rows[0]["NUM_MASKA"]);
                    rok_obrachunkowy = Convert.ToBoolean(dt.Rows[0]["ROK_OBRACHUNKOWY"]);


                    // When the code is numbered per financial year, the mask and period from
                    // R3_KODY_DOK_LATA_OBRACH for financialYearId replace the ones just read. A
                    // missing row for that year throws instead of silently using the general mask.
                    if (rok_obrachunkowy)
                    {
                        dt = Helpers.ExecuteSqlDT(this, String.Format("SELECT  NUM_MASKA, NUM_SPOSOB FROM R3_KODY_DOK_LATA_OBRACH WHERE ID_KODU = {0} AND ID_ROKU_OBRACHUNKOWEGO = {1};", accountCodeId, financialYearId));

                        if (dt.Rows.Count > 0)
                        {
                            num_sposob = Convert.ToInt32(dt.Rows[0]["NUM_SPOSOB"]);
                            num_mask = Convert.ToString(dt.Rows[0]["NUM_MASKA"]);
                        }
                        else
                            throw new Exception("Brak definicji maski numeracji dla roku obrachunkowego.");
                    }
                }
                else
                    throw new Exception(String.Format("Maska numeracji dla kodu dokumentu {0} niedostępna.", accountCode));




                // NUM_SPOSOB picks the scope of the running number. A value of 0 restarts it each
                // month of the account date, 1 restarts it each year, and 2 never restarts it.
                // Each query takes the highest ACCOUNT_NUM already stored for this code within
                // that scope.
                string sql = "";
                if (num_sposob == 0)
                    sql = String.Format("SELECT  MAX (ACCOUNT_NUM) FROM R3_ACCOUNT_DOCUMENTS WHERE ACCOUNT_CODE_ID = {0} " +
                        "AND EXTRACT(YEAR FROM ACCOUNT_DATE) = {1}  " +
                        "AND EXTRACT(MONTH FROM ACCOUNT_DATE) = {2} ;", accountCodeId, accountDate.Year, accountDate.Month);
                else if (num_sposob == 1)
                    sql = String.Format("SELECT  MAX (ACCOUNT_NUM) FROM R3_ACCOUNT_DOCUMENTS WHERE ACCOUNT_CODE_ID = {0} " +
                        "AND EXTRACT(YEAR FROM ACCOUNT_DATE) = {1} ;", accountCodeId, accountDate.Year);
                else if (num_sposob == 2)
                    sql = String.Format("SELECT  MAX (ACCOUNT_NUM) FROM R3_ACCOUNT_DOCUMENTS WHERE ACCOUNT_CODE_ID = {0};", accountCodeId);

                // The next number is that maximum plus one. For example, if documents for this
                // code in the same month already hold numbers 1 to 41, mode 0 gives 42.
                tmp = Helpers.ExecuteSqlDT(this, sql);


                if (tmp.Rows.Count > 0)
                {

                    // MAX over no rows returns a single NULL row, not an empty table, so this
                    // check is what keeps num at 1 for the first document in a period.
                    if (tmp.Rows[0][0] != DBNull.Value)
                    {
                        num = Convert.ToInt32(tmp.Rows[0][0]) + 1;
                    }

                }


                // Expands the mask into the full number. Every '#' sets the width of the
                // zero-padded counter, '$' runs stand for the year, and '@' runs stand for the
                // month of the account date.
                accountDocNo = num_mask;
                char[] charsNum_mask = accountDocNo.ToCharArray();
                string repl = "";

                // Builds a string of as many '#' characters as the mask contains. Its length is
                // the pad width; for example, three '#' and num 7 give "007".
                foreach (char c in charsNum_mask)
                    if (c == '#')
                        repl += "#";



                // Replaces that run of '#' with the padded counter. A counter longer than the run
                // is written in full, because PadLeft never truncates; for example, num 1234 with
                // "###" gives "1234".
                accountDocNo = accountDocNo.Replace(repl, num.ToString().PadLeft(repl.Length, '0'));
                // Longer year tokens are replaced first. Otherwise the "$$" replacement would eat
                // parts of "$$$$" and leave two two-digit years. "yyyy" gives the four-digit year,
                // "yyy" pads to at least three digits, and "yy" gives the last two digits.
                accountDocNo = accountDocNo.Replace("$$$$", accountDate.ToString("yyyy"));
                accountDocNo = accountDocNo.Replace("$$$", accountDate.ToString("yyy"));
                accountDocNo = accountDocNo.Replace("$$", accountDate.ToString("yy"));
                // "@@" must go before "@", for the same reason as the year tokens. "MM" gives a
                // two-digit month, for example "03", while "%M" gives "3".
                accountDocNo = accountDocNo.Replace("@@", accountDate.ToString("MM"));
                accountDocNo = accountDocNo.Replace("@", accountDate.ToString("%M"));


                // Only the numbered branch sets the out value from the mask. The else branch below
                // sets it to empty so the out parameter is always assigned.
                accountDocFullNo = accountDocNo;

            }
            else
            {
                num = 0;
                accountDocNo = "";
                accountDocFullNo = "";
            }


            // GEN_ID with step 1 advances the Firebird generator and returns the new value. The ID
            // is taken outside any table, so it is fixed before the row exists and can be returned
            // to the caller.
            tmp = Helpers.ExecuteSqlDT(this, "SELECT GEN_ID(R3_ACCOUNT_DOCUMENTS_ID_GEN, 1) FROM rdb$database;");

            if (tmp.Rows.Count > 0)
            {
                id = Convert.ToInt32(tmp.Rows[0][0]);
            }


            // Parameter names in the statement must match the keys added to sql_par below. C_DATE
            // is filled by CURRENT_TIMESTAMP on the server rather than by a parameter.
            string sql_i = string.Format("INSERT INTO R3_ACCOUNT_DOCUMENTS (" +
                "ID, " +
                "DOC_KIND_ID, " +
                "DOCUMENT_NUMBER, " +
                "DOCUMENT_DATE, " +
                "INTERNAL_DOCUMENT, " +
                "C_IDENT, " +
                "C_DATE, " +
                "ACCOUNT_CODE, " +
                "ACCOUNT_CODE_ID, " +
                "ACCOUNT_DATE, " +
                "ACCOUNT_DOC_STATE, " +
                "ACCOUNT_DOC_CLOSED, " +
                "ACCOUNT_NUM, " +
                "ACCOUNT_NUM_FULL, " +
                "CONTACT_ID, " +
                "CONTACT_NIP, " +
                "CONTACT_EUCODE, " +
                "CONTACT_NAME, " +
                "CONTACT_FULL_NAME, " +
                "CONTACT_ZIPCODE, " +
                "CONTACT_PLACE, " +
                "CONTACT_ADDRESS, " +
                "CONTACT_BUILDING_NUMBER, " +
                "CONTACT_APARTMENT_NUMBER, " +
                "CONTACT_COUNTRY," +
                "CONTACT_JPK_CODE," +
                "ZAPIS_KH, " +
                "ZAPIS_KR, " +
                "ZAPIS_RC, " +
                "ZAPIS_RS, " +
                "ZAPIS_RZ, " +
                "IMPORTED, " +
                "EDIT_TIME, " +
                "D_IDENT, " +
                "D_DATE, " +
                "DOCUMENT_OP_DATE, " +
                "KSEF_NR_FAKTURY, " +
                "KSEF_DATA_FAKTURY, " +
                "KSEF_NR_FAKTURY_KORYGOWANEJ, " +
                "KSEF_OZNACZENIE_FAKTURY " +
                ")" +
                "VALUES" +
                "(" +
                "@ID, " +
                "@DOC_KIND_ID, " +
                "@DOCUMENT_NUMBER, " +
                "@DOCUMENT_DATE, " +
                "@INTERNAL_DOCUMENT, " +
                "@C_IDENT, " +
                "CURRENT_TIMESTAMP, " +
                "@ACCOUNT_CODE, " +
                "@ACCOUNT_CODE_ID, " +
                "@ACCOUNT_DATE, " +
                "@ACCOUNT_DOC_STATE, " +
                "@ACCOUNT_DOC_CLOSED, " +
                "@ACCOUNT_NUM, " +
                "@ACCOUNT_NUM_FULL, " +
                "@CONTACT_ID, " +
                "@CONTACT_NIP, " +
                "@CONTACT_EUCODE, " +
                "@CONTACT_NAME, " +
                "@CONTACT_FULL_NAME, " +
                "@CONTACT_ZIPCODE, " +
                "@CONTACT_PLACE, " +
                "@CONTACT_ADDRESS, " +
                "@CONTACT_BUILDING_NUMBER, " +
                "@CONTACT_APARTMENT_NUMBER, " +
                "@CONTACT_COUNTRY," +
                "@CONTACT_JPK_CODE," +
                "@ZAPIS_KH, " +
                "@ZAPIS_KR, " +
                "@ZAPIS_RC, " +
                "@ZAPIS_RS, " +
                "@ZAPIS_RZ, " +
                "@IMPORTED, " +
                "@EDIT_TIME, " +
                "@D_IDENT, " +
                "@D_DATE, " +
                "@DOCUMENT_OP_DATE," +
                "@KSEF_NR_FAKTURY, " +
                "@KSEF_DATA_FAKTURY, " +
                "@KSEF_NR_FAKTURY_KORYGOWANEJ, " +
                "@KSEF_OZNACZENIE_FAKTURY" +
                ")");

            // SortedList keys are the parameter names. Adding the same key twice throws, so each
            // branch below adds every parameter exactly once.
            SortedList sql_par = new SortedList();
            sql_par.Add("@ID", id);
            sql_par.Add("@DOC_KIND_ID", docKindId);
            sql_par.Add("@DOCUMENT_NUMBER", documentNo);
            sql_par.Add("@DOCUMENT_DATE", documentDate);
            sql_par.Add("@INTERNAL_DOCUMENT", 0);
            sql_par.Add("@C_IDENT", creator);
            sql_par.Add("@ACCOUNT_CODE", accountCode);
            sql_par.Add("@ACCOUNT_CODE_ID", accountCodeId);
            sql_par.Add("@ACCOUNT_DATE", accountDate);
            sql_par.Add("@ACCOUNT_DOC_STATE", accountDocState);
            sql_par.Add("@ACCOUNT_DOC_CLOSED", 0);

            // A customerId of -1 means no linked contact and is stored as NULL. The denormalised
            // contact fields below are still written from the other arguments.
            if (customerId != -1)
                sql_par.Add("@CONTACT_ID", customerId);
            else
                sql_par.Add("@CONTACT_ID", DBNull.Value);

            sql_par.Add("@CONTACT_NIP", customerTaxid);
            sql_par.Add("@CONTACT_EUCODE", customerEuCode);
            // Each text field is cut to a fixed number of characters. For example, a 60-character
            // short name keeps its first 50 characters, and null values pass through unchanged.
            sql_par.Add("@CONTACT_NAME", TrimToLen(customerShortName, 50));
            sql_par.Add("@CONTACT_FULL_NAME", TrimToLen(customerFullName, 200));
            sql_par.Add("@CONTACT_ZIPCODE", TrimToLen(customerZipcode, 10));
            sql_par.Add("@CONTACT_PLACE", TrimToLen(customerPlace, 40));
            sql_par.Add("@CONTACT_ADDRESS", TrimToLen(customerAddress, 40));
            sql_par.Add("@CONTACT_BUILDING_NUMBER", TrimToLen(customerBuildingNo, 10));
            sql_par.Add("@CONTACT_APARTMENT_NUMBER", TrimToLen(customerApartmentNo, 10));
            sql_par.Add("@CONTACT_COUNTRY", TrimToLen(customerCountyry, 40));
            // The JPK code is the full name alone when there is no tax ID. Otherwise it is the
            // full name, an underscore and the tax ID, for example "ABC" and "123" give "ABC_123",
            // then cut to 250 characters.
            if (string.IsNullOrEmpty(customerTaxid))
            {
                sql_par.Add("@CONTACT_JPK_CODE", TrimToLen(customerFullName, 250));
            } else
            {
                sql_par.Add("@CONTACT_JPK_CODE", TrimToLen(customerFullName + "_" + customerTaxid, 250));
            }
            sql_par.Add("@ZAPIS_KH", flagKH ? 1 : 0);
            sql_par.Add("@ZAPIS_KR", flagKR ? 1 : 0);
            sql_par.Add("@ZAPIS_RC", flagRC ? 1 : 0);
            sql_par.Add("@ZAPIS_RS", flagRS ? 1 : 0);
            sql_par.Add("@ZAPIS_RZ", flagRZ ? 1 : 0);

            // New rows are written as not imported and with EDIT_TIME 0, and the D_ fields start
            // as NULL.
            sql_par.Add("@IMPORTED", 0);
            sql_par.Add("@EDIT_TIME", 0);
            sql_par.Add("@D_IDENT", DBNull.Value);
            sql_par.Add("@D_DATE", DBNull.Value);
            sql_par.Add("@DOCUMENT_OP_DATE", documentOpDate);

            // num is 0 for unnumbered states, so ACCOUNT_NUM is always set, while the formatted
            // number below is NULL outside state "W".
            sql_par.Add("@ACCOUNT_NUM", num);

            if (accountDocState == "W")
                sql_par.Add("@ACCOUNT_NUM_FULL", accountDocNo);
            else
                sql_par.Add("@ACCOUNT_NUM_FULL", DBNull.Value);


            // The KSeF invoice number gates all KSeF fields. Without it, the date and the
            // corrected-invoice number are stored as NULL even if they were passed in.
            if (!String.IsNullOrEmpty(ksefInvoiceNo))
            {
                sql_par.Add("@KSEF_NR_FAKTURY", TrimToLen(ksefInvoiceNo, 36));
                sql_par.Add("@KSEF_DATA_FAKTURY", ksefInvoiceDate);
                if (!String.IsNullOrEmpty(ksefCorrectedInvoiceNo))
                    sql_par.Add("@KSEF_NR_FAKTURY_KORYGOWANEJ", TrimToLen(ksefCorrectedInvoiceNo, 36));
                else
                    sql_par.Add("@KSEF_NR_FAKTURY_KORYGOWANEJ", DBNull.Value);
            }
            else
            {
                sql_par.Add("@KSEF_NR_FAKTURY", DBNull.Value);
                sql_par.Add("@KSEF_DATA_FAKTURY", DBNull.Value);
                sql_par.Add("@KSEF_NR_FAKTURY_KORYGOWANEJ", DBNull.Value);
            }

            // A documentDesignationId of -1 means no designation and becomes NULL.
            if (documentDesignationId != -1)
                sql_par.Add("@KSEF_OZNACZENIE_FAKTURY", documentDesignationId);
            else
                sql_par.Add("@KSEF_OZNACZENIE_FAKTURY", DBNull.Value);

            Helpers.ExecuteSql(this, sql_i, sql_par);

            // The returned ID is the key later passed as accountDocId to the decree, settlement,
            // VAT and book-entry inserts.
            return id;

        }

        /// <summary>
        /// Rewrites only the RS and RZ flags of an existing document, stored as 1 or 0. It runs in
        /// trans on the object's current connection, and it changes nothing if no row has that ID.
        /// </summary>
        public void UpdateAccountDocumentFlags(FbTransaction trans, int id, bool flagRS, bool flagRZ)
        {
            SqlTran = trans;


            string sql = string.Format(@"UPDATE R3_ACCOUNT_DOCUMENTS SET ZAPIS_RS = @ZAPIS_RS, ZAPIS_RZ = @ZAPIS_RZ WHERE ID=@ID");

            SortedList sql_par = new SortedList();
            sql_par.Add("@ID", id);
            sql_par.Add("@ZAPIS_RS", flagRS ? 1 : 0);
            sql_par.Add("@ZAPIS_RZ", flagRZ ? 1 : 0);

            Helpers.ExecuteSql(this, sql, sql_par);
        }

        /// <summary>
        /// Inserts one posting line for a document and returns its generated ID. It runs on the
        /// transaction the object already holds, so it normally follows InsertAccountDocument on
        /// the same instance. Either side may be left empty, and an empty account number makes both
        /// that side's number and its plan-of-accounts ID NULL.
        /// </summary>
        public int InsertDecree(FbTransaction trans, int accountDocId, string currencyCode, string accountNoWn, string accountNoMa, decimal amountPln, decimal amountCurr, string description,int yearId,int settlementId)
        {

            // Fallback used only if the generator returns no row.
            int id = 1;
            int id_nr_wn = 0;
            int id_nr_ma = 0;

            DataTable tmp = Helpers.ExecuteSqlDT(this, "SELECT GEN_ID(FI_DEKRETY_ID_GEN, 1) FROM rdb$database;");

            if (tmp.Rows.Count > 0)
            {
                id = Convert.ToInt32(tmp.Rows[0][0]);
            }


            // Resolves the debit-side account number to its ID in FI_PLAN_KONT for yearId. An
            // unknown number throws here, before anything is inserted, so no partial decree row is
            // written.
            if(accountNoWn != "")
            {
                tmp = Helpers.ExecuteSqlDT(this, string.Format("SELECT ID FROM FI_PLAN_KONT WHERE NUMER = '{0}' AND ID_ROKU = {1} ", EscapeSql(accountNoWn), yearId));

                if (tmp.Rows.Count > 0)
                    id_nr_wn = Convert.ToInt32(tmp.Rows[0][0]);
                else
                    throw new Exception(string.Format("Brak definicji konta {0} w planie kont", accountNoWn));

            }

            // Same lookup and failure rule for the credit side.
            if(accountNoMa != "")
            {
                tmp = Helpers.ExecuteSqlDT(this, string.Format("SELECT ID FROM FI_PLAN_KONT WHERE NUMER = '{0}' AND ID_ROKU = {1} ", EscapeSql(accountNoMa), yearId));

                if (tmp.Rows.Count > 0)
                    id_nr_ma = Convert.ToInt32(tmp.Rows[0][0]);
                else
                    throw new Exception(string.Format("Brak definicji konta {0} w planie kont", accountNoMa));
            }


            string sql_i = string.Format("INSERT INTO FI_DEKRETY (" +
                "ID, " +
                "ACCOUNT_DOC_ID, " +
                "CURR_CODE, " +
                "ACCOUNT_NR_WN, " +
                "ACCOUNT_NR_MA, " +               
                "AMOUNT_PLN, " +
                "AMOUNT_CURR, " +
                "ID_ROZRACHUNKU, " +
                "DESCRIPTION, " +
                "ID_NR_WN, " +
                "ID_NR_MA, " +
                "IMPORTED, "+
                "EDIT_TIME," +
                "C_IDENT," +
                "C_DATE" +
                ")" +
                "VALUES" +
                "(" +
                "@ID, " +
                "@ACCOUNT_DOC_ID, " +
                "@CURR_CODE, " +
                "@ACCOUNT_NR_WN, " +
                "@ACCOUNT_NR_MA, " +
                "@AMOUNT_PLN, " +
                "@AMOUNT_CURR, " +
                "@ID_ROZRACHUNKU, " +
                "@DESCRIPTION, " +
                "@ID_NR_WN, " +
                "@ID_NR_MA," +
                "@IMPORTED," +
                "@EDIT_TIME," +
                "@C_IDENT," +
                "CURRENT_TIMESTAMP" + 
                ") ");



            // Parameter keys must match the names in sql_i. The Wn and Ma branches each add both
            // their number and their ID so neither key is missing or duplicated.
            SortedList sql_par = new SortedList();
            sql_par.Add("@ID", id);
            sql_par.Add("@ACCOUNT_DOC_ID", accountDocId);
            sql_par.Add("@CURR_CODE", currencyCode);

            if (accountNoWn != "")
            {
                sql_par.Add("@ACCOUNT_NR_WN", accountNoWn);
                sql_par.Add("@ID_NR_WN", id_nr_wn);
            }
            else
            {
                sql_par.Add("@ACCOUNT_NR_WN", DBNull.Value);
                sql_par.Add("@ID_NR_WN", DBNull.Value);
            }

            if (accountNoMa != "")
            {
                sql_par.Add("@ACCOUNT_NR_MA", accountNoMa);
                sql_par.Add("@ID_NR_MA", id_nr_ma);
            }
            else
            {
                sql_par.Add("@ACCOUNT_NR_MA", DBNull.Value);
                sql_par.Add("@ID_NR_MA",  DBNull.Value);
            }

            sql_par.Add("@AMOUNT_PLN", amountPln);
            sql_par.Add("@AMOUNT_CURR", amountCurr);

            // A settlementId of -1 means the line is not tied to a settlement and stores NULL.
            if (settlementId != -1)
                sql_par.Add("@ID_ROZRACHUNKU", settlementId);
            else
                sql_par.Add("@ID_ROZRACHUNKU", DBNull.Value);

            // The description is cut to 370 characters. The creator is fixed to "ADMIN" rather
            // than taken from an argument.
            sql_par.Add("@DESCRIPTION", TrimToLen(description, 370));
            sql_par.Add("@IMPORTED", 0);
            sql_par.Add("@EDIT_TIME", 0);
            sql_par.Add("@C_IDENT", "ADMIN");

            Helpers.ExecuteSql(this, sql_i, sql_par);

            return id;
        }

       

        /// <summary>
        /// Inserts a settlement for a document and returns its generated ID, which can be passed to
        /// InsertDecree or insertBookEntry as their settlementId. The account date is stored as
        /// OPERATION_DATE. Several columns are fixed in the VALUES list: IS_PAYMENT 0, both user
        /// fields "ADMIN", IMPORTED, EDIT_TIME, KORYGUJACY, UKRYCIE and ODSETKOWY 0, and SYSTEMOWY
        /// 1.
        /// </summary>
        public int InsertSettlement(FbTransaction trans, int accountDocId, DateTime accountDate, string settleType, int contactId, string currencyCode, decimal amountPln, decimal amountCurr, DateTime paymentDate, string description)
        {
            int id = 1;

            // The generator is read before the insert so the ID can be returned; 1 is used if no
            // row comes back.
            DataTable tmp = Helpers.ExecuteSqlDT(this, "SELECT GEN_ID(R3_SETTLEMENT_ID_GEN, 1) FROM rdb$database;");

            if (tmp.Rows.Count > 0)
            {
                id = Convert.ToInt32(tmp.Rows[0][0]);
            }

            string sql_i = "INSERT INTO R3_SETTLEMENT " +
               "(ID,ACCOUNT_DOC_ID,CONTACT_ID,SETTLE_TYPE,AMOUNT_PLN,AMOUNT_CURR,CURRENCY_CODE,DESCRIPTION,OPERATION_DATE,IS_PAYMENT,PAYMENT_DATE,C_IDENT,M_IDENT,C_DATE,M_DATE,IMPORTED,EDIT_TIME,KORYGUJACY,UKRYCIE,SYSTEMOWY,ODSETKOWY ) " +
               "VALUES (@ID,@ACCOUNT_DOC_ID,@CONTACT_ID,@SETTLE_TYPE,@AMOUNT_PLN,@AMOUNT_CURR,@CURRENCY_CODE,@DESCRIPTION,@OPERATION_DATE,0,@PAYMENT_DATE,'ADMIN','ADMIN',CURRENT_TIMESTAMP,CURRENT_TIMESTAMP,0,0,0,0,1,0)";

            SortedList sql_par = new SortedList();
            sql_par.Add("@ID", id);
            sql_par.Add("@ACCOUNT_DOC_ID", accountDocId);
            sql_par.Add("@CONTACT_ID", contactId);
            sql_par.Add("@SETTLE_TYPE", settleType);
            sql_par.Add("@CURRENCY_CODE", currencyCode);
            sql_par.Add("@AMOUNT_PLN", amountPln);
            sql_par.Add("@AMOUNT_CURR", amountCurr);
            sql_par.Add("@DESCRIPTION", description);
            sql_par.Add("@OPERATION_DATE", accountDate);
            sql_par.Add("@PAYMENT_DATE", paymentDate);

            Helpers.ExecuteSql(this, sql_i, sql_par);

            return id;
        }

        /// <summary>
        /// Inserts a VAT register entry for a document and returns its ID, which the item,
        /// procedure and GTU inserts take as vatId. vatDate is written to VAT_DATE and also to
        /// either SALE_DATE or RECEIVE_DATE, depending on vatRegType.
        /// </summary>
        public int  InsertVatRegister(FbTransaction trans, int accountDocId, string type,  string registerName, int vatColumn, int vatReason, bool imported, int editTime, int varRegisterId, string nameOfService, string vatRegType, DateTime vatDate, int vatDocType, bool waiting, string creator)
        {


            int id = 1;


            // Fallback ID of 1 applies only when the generator query returns nothing.
            DataTable tmp = Helpers.ExecuteSqlDT(this, "SELECT GEN_ID(FI_REJESTR_VAT_ID_GEN, 1) FROM rdb$database;");

            if (tmp.Rows.Count > 0)
            {
                id = Convert.ToInt32(tmp.Rows[0][0]);
            }



            string sql_i = "INSERT INTO FI_REJESTR_VAT ( " +
                    "    ID, " +
                    "    ACCOUNT_DOC_ID, " +
                    "    VAT_TYPE, " +
                    "    VAT_REGISTER, " +
                    "    VAT_COLUMN, " +
                    "    VAT_REASON, " +
                    "    IMPORTED, " +
                    "    EDIT_TIME, " +
                    "    C_IDENT, " +
                    "    C_DATE, " +
                    "    VAT_REGISTER_ID, " +
                    "    NAME_OF_SERVICE, " +
                    "    VAT_DATE, " +
                    "    WAITING, " +
                    "    RECEIVE_DATE,    " +
                    "    SALE_DATE,     " +
                    "    TYP_DOWODU " +
                    ") VALUES ( " +
                    "    @ID, " +
                    "    @ACCOUNT_DOC_ID, " +
                    "    @VAT_TYPE, " +
                    "    @VAT_REGISTER, " +
                    "    @VAT_COLUMN, " +
                    "    @VAT_REASON, " +
                    "    @IMPORTED, " +
                    "    @EDIT_TIME, " +
                    "    @C_IDENT, " +
                    "    CURRENT_TIMESTAMP, " +
                    "    @VAT_REGISTER_ID, " +
                    "    @NAME_OF_SERVICE, " +
                    "    @VAT_DATE, " +
                    "    @WAITING, " +
                    "    @RECEIVE_DATE,    " +
                    "    @SALE_DATE,     " +
                    "    @TYP_DOWODU " +
                    "); ";


            SortedList sql_par = new SortedList();

            sql_par.Add("@ID", id);
            sql_par.Add("@ACCOUNT_DOC_ID", accountDocId);
            sql_par.Add("@VAT_TYPE", type);
            sql_par.Add("@VAT_REGISTER", registerName);
            sql_par.Add("@VAT_COLUMN", vatColumn);

            // A vatReason of -1 means none and is stored as NULL.
            if (vatReason != -1)
                sql_par.Add("@VAT_REASON", vatReason);
            else
                sql_par.Add("@VAT_REASON", DBNull.Value);

            sql_par.Add("@IMPORTED", imported ? 1 : 0);
            sql_par.Add("@EDIT_TIME", editTime);
            sql_par.Add("@C_IDENT", creator);
            // varRegisterId is the register name ID, for example as returned by
            // GetRegisterVatNameId, which yields -1 for an unknown name.
            sql_par.Add("@VAT_REGISTER_ID", varRegisterId);

            // Both null and empty service names are stored as NULL, so callers need not tell the
            // two apart.
            if (nameOfService == "" || nameOfService == null)   //czy wpis jest z usług
                sql_par.Add("@NAME_OF_SERVICE", DBNull.Value);
            else
                sql_par.Add("@NAME_OF_SERVICE", nameOfService);

            sql_par.Add("@VAT_DATE", vatDate);
            sql_par.Add("@WAITING", waiting ? 1 : 0);

            // Register type "S" puts vatDate into SALE_DATE and leaves RECEIVE_DATE NULL. Any
            // other value, including null, does the reverse.
            if (vatRegType == "S")
            {
                sql_par.Add("@SALE_DATE", vatDate);
                sql_par.Add("@RECEIVE_DATE", DBNull.Value);
            }
            else
            {
                sql_par.Add("@SALE_DATE", DBNull.Value);
                sql_par.Add("@RECEIVE_DATE", vatDate);
            }

            // A vatDocType of -1 means no document type and is stored as NULL.
            if(vatDocType == -1)
                sql_par.Add("@TYP_DOWODU", DBNull.Value);
            else
                sql_par.Add("@TYP_DOWODU", vatDocType);


            Helpers.ExecuteSql(this, sql_i, sql_par);

            return id;
        }

        /// <summary>
        /// Inserts one rate line under a VAT entry and returns its generated ID. The net, VAT and
        /// gross amounts are stored as given, with no check that they add up, and vatId must be an
        /// ID returned by InsertVatRegister.
        /// </summary>
        public int InsertVatRegisterItem(FbTransaction trans, int vatId, int vatRateId, decimal vatRateValue, decimal amountNetto, decimal amountVat, decimal amuntBrutto, bool imported, int editTime, string corType, string creator)
        {
            int id = 1;


            // Fallback ID of 1 is kept only if the generator returns no row.
            DataTable tmp = Helpers.ExecuteSqlDT(this, "SELECT GEN_ID(FI_REJESTR_VAT_POZ_ID_GEN, 1) FROM rdb$database;");

            if (tmp.Rows.Count > 0)
            {
                id = Convert.ToInt32(tmp.Rows[0][0]);
            }


            string sql_i = "INSERT INTO FI_REJESTR_VAT_POZ ( " +
                    "    ID, " +
                    "    VAT_ID, " +
                    "    VAT_RATE_ID, " +
                    "    VAT_RATE_VALUE, " +
                    "    AMOUNT_NETTO, " +
                    "    AMOUNT_VAT, " +
                    "    AMOUNT_BRUTTO, " +                    
                    "    IMPORTED, " +
                    "    EDIT_TIME, " +
                    "    C_IDENT, " +
                    "    C_DATE, " +
                    "    COR_TYPE " +
                    ") VALUES ( " +
                    "    @ID, " +
                    "    @VAT_ID, " +
                    "    @VAT_RATE_ID, " +
                    "    @VAT_RATE_VALUE, " +
                    "    @AMOUNT_NETTO, " +
                    "    @AMOUNT_VAT, " +
                    "    @AMOUNT_BRUTTO, " +                    
                    "    @IMPORTED, " +
                    "    @EDIT_TIME, " +
                    "    @C_IDENT, " +
                    "    CURRENT_TIMESTAMP, " +
                    "    @COR_TYPE " +
                    "); ";

            SortedList sql_par = new SortedList();

            sql_par.Add("@ID", id);
            sql_par.Add("@VAT_ID", vatId);
            sql_par.Add("@VAT_RATE_ID", vatRateId);
            sql_par.Add("@VAT_RATE_VALUE", vatRateValue);
            sql_par.Add("@AMOUNT_NETTO", amountNetto);
            sql_par.Add("@AMOUNT_VAT", amountVat);
            sql_par.Add("@AMOUNT_BRUTTO", amuntBrutto);         
            sql_par.Add("@IMPORTED", imported ? 1 : 0);
            sql_par.Add("@EDIT_TIME", editTime);
            sql_par.Add("@C_IDENT", creator);
            sql_par.Add("@COR_TYPE", corType);

            Helpers.ExecuteSql(this, sql_i, sql_par);

            return id;

        }

        /// <summary>
        /// Links a VAT entry to a tax procedure at a given position. The table has no generated key
        /// column, so the call returns nothing. It runs on the object's current transaction.
        /// </summary>
        public void InsertVatRegisterTaxProcedure(FbTransaction trans, int vatId, int procedureId, int position)
        {
            string sql_i = "INSERT INTO FI_REJESTR_VAT_PROCEDURY_POW (\r\n" +
                    "                    ID_WPISU_VAT,\r\n" +
                    "                    ID_PROCEDURY_VAT,\r\n" +
                    "                    POZYCJA\r\n" +
                    "                ) VALUES (\r\n" +
                    "                    @ID_WPISU_VAT,\r\n" +
                    "                    @ID_PROCEDURY_VAT,\r\n" +
                    "                    @POZYCJA\r\n" +
                    "                ); ";

            SortedList sql_par = new SortedList();
            sql_par.Add("@ID_WPISU_VAT", vatId);
            sql_par.Add("@ID_PROCEDURY_VAT", procedureId);
            sql_par.Add("@POZYCJA", position);

            Helpers.ExecuteSql(this, sql_i, sql_par);

        }

        /// <summary>
        /// Links a VAT entry to a GTU code at a given position, in the same way as the procedure
        /// link above.
        /// </summary>
        public void InsertVatRegisterGtu(FbTransaction trans, int vatId, int gtuId, int position)
        {
            string sql_i = "INSERT INTO FI_REJESTR_VAT_GTU_POW (\r\n" +
                    "                    ID_WPISU_VAT,\r\n" +
                    "                    ID_GTU_VAT,\r\n" +
                    "                    POZYCJA\r\n" +
                    "                ) VALUES (\r\n" +
                    "                    @ID_WPISU_VAT,\r\n" +
                    "                    @ID_GTU_VAT,\r\n" +
                    "                    @POZYCJA\r\n" +
                    "                ); ";

            SortedList sql_par = new SortedList();
            sql_par.Add("@ID_WPISU_VAT", vatId);
            sql_par.Add("@ID_GTU_VAT", gtuId);
            sql_par.Add("@POZYCJA", position);

            Helpers.ExecuteSql(this, sql_i, sql_par);

        }

        /// <summary>
        /// Looks up a document code by module and code text and returns the first matching row, or
        /// null. Its ID, NUM_MASKA and NUM_SPOSOB are what InsertAccountDocument numbers against.
        /// With no trans it opens its own read-only connection; with trans it joins the caller's
        /// and leaves commit and close to them.
        /// </summary>
        public DataRow GetDaybook(FbTransaction trans, string daybookSymbol,int module)
        {

            string sql = string.Format("SELECT ID, NUM_MASKA, NUM_SPOSOB, RODZAJ_DOKUMENTU FROM R3_KODY_DOK WHERE MODUL = {0} AND KOD = '{1}' ",module, EscapeSql(daybookSymbol));

            if (trans == null)
            {
                // The connection key is built from CompanyName, so the instance must have
                // CompanyName set before any call made without a transaction.
                Open("company|" + CompanyName);
                FbTransactionOptions opt = new FbTransactionOptions();
                opt.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(opt);
            }
            else
            {
                // Adopting trans also repoints the object's connection. Later insert calls on this
                // instance that take their transaction from object state will then run in this
                // transaction.
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {

                var dt1 = Helpers.ExecuteSqlDT(this, sql);

                if (dt1.Rows.Count > 0)
                {
                    // The row belongs to an in-memory DataTable, so it stays readable after the
                    // finally block closes the connection.
                    return dt1.Rows[0];
                }
                else
                    return null;
                   
            }
            finally
            {
                // Only a transaction opened here is committed and closed. This runs on both the
                // return path and the exception path, while a caller's transaction is left open.
                if (trans == null)
                {
                    this.CommitTransaction();
                    this.Close();
                }

            }

        }

        /// <summary>
        /// Stores a user name in the Firebird USER_SESSION context under "user_name", cut to 8
        /// characters. For example, "ABCDEFGHIJ" is stored as "ABCDEFGH". The row returned by the
        /// SELECT is passed back. Without trans it uses its own write transaction with NoWait,
        /// committed and closed before returning.
        /// </summary>
        public DataRow SetUserContext(FbTransaction trans, string user)
        {


            string userTemp = user.Clone().ToString();


            // The cut is applied before quotes are doubled, so the quoted value can exceed 8
            // characters when the name contains apostrophes, but the stored value stays at most 8.
            if (userTemp.Length > 8)
                userTemp = userTemp.Substring(0, 8);


            string sql = string.Format(@"select rdb$set_context('USER_SESSION', 'user_name', '{0}') from rdb$database", EscapeSql(userTemp));

            if (trans == null)
            {
                Open("company|" + CompanyName);
                FbTransactionOptions opt = new FbTransactionOptions();
                opt.TransactionBehavior = FbTransactionBehavior.NoWait | FbTransactionBehavior.Write;
                BeginTransaction(opt);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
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
        /// Reads the "user_name" value set by SetUserContext from the current session. An unset
        /// variable comes back as a NULL column, which Convert.ToString turns into an empty string.
        /// null is returned only when the query yields no row.
        /// </summary>
        public string GetUserContext(FbTransaction trans)
        {
            string sql = string.Format(@"select rdb$get_context('USER_SESSION', 'user_name') from rdb$database"); ;

            if (trans == null)
            {
                Open("company|" + CompanyName);
                FbTransactionOptions opt = new FbTransactionOptions();
                opt.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(opt);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
                var dr1 = Helpers.ExecuteSqlDr(this, sql);

                if (dr1 != null)
                    return Convert.ToString(dr1[0]);
                else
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
        /// Returns every financial year's ID and NUMER ordered by NUMER, as a disconnected table
        /// that stays usable after its own connection closes.
        /// </summary>
        public DataTable GetFinancialYears(FbTransaction trans)
        {

            string sql = string.Format("SELECT ID, NUMER FROM FI_LATA_OBRACHUNKOWE ORDER BY NUMER ");

            if (trans == null)
            {
                Open("company|" + CompanyName);
                FbTransactionOptions opt = new FbTransactionOptions();
                opt.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(opt);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
                return Helpers.ExecuteSqlDT(this, sql);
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
        /// Finds the financial year whose NUMER equals the given year and returns its ID, or -1
        /// when there is none. The -1 follows the same no-value convention the insert methods use.
        /// </summary>
        public int GetFinancialYearId(FbTransaction trans, int year)
        {
            string sql = String.Format("SELECT ID, NUMER FROM FI_LATA_OBRACHUNKOWE WHERE NUMER = {0}", year);

            if (trans == null)
            {
                Open("company|" + CompanyName);
                FbTransactionOptions opt = new FbTransactionOptions();
                opt.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(opt);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
                var dr1 = Helpers.ExecuteSqlDr(this, sql);

                if (dr1 != null)
                    return Convert.ToInt32(dr1["ID"]);
                else
                    return -1;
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
        /// Finds the financial year whose start and end dates enclose the given date and returns
        /// its ID, or -1 when none does. BETWEEN includes both ends, so a date equal to DATA_KONCA
        /// still matches.
        /// </summary>
        public int GetFinancialYearId(FbTransaction trans, DateTime date)
        {
            // The date is sent as a "yyyy-MM-dd" literal with the time dropped, so any time of day
            // on the last day still falls inside the year.
            string sql = string.Format("SELECT ID, NUMER FROM FI_LATA_OBRACHUNKOWE WHERE '{0}' BETWEEN DATA_POCZATKU AND DATA_KONCA",date.ToString("yyyy-MM-dd"));

            if (trans == null)
            {
                Open("company|" + CompanyName);
                FbTransactionOptions opt = new FbTransactionOptions();
                opt.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(opt);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
                var dr1 = Helpers.ExecuteSqlDr(this, sql);

                if (dr1 != null)
                    return Convert.ToInt32(dr1["ID"]);
                else
                    return -1;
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
        /// Returns the first plan-of-accounts row with this number in the given year, including its
        /// TYP_KART and ID_POZ_KART columns, or null. This is the same lookup InsertDecree uses to
        /// resolve account IDs.
        /// </summary>
        public DataRow GetAccountSchemaItem(FbTransaction trans, string accountNo, int financialYearId)
        {
            string sql = string.Format("SELECT ID, NUMER, NAZWA, TYP_KART, ID_POZ_KART FROM FI_PLAN_KONT WHERE NUMER = '{0}' AND ID_ROKU = {1} ", EscapeSql(accountNo), financialYearId);

            if (trans == null)
            {
                Open("company|" + CompanyName);
                FbTransactionOptions opt = new FbTransactionOptions();
                opt.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(opt);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
                DataTable dt1 = Helpers.ExecuteSqlDT(this, sql);

                if (dt1.Rows.Count > 0)
                {
                    return dt1.Rows[0];
                }
                else
                    return null;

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
        /// Same match as GetAccountSchemaItem but returns ID, NUMER, NAZWA and ID_ROKU, taking the
        /// row through ExecuteSqlDr instead of a DataTable.
        /// </summary>
        public DataRow GetAccountSchemaItemByYear(FbTransaction trans, string accountNo, int financialYearId)
        {

            string sql = string.Format("SELECT F.ID, F.NUMER, F.NAZWA, F.ID_ROKU FROM FI_PLAN_KONT F WHERE F.NUMER = '{0}' AND F.ID_ROKU =  {1}  ", EscapeSql(accountNo), financialYearId);

            if (trans == null)
            {
                Open("company|" + CompanyName);
                FbTransactionOptions opt = new FbTransactionOptions();
                opt.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(opt);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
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
        /// Reports whether a document with this external number is already stored and not in state
        /// 'X'. When a short name is given, the contact name must also match. On a match it returns
        /// true with the first row's full number and ID; otherwise it returns false with "" and -1.
        /// </summary>
        public bool DocumentRegistred(FbTransaction trans, string documentNo, string customerShortName, out string accountDocNo, out int accountDocId)
        {
            string sql_a = "";

            // The contact-name filter is added only for a non-empty name, so a null or empty name
            // matches the document number against any contact.
            if (!String.IsNullOrEmpty(customerShortName))
                sql_a = string.Format("AND CONTACT_NAME = '{0}'", customerShortName.Replace("'","''"));

            string sql = string.Format(@"SELECT ID, ACCOUNT_NUM_FULL FROM R3_ACCOUNT_DOCUMENTS WHERE DOCUMENT_NUMBER = '{0}' AND ACCOUNT_DOC_STATE <> 'X' {1} ", documentNo.Replace("'", "''"), sql_a);

            if (trans == null)
            {
                Open("company|" + CompanyName);
                FbTransactionOptions opt = new FbTransactionOptions();
                opt.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(opt);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
                DataRow dr = Helpers.ExecuteSqlDr(this, sql);

                if (dr != null)
                {
                    // ACCOUNT_NUM_FULL is NULL for unnumbered documents, and Convert.ToString
                    // turns that into an empty string.
                    accountDocNo = Convert.ToString(dr["ACCOUNT_NUM_FULL"]);
                    accountDocId = Convert.ToInt32(dr["ID"]);
                    return true;
                }
                else
                {
                    accountDocNo = "";
                    accountDocId = -1;
                    return false;
                }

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
        /// Maps a VAT register name to its ID in FI_REJESTR_NAZWY, taking the first row, or -1 when
        /// the name is unknown.
        /// </summary>
        public int GetRegisterVatNameId(FbTransaction trans, string registerName)
        {
            string sql = string.Format("SELECT ID FROM FI_REJESTR_NAZWY WHERE NAZWA = '{0}' ", EscapeSql(registerName));

            if (trans == null)
            {
                Open("company|" + CompanyName);
                FbTransactionOptions opt = new FbTransactionOptions();
                opt.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(opt);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
                var srcModelsDt = Helpers.ExecuteSqlDT(this, sql);
                if (srcModelsDt.Rows.Count > 0)
                {
                    return Convert.ToInt32(srcModelsDt.Rows[0][0]);
                }
                else
                    return -1;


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
        /// Inserts a book entry for a document and returns its generated ID. Unlike the other
        /// inserts it takes no transaction argument, so it runs entirely on whatever connection and
        /// transaction the object holds at the time. columnNumber is stored as TYP_ZAPISU.
        /// EDIT_TIME is fixed at 6, and NR_KSIEGI and OPIS_KOSZTY_BR start as NULL.
        /// </summary>
        public int insertBookEntry(int accountDocId, int financialYearId, int columnNumber, decimal amount, decimal additionalAmount, string amountCurrencyCode, decimal amountCurrency, int amountCurrencyRateTableId, string additionalAmountCurrencyCode, decimal additionalAmountCurrency, int additionalAmountCurrencyRateTableId, string operationDescription, string comments, int settlementId, string _operator)
        {
            // Starts at -1 rather than 1, so a missing generator row gives -1 here.
            int id = -1;
            DataTable tmp = Helpers.ExecuteSqlDT(this, "SELECT GEN_ID(KR_DOKUMENTY_KSIEGA_ID_GEN, 1) FROM rdb$database;");

            if (tmp.Rows.Count > 0)
            {
                id = Convert.ToInt32(tmp.Rows[0][0]);
            }

            string sql_i = @"
            INSERT INTO KR_DOKUMENTY_KSIEGA(
                ID,
                ID_ROKU,
                ACCOUNT_DOC_ID,
                NR_KSIEGI,
                TYP_ZAPISU,
                KWOTA,
                KWOTA_DODATKOWA,
                OPIS_OPERACJI,
                UWAGI,
                IMPORTED,
                EDIT_TIME,
                C_IDENT,
                M_IDENT,
                C_DATE,
                M_DATE,
                ID_ROZRACHUNKU,
                OPIS_KOSZTY_BR,
                KWOTA_WAL,
                KWOTA_DOD_WAL,
                WALUTA,
                WALUTA_DODATKOWA,
                ID_TABELI_KURSOWEJ_KWOTY,
                ID_TABELI_KURSOWEJ_KWOTY_DOD
            ) VALUES(
                @ID,
                @ID_ROKU,
                @ACCOUNT_DOC_ID,
                @NR_KSIEGI,
                @TYP_ZAPISU,
                @KWOTA,
                @KWOTA_DODATKOWA,
                @OPIS_OPERACJI,
                @UWAGI,
                @IMPORTED,
                @EDIT_TIME,
                @C_IDENT,
                @M_IDENT,
                CURRENT_TIMESTAMP,
                CURRENT_TIMESTAMP,
                @ID_ROZRACHUNKU,
                @OPIS_KOSZTY_BR,
                @KWOTA_WAL,
                @KWOTA_DOD_WAL,
                @WALUTA,
                @WALUTA_DODATKOWA,
                @ID_TABELI_KURSOWEJ_KWOTY,
                @ID_TABELI_KURSOWEJ_KWOTY_DOD
            );";

            SortedList sql_par = new SortedList();

            sql_par.Add("@ID", id);
            sql_par.Add("@ID_ROKU", financialYearId);
            sql_par.Add("@ACCOUNT_DOC_ID", accountDocId);
            sql_par.Add("@NR_KSIEGI", DBNull.Value);
            sql_par.Add("@TYP_ZAPISU", columnNumber);
            sql_par.Add("@KWOTA", amount);
            sql_par.Add("@KWOTA_DODATKOWA", additionalAmount);
            sql_par.Add("@OPIS_OPERACJI", operationDescription);
            sql_par.Add("@UWAGI", comments);
            sql_par.Add("@IMPORTED", 0);
            sql_par.Add("@EDIT_TIME", 6);
            sql_par.Add("@C_IDENT", _operator);
            sql_par.Add("@M_IDENT", _operator);

            if (settlementId != -1)
                sql_par.Add("@ID_ROZRACHUNKU", settlementId);
            else
                sql_par.Add("@ID_ROZRACHUNKU", DBNull.Value);

            sql_par.Add("@OPIS_KOSZTY_BR", DBNull.Value);

            // For PLN the foreign-currency amount is stored as zero whatever was passed. For
            // example, code "PLN" with amountCurrency 100 stores 0, while the code itself is still
            // written to WALUTA below. The additional amount follows the same rule.
            if(amountCurrencyCode == "PLN")
                sql_par.Add("@KWOTA_WAL", decimal.Zero);
            else
                sql_par.Add("@KWOTA_WAL", amountCurrency);

            if (additionalAmountCurrencyCode == "PLN")
                sql_par.Add("@KWOTA_DOD_WAL", decimal.Zero);
            else
                sql_par.Add("@KWOTA_DOD_WAL", additionalAmountCurrency);


            sql_par.Add("@WALUTA", amountCurrencyCode);
            sql_par.Add("@WALUTA_DODATKOWA", additionalAmountCurrencyCode);

            // A rate-table ID of -1 means no exchange-rate table and is stored as NULL, separately
            // for the main and additional amounts.
            if (amountCurrencyRateTableId == -1)
                sql_par.Add("@ID_TABELI_KURSOWEJ_KWOTY", DBNull.Value);
            else
                sql_par.Add("@ID_TABELI_KURSOWEJ_KWOTY", amountCurrencyRateTableId);

            if (additionalAmountCurrencyRateTableId == -1)
                sql_par.Add("@ID_TABELI_KURSOWEJ_KWOTY_DOD", DBNull.Value);
            else
                sql_par.Add("@ID_TABELI_KURSOWEJ_KWOTY_DOD", additionalAmountCurrencyRateTableId);


            Helpers.ExecuteSql(this, sql_i, sql_par);

            return id;

        }

        /// <summary>
        /// Returns the first len characters when the value is longer, otherwise the value itself.
        /// For example, "ABCDEF" with len 4 gives "ABCD". null passes through as null, so the
        /// parameter is bound as a null value.
        /// </summary>
        private string TrimToLen(string value, int len)
        {

            if (value != null && value.Length > len)
                return value.Substring(0, len);
            else
                return value;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal. For example,
        /// "O'Neil" becomes "O''Neil", and null returns null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }

    }
}
