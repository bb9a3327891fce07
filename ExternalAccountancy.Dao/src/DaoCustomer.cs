/*
 * Reads and writes customer (contact) records in a Firebird company database. It searches and
 * lists contacts, groups, addresses, phones, e-mails and GPS points, creates and updates contacts
 * together with their firm, address and contact-detail rows, and creates ledger accounts in
 * FI_PLAN_KONT. Each public method that runs SQL takes an optional FbTransaction. When it is null,
 * the method opens a connection to the company named by Common.Connection.CompanyName, starts its
 * own transaction and ends it in a finally block; otherwise it adopts the caller's connection and
 * transaction through the inherited SqlConn and SqlTran and leaves the commit to the caller.
 * Queries go through Common.Helpers, which receives this DAO after SqlConn and SqlTran are set.
 * New ids are drawn from generators before each INSERT, so child rows can be linked to them.
 */
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using Convert = System.Convert;

namespace ExternalAccountancy.Dao
{
    /// <summary>
    /// Inherits the connection state (SqlConn, SqlTran) and the Open, BeginTransaction,
    /// CommitTransaction, RollbackTransaction and Close calls that the data methods use. Because
    /// that state lives on the instance, each call replaces whatever connection and transaction the
    /// previous call left there.
    /// </summary>
    public class DaoCustomer : Common.Connection
    {
        /// <summary>
        /// Wczytaj dane klientów
        /// </summary>
        /// <param name="field"></param>
        /// <param name="keyword"></param>
        /// <param name="groupId"></param>
        /// <param name="showArchival"></param>
        /// <returns></returns>
        public DataTable GetCustomers(FbTransaction trans,
            string field,
            string keyword,
            int groupId,
            bool showArchival,
            int canvasserId,
            bool purchaser,
            bool deliverer,
            bool showPhones,
            bool showEmails)
        {
            // Shorter overload that runs the same search with both SmTrade switches off. The
            // purchaser/deliverer flags and the groupId filter on C.GROUP_ID therefore apply, and
            // the TL_KONTRAHENCI columns are included. Transaction handling happens in the
            // overload it calls.
            return GetCustomers(trans, field, keyword, groupId, showArchival, canvasserId, purchaser, deliverer, showPhones, showEmails, false, false);
        }

        /// <summary>
        /// Builds one SELECT over R3_CONTACTS, inner-joined to GM_KONTRAHENCI, by filling nine
        /// placeholders with optional SQL fragments; each fragment stays empty when its filter is
        /// off. Returns every matching contact of CONTACT_TYPE 0 ordered by SHORT_NAME. The inner
        /// join drops contacts that have no GM_KONTRAHENCI row, so such contacts never appear here.
        /// </summary>
        public DataTable GetCustomers(FbTransaction trans,
            string field,
            string keyword,
            int groupId,
            bool showArchival,
            int canvasserId,
            bool purchaser,
            bool deliverer,
            bool showPhones,
            bool showEmails,
            bool showSmTradeDeliverers,
            bool showSmTradeSubcontractors)
        {

            // No caller transaction: open a connection for the current company and run under a
            // read transaction that the finally block commits and closes.
            if (trans == null)
            {
                Open("company|" + Common.Connection.CompanyName);
                BeginTransaction(new FbTransactionOptions() { TransactionBehavior = FbTransactionBehavior.Read });

            }
            else
            {
                // Caller transaction: reuse its connection and transaction so the query sees the
                // caller's uncommitted work; the finally block then leaves both open.
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {

                // Each WHERE fragment starts empty so an inactive filter adds nothing. Non-empty
                // fragments begin with AND because the template already has C.ID > 0 AND
                // C.CONTACT_TYPE=0 in front of them.
                string sqlWhere1 = "";
                string sqlWhere2 = "";
                string sqlWhere3 = "";
                string sqlWhere4 = "";

                // Both column fragments end with ", " because they are spliced in before C.C_IDENT
                // in the select list. The empty-string versions keep the NUMER_TELEFONU and EMAIL
                // columns present, so the result has the same columns whatever the flags are.
                string sqlPhonesSelectFields = "'' NUMER_TELEFONU, ";
                string sqlEmailsSelectFields = "'' EMAIL, ";

                // Firebird LIST joins all of the contact's type 1 numbers into one cell; for
                // example, rows 111 and 222 become '111, 222'. Type 1 is the type both
                // InsertCustomer overloads give to their phone argument.
                if (showPhones)
                    sqlPhonesSelectFields = "(SELECT LIST(P.NUMBER, \', \') FROM R3_CONTACT_PHONES P WHERE P.CONTACT_ID = C.ID AND P.TYPE_ID = 1) NUMER_TELEFONU, ";

                // Same aggregation for web addresses of TYPE_ID 4, the type the insert and update
                // methods use for the email argument.
                if (showEmails)
                    sqlEmailsSelectFields = "(SELECT LIST(W.ADDRESS, \', \') FROM R3_CONTACT_WEB_ADDRESSES W WHERE W.CONTACT_ID = C.ID AND W.TYPE_ID = 4) EMAIL, ";


                // zakres danych
                string sqlDelivPurchSelect = "";
                // The TL_KONTRAHENCI select fragment and its join fragment are set together: the
                // select names the KTL alias that only the join defines, so setting one without
                // the other breaks the query.
                string sqlTntLimitsSelect = "";
                string sqlTntLimitsJoin = "";


                // Normal mode (neither SmTrade switch): the role flags filter on
                // C.PURCHASER/C.DELIVERER and groupId filters the contact's own GROUP_ID. SmTrade
                // mode (either switch): the role flags and C.GROUP_ID are ignored, membership of
                // groupId in R3_CONTACTS_GROUPS_RELATIONS decides, and the TL_KONTRAHENCI columns
                // are left out of the result.
                if (!showSmTradeDeliverers && !showSmTradeSubcontractors)
                {
                    // Purchaser only gives PURCHASER = 1; both give either flag; deliverer only
                    // gives DELIVERER = 1. With neither flag set, no role filter is added and
                    // every contact passes.
                    if (purchaser && !deliverer) sqlDelivPurchSelect = "AND C.PURCHASER = 1";
                    else if (purchaser && deliverer) sqlDelivPurchSelect = "AND (C.PURCHASER = 1 OR C.DELIVERER = 1)";
                    else if (!purchaser && deliverer) sqlDelivPurchSelect = "AND C.DELIVERER = 1";

                    // In normal mode, zero or a negative groupId means no group filter; groupId 5
                    // adds AND C.GROUP_ID = 5.
                    if (groupId > 0)
                    {
                        sqlWhere1 = " AND C.GROUP_ID = " + groupId;
                    }

                    sqlTntLimitsSelect = "KTL.NUMER_UMOWY, KTL.FK_MAKS_ILOSC_DNI_PO_TERMINE, ";
                    sqlTntLimitsJoin = "LEFT JOIN TL_KONTRAHENCI KTL ON KTL.ID = C.ID ";
                }
                else
                {
                    // SmTrade mode has no "all groups" value: groupId is used as given, so 12
                    // keeps contacts related to group 12, and 0 matches only relations whose
                    // GROUP_ID is 0.
                    sqlDelivPurchSelect = string.Format(@"AND C.ID IN (SELECT GR.CONTACT_ID FROM R3_CONTACTS_GROUPS_RELATIONS GR WHERE GR.GROUP_ID = {0} )", groupId);
                }

                //kryteria wyszukiwania klienta
                if (keyword != string.Empty)
                {
                    // An empty keyword skips the search. A null keyword is not equal to
                    // string.Empty, so it reaches keyword.ToUpper and throws. The field is trimmed
                    // and must pass IsColumnReference, which limits it to identifier text such as
                    // C.SHORT_NAME before it is placed into the SQL.
                    string column = (field ?? "").Trim();
                    if (!IsColumnReference(column))
                        throw new ArgumentException("Nieprawidłowa nazwa kolumny", "field");
                    // Case-insensitive contains-match: both sides are upper-cased and single
                    // quotes in the keyword are doubled for the SQL literal. For example, field
                    // C.FULL_NAME with keyword o'neil gives AND UPPER(C.FULL_NAME) LIKE
                    // '%O''NEIL%'. A % or _ typed in the keyword keeps its LIKE wildcard meaning.
                    sqlWhere2 = string.Format("AND UPPER({0}) LIKE '%{1}%'", column, keyword.ToUpper().Replace("'", "''"));
                }

                // By default, contacts whose ARCHIWALNY is not 0 are hidden; showArchival true
                // returns archived and active contacts alike.
                if (showArchival == false)
                    sqlWhere3 = "AND C.ARCHIWALNY = 0";

                // -1 means any canvasser. Any other value keeps contacts whose
                // GM_KONTRAHENCI.AKWIZYTORD equals it; for example, 7 gives AND K.AKWIZYTORD = 7.
                // This filter applies in both modes.
                if (canvasserId != -1)
                    sqlWhere4 = string.Format("AND K.AKWIZYTORD = {0}", canvasserId);

                // Placeholder map: {0} keyword, {1} group, {2} archival, {3} canvasser, {4} role
                // or relations filter, {5} phones, {6} e-mails, {7} TL_KONTRAHENCI columns, {8}
                // TL_KONTRAHENCI join. The argument order in the Format call below must follow
                // this map. CA is the canvasser contact, whose FULL_NAME is returned as AKWIZYTOR,
                // and SZ is the payment method; both are LEFT JOINs, so a missing one gives NULLs
                // without losing the row.
                string sql = @"SELECT C.ARCHIWALNY, C.ID, C.SHORT_NAME, C.FULL_NAME, C.PLACE, C.TAXID, C.ZIPCODE, {5}{6}C.C_IDENT, C.C_DATE, C.M_IDENT, C.M_DATE, CA.FULL_NAME AKWIZYTOR, {7}SZ.NAZWA SPOSOB_ZAPLATY, K.SPOSOB_ZAP, K.BLOKADA, K.BLOKADA_POWOD, K.PVAT 
FROM R3_CONTACTS C JOIN GM_KONTRAHENCI K ON K.IDK = C.ID LEFT JOIN R3_CONTACTS CA ON  K.AKWIZYTORD = CA.ID LEFT JOIN GM_SPOSOBY_ZAP SZ ON SZ.ID = K.SPOSOB_ZAP {8}WHERE C.ID > 0 AND C.CONTACT_TYPE=0 {4} {0} {1} {2} {3} ORDER BY C.SHORT_NAME ";


                sql = string.Format(sql, sqlWhere2, sqlWhere1, sqlWhere3, sqlWhere4, sqlDelivPurchSelect, sqlPhonesSelectFields, sqlEmailsSelectFields, sqlTntLimitsSelect, sqlTntLimitsJoin);
                // The helper receives this DAO with SqlConn and SqlTran set above. Its table is
                // returned, and the finally block still runs after the return value is computed.
                return Common.Helpers.ExecuteSqlDT(this, sql);
            }
            finally
            {
                // Only a transaction this method began is committed and closed here; with a caller
                // transaction, nothing is ended.
                if (trans == null)
                {
                    CommitTransaction();
                    Close();
                }
            }
        }


        /// <summary>
        /// Lists contacts that belong to any of the given group ids in R3_CONTACTS_GROUPS_RELATIONS
        /// and have a phone of phoneTypeId, one row per contact and number. GROUP BY removes the
        /// duplicates the joins produce when a contact sits in several listed groups. For example,
        /// contact 4 in groups 3 and 7 with number 111 appears once for ids {3, 7}.
        /// </summary>
        public DataTable GetCustomers(FbTransaction trans, int[] extGroupIds, int phoneTypeId)
        {

            if (trans == null)
            {
                Open("company|" + Common.Connection.CompanyName);
                BeginTransaction(new FbTransactionOptions()
                {
                    TransactionBehavior = FbTransactionBehavior.Read
                });

            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
                string strExtGroups = "";
                // Builds the IN list: {3, 7, 9} becomes "3,7,9," and TrimEnd removes the final
                // comma. The array needs at least one id; with none, the SQL contains IN (), which
                // Firebird does not accept.
                foreach (int gid in extGroupIds)
                    strExtGroups += gid + ",";
                strExtGroups = strExtGroups.TrimEnd(',');

                string sql = string.Format(@"SELECT
    C.ID,
    C.SHORT_NAME,
    P.NUMBER
FROM
    R3_CONTACTS C
    JOIN R3_CONTACTS_GROUPS_RELATIONS GR ON GR.CONTACT_ID = C.ID
    JOIN R3_CONTACT_PHONES P ON P.CONTACT_ID = C.ID
WHERE
    GR.GROUP_ID IN ({0}) AND P.TYPE_ID = {1}
GROUP BY
    C.ID,
    C.SHORT_NAME,
    P.NUMBER ", strExtGroups, phoneTypeId);

                return Common.Helpers.ExecuteSqlDT(this, sql);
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
        /// Wczytaj dane grup firm
        /// </summary>
        /// <returns></returns>
        public DataTable GetGroups(FbTransaction trans, int parentId)
        {
            // Returns groups from R3_CONTACT_GROUPS ordered by NAME, with ID_PARENT so a caller
            // can assemble the hierarchy. parentId -1 returns every group; any other value returns
            // only the direct children whose ID_PARENT equals it.
            if (trans == null)
            {
                Open("company|" + Common.Connection.CompanyName);
                BeginTransaction(new FbTransactionOptions() { TransactionBehavior = FbTransactionBehavior.Read });

            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {

                string sqlWhere1 = "";

                if (parentId != -1)
                    sqlWhere1 = string.Format("AND ID_PARENT = {0}", parentId);

                // WHERE 1=1 is a neutral condition that lets the optional fragment start with AND
                // whether or not it is present.
                string sql = string.Format(@"SELECT ID, ID_PARENT, NAME FROM R3_CONTACT_GROUPS WHERE 1=1 {0} ORDER BY NAME ", sqlWhere1);

                return Common.Helpers.ExecuteSqlDT(this, sql);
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
        /// Wczytaj grupy zewnętrzne do firm
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="parentId"></param>
        /// <returns></returns>
        public DataTable GetExtGroups(FbTransaction trans, int parentId)
        {
            // Same lookup as GetGroups but over R3_CONTACT_EXT_GROUPS. parentId -1 again means
            // every row, and any other value means only that parent's direct children, sorted by
            // NAME.
            if (trans == null)
            {
                Open("company|" + Common.Connection.CompanyName);
                BeginTransaction(new FbTransactionOptions() { TransactionBehavior = FbTransactionBehavior.Read });

            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
                string sqlWhere1 = "";

                if (parentId != -1)
                    sqlWhere1 = string.Format("AND ID_PARENT = {0}", parentId);

                string sql = string.Format(@"SELECT ID, ID_PARENT, NAME FROM R3_CONTACT_EXT_GROUPS WHERE 1=1 {0} ORDER BY NAME ", sqlWhere1);

                return Common.Helpers.ExecuteSqlDT(this, sql);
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
        /// Loads one contact by id with its firm data (REGON, purchaser account), its group and the
        /// group's parent, GM_KONTRAHENCI pricing and payment fields, the canvasser's name, the
        /// description text as UWAGI, and the TL_KONTRAHENCI contract fields. Every join is a LEFT
        /// JOIN, so a contact with no related rows still comes back, with NULLs in those columns.
        /// </summary>
        public DataRow GetCustomerDetails(FbTransaction trans, int id)
        {
            if (trans == null)
            {
                Open("company|" + Common.Connection.CompanyName);
                BeginTransaction(new FbTransactionOptions() { TransactionBehavior = FbTransactionBehavior.Read });

            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
                string sql = string.Format(@"SELECT C.C_DATE, C.SHORT_NAME, C.FULL_NAME, C.TAXID, CF.REGON, CF.PURCHASER_ACCOUNT, C.CURRENCY_CODE, C.EU_CODE, C.GROUP_ID, CG.ID_PARENT, CG.NAME GROUP_NAME, C.ADDRESS_ID, C.STREET, C.BUILDING_NUMBER, C.APARTMENT_NUMBER, C.PLACE, C.ZIPCODE, C.COUNTRY, C.POCZTA, C.GUID, K.RCENY, K.RRABAT, K.AKWIZYTORD, CA.FULL_NAME AKWIZYTOR, K.SPOSOB_ZAP, K.PVAT, K.BLOKADA, K.BLOKADA_POWOD, KTL.FK_MAKS_ILOSC_DNI_PO_TERMINE, KTL.NUMER_UMOWY, DS.CONTENT UWAGI 
FROM  R3_CONTACTS C LEFT JOIN R3_CONTACTS_FIRMS CF ON C.ID = CF.CONTACT_ID LEFT JOIN R3_CONTACT_GROUPS CG ON C.GROUP_ID = CG.ID LEFT JOIN GM_KONTRAHENCI K ON C.ID = K.IDK LEFT JOIN R3_CONTACTS CA ON CA.ID = K.AKWIZYTORD LEFT JOIN R3_DESCRIPTIONS DS ON DS.ID = C.DESCRIPTION_ID LEFT JOIN TL_KONTRAHENCI KTL ON KTL.ID = C.ID WHERE  C.ID = {0}", id);

                DataTable dt = Common.Helpers.ExecuteSqlDT(this, sql);
                // The id matches at most one contact, but a second row in a joined table, such as
                // two R3_CONTACTS_FIRMS rows, would give several rows; only the first is returned.
                // Null means the id was not found.
                if (dt.Rows.Count > 0) return dt.Rows[0];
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
        /// Same lookup as GetCustomerDetails, returned as the whole DataTable and without EU_CODE,
        /// POCZTA or the TL_KONTRAHENCI columns. An unknown id gives an empty table rather than
        /// null.
        /// </summary>
        public DataTable GetCustomerDetailsDataTable(FbTransaction trans, int id)
        {
            if (trans == null)
            {
                Open("company|" + Common.Connection.CompanyName);
                BeginTransaction(new FbTransactionOptions() { TransactionBehavior = FbTransactionBehavior.Read });

            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
                string sql = string.Format(@"SELECT C.C_DATE, C.SHORT_NAME, C.FULL_NAME, C.TAXID, CF.REGON, CF.PURCHASER_ACCOUNT, C.CURRENCY_CODE, C.GROUP_ID, CG.ID_PARENT, CG.NAME GROUP_NAME, C.ADDRESS_ID, C.STREET, C.BUILDING_NUMBER, C.APARTMENT_NUMBER, C.PLACE, C.ZIPCODE, C.COUNTRY, C.GUID, K.RCENY, K.RRABAT, K.AKWIZYTORD, CA.FULL_NAME AKWIZYTOR, K.SPOSOB_ZAP, K.PVAT, K.BLOKADA, K.BLOKADA_POWOD, DS.CONTENT UWAGI 
FROM  R3_CONTACTS C LEFT JOIN R3_CONTACTS_FIRMS CF ON C.ID = CF.CONTACT_ID LEFT JOIN R3_CONTACT_GROUPS CG ON C.GROUP_ID = CG.ID LEFT JOIN GM_KONTRAHENCI K ON C.ID = K.IDK LEFT JOIN R3_CONTACTS CA ON CA.ID = K.AKWIZYTORD LEFT JOIN R3_DESCRIPTIONS DS ON DS.ID = C.DESCRIPTION_ID WHERE  C.ID = {0}", id);

                return Common.Helpers.ExecuteSqlDT(this, sql);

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
        /// Reads one R3_CONTACT_ADDRESSES row by the address's own id (for example, the ADDRESS_ID
        /// stored on R3_CONTACTS), not by contact id.
        /// </summary>
        public DataRow GetCustomerAddress(FbTransaction trans, int addressId)
        {
            if (trans == null)
            {
                Open("company|" + Common.Connection.CompanyName);
                BeginTransaction(new FbTransactionOptions() { TransactionBehavior = FbTransactionBehavior.Read });

            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
                string sql = string.Format(@"SELECT ID, STREET, BUILDING_NUMBER, APARTMENT_NUMBER, PLACE, ZIPCODE, COUNTRY FROM R3_CONTACT_ADDRESSES WHERE ID = {0} ", addressId);

                DataTable dt = Common.Helpers.ExecuteSqlDT(this, sql);
                // Returns the single row when the id exists and null otherwise.
                if (dt.Rows.Count > 0) return dt.Rows[0];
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
        /// Returns all addresses of one contact, with each type's name taken from R3_EXT_TYPES. The
        /// inner join leaves out an address whose TYPE_ID has no R3_EXT_TYPES row. There is no
        /// ORDER BY, so row order is whatever the database returns.
        /// </summary>
        public DataTable GetCustomerAddresses(FbTransaction trans, int customerId)
        {
            if (trans == null)
            {
                Open("company|" + Common.Connection.CompanyName);
                BeginTransaction(new FbTransactionOptions() { TransactionBehavior = FbTransactionBehavior.Read });

            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
                string sql = string.Format(@"SELECT A.ID, A.STREET, A.BUILDING_NUMBER, A.APARTMENT_NUMBER, A.PLACE, A.ZIPCODE, A.POCZTA, A.COUNTRY, T.NAME TYP, A.GLN FROM R3_CONTACT_ADDRESSES A JOIN R3_EXT_TYPES T ON T.ID = A.TYPE_ID WHERE A.CONTACT_ID = {0} ", customerId);

                return Common.Helpers.ExecuteSqlDT(this, sql);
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
        /// Picks the contact's address with the lowest ID, or returns null when the contact has no
        /// address. FIRST 1 is Firebird's row limit.
        /// </summary>
        public DataRow GetFirstCustomerAddress(FbTransaction trans, int customerId)
        {
            if (trans == null)
            {
                Open("company|" + Common.Connection.CompanyName);
                BeginTransaction(new FbTransactionOptions() { TransactionBehavior = FbTransactionBehavior.Read });
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
                string sql = string.Format(@"SELECT FIRST 1 ID, STREET, BUILDING_NUMBER, APARTMENT_NUMBER, PLACE, ZIPCODE, COUNTRY FROM R3_CONTACT_ADDRESSES WHERE CONTACT_ID = {0} ORDER BY ID", customerId);

                DataTable dt = Common.Helpers.ExecuteSqlDT(this, sql);
                if (dt.Rows.Count > 0) return dt.Rows[0];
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
        /// Returns the contact's lowest-id phone of the given type, or null when there is none. The
        /// insert methods store the phone argument as type 1 and the fax argument as type 2.
        /// </summary>
        public DataRow GetFirstCustomerPhone(FbTransaction trans, int customerId, int phoneType)
        {
            if (trans == null)
            {
                Open("company|" + Common.Connection.CompanyName);
                BeginTransaction(new FbTransactionOptions() { TransactionBehavior = FbTransactionBehavior.Read });

            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
                string sql = string.Format(@"SELECT FIRST 1 ID, NUMBER FROM R3_CONTACT_PHONES WHERE CONTACT_ID = {0} AND TYPE_ID = {1}ORDER BY ID", customerId, phoneType);

                DataTable dt = Common.Helpers.ExecuteSqlDT(this, sql);
                if (dt.Rows.Count > 0) return dt.Rows[0];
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
        /// Returns every phone of the contact with its type name, ordered by ID. Phones whose type
        /// has no R3_EXT_TYPES row are dropped by the inner join.
        /// </summary>
        public DataTable GetCustomerPhones(FbTransaction trans, int customerId)
        {
            if (trans == null)
            {
                Open("company|" + Common.Connection.CompanyName);
                BeginTransaction(new FbTransactionOptions() { TransactionBehavior = FbTransactionBehavior.Read });

            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
                string sql = string.Format(@"SELECT CP.ID, CP.NUMBER PHONE_NUMBER, T.NAME PHONE_TYPE FROM R3_CONTACT_PHONES CP INNER JOIN R3_EXT_TYPES T ON T.ID = CP.TYPE_ID WHERE CP.CONTACT_ID = {0} ORDER BY CP.ID", customerId);

                return Common.Helpers.ExecuteSqlDT(this, sql);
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
        /// Returns only the numbers of one type. GROUP BY CP.NUMBER collapses duplicates, so a
        /// number entered twice appears once. The join to R3_EXT_TYPES still requires the type row
        /// to exist.
        /// </summary>
        public DataTable GetCustomerPhones(FbTransaction trans, int customerId, int typeId)
        {
            if (trans == null)
            {
                Open("company|" + Common.Connection.CompanyName);
                BeginTransaction(new FbTransactionOptions() { TransactionBehavior = FbTransactionBehavior.Read });

            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
                string sql = string.Format(@"SELECT CP.NUMBER PHONE_NUMBER FROM R3_CONTACT_PHONES CP INNER JOIN R3_EXT_TYPES T ON T.ID = CP.TYPE_ID WHERE CP.CONTACT_ID = {0} AND  CP.TYPE_ID = {1} GROUP BY CP.NUMBER", customerId, typeId);

                return Common.Helpers.ExecuteSqlDT(this, sql);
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
        /// Returns a contact's web addresses sorted alphabetically. typeId -1 returns all types;
        /// any other value keeps only that type, such as 4 for the addresses the insert and update
        /// methods write. DEFAULT_ADDRESS is included so the caller can find the default entry.
        /// </summary>
        public DataTable GetCustomerEmails(FbTransaction trans, int customerId, int typeId)
        {
            if (trans == null)
            {
                Open("company|" + Common.Connection.CompanyName);
                BeginTransaction(new FbTransactionOptions() { TransactionBehavior = FbTransactionBehavior.Read });

            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
                string sqlWhere = "";

                if (typeId != -1)
                    sqlWhere = string.Format("AND CP.TYPE_ID = {0}", typeId);

                string sql = string.Format(@"SELECT CP.ID, CP.ADDRESS, CP.DEFAULT_ADDRESS FROM R3_CONTACT_WEB_ADDRESSES CP INNER JOIN R3_EXT_TYPES T ON T.ID = CP.TYPE_ID WHERE CP.CONTACT_ID = {0} {1} ORDER BY CP.ADDRESS", customerId, sqlWhere);

                return Common.Helpers.ExecuteSqlDT(this, sql);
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
        /// Same query and result columns as GetCustomers(trans, int[], int): contacts in any listed
        /// relation group that have phones of typeId, with duplicates removed by GROUP BY. The id
        /// array again needs at least one element.
        /// </summary>
        public DataTable GetCustomerPhones(FbTransaction trans, int[] customerExtGroupIds, int typeId)
        {
            if (trans == null)
            {
                Open("company|" + Common.Connection.CompanyName);
                BeginTransaction(new FbTransactionOptions() { TransactionBehavior = FbTransactionBehavior.Read });

            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
                string strExtGroups = "";
                foreach (int gid in customerExtGroupIds)
                    strExtGroups += gid + ",";
                strExtGroups = strExtGroups.TrimEnd(',');

                string sql = string.Format(@"SELECT
    C.ID,
    C.SHORT_NAME,
    P.NUMBER
FROM
    R3_CONTACTS C
    JOIN R3_CONTACTS_GROUPS_RELATIONS GR ON GR.CONTACT_ID = C.ID
    JOIN R3_CONTACT_PHONES P ON P.CONTACT_ID = C.ID
WHERE
    GR.GROUP_ID IN ({0}) AND P.TYPE_ID = {1}
GROUP BY
    C.ID,
    C.SHORT_NAME,
    P.NUMBER ", strExtGroups, typeId);

                return Common.Helpers.ExecuteSqlDT(this, sql);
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
        /// Returns the lowest-id type 4 web address of the contact, whether or not it is flagged as
        /// default, or null when the contact has none.
        /// </summary>
        public DataRow GetFirstCustomerEmail(FbTransaction trans, int customerId)
        {
            if (trans == null)
            {
                Open("company|" + Common.Connection.CompanyName);
                BeginTransaction(new FbTransactionOptions() { TransactionBehavior = FbTransactionBehavior.Read });

            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
                string sql = string.Format(@"SELECT FIRST 1 ID, ADDRESS FROM R3_CONTACT_WEB_ADDRESSES WHERE CONTACT_ID = {0} AND TYPE_ID = 4 ORDER BY ID", customerId);

                DataTable dt = Common.Helpers.ExecuteSqlDT(this, sql);
                if (dt.Rows.Count > 0) return dt.Rows[0];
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
        /// Like GetFirstCustomerEmail but restricted to DEFAULT_ADDRESS = 1. If several type 4
        /// addresses are flagged default, the lowest ID wins. Null comes back when none is flagged,
        /// even if the contact has e-mails.
        /// </summary>
        public DataRow GetDefaultCustomerEmail(FbTransaction trans, int customerId)
        {
            if (trans == null)
            {
                Open("company|" + Common.Connection.CompanyName);
                BeginTransaction(new FbTransactionOptions() { TransactionBehavior = FbTransactionBehavior.Read });

            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
                string sql = string.Format(@"SELECT FIRST 1 ID, ADDRESS FROM R3_CONTACT_WEB_ADDRESSES WHERE CONTACT_ID = {0} AND TYPE_ID = 4 AND DEFAULT_ADDRESS = 1 ORDER BY ID", customerId);

                DataTable dt = Common.Helpers.ExecuteSqlDT(this, sql);
                if (dt.Rows.Count > 0) return dt.Rows[0];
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
        /// Dodaj nowego Klienta
        /// </summary>
        /// <param name="fullName"></param>
        /// <param name="shortName"></param>
        /// <param name="place"></param>
        /// <returns></returns>
        public int InsertCustomer(FbTransaction trans,
            string shortName,
            string fullName,
            string taxid,
            string regon,
            string defaultCurrencyCode,
            string euCode,
            int groupId,
            int canvasserId,
            int paymentKindId,
            string street,
            string apartmentNo,
            string buildingNo,
            string zipcode,
            string place,
            string country,
            string phone,
            string fax,
            string email,
            string userName)
        {

            // Creates a purchaser contact inside one write transaction. It draws an id from
            // R3_CONTACTS_ID_GEN and inserts R3_CONTACTS, then an R3_CONTACTS_FIRMS row, then a
            // main address with TYPE_ID 3 whose id is written back to R3_CONTACTS.ADDRESS_ID, then
            // optional phone, fax and default e-mail rows. Returns the new contact id. -1 marks
            // ids not yet drawn.
            int customeId = -1;
            int addressId = -1;
            int phoneId = -1;
            int faxId = -1;
            int emailId = -1;
            // accountNo stays empty here, so the firm row is created with an empty
            // PURCHASER_ACCOUNT; UpdateCustomerAccountNumber and UpdateCustomer both write that
            // column later.
            string accountNo = "";

            if (trans == null)
            {
                Open("company|" + Common.Connection.CompanyName);
                // Write with NoWait: a lock conflict with another transaction raises an error at
                // once instead of waiting, and the completed flag then leads to a rollback.
                BeginTransaction(new FbTransactionOptions() { TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait });
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            // Set to true only after the last insert. The finally block commits when it is true
            // and rolls back otherwise, so an exception part-way through leaves none of this
            // method's rows in its own transaction.
            bool completed = false;
            try
            {

                // GEN_ID(name, 1) increments the generator and returns the new value in one
                // statement. The id is needed before the INSERT because the child rows below
                // reference it. Generator increments are not undone by a rollback, so a failed
                // insert leaves a gap in the id sequence.
                DataTable dt = Common.Helpers.ExecuteSqlDT(this, "SELECT GEN_ID(R3_CONTACTS_ID_GEN, 1) FROM rdb$database;");
                // rdb$database holds exactly one row, so this select yields one value and the
                // Rows.Count check passes.
                if (dt.Rows.Count > 0)
                {
                    customeId = Convert.ToInt32(dt.Rows[0][0]);
                }

                #region dodaj R3_CONTACTS

                // The Format arguments have no numbered placeholders to fill, so the SQL text
                // stays as written; the values reach the database only through the @-named
                // parameters in sl below. CONTACT_TYPE 0 is the type GetCustomers lists, and
                // PURCHASER is fixed to 1.
                string sql = string.Format(@"INSERT INTO R3_CONTACTS (ID,SHORT_NAME,FULL_NAME,CONTACT_TYPE,TAXID,PURCHASER,STREET,PLACE,COUNTRY,BUILDING_NUMBER,APARTMENT_NUMBER,ZIPCODE,GROUP_ID,CURRENCY_CODE,EU_CODE, C_DATE,C_IDENT,CONTACT_SUBTYPE)VALUES(@ID,@SHORT_NAME,@FULL_NAME,@CONTACT_TYPE,@TAXID,@PURCHASER,@STREET,@PLACE,@COUNTRY,@BUILDING_NUMBER,@APARTMENT_NUMBER,@ZIPCODE,@GROUP_ID,@CURRENCY_CODE,@EU_CODE, @C_DATE,@C_IDENT,@CONTACT_SUBTYPE)", customeId,shortName,fullName,0,taxid,1,street,place,country,buildingNo,apartmentNo,zipcode,groupId,defaultCurrencyCode,euCode, DateTime.Now,userName,"Działalność gospodarcza");

                // Keys must match the @names in the SQL. SortedList.Add throws ArgumentException
                // on a duplicate key, so each parameter is added exactly once.
                SortedList sl = new SortedList();
                sl.Add("@ID", customeId);
                sl.Add("@SHORT_NAME", shortName);
                sl.Add("@FULL_NAME", fullName);
                sl.Add("@CONTACT_TYPE", 0);
                sl.Add("@TAXID", taxid);
                sl.Add("@PURCHASER", 1);
                sl.Add("@STREET", street);
                sl.Add("@PLACE", place);
                sl.Add("@COUNTRY", country);
                sl.Add("@BUILDING_NUMBER", buildingNo);
                sl.Add("@APARTMENT_NUMBER", apartmentNo);
                sl.Add("@ZIPCODE", zipcode);
                sl.Add("@GROUP_ID", groupId);
                sl.Add("@CURRENCY_CODE", defaultCurrencyCode);
                sl.Add("@EU_CODE", euCode);
                // C_DATE and C_IDENT record the creation time from the local clock and the
                // creating user; UpdateCustomer writes the M_DATE/M_IDENT pair instead.
                sl.Add("@C_DATE", DateTime.Now);
                sl.Add("@C_IDENT", userName);
                sl.Add("@CONTACT_SUBTYPE", "Działalność gospodarcza");

                Common.Helpers.ExecuteSql(this, sql, sl);

                #endregion

                #region R3_CONTACTS_FIRMS


                // The firm row's id is kept in addressId only briefly; the address id overwrites
                // it a few steps later.
                dt = Common.Helpers.ExecuteSqlDT(this, "SELECT GEN_ID(R3_CONTACTS_FIRMS_ID_GEN, 1) FROM rdb$database;");
                if (dt.Rows.Count > 0)
                {
                    addressId = Convert.ToInt32(dt.Rows[0][0]);
                }


                // One R3_CONTACTS_FIRMS row per contact, linked by CONTACT_ID; UpdateCustomer and
                // UpdateCustomerAccountNumber both find it by that column.
                sql = @"INSERT INTO R3_CONTACTS_FIRMS (ID, CONTACT_ID, PURCHASER_ACCOUNT, REGON)VALUES(@ID, @CONTACT_ID,@PURCHASER_ACCOUNT, @REGON)";

                sl = new SortedList();
                sl.Add("@ID", addressId);
                sl.Add("@CONTACT_ID", customeId);
                sl.Add("@PURCHASER_ACCOUNT", accountNo);
                sl.Add("@REGON", regon);

                Common.Helpers.ExecuteSql(this, sql, sl);

                #endregion

                #region R3_CONTACT_ADDRESSES

                // Dodaj kopię adresu główny

                dt = Common.Helpers.ExecuteSqlDT(this, "SELECT GEN_ID(R3_CONTACT_ADDRESSES_ID_GEN, 1) FROM rdb$database");
                if (dt.Rows.Count > 0)
                {
                    addressId = Convert.ToInt32(dt.Rows[0][0]);
                }


                // TYPE_ID 3 is the type this method gives the main address. The same street,
                // numbers, zip code, place and country are stored both here and on R3_CONTACTS.
                sql = string.Format(@"INSERT INTO R3_CONTACT_ADDRESSES (ID,STREET,BUILDING_NUMBER,APARTMENT_NUMBER,ZIPCODE,TYPE_ID,CONTACT_ID,PLACE,COUNTRY)VALUES(@ID,@STREET,@BUILDING_NUMBER,@APARTMENT_NUMBER,@ZIPCODE,@TYPE_ID,@CONTACT_ID,@PLACE,@COUNTRY)", addressId,street,buildingNo,apartmentNo,zipcode,3,customeId,place,country);

                sl = new SortedList();
                sl.Add("@ID", addressId);
                sl.Add("@STREET", street);
                sl.Add("@BUILDING_NUMBER", buildingNo);
                sl.Add("@APARTMENT_NUMBER", apartmentNo);
                sl.Add("@ZIPCODE", zipcode);
                sl.Add("@TYPE_ID", 3);
                sl.Add("@CONTACT_ID", customeId);
                sl.Add("@PLACE", place);
                sl.Add("@COUNTRY", country);

                Common.Helpers.ExecuteSql(this, sql, sl);

                // Runs after the address insert so ADDRESS_ID points at an existing row. Both
                // values are generator ints, so putting them straight into the text needs no
                // quoting.
                sql = string.Format("UPDATE R3_CONTACTS SET ADDRESS_ID = {0} WHERE ID = {1}", addressId, customeId);
                Common.Helpers.ExecuteSql(this, sql);
                #endregion

                #region R3_CONTACT_PHONES

                // dodaj telefon
                if (phone != string.Empty)
                {
                    // Only an exactly empty string skips the phone row. Phone and fax share
                    // R3_CONTACT_PHONES and its generator and differ only by TYPE_ID: 1 here, 2
                    // for the fax.
                    dt = Common.Helpers.ExecuteSqlDT(this, "SELECT GEN_ID(R3_CONTACT_PHONES_ID_GEN, 1) FROM RDB$DATABASE");
                    if (dt.Rows.Count > 0)
                    {
                        phoneId = Convert.ToInt32(dt.Rows[0][0]);
                    }


                    sql = string.Format(@"INSERT INTO R3_CONTACT_PHONES (ID,NUMBER,TYPE_ID,CONTACT_ID)VALUES(@ID,@NUMBER,@TYPE_ID,@CONTACT_ID)", phoneId,phone,1,customeId);

                    sl = new SortedList();
                    sl.Add("@ID", phoneId);
                    sl.Add("@NUMBER", phone);
                    sl.Add("@TYPE_ID", 1);
                    sl.Add("@CONTACT_ID", customeId);

                    Common.Helpers.ExecuteSql(this, sql, sl);
                }

                // dodaj fax
                if (fax != string.Empty)
                {
                    // The fax draws the next id from the same phone generator, reusing phoneId to
                    // hold it.
                    dt = Common.Helpers.ExecuteSqlDT(this, "SELECT GEN_ID(R3_CONTACT_PHONES_ID_GEN, 1) FROM RDB$DATABASE");
                    if (dt.Rows.Count > 0)
                    {
                        phoneId = Convert.ToInt32(dt.Rows[0][0]);
                    }


                    sql = string.Format(@"INSERT INTO R3_CONTACT_PHONES (ID,NUMBER,TYPE_ID,CONTACT_ID)VALUES(@ID,@NUMBER,@TYPE_ID,@CONTACT_ID)", phoneId,fax,2,customeId);

                    sl = new SortedList();
                    sl.Add("@ID", phoneId);
                    sl.Add("@NUMBER", fax);
                    sl.Add("@TYPE_ID", 2);
                    sl.Add("@CONTACT_ID", customeId);

                    Common.Helpers.ExecuteSql(this, sql, sl);
                }
                #endregion

                #region R3_CONTACT_WEB_ADDRESSES

                // dodaj email
                if (email != string.Empty)
                {
                    // The e-mail is stored with TYPE_ID 4 and DEFAULT_ADDRESS 1, which is what
                    // GetFirstCustomerEmail and GetDefaultCustomerEmail look for.
                    dt = Common.Helpers.ExecuteSqlDT(this, "SELECT GEN_ID(R3_CONTACT_WEB_ADDRESSES_ID_GEN, 1) FROM rdb$database");
                    if (dt.Rows.Count > 0)
                    {
                        emailId = Convert.ToInt32(dt.Rows[0][0]);
                    }


                    sql = string.Format(@"INSERT INTO R3_CONTACT_WEB_ADDRESSES (ID,ADDRESS,DEFAULT_ADDRESS,TYPE_ID,CONTACT_ID)VALUES(@ID,@ADDRESS,@DEFAULT_ADDRESS,@TYPE_ID,@CONTACT_ID)", emailId,email,1,4,customeId);

                    sl = new SortedList();
                    sl.Add("@ID", emailId);
                    sl.Add("@ADDRESS", email);
                    sl.Add("@DEFAULT_ADDRESS", 1);
                    sl.Add("@TYPE_ID", 4);
                    sl.Add("@CONTACT_ID", customeId);

                    Common.Helpers.ExecuteSql(this, sql, sl);
                }
                #endregion

                // Reached only when every insert above succeeded. With a caller transaction, the
                // flag is not consulted and the caller decides the outcome.
                completed = true;
                return customeId;
            }
            finally
            {
                if (trans == null)
                {
                    // Close runs after either outcome, so the connection this method opened is
                    // released whether it committed or rolled back.
                    if (completed) CommitTransaction(); else RollbackTransaction();
                    Close();
                }

            }
        }

        /// <summary>
        /// Rewrites a contact and its related rows in one write transaction. The caller passes ids
        /// it read earlier: addressId names the address to overwrite and make main, and phoneId,
        /// faxId and emailId are -1 when the contact has no such row. Each contact detail follows
        /// one rule: a non-empty value with id -1 inserts, a non-empty value with an id updates, an
        /// empty value with an id deletes, and an empty value with -1 does nothing. M_DATE/M_IDENT
        /// record the change.
        /// </summary>
        public void UpdateCustomer(FbTransaction trans,
            int id,
            int addressId,
            int phoneId,
            int faxId,
            int emailId,
            string shortName,
            string fullName,
            string taxid,
            string regon,
            string accountNo,
            string defaultCurrencyCode,
            string euCode,
            int groupId,
            string street,
            string apartmentNo,
            string buildingNo,
            string zipcode,
            string place,
            string country,
            string phone,
            string fax,
            string email,
            string userName)
        {
            if (trans == null)
            {
                Open("company|" + Common.Connection.CompanyName);
                BeginTransaction(new FbTransactionOptions()
                {
                    TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait
                });
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {

                #region update R3_CONTACTS

                // As in InsertCustomer, the Format arguments fill no placeholders and the
                // @-parameters carry the values. CONTACT_TYPE, the role flags and the C_ fields
                // are left untouched.
                string sql = string.Format(@"UPDATE R3_CONTACTS SET SHORT_NAME = @SHORT_NAME, FULL_NAME = @FULL_NAME, TAXID = @TAXID, STREET = @STREET, PLACE = @PLACE, COUNTRY = @COUNTRY, BUILDING_NUMBER = @BUILDING_NUMBER, APARTMENT_NUMBER = @APARTMENT_NUMBER, ZIPCODE = @ZIPCODE, GROUP_ID = @GROUP_ID, CURRENCY_CODE = @CURRENCY_CODE, EU_CODE = @EU_CODE, M_DATE = @M_DATE, M_IDENT = @M_IDENT WHERE ID = @ID", id,shortName,fullName,taxid,street,place,country,buildingNo,apartmentNo,zipcode,groupId,defaultCurrencyCode,euCode, DateTime.Now,userName);

                SortedList sl = new SortedList();
                sl.Add("@ID", id);
                sl.Add("@SHORT_NAME", shortName);
                sl.Add("@FULL_NAME", fullName);
                sl.Add("@TAXID", taxid);
                sl.Add("@STREET", street);
                sl.Add("@PLACE", place);
                sl.Add("@COUNTRY", country);
                sl.Add("@BUILDING_NUMBER", buildingNo);
                sl.Add("@APARTMENT_NUMBER", apartmentNo);
                sl.Add("@ZIPCODE", zipcode);
                sl.Add("@GROUP_ID", groupId);
                sl.Add("@CURRENCY_CODE", defaultCurrencyCode);
                sl.Add("@EU_CODE", euCode);
                sl.Add("@M_DATE", DateTime.Now);
                sl.Add("@M_IDENT", userName);

                Common.Helpers.ExecuteSql(this, sql, sl);
                #endregion


                #region update R3_CONTACTS_FIRMS

                // firma

                sql = @"UPDATE R3_CONTACTS_FIRMS SET PURCHASER_ACCOUNT = @PURCHASER_ACCOUNT, REGON = @REGON WHERE CONTACT_ID = @CONTACT_ID";

                // Firm data is matched by CONTACT_ID, not by the firm row's id. If the contact has
                // no R3_CONTACTS_FIRMS row, the UPDATE changes nothing and raises no error.
                sl = new SortedList();
                sl.Add("@CONTACT_ID", id);
                sl.Add("@PURCHASER_ACCOUNT", accountNo);
                sl.Add("@REGON", regon);

                Common.Helpers.ExecuteSql(this, sql, sl);
                #endregion

                #region update R3_CONTACT_ADDRESSES
                // wszystkie adresy
                sql = string.Format(@"UPDATE R3_CONTACT_ADDRESSES SET STREET = @STREET,BUILDING_NUMBER = @BUILDING_NUMBER,APARTMENT_NUMBER = @APARTMENT_NUMBER,ZIPCODE = @ZIPCODE,PLACE = @PLACE,COUNTRY = @COUNTRY WHERE ID = @ID", addressId,street,buildingNo,apartmentNo,zipcode,place,country);

                // Only address row addressId receives the contact's address fields; any other
                // addresses of the contact keep their values.
                sl = new SortedList();
                sl.Add("@ID", addressId);
                sl.Add("@STREET", street);
                sl.Add("@BUILDING_NUMBER", buildingNo);
                sl.Add("@APARTMENT_NUMBER", apartmentNo);
                sl.Add("@ZIPCODE", zipcode);
                sl.Add("@PLACE", place);
                sl.Add("@COUNTRY", country);

                Common.Helpers.ExecuteSql(this, sql, sl);

                //adres główny
                sql = string.Format("UPDATE R3_CONTACTS SET ADDRESS_ID = {0} WHERE ID = {1}", addressId, id);
                // Points R3_CONTACTS.ADDRESS_ID at addressId, so passing a different address id
                // than before also changes which address is the main one.
                Common.Helpers.ExecuteSql(this, sql);
                #endregion

                #region update R3_CONTACT_PHONES
                // telefony
                if (phone != string.Empty)
                {
                    // For example, phone "555" with phoneId -1 draws a new id and inserts a type 1
                    // row; "555" with phoneId 42 updates row 42; "" with phoneId 42 deletes row
                    // 42.
                    if (phoneId == -1)
                    {
                        DataTable dt = Common.Helpers.ExecuteSqlDT(this, "SELECT GEN_ID(R3_CONTACT_PHONES_ID_GEN, 1) FROM RDB$DATABASE");
                        if (dt.Rows.Count > 0)
                        {
                            phoneId = Convert.ToInt32(dt.Rows[0][0]);
                        }


                        sql = string.Format(@"INSERT INTO R3_CONTACT_PHONES (ID,NUMBER,TYPE_ID,CONTACT_ID)VALUES(@ID,@NUMBER,@TYPE_ID,@CONTACT_ID)", phoneId,phone,1,id);

                        sl = new SortedList();
                        sl.Add("@ID", phoneId);
                        sl.Add("@NUMBER", phone);
                        sl.Add("@TYPE_ID", 1);
                        sl.Add("@CONTACT_ID", id);

                        Common.Helpers.ExecuteSql(this, sql, sl);
                    }
                    else
                    {
                        // Only NUMBER changes; TYPE_ID and CONTACT_ID stay as stored, so phoneId
                        // has to name this contact's type 1 row.
                        sql = string.Format(@"UPDATE R3_CONTACT_PHONES SET NUMBER = @NUMBER WHERE ID = @ID", phoneId,phone);

                        sl = new SortedList();
                        sl.Add("@ID", phoneId);
                        sl.Add("@NUMBER", phone);

                        Common.Helpers.ExecuteSql(this, sql, sl);
                    }
                }
                else
                {
                    if (phoneId != -1)
                    {
                        // Clearing the field removes the row entirely instead of storing an empty
                        // number.
                        sql = string.Format(@"DELETE FROM R3_CONTACT_PHONES WHERE ID = @ID", phoneId);

                        sl = new SortedList();
                        sl.Add("@ID", phoneId);

                        Common.Helpers.ExecuteSql(this, sql, sl);
                    }
                }

                // faks
                if (fax != string.Empty)
                {
                    // The fax follows the phone rules, using faxId and TYPE_ID 2 in the same
                    // table.
                    if (faxId == -1)
                    {

                        DataTable dt = Common.Helpers.ExecuteSqlDT(this, "SELECT GEN_ID(R3_CONTACT_PHONES_ID_GEN, 1) FROM RDB$DATABASE");
                        if (dt.Rows.Count > 0)
                        {
                            faxId = Convert.ToInt32(dt.Rows[0][0]);
                        }


                        sql = string.Format(@"INSERT INTO R3_CONTACT_PHONES (ID,NUMBER,TYPE_ID,CONTACT_ID)VALUES(@ID,@NUMBER,@TYPE_ID,@CONTACT_ID)", faxId,fax,2,id);

                        sl = new SortedList();
                        sl.Add("@ID", faxId);
                        sl.Add("@NUMBER", fax);
                        sl.Add("@TYPE_ID", 2);
                        sl.Add("@CONTACT_ID", id);

                        Common.Helpers.ExecuteSql(this, sql, sl);
                    }
                    else
                    {
                        sql = string.Format(@"UPDATE R3_CONTACT_PHONES SET NUMBER = @NUMBER WHERE ID = @ID", faxId,fax);

                        sl = new SortedList();
                        sl.Add("@ID", faxId);
                        sl.Add("@NUMBER", fax);

                        Common.Helpers.ExecuteSql(this, sql, sl);
                    }
                }
                else
                {
                    if (faxId != -1)
                    {
                        sql = string.Format(@"DELETE FROM R3_CONTACT_PHONES WHERE ID = @ID", faxId);

                        sl = new SortedList();
                        sl.Add("@ID", faxId);

                        Common.Helpers.ExecuteSql(this, sql, sl);
                    }
                }

                #endregion

                #region update R3_CONTACT_WEB_ADDRESSES
                // email
                if (email != string.Empty)
                {
                    // The e-mail follows the same rules in R3_CONTACT_WEB_ADDRESSES, with TYPE_ID
                    // 4.
                    if (emailId == -1)
                    {
                        DataTable dt = Common.Helpers.ExecuteSqlDT(this, "SELECT GEN_ID(R3_CONTACT_WEB_ADDRESSES_ID_GEN, 1) FROM rdb$database");
                        if (dt.Rows.Count > 0)
                        {
                            emailId = Convert.ToInt32(dt.Rows[0][0]);
                        }


                        sql = string.Format(@"INSERT INTO R3_CONTACT_WEB_ADDRESSES (ID,ADDRESS,DEFAULT_ADDRESS,TYPE_ID,CONTACT_ID)VALUES(@ID,@ADDRESS,@DEFAULT_ADDRESS,@TYPE_ID,@CONTACT_ID)", emailId,email,1,4,id);

                        sl = new SortedList();
                        sl.Add("@ID", emailId);
                        sl.Add("@ADDRESS", email);
                        sl.Add("@DEFAULT_ADDRESS", 1);
                        sl.Add("@TYPE_ID", 4);
                        sl.Add("@CONTACT_ID", id);

                        Common.Helpers.ExecuteSql(this, sql, sl);
                    }
                    else
                    {
                        // Updating an existing e-mail also sets DEFAULT_ADDRESS back to 1.
                        sql = string.Format(@"UPDATE R3_CONTACT_WEB_ADDRESSES SET ADDRESS = @ADDRESS,DEFAULT_ADDRESS = @DEFAULT_ADDRESS WHERE ID = @ID", emailId,email,1);

                        sl = new SortedList();
                        sl.Add("@ID", emailId);
                        sl.Add("@ADDRESS", email);
                        sl.Add("@DEFAULT_ADDRESS", 1);

                        Common.Helpers.ExecuteSql(this, sql, sl);
                    }
                }
                else
                {
                    if (emailId != -1)
                    {
                        sql = string.Format(@"DELETE FROM R3_CONTACT_WEB_ADDRESSES WHERE ID = @ID", emailId);

                        sl = new SortedList();
                        sl.Add("@ID", emailId);

                        Common.Helpers.ExecuteSql(this, sql, sl);
                    }
                }
                #endregion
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
        /// Lists non-archived contacts flagged CANVASSER = 1 (id and short name), sorted by name.
        /// The second InsertCustomer sets this flag from its canvasser argument. The Format call
        /// has no arguments and leaves the text unchanged.
        /// </summary>
        public DataTable GetCanvassers(FbTransaction trans)
        {
            if (trans == null)
            {
                Open("company|" + Common.Connection.CompanyName);
                BeginTransaction(new FbTransactionOptions() { TransactionBehavior = FbTransactionBehavior.Read });
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
                string sql = string.Format(@"SELECT ID, SHORT_NAME FROM R3_CONTACTS WHERE ARCHIWALNY = 0 AND CANVASSER = 1 ORDER BY SHORT_NAME ");

                return Common.Helpers.ExecuteSqlDT(this, sql);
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
        /// Upserts the TL_KONTRAHENCI row keyed by the contact id. UPDATE OR INSERT ... MATCHING
        /// (ID) updates the row whose ID equals customerId, or inserts one when none exists. These
        /// are the NUMER_UMOWY and FK_MAKS_ILOSC_DNI_PO_TERMINE columns that GetCustomers and
        /// GetCustomerDetails join on KTL.ID = C.ID.
        /// </summary>
        public void InsertOrUpdateExtraData(FbTransaction trans, int customerId, int paymentMaxDays, string contractNo, string infoForLogistics)
        {
            if (trans == null)
            {
                Open("company|" + Common.Connection.CompanyName);
                BeginTransaction(new FbTransactionOptions() { TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait });
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
                string sql = string.Format(@"UPDATE OR INSERT INTO TL_KONTRAHENCI (ID, FK_MAKS_ILOSC_DNI_PO_TERMINE, NUMER_UMOWY, UWAGI )VALUES(@ID, @FK_MAKS_ILOSC_DNI_PO_TERMINE, @NUMER_UMOWY, @UWAGI)MATCHING (ID)");

                SortedList sl = new SortedList();
                sl.Add("@ID", customerId);
                sl.Add("@UWAGI", infoForLogistics);
                sl.Add("@NUMER_UMOWY", contractNo);
                // paymentMaxDays -1 is stored as NULL. Every other value, including 0, is stored
                // as given; for example, 30 stays 30.
                if (paymentMaxDays != -1)
                    sl.Add("@FK_MAKS_ILOSC_DNI_PO_TERMINE", paymentMaxDays);
                else
                    sl.Add("@FK_MAKS_ILOSC_DNI_PO_TERMINE", DBNull.Value);

                Common.Helpers.ExecuteSql(this, sql, sl);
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
        /// Reads the stored coordinates for one address id. Returns the first row, or null when
        /// nothing is stored, so a caller can tell "no location" apart from a stored 0,0.
        /// </summary>
        public DataRow GetGpsLocation(FbTransaction trans, int addressId)
        {
            if (trans == null)
            {
                Open("company|" + Common.Connection.CompanyName);
                BeginTransaction(new FbTransactionOptions() { TransactionBehavior = FbTransactionBehavior.Read });
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
                string sql = string.Format(@"SELECT GPS_LON, GPS_LAT FROM TL_LOKALIZACJE_GPS WHERE ID_ADRESU = {0} ", addressId);

                DataTable dt = Common.Helpers.ExecuteSqlDT(this, sql);
                if (dt.Rows.Count > 0) return dt.Rows[0];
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
        /// Stores longitude and latitude for an address using UPDATE OR INSERT MATCHING
        /// (ID_ADRESU). Calling it again for the same address overwrites the pair instead of adding
        /// a row. The doubles go through parameters with no range check here.
        /// </summary>
        public void InsertOrUpdateGpsLocation(FbTransaction trans, int addressId, double lon, double lat)
        {
            if (trans == null)
            {
                Open("company|" + Common.Connection.CompanyName);
                BeginTransaction(new FbTransactionOptions() { TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait });
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
                string sql = string.Format(@"UPDATE OR INSERT INTO TL_LOKALIZACJE_GPS (ID_ADRESU, GPS_LON, GPS_LAT )VALUES(@ID_ADRESU, @GPS_LON, @GPS_LAT)MATCHING (ID_ADRESU)");

                SortedList sl = new SortedList();
                sl.Add("@ID_ADRESU", addressId);
                sl.Add("@GPS_LON", lon);
                sl.Add("@GPS_LAT", lat);

                Common.Helpers.ExecuteSql(this, sql, sl);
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
        /// Public entry that supplies the transaction: with trans null it opens a write/NoWait
        /// transaction, otherwise it adopts the caller's. It then delegates to the private
        /// overload, returns that overload's dictionary, and commits its own transaction in
        /// finally.
        /// </summary>
        public Dictionary<string, object> InsertCustomerAccountSchema(FbTransaction trans,
            int customerId,
            string shortName,
            string customerType,
            string accountNo,
            string stationAcccountPrefix,
            string parentAccountSchema,
            int financialYearId,
            bool commonCustomerNumeration,
            string currency,
            string creator)
        {
            if (trans == null)
            {
                Open("company|" + Common.Connection.CompanyName);
                BeginTransaction(new FbTransactionOptions()
                {
                    TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait
                });
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
                return InsertCustomerAccountSchema(customerId,
                    shortName,
                    customerType,
                    accountNo,
                    stationAcccountPrefix,
                    parentAccountSchema,
                    financialYearId,
                    commonCustomerNumeration,
                    currency,
                    creator);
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
        /// Dodaj nowy schemat konta
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="shortName"></param>
        /// <param name="customerType"></param>
        /// <param name="accountNo"></param>
        /// <param name="acccountPrefix"></param>
        /// <param name="parentAccountSchema"></param>
        /// <param name="financialYearId"></param>
        /// <param name="commonCustomerNumeration"></param>
        /// <param name="currency"></param>
        /// <param name="creator"></param>
        /// <returns></returns>
        private Dictionary<string, object> InsertCustomerAccountSchema(int customerId,
            string shortName,
            string customerType,
            string accountNo,
            string acccountPrefix,
            string parentAccountSchema,
            int financialYearId,
            bool commonCustomerNumeration,
            string currency,
            string creator)
        {
            // Runs inside whatever transaction is already set on this DAO. It settles the account
            // number, either as given or as the next free number for the prefix. When
            // parentAccountSchema is non-empty, it also inserts a sub-account under that parent in
            // FI_PLAN_KONT. The dictionary always holds AccountNo; AccountSchemaId is present only
            // when a row was inserted.
            int parentAccountSchemaId = -1;
            Dictionary<string, object> dictReturnValues = new Dictionary<string, object>();

           
            // The INSERT text is prepared up front but runs only in the parent-account branch.
            // C_DATE comes from the server's CURRENT_TIMESTAMP rather than from a parameter.
            string sql = string.Format(@"INSERT INTO FI_PLAN_KONT (     ID,     ID_ROKU,     ID_PARENT,     CZY_MA_PODRZ,     NUMER,     NAZWA,     TYP_SALDA,     RODZAJ,     CZY_ROZR,     VAT_NETTO,     WALUTA,     ID_ZEST_WN,     ID_ZEST_MA,     CZY_BLOKADA,     ID_DEF_KART,     TYP_KART,     ID_POZ_KART,     C_DATE,     C_IDENT,     PODTYP_KART,     AUTO_KART,     GUID,     OPIS,     NUMER_IMPORT ) VALUES (     @ID,     @ID_ROKU,     @ID_PARENT,     @CZY_MA_PODRZ,     @NUMER,     @NAZWA,     @TYP_SALDA,     @RODZAJ,     @CZY_ROZR,     @VAT_NETTO,     @WALUTA,     @ID_ZEST_WN,     @ID_ZEST_MA,     @CZY_BLOKADA,     @ID_DEF_KART,     @TYP_KART,     @ID_POZ_KART,     CURRENT_TIMESTAMP,     @C_IDENT,     @PODTYP_KART,     @AUTO_KART,     @GUID,     @OPIS,     @NUMER_IMPORT ); ");

            string countColumn = "";
            // Customer type "P" numbers against purchaser accounts; any other value, such as "D",
            // numbers against deliverer accounts.
            if (customerType == "P") countColumn = "PURCHASER_ACCOUNT";
            else countColumn = "DELIVERER_ACCOUNT";

            string sql1 = "";
            DataRow dr1 = null;

            //Pobranie kolejnego numeru konta 
            if (accountNo == null)
            {
                // Only a null accountNo asks for a generated number; any non-null value, the empty
                // string included, is used as given.
                if (!commonCustomerNumeration)
                {
                    // Separate numbering: take the highest existing account that starts with the
                    // prefix, cut off its first character, cast the rest to an integer and add
                    // one. For example, prefix "2" with accounts 20007 and 20012 gives 7 and 12,
                    // so 13. With no matching account, COALESCE gives 0 + 1 = 1. The cast expects
                    // the remaining characters to be digits.
                    sql1 = string.Format(@"SELECT     COALESCE(MAX(CAST(SUBSTRING(F.{1} FROM 2) AS INTEGER)), 0) + 1 FROM     R3_CONTACTS_FIRMS F WHERE     F.{1} LIKE '{0}%' ", (acccountPrefix ?? "").Replace("'", "''"), countColumn);
                }
                else
                {
                    // Shared numbering: one query computes the next number on both the purchaser
                    // and the deliverer side, across firm rows matching the prefix on either side.
                    // Empty or NULL account fields count as 0.
                    sql1 = string.Format(@"SELECT     COALESCE(MAX(CASE WHEN F.PURCHASER_ACCOUNT IS NOT NULL AND F.PURCHASER_ACCOUNT <> '' THEN CAST(SUBSTRING(F.PURCHASER_ACCOUNT FROM 2) AS INTEGER) ELSE 0 END), 0) + 1 PURCHASER_NO,     COALESCE(MAX(CASE WHEN F.DELIVERER_ACCOUNT IS NOT NULL AND F.DELIVERER_ACCOUNT <> '' THEN CAST(SUBSTRING(F.DELIVERER_ACCOUNT FROM 2) AS INTEGER) ELSE 0 END), 0) + 1 DELIVERER_NO FROM     R3_CONTACTS_FIRMS F WHERE     F.PURCHASER_ACCOUNT LIKE '{0}%' OR F.DELIVERER_ACCOUNT LIKE '{0}%' ", (acccountPrefix ?? "").Replace("'", "''"));
                }

                // An aggregate query without GROUP BY returns exactly one row even when nothing
                // matches, so dr1 holds a value here in both modes.
                dr1 = Common.Helpers.ExecuteSqlDr(this, sql1);

                if (commonCustomerNumeration)
                {
                    // The larger of the two next numbers is used, so the result is unused on both
                    // sides; PURCHASER_NO 13 and DELIVERER_NO 9 give 13.
                    int n = Convert.ToInt32(Math.Max(Convert.ToInt32(dr1["PURCHASER_NO"]), Convert.ToInt32(dr1["DELIVERER_NO"])));
                    // PadLeft(4, '0') pads to four digits and leaves longer numbers unchanged:
                    // prefix "2" with 13 gives "20013", and with 12345 gives "212345".
                    accountNo = string.Format("{0}{1}", acccountPrefix, Convert.ToString(n).PadLeft(4, '0'));
                }
                else
                {
                    // dr1[0] is the single computed column of the separate-numbering query.
                    accountNo = string.Format("{0}{1}", acccountPrefix, Convert.ToString(dr1[0]).PadLeft(4, '0'));
                }
            }

            // Without a parent account, no FI_PLAN_KONT row is written and only the number is
            // returned.
            if (!string.IsNullOrEmpty(parentAccountSchema))
            {
                //Tworzenie analityki
                sql1 = string.Format(@"SELECT     F.ID, F.ID_ROKU FROM     FI_PLAN_KONT F WHERE     F.NUMER = '{0}' AND F.ID_ROKU ={1} ", parentAccountSchema.Replace("'", "''"), financialYearId);
                // The parent is looked up by account number within the given financial year, with
                // quotes doubled for the literal.
                dr1 = Common.Helpers.ExecuteSqlDr(this, sql1);
                // A null row means the parent number does not exist in that year. The exception
                // aborts the whole operation; inside InsertCustomer's own transaction, that leads
                // to a rollback of the new contact as well.
                if (dr1 == null) throw new Exception("Brak definicji konta nadrzędnego");
                parentAccountSchemaId = Convert.ToInt32(dr1["ID"]);
                financialYearId = Convert.ToInt32(dr1["ID_ROKU"]);

                // A new FI_PLAN_KONT id is drawn from FI_ACCOUNTS_ID_GEN, only on the path that
                // inserts a row.
                dr1 = Common.Helpers.ExecuteSqlDr(this, "SELECT GEN_ID(FI_ACCOUNTS_ID_GEN, 1) FROM rdb$database;");
                int accountSchemaId = Convert.ToInt32(dr1[0]);

                SortedList sl = new SortedList();
                sl.Add("@ID", accountSchemaId);
                sl.Add("@ID_ROKU", financialYearId);
                sl.Add("@ID_PARENT", parentAccountSchemaId);
                sl.Add("@CZY_MA_PODRZ", 0);
                // The sub-account number joins the parent and customer numbers with a dash; for
                // example, parent 201 and account 20013 give 201-20013.
                sl.Add("@NUMER", parentAccountSchema + "-" + accountNo);
                // The account name is the contact's short name cut to 250 characters by TrimToLen.
                sl.Add("@NAZWA", TrimToLen(shortName, 250));
                sl.Add("@TYP_SALDA", "J");
                sl.Add("@RODZAJ", "B");
                sl.Add("@CZY_ROZR", 1);
                sl.Add("@VAT_NETTO", 0);
                sl.Add("@WALUTA", currency);
                sl.Add("@ID_ZEST_WN", DBNull.Value);
                sl.Add("@ID_ZEST_MA", DBNull.Value);
                sl.Add("@CZY_BLOKADA", 0);
                sl.Add("@ID_DEF_KART", DBNull.Value);
                sl.Add("@TYP_KART", 1);
                // ID_POZ_KART links the account to the contact id. PODTYP_KART is 2 when
                // customerType is "P" and 1 for any other value.
                sl.Add("@ID_POZ_KART", customerId);
                sl.Add("@C_IDENT", creator);
                sl.Add("@PODTYP_KART", customerType == "P" ? 2 : 1);
                sl.Add("@AUTO_KART", 0);
                // Each inserted account gets a freshly generated GUID.
                sl.Add("@GUID", Guid.NewGuid().ToString());
                sl.Add("@OPIS", DBNull.Value);
                sl.Add("@NUMER_IMPORT", DBNull.Value);

                Common.Helpers.ExecuteSql(this, sql, sl);

                dictReturnValues.Add("AccountSchemaId", accountSchemaId);
            }

            // AccountNo is returned even when no ledger row was written; InsertCustomer reads only
            // this key.
            dictReturnValues.Add("AccountNo", accountNo);
            return dictReturnValues;
        }

        /// <summary>
        /// Stores an account number on the contact's firm row and sets the matching role flag on
        /// R3_CONTACTS. customerType "P" writes PURCHASER_ACCOUNT and PURCHASER = 1; any other
        /// value writes DELIVERER_ACCOUNT and DELIVERER = 1. The column name comes from those two
        /// fixed strings, while the values go through parameters.
        /// </summary>
        public void UpdateCustomerAccountNumber(FbTransaction trans, int customerId, string customerType, string accountNo)
        {
            if (trans == null)
            {
                Open("company|" + Common.Connection.CompanyName);
                BeginTransaction(new FbTransactionOptions()
                {
                    TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait
                });
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
                //Update numeru konta
                string bilansColumn = "";
                if (customerType == "P") bilansColumn = "PURCHASER";
                else bilansColumn = "DELIVERER";

                string sql = string.Format(
                    @"UPDATE R3_CONTACTS_FIRMS SET     {0}_ACCOUNT=@ACCOUNT WHERE CONTACT_ID=@CONTACT_ID ", bilansColumn);

                SortedList sl = new SortedList();
                sl.Add("@CONTACT_ID", customerId);
                sl.Add("@ACCOUNT", accountNo);

                // The firm row is updated before the flag. Both statements run in the same
                // transaction, so with the method's own transaction they are committed together by
                // the finally block.
                Common.Helpers.ExecuteSql(this, sql, sl);

                sql = string.Format(
                    @"UPDATE R3_CONTACTS SET     {0}=1 WHERE ID=@CONTACT_ID ", bilansColumn);

                sl = new SortedList();
                sl.Add("@CONTACT_ID", customerId);

                Common.Helpers.ExecuteSql(this, sql, sl);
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
        /// Finds a non-archived company contact (CONTACT_TYPE 0) by tax id, ignoring hyphens,
        /// spaces and case on both sides. A row matches when its normalized TAXID equals the
        /// normalized input and its country (NIP_KOD_KRAJU, else EU_CODE, else PL) equals
        /// countryCode. It also matches when its normalized TAXID equals the input prefixed with
        /// the country code. Returns the first match or null.
        /// </summary>
        public DataRow GetCustomerByTaxid(FbTransaction trans, string taxid, string countryCode)
        {
            if (trans == null)
            {
                Open("company|" + Common.Connection.CompanyName);
                BeginTransaction(new FbTransactionOptions()
                {
                    TransactionBehavior = FbTransactionBehavior.Read
                });
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
                // A null or empty countryCode defaults to PL; upper-casing happens when the value
                // is placed into the SQL.
                string countryCodeUpper = (string.IsNullOrEmpty(countryCode) ? "PL" : countryCode);
                // taxid must not be null. For example, " 123-456 78 90 " becomes "1234567890".
                string taxidNormalized = taxid.Trim().Replace("-", "").Replace(" ", "").ToUpper();

                // Obsluga wariantu gdy numer podatku zawiera prefix kraju
                string taxidWithPrefix = (string.IsNullOrEmpty(countryCode) ? "PL" : countryCode).ToUpper() + taxidNormalized;

                // For example, with countryCode "de" and tax id "123 456": the first branch needs
                // a stored TAXID of 123456 with country DE. The second branch accepts a stored
                // "DE123456" or "DE-123 456" whatever that row's country fields hold.
                string sql = string.Format(@"SELECT C.ID, C.C_DATE, C.SHORT_NAME, C.FULL_NAME, C.TAXID, CF.REGON, CF.PURCHASER_ACCOUNT, CF.DELIVERER_ACCOUNT, C.CURRENCY_CODE, C.EU_CODE, C.GROUP_ID, CG.ID_PARENT, CG.NAME GROUP_NAME, C.ADDRESS_ID, C.STREET, C.BUILDING_NUMBER, C.APARTMENT_NUMBER, C.PLACE, C.ZIPCODE, C.COUNTRY, C.POCZTA, C.GUID, K.RCENY, K.RRABAT, K.AKWIZYTORD, CA.FULL_NAME AKWIZYTOR, K.SPOSOB_ZAP, K.PVAT, K.BLOKADA, K.BLOKADA_POWOD, DS.CONTENT UWAGI, C.GUID FROM  R3_CONTACTS C LEFT JOIN R3_CONTACTS_FIRMS CF ON C.ID = CF.CONTACT_ID LEFT JOIN R3_CONTACT_GROUPS CG ON C.GROUP_ID = CG.ID LEFT JOIN GM_KONTRAHENCI K ON C.ID = K.IDK LEFT JOIN R3_CONTACTS CA ON CA.ID = K.AKWIZYTORD LEFT JOIN R3_DESCRIPTIONS DS ON DS.ID = C.DESCRIPTION_ID WHERE C.CONTACT_TYPE = 0 AND C.ARCHIWALNY = 0 AND  (  (UPPER(REPLACE(REPLACE(TRIM(C.TAXID), '-', ''), ' ', '')) = '{0}'  AND UPPER(COALESCE(C.NIP_KOD_KRAJU, C.EU_CODE, 'PL')) = '{1}')  OR UPPER(REPLACE(REPLACE(TRIM(C.TAXID), '-', ''), ' ', '')) = '{2}'  ) ", taxidNormalized.Replace("'", "''"), countryCodeUpper.ToUpper().Replace("'", "''"), taxidWithPrefix.Replace("'", "''"));

                DataTable dt = Common.Helpers.ExecuteSqlDT(this, sql);
                if (dt.Rows.Count > 0) return dt.Rows[0];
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
        /// Wyszukaj kontrahenta po numerze EAN/GLN (barkod) adresu
        /// </summary>
        public DataRow GetCustomerByBarcode(FbTransaction trans, string barcode)
        {
            // Looks up a non-archived CONTACT_TYPE 0 contact whose BARCODE equals the given code,
            // ignoring case; the second InsertCustomer writes that column. Unlike the tax id
            // lookup, no hyphens or spaces are removed, so the code has to match as stored apart
            // from case. barcode must not be null. Returns the first match or null.
            if (trans == null)
            {
                Open("company|" + Common.Connection.CompanyName);
                BeginTransaction(new FbTransactionOptions()
                {
                    TransactionBehavior = FbTransactionBehavior.Read
                });
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
                string sql = string.Format(@"SELECT C.ID, C.C_DATE, C.SHORT_NAME, C.FULL_NAME, C.TAXID, CF.REGON, CF.PURCHASER_ACCOUNT, CF.DELIVERER_ACCOUNT, C.CURRENCY_CODE, C.EU_CODE, C.GROUP_ID, CG.ID_PARENT, CG.NAME GROUP_NAME, C.ADDRESS_ID, C.STREET, C.BUILDING_NUMBER, C.APARTMENT_NUMBER, C.PLACE, C.ZIPCODE, C.COUNTRY, C.POCZTA, C.GUID, K.RCENY, K.RRABAT, K.AKWIZYTORD, CA.FULL_NAME AKWIZYTOR, K.SPOSOB_ZAP, K.PVAT, K.BLOKADA, K.BLOKADA_POWOD, DS.CONTENT UWAGI, C.GUID FROM  R3_CONTACTS C LEFT JOIN R3_CONTACTS_FIRMS CF ON C.ID = CF.CONTACT_ID LEFT JOIN R3_CONTACT_GROUPS CG ON C.GROUP_ID = CG.ID LEFT JOIN GM_KONTRAHENCI K ON C.ID = K.IDK LEFT JOIN R3_CONTACTS CA ON CA.ID = K.AKWIZYTORD LEFT JOIN R3_DESCRIPTIONS DS ON DS.ID = C.DESCRIPTION_ID WHERE C.CONTACT_TYPE = 0 AND C.ARCHIWALNY = 0 AND  UPPER(C.BARCODE) = '{0}' ", barcode.Replace("'", "''").ToUpper());

                DataTable dt = Common.Helpers.ExecuteSqlDT(this, sql);
                if (dt.Rows.Count > 0) return dt.Rows[0];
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
        /// Wyszukaj pracownika (kontrahenta typu 1) po numerze PESEL
        /// </summary>
        public DataRow GetCustomerByPesel(FbTransaction trans, string pesel)
        {
            // Looks up a non-archived CONTACT_TYPE 1 contact through its R3_CONTACTS_WORKERS row.
            // The stored PESEL is stripped of hyphens and spaces, but the argument is only
            // upper-cased, so it must be passed without separators. For example, "12345678901"
            // matches a stored "123-456 789 01", while "123-45678901" matches nothing.
            if (trans == null)
            {
                Open("company|" + Common.Connection.CompanyName);
                BeginTransaction(new FbTransactionOptions()
                {
                    TransactionBehavior = FbTransactionBehavior.Read
                });
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
                string sql = string.Format(@"SELECT C.ID, C.C_DATE, C.SHORT_NAME, C.FULL_NAME, W.WORKER_ACCOUNT, C.CURRENCY_CODE, C.EU_CODE, C.GROUP_ID, C.ADDRESS_ID, C.STREET, C.BUILDING_NUMBER, C.APARTMENT_NUMBER, C.PLACE, C.ZIPCODE, C.COUNTRY, C.POCZTA, C.GUID, W.PESEL, W.NAZWA_WYSWIETLANA FROM  R3_CONTACTS C JOIN R3_CONTACTS_WORKERS W ON C.ID = W.CONTACT_ID WHERE C.CONTACT_TYPE = 1 AND C.ARCHIWALNY = 0 AND  UPPER(REPLACE(REPLACE(TRIM(W.PESEL), '-', ''), ' ', '')) = '{0}' ", pesel.Replace("'", "''").ToUpper());

                DataTable dt = Common.Helpers.ExecuteSqlDT(this, sql);
                if (dt.Rows.Count > 0) return dt.Rows[0];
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
        /// Dodaj nowego Klienta
        /// </summary>
        /// <param name="fullName"></param>
        /// <param name="shortName"></param>
        /// <param name="place"></param>
        /// <returns></returns>
        public int InsertCustomer(FbTransaction trans,
            string shortName,
            string fullName,
            string taxid,
            string regon,
            string defaultCurrencyCode,
            string euCode,
            string taxidEuCode,
            int groupId,
            string barcode,
            int canvasserId,
            int paymentKindId,
            string acccountPrefix,
            int financialYearId,
            string parentPurchaserAccount,
            string parentDelivererAccount,
            bool purchaser,
            bool deliverer,
            bool canvasser,
            bool customerAccountAsTaxid,
            bool commonCustomerNumeration,
            string street,
            string apartmentNo,
            string buildingNo,
            string zipcode,
            string place,
            string province,
            string country,
            string phone,
            string fax,
            string email,
            string userName)
        {

            // Creates a company contact in one write transaction, in this order: the R3_CONTACTS
            // row; ledger accounts for the purchaser and/or deliverer role; the R3_CONTACTS_FIRMS
            // row holding the account numbers; the main address (TYPE_ID 3) linked through
            // ADDRESS_ID; optional phone, fax and e-mail rows; and a GM_KONTRAHENCI row with
            // default trading settings. Returns the new contact id. A failure inside its own
            // transaction rolls all of it back.
            int customerId = -1;
            int addressId = -1;
            int phoneId = -1;
            int faxId = -1;
            int emailId = -1;
            string accountNoPurchaser = "";
            string accountNoDeliverer = "";
            bool completed = false;

            if (trans == null)
            {
                Open("company|" + Common.Connection.CompanyName);
                BeginTransaction(new FbTransactionOptions()
                {
                    TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait
                });
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {

                // Dodaj R3_CONTACT --------------------------------------------------------------
                DataTable dt = Common.Helpers.ExecuteSqlDT(this, "SELECT GEN_ID(R3_CONTACTS_ID_GEN, 1) FROM rdb$database;");
                if (dt.Rows.Count > 0)
                {
                    customerId = Convert.ToInt32(dt.Rows[0][0]);
                }

                string sql = @"INSERT INTO R3_CONTACTS (ID,SHORT_NAME,FULL_NAME,CONTACT_TYPE,TAXID,PURCHASER,CANVASSER, DELIVERER, STREET,PLACE,PROVINCE, COUNTRY,BUILDING_NUMBER,APARTMENT_NUMBER,ZIPCODE,BARCODE, GROUP_ID,CURRENCY_CODE,EU_CODE, NIP_KOD_KRAJU, C_DATE,C_IDENT,CONTACT_SUBTYPE)VALUES(@ID,@SHORT_NAME,@FULL_NAME,@CONTACT_TYPE,@TAXID,@PURCHASER,@CANVASSER, @DELIVERER, @STREET,@PLACE,@PROVINCE, @COUNTRY,@BUILDING_NUMBER,@APARTMENT_NUMBER,@ZIPCODE,@BARCODE,@GROUP_ID,@CURRENCY_CODE,@EU_CODE, @NIP_KOD_KRAJU, @C_DATE,@C_IDENT,@CONTACT_SUBTYPE)";

                SortedList sl = new SortedList();
                sl.Add("@ID", customerId);
                // The caps here (50, 200, 40, 30, 10) shorten the strings before they are sent.
                // The address insert below applies the same caps to the same fields.
                sl.Add("@SHORT_NAME", TrimToLen(shortName, 50));
                sl.Add("@FULL_NAME", TrimToLen(fullName, 200));
                sl.Add("@CONTACT_TYPE", 0);
                sl.Add("@TAXID", taxid);
                // With shared numbering both role flags become 1 even if only one role was
                // requested; for example, purchaser true, deliverer false and
                // commonCustomerNumeration true give PURCHASER 1 and DELIVERER 1.
                sl.Add("@PURCHASER", (purchaser || commonCustomerNumeration) ? 1 : 0);
                sl.Add("@CANVASSER", canvasser ? 1 : 0);
                sl.Add("@DELIVERER", (deliverer || commonCustomerNumeration) ? 1 : 0);
                sl.Add("@STREET", TrimToLen(street, 40));
                sl.Add("@PLACE", TrimToLen(place, 40));
                sl.Add("@PROVINCE", TrimToLen(province, 30));
                sl.Add("@COUNTRY", TrimToLen(country, 40));
                sl.Add("@BUILDING_NUMBER", TrimToLen(buildingNo, 10));
                sl.Add("@APARTMENT_NUMBER", TrimToLen(apartmentNo, 10));
                sl.Add("@ZIPCODE", TrimToLen(zipcode, 10));
                sl.Add("@BARCODE", TrimToLen(barcode, 40));
                // groupId -1 stores NULL instead of a group id.
                if (groupId == -1) sl.Add("@GROUP_ID", DBNull.Value); else sl.Add("@GROUP_ID", groupId);
                sl.Add("@CURRENCY_CODE", defaultCurrencyCode);
                sl.Add("@EU_CODE", euCode);
                sl.Add("@C_DATE", DateTime.Now);
                sl.Add("@C_IDENT", userName);
                // A null or empty tax-id country code is stored as NULL, so for this contact
                // GetCustomerByTaxid falls back to EU_CODE and then to PL.
                if (string.IsNullOrEmpty(taxidEuCode))
                    sl.Add("@NIP_KOD_KRAJU", DBNull.Value);
                else
                    sl.Add("@NIP_KOD_KRAJU", taxidEuCode);
                sl.Add("@CONTACT_SUBTYPE", "Działalność gospodarcza");

                Common.Helpers.ExecuteSql(this, sql, sl);

                // taxid must not be null. This is the form used as the account number when
                // customerAccountAsTaxid is set, with hyphens and spaces removed; for example,
                // "123-456 78 90" becomes "1234567890".
                string taxidEu = taxid.Replace("-", "").Replace(" ", "").Trim();
                // A foreign EU code is prefixed when the id has at least two characters and starts
                // with a non-letter. With euCode "de", the example becomes "DE1234567890". With
                // "pl" in any case, or an empty code, it stays unchanged. "DE123" is also left as
                // is, because it starts with a letter.
                if (taxidEu.Length > 1 && !Char.IsLetter(taxidEu[0]) && !string.IsNullOrEmpty(euCode) && euCode.ToLower() != "pl") taxidEu = euCode.ToUpper() + taxidEu;

                // Automatyczna zakladanie kont ksiegowych w tabeli FI_PLAN_KONT
                // Dodaj kartotekę kontrahenta
                if (purchaser)
                {
                    //Zapytanie do schematu kont, stworzenie schematu konta
                    var dictAccSchema = InsertCustomerAccountSchema(customerId,
                        shortName,
                        "P",
                        (customerAccountAsTaxid) ? taxidEu : null,
                        acccountPrefix,
                        parentPurchaserAccount,
                        financialYearId,
                        commonCustomerNumeration,
                        defaultCurrencyCode,
                        userName);

                    // The private overload works inside this method's transaction, so its failures
                    // (such as an unknown parent account) roll back the whole contact when trans
                    // was null. Passing null as the account number makes it generate the next
                    // number for acccountPrefix.
                    accountNoPurchaser = dictAccSchema["AccountNo"].ToString();
                }

                if (deliverer)
                {
                    //Zapytanie do schematu kont, stworzenie schematu konta
                    var dictAccSchema = InsertCustomerAccountSchema(customerId,
                        shortName,
                        "D",
                        (customerAccountAsTaxid) ? taxidEu : null,
                        acccountPrefix,
                        parentDelivererAccount,
                        financialYearId,
                        commonCustomerNumeration,
                        defaultCurrencyCode,
                        userName);

                    // Both role calls read R3_CONTACTS_FIRMS before this contact's firm row
                    // exists. Under shared numbering, the purchaser and deliverer calls therefore
                    // compute the same next number. When parent accounts are given, two
                    // FI_PLAN_KONT rows are created with that number under the two parents.
                    accountNoDeliverer = dictAccSchema["AccountNo"].ToString();
                }

                if (commonCustomerNumeration)
                {
                    // With shared numbering, a contact with one role still gets the same number on
                    // the other side; for example, deliverer only with 20013 sets both columns to
                    // 20013. Without shared numbering, an unused role keeps an empty string.
                    if (string.IsNullOrEmpty(accountNoPurchaser)) accountNoPurchaser = accountNoDeliverer;
                    if (string.IsNullOrEmpty(accountNoDeliverer)) accountNoDeliverer = accountNoPurchaser;
                }

                // As in the other overload, addressId briefly holds the firm row's id before the
                // address id replaces it.
                dt = Common.Helpers.ExecuteSqlDT(this, "SELECT GEN_ID(R3_CONTACTS_FIRMS_ID_GEN, 1) FROM rdb$database;");
                if (dt.Rows.Count > 0)
                {
                    addressId = Convert.ToInt32(dt.Rows[0][0]);
                }


                sql = @"INSERT INTO R3_CONTACTS_FIRMS (ID, CONTACT_ID, PURCHASER_ACCOUNT, DELIVERER_ACCOUNT,REGON)VALUES(@ID, @CONTACT_ID,@PURCHASER_ACCOUNT, @DELIVERER_ACCOUNT, @REGON)";

                sl = new SortedList();
                sl.Add("@ID", addressId);
                sl.Add("@CONTACT_ID", customerId);
                sl.Add("@PURCHASER_ACCOUNT", accountNoPurchaser);
                sl.Add("@DELIVERER_ACCOUNT", accountNoDeliverer);
                sl.Add("@REGON", regon);

                Common.Helpers.ExecuteSql(this, sql, sl);


                // Dodaj adres główny

                dt = Common.Helpers.ExecuteSqlDT(this, "SELECT GEN_ID(R3_CONTACT_ADDRESSES_ID_GEN, 1) FROM rdb$database");
                if (dt.Rows.Count > 0)
                {
                    addressId = Convert.ToInt32(dt.Rows[0][0]);
                }


                // This overload also stores PROVINCE on the address, capped at 30 characters like
                // the contact's own column.
                sql = string.Format(@"INSERT INTO R3_CONTACT_ADDRESSES (ID,STREET,BUILDING_NUMBER,APARTMENT_NUMBER,ZIPCODE,TYPE_ID,CONTACT_ID,PLACE,PROVINCE, COUNTRY)VALUES(@ID,@STREET,@BUILDING_NUMBER,@APARTMENT_NUMBER,@ZIPCODE,@TYPE_ID,@CONTACT_ID,@PLACE,@PROVINCE, @COUNTRY)");

                sl = new SortedList();
                sl.Add("@ID", addressId);
                sl.Add("@STREET", TrimToLen(street, 40));
                sl.Add("@BUILDING_NUMBER", TrimToLen(buildingNo, 10));
                sl.Add("@APARTMENT_NUMBER", TrimToLen(apartmentNo, 10));
                sl.Add("@ZIPCODE", TrimToLen(zipcode, 10));
                sl.Add("@TYPE_ID", 3);
                sl.Add("@CONTACT_ID", customerId);
                sl.Add("@PLACE", TrimToLen(place, 40));
                sl.Add("@PROVINCE", TrimToLen(province, 30));
                sl.Add("@COUNTRY", TrimToLen(country, 40));

                Common.Helpers.ExecuteSql(this, sql, sl);

                // ADDRESS_ID is set once the address exists, making it the main address, which
                // GetCustomerDetails reads through C.ADDRESS_ID.
                sql = string.Format("UPDATE R3_CONTACTS SET ADDRESS_ID = {0} WHERE ID = {1}", addressId, customerId);
                Common.Helpers.ExecuteSql(this, sql);


                // dodaj telefon
                if (phone != string.Empty)
                {
                    // Phone, fax and e-mail follow the first InsertCustomer: each is skipped only
                    // when exactly empty, they use types 1, 2 and 4, and the e-mail is marked as
                    // default.
                    dt = Common.Helpers.ExecuteSqlDT(this, "SELECT GEN_ID(R3_CONTACT_PHONES_ID_GEN, 1) FROM RDB$DATABASE");
                    if (dt.Rows.Count > 0)
                    {
                        phoneId = Convert.ToInt32(dt.Rows[0][0]);
                    }


                    sql = string.Format(@"INSERT INTO R3_CONTACT_PHONES (ID,NUMBER,TYPE_ID,CONTACT_ID)VALUES(@ID,@NUMBER,@TYPE_ID,@CONTACT_ID)");

                    sl = new SortedList();
                    sl.Add("@ID", phoneId);
                    sl.Add("@NUMBER", phone);
                    sl.Add("@TYPE_ID", 1);
                    sl.Add("@CONTACT_ID", customerId);

                    Common.Helpers.ExecuteSql(this, sql, sl);
                }

                // dodaj fax
                if (fax != string.Empty)
                {
                    dt = Common.Helpers.ExecuteSqlDT(this, "SELECT GEN_ID(R3_CONTACT_PHONES_ID_GEN, 1) FROM RDB$DATABASE");
                    if (dt.Rows.Count > 0)
                    {
                        phoneId = Convert.ToInt32(dt.Rows[0][0]);
                    }


                    sql = string.Format(@"INSERT INTO R3_CONTACT_PHONES (ID,NUMBER,TYPE_ID,CONTACT_ID)VALUES(@ID,@NUMBER,@TYPE_ID,@CONTACT_ID)");

                    sl = new SortedList();
                    sl.Add("@ID", phoneId);
                    sl.Add("@NUMBER", fax);
                    sl.Add("@TYPE_ID", 2);
                    sl.Add("@CONTACT_ID", customerId);

                    Common.Helpers.ExecuteSql(this, sql, sl);
                }


                // dodaj email
                if (email != string.Empty)
                {

                    dt = Common.Helpers.ExecuteSqlDT(this, "SELECT GEN_ID(R3_CONTACT_WEB_ADDRESSES_ID_GEN, 1) FROM rdb$database");
                    if (dt.Rows.Count > 0)
                    {
                        emailId = Convert.ToInt32(dt.Rows[0][0]);
                    }


                    sql = string.Format(@"INSERT INTO R3_CONTACT_WEB_ADDRESSES (ID,ADDRESS,DEFAULT_ADDRESS,TYPE_ID,CONTACT_ID)VALUES(@ID,@ADDRESS,@DEFAULT_ADDRESS,@TYPE_ID,@CONTACT_ID)");

                    sl = new SortedList();
                    sl.Add("@ID", emailId);
                    sl.Add("@ADDRESS", email);
                    sl.Add("@DEFAULT_ADDRESS", 1);
                    sl.Add("@TYPE_ID", 4);
                    sl.Add("@CONTACT_ID", customerId);

                    Common.Helpers.ExecuteSql(this, sql, sl);
                }

                int checkExistsId = -1;
                // GM_KONTRAHENCI gets its own id from GM_KONTRAHENCI_GEN and links to the contact
                // through IDK. GetCustomers inner-joins that table on IDK, so this row is what
                // makes the new contact appear in its results.
                dt = Common.Helpers.ExecuteSqlDT(this, "SELECT GEN_ID(GM_KONTRAHENCI_GEN, 1) FROM rdb$database");
                if (dt.Rows.Count > 0)
                {
                    checkExistsId = Convert.ToInt32(dt.Rows[0][0]);
                }

                sql = string.Format(@"INSERT INTO GM_KONTRAHENCI (     ID,     IDK,     PVAT,     BLOKADA,     PRZEDSTAWICIEL,     AKWIZYTORD,     PROWIZJA,     SPOSOB_ZAP,     RCENY,     RRABAT,     PLATNIK,     MAXKRED,     KREDYT,     MAXDLUG,     DLUG,     MAXDOKKRED,     ROLNIKR,     DATA_DOWODU,     ORGAN_DOWODU,     PESEL,     NUMERDO,     NRS,     US,     UWAGI,     SPOSOB_ZAP_DOST,     BLOKADA_POWOD,     MAXKRED_PRZETERM,     MAXDOKKRED_PRZETERM,     SPOSOB_LICZENIA_DOST,     ID_SP_DOSTAWY ) VALUES (     @ID,     @IDK,     @PVAT,     @BLOKADA,     @PRZEDSTAWICIEL,     @AKWIZYTORD,     @PROWIZJA,     @SPOSOB_ZAP,     @RCENY,     @RRABAT,     @PLATNIK,     @MAXKRED,     @KREDYT,     @MAXDLUG,     @DLUG,     @MAXDOKKRED,     @ROLNIKR,     @DATA_DOWODU,     @ORGAN_DOWODU,     @PESEL,     @NUMERDO,     @NRS,     @US,     @UWAGI,     @SPOSOB_ZAP_DOST,     @BLOKADA_POWOD,     @MAXKRED_PRZETERM,     @MAXDOKKRED_PRZETERM,     @SPOSOB_LICZENIA_DOST,     @ID_SP_DOSTAWY ); ");

                // Defaults: PVAT 1, no block, zero commission and zero credit and debt limits, and
                // NULL for canvasser, payment method, price list, discount and the
                // identity-document fields.
                sl = new SortedList();
                sl.Add("@ID", checkExistsId);
                sl.Add("@IDK", customerId);
                sl.Add("@PVAT", 1);
                sl.Add("@BLOKADA", 0);
                sl.Add("@PRZEDSTAWICIEL", DBNull.Value);
                sl.Add("@AKWIZYTORD", DBNull.Value);
                sl.Add("@PROWIZJA", 0m);
                sl.Add("@SPOSOB_ZAP", DBNull.Value);
                sl.Add("@RCENY", DBNull.Value);
                sl.Add("@RRABAT", DBNull.Value);
                sl.Add("@PLATNIK", DBNull.Value);
                sl.Add("@MAXKRED", 0m);
                sl.Add("@KREDYT", 0m);
                sl.Add("@MAXDLUG", 0m);
                sl.Add("@DLUG", 0m);
                sl.Add("@MAXDOKKRED", 0m);
                sl.Add("@ROLNIKR", 0);
                sl.Add("@DATA_DOWODU", DBNull.Value);
                sl.Add("@ORGAN_DOWODU", DBNull.Value);
                sl.Add("@PESEL", DBNull.Value);
                sl.Add("@NUMERDO", DBNull.Value);
                sl.Add("@NRS", DBNull.Value);
                sl.Add("@US", DBNull.Value);
                sl.Add("@UWAGI", DBNull.Value);
                sl.Add("@SPOSOB_ZAP_DOST", DBNull.Value);
                sl.Add("@BLOKADA_POWOD", DBNull.Value);
                sl.Add("@MAXKRED_PRZETERM", 0m);
                sl.Add("@MAXDOKKRED_PRZETERM", 0m);
                sl.Add("@SPOSOB_LICZENIA_DOST", 0);
                sl.Add("@ID_SP_DOSTAWY", DBNull.Value);

                Common.Helpers.ExecuteSql(this, sql, sl);

                // Set after the last insert, so the finally block commits only a fully created
                // contact.
                completed = true;
                return customerId;
            }
            
            finally
            {
                if (trans == null)
                {
                    if (completed) CommitTransaction(); else RollbackTransaction();
                    Close();
                }
            }
        }

        /// <summary>
        /// Accepts one or more dot-separated identifiers, where each part starts with a letter or
        /// underscore and continues with letters, digits, underscores or $. "C.SHORT_NAME" and
        /// "KTL.NUMER_UMOWY" pass; "", "C.", "1A", "C.NAME)" and "C NAME" fail. char.IsLetter
        /// accepts any Unicode letter, so Polish letters pass too. GetCustomers calls it before
        /// putting field into its SQL text.
        /// </summary>
        private static bool IsColumnReference(string name)
        {
            if (string.IsNullOrEmpty(name)) return false;
            foreach (string part in name.Split('.'))
            {
                if (part.Length == 0 || !(char.IsLetter(part[0]) || part[0] == '_')) return false;
                foreach (char ch in part)
                {
                    if (!char.IsLetterOrDigit(ch) && ch != '_' && ch != '$') return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Cuts value to its first len characters when it is longer; shorter strings and null come
        /// back unchanged. For example, ("ABCDEF", 4) gives "ABCD".
        /// </summary>
        private string TrimToLen(string value,int len)
        {
            if(value != null && value.Length > len) return value.Substring(0,len);
            return value;
        }
    }
}
