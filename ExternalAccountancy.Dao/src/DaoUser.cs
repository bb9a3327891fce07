/*
 * Reads and writes user accounts, roles, permissions, record locks and per-user KSeF certificate
 * rows in a Firebird database, sending every statement through Helpers.ExecuteSql or
 * Helpers.ExecuteSqlDT. Most methods follow one pattern. When the FbTransaction argument is null,
 * the method opens a connection for the current company, starts its own transaction, and commits
 * and closes it before leaving. Otherwise it adopts the caller's connection and transaction
 * through SqlConn and SqlTran, and leaves commit and close to the caller. The lock methods always
 * own their transaction. Passwords pass through HashMd5 both when stored and when checked, and the
 * permission reader and writers share one 0/1/2 encoding.
 */
using System;
using System.Data;
using System.Collections;
using FirebirdSql.Data.FirebirdClient;
using System.Security.Cryptography;
using System.Text;
using ExternalAccountancy.Dao.Common;

namespace ExternalAccountancy.Dao
{
    /// <summary>
    /// The class declares no fields of its own and works on the inherited SqlConn and SqlTran. A
    /// call that passes a transaction overwrites both, which changes the state seen by the next
    /// call on the same instance.
    /// </summary>
    public class DaoUser : Common.Connection
    {
        /// <summary>
        /// Metoda zakłada blokadę rekordu
        /// </summary>
        /// <param name="session">Sesja</param>
        /// <param name="context">Konktekst</param>
        /// <param name="rowId">Id rekordu</param>
        public bool LockRecord(string session, string host, string ip, string user, string context, int rowId)
        {
            // This method always opens its own connection, even where other methods accept a
            // caller's transaction. Open and BeginTransaction sit outside the try, so a failure
            // there reaches the caller as an exception instead of becoming false.
            Open("company|" + Connection.CompanyName);

            FbTransactionOptions transOptions = new FbTransactionOptions();
            // With Write plus NoWait, a write that conflicts with another open transaction fails
            // at once instead of blocking. That failure lands in the catch below and is returned
            // as false.
            transOptions.TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait;
            BeginTransaction(transOptions);

            try
            {
                // Both timestamps come from the server clock, not the client's. Firebird adds a
                // number to a timestamp as days, so DATA_WYG is 0.01 × 1440 = 14.4 minutes after
                // DATA_ZAL.
                string sql = @"INSERT INTO EAC_BLOKADY (
                    SESJA,
                    DATA_ZAL,
                    DATA_WYG,
                    UZYTKOWNIK,
                    KONTEKST,
                    ID_WIERSZA,
                    HOST,
                    IP)VALUES(
                    @SESJA,
                    CURRENT_TIMESTAMP,
                    CURRENT_TIMESTAMP + 0.01,
                    @UZYTKOWNIK,
                    @KONTEKST,
                    @ID_WIERSZA,
                    @HOST,
                    @IP)";
                // The list is keyed by the same @ names the statement uses, so each key must match
                // a placeholder exactly. The values travel separately from the SQL text, which is
                // why session, user, host and ip need no quote doubling here.
                SortedList sl = new SortedList();
                sl.Add("@SESJA", session);
                sl.Add("@UZYTKOWNIK", user);
                sl.Add("@KONTEKST", context);
                sl.Add("@ID_WIERSZA", rowId);
                sl.Add("@HOST", host);
                sl.Add("@IP", ip);

                Helpers.ExecuteSql(this, sql, sl);
                // The commit is the last step before returning true, so true means the lock row
                // was committed.
                CommitTransaction();
                
                return true;
            }
            catch (Exception)
            {
                // Any exception from the insert or the commit is rolled back and reported as
                // false. Callers never see the exception itself.
                RollbackTransaction();
                return false;
            }
            finally
            {
                // Close runs on both the true and the false path.
                Close();
            }
        }

        /// <summary>
        /// Metoda usuwa blokadę 
        /// </summary>
        /// <param name="session">Id sesji</param>
        /// <param name="context">Id kontekstu</param>
        /// <param name="rowId">Id rekordu</param>
        public bool UnlockRecord(string session, string context, int rowId)
        {
            // Only rows that match all three of session, context and rowId are deleted. A call
            // that matches no row still commits and returns true, so true does not prove that a
            // lock existed.
            Open("company|" + Connection.CompanyName);

            FbTransactionOptions transOptions = new FbTransactionOptions();
            transOptions.TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait;
            BeginTransaction(transOptions);

            try
            {
                string sql = @"DELETE FROM EAC_BLOKADY WHERE SESJA = @SESJA AND KONTEKST = @KONTEKST AND ID_WIERSZA = @ID_WIERSZA";
                SortedList sl = new SortedList();
                sl.Add("@SESJA", session);
                sl.Add("@KONTEKST", context);
                sl.Add("@ID_WIERSZA", rowId);

                Helpers.ExecuteSql(this, sql, sl);
                CommitTransaction();
                return true;
            }
            catch
            {
                // Failures are rolled back and turned into false, the same way as in LockRecord.
                RollbackTransaction();
                return false;
            }
            finally
            {
                Close();
            }
        }

        /// <summary>
        /// Metoda usuwa wszystkie blokady danej sesji
        /// </summary>
        /// <param name="session">Id sesji</param>
        public bool UnlockRecords(string session)
        {
            // Every lock row of the session is removed, across all contexts and rows. The call
            // returns true even when the session held no locks.
            Open("company|" + Connection.CompanyName);

            FbTransactionOptions transOptions = new FbTransactionOptions();
            transOptions.TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait;
            BeginTransaction(transOptions);

            try
            {
                string sql = @"DELETE FROM EAC_BLOKADY WHERE SESJA = @SESJA";
                SortedList sl = new SortedList();
                sl.Add("@SESJA", session);

                Helpers.ExecuteSql(this, sql, sl);
                CommitTransaction();
                return true;
            }
            catch
            {
                RollbackTransaction();
                return false;
            }
            finally
            {
                Close();
            }
        }

        /// <summary>
        /// Metoda pobiera szczegóły dotyczące blokady record
        /// </summary>
        /// <param name="context">Konktekst</param>
        /// <param name="rowId">Id rekordu</param>
        public DataRow GetLockInfo(string context, int rowId)
        {
            // A read-only transaction is used. There is no catch, so a query error propagates to
            // the caller, while the finally still commits and closes.
            Open("company|" + Connection.CompanyName);

            FbTransactionOptions transOptions = new FbTransactionOptions();
            transOptions.TransactionBehavior = FbTransactionBehavior.Read;
            BeginTransaction(transOptions);

            try
            {
                // The context is embedded in the SQL text with single quotes doubled, so a'b
                // becomes 'a''b'. A null context formats as an empty string, which gives
                // KONTEKST=''. rowId is an int and is written without quotes.
                string sql = string.Format(
                   @"SELECT 
                        SESJA,
                        DATA_ZAL,
                        DATA_WYG,
                        KONTEKST,
                        ID_WIERSZA,
                        UZYTKOWNIK,
                        HOST,
                        IP
                        FROM EAC_BLOKADY WHERE KONTEKST='{0}' AND ID_WIERSZA = {1} ORDER BY DATA_ZAL ",
                    context == null ? null : context.Replace("'", "''"), rowId);

                DataTable dt = Helpers.ExecuteSqlDT(this, sql);
                // Rows are sorted by DATA_ZAL ascending, so when several locks exist for the same
                // context and row, the oldest one is returned. Null means no lock row was found.
                if (dt.Rows.Count > 0)
                    return dt.Rows[0];
                else
                    return null;
            }
            finally
            {
                // Commit ends the read transaction on success and on error alike, and then the
                // connection is closed.
                CommitTransaction();
                Close();
            }
        }


        /// <summary>
        /// Metoda pobiera blokady
        /// </summary>
        /// <param name="field">Kolumna po jakiej wyszukujemy</param>
        /// <param name="keyword">Szukane słowo w kolumnie</param>
        /// <param name="contexts">Konteksty</param>
        /// <param name="user">Nazwa usera</param>
        /// <returns>DataTable</returns>
        public DataTable GetLocks(FbTransaction trans, string field, string keyword, string[] contexts, string user)
        {
            // With no transaction passed, the method owns a read transaction and commits and
            // closes it in finally. With one passed, that transaction's connection and the
            // transaction itself replace SqlConn and SqlTran, and both stay open for the caller.
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);

                FbTransactionOptions transOptions = new FbTransactionOptions();
                transOptions.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(transOptions);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }
            try
            {
                string cpsql = "";
                // This builds a quoted list. {"A","B"} produces 'A','B', and TrimEnd drops only
                // the final comma, giving AND KONTEKST IN ('A','B'). A null element becomes ''. A
                // null or empty array adds no context filter.
                if (contexts != null && contexts.Length > 0)
                {
                    string temp = string.Empty;
                    foreach (string item in contexts)
                        temp += "'" + (item == null ? null : item.Replace("'", "''")) + "',";
                    temp = temp.TrimEnd(',');
                    cpsql = string.Format(" AND KONTEKST IN ({0})", temp);
                }

                string byKeyword = "";
                // Only an empty keyword skips this filter. A null keyword passes the test and
                // throws at ToUpper. field is inserted as written inside UPPER(), so it must name
                // a column of EAC_BLOKADY. The keyword then matches anywhere in that column,
                // case-insensitively.
                if (keyword != string.Empty)
                {
                    byKeyword = string.Format(" AND UPPER({0}) LIKE '%{1}%'", field, keyword.ToUpper().Replace("'", "''"));
                }
                string byCode = "";
                // The user value goes to LIKE without added wildcards, so it works as an exact
                // match unless the caller includes % or _. A null user throws at Replace, and an
                // empty user skips the filter.
                if (user != string.Empty)
                {
                    byCode = string.Format(" AND UZYTKOWNIK LIKE '{0}'", user.Replace("'", "''"));
                }

                // WHERE 1=1 lets each optional fragment start with AND, whether or not the others
                // are present. LP is always 0 here, and the newest locks come first.
                string sql = string.Format(@"SELECT 
                        0 LP,
                        ID,
                        DATA_ZAL,
                        UZYTKOWNIK,
                        KONTEKST,
                        ID_WIERSZA,
                        SESJA
                        FROM EAC_BLOKADY WHERE 1=1 {0} {1} {2} ORDER BY DATA_ZAL DESC ",
                        cpsql, byKeyword, byCode);

                return Helpers.ExecuteSqlDT(this, sql);
            }
            finally
            {
                // Only the method that started the transaction commits it and closes the
                // connection. A transaction passed in by the caller stays open.
                if (trans == null)
                {
                    CommitTransaction();
                    Close();
                }
            }
        }

        /// <summary>
        /// Metoda pobiera uzytkowników
        /// </summary>
        /// <param name="field">Kolumna po jakiej wyszukujemy</param>
        /// <param name="keyword">Szukane słowo w kolumnie</param>
        /// <param name="roleIds">Id ról do wyszukania</param>
        /// <returns>DataTable</returns>
        public DataTable GetUsers(FbTransaction trans, string field, string keyword, int[] roleIds)
        {
            // This uses the same ownership pattern as GetLocks: it owns a read transaction when
            // trans is null, and otherwise borrows the caller's.
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);

                FbTransactionOptions transOptions = new FbTransactionOptions();
                transOptions.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(transOptions);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }
            try
            {
                string cpsql = "";
                // A null roleIds adds no role filter. A non-empty array keeps users who hold any
                // of the listed roles, so {3,5} gives ID_ROLI IN (3,5).
                if (roleIds != null)
                {
                    if (roleIds.Length > 0)
                    {
                        string temp = string.Empty;
                        foreach (int item in roleIds)
                            temp += item.ToString() + ",";
                        temp = temp.TrimEnd(',');
                        cpsql = string.Format(" AND U.ID IN (SELECT UR.ID_UZYTKOWNIKA FROM EAC_UZYTKOWNICY_ROLE UR WHERE UR.ID_ROLI IN ({0})) ", temp);
                    }
                    else
                    {
                        // An empty array still filters. IN () is not valid SQL, so -1 is written
                        // instead, and only users linked to a role whose ID is -1 remain.
                        cpsql = string.Format(" AND U.ID IN (SELECT UR.ID_UZYTKOWNIKA FROM EAC_UZYTKOWNICY_ROLE UR WHERE UR.ID_ROLI IN ({0})) ", -1);
                    }
                }

                string byKeyword = "";
                // The keyword rule is the same as in GetLocks: null throws, empty skips the
                // filter, and field goes in unquoted. field should therefore name a column
                // reachable from EAC_UZYTKOWNICY U, such as U.NAZWA.
                if (keyword != string.Empty)
                {
                    byKeyword = string.Format("AND UPPER({0}) LIKE '%{1}%'", field, keyword.ToUpper().Replace("'", "''"));
                }

                // ROLA uses Firebird's LIST to join the user's role names into one comma-separated
                // string, which is null when the user has no roles. STATUS reads 'TAK' only for
                // status 1, and the raw value stays in STATUS_INT. HASLO is the stored hash, not a
                // password.
                string sql = string.Format(
                   @"SELECT 
                        0 LP,  
                        U.ID,
                        U.NAZWA,
                        U.NAZWA_WYSWIETLANA,
                        (SELECT LIST(NAZWA) FROM EAC_ROLE R JOIN EAC_UZYTKOWNICY_ROLE UR ON R.ID = UR.ID_ROLI WHERE U.ID = UR.ID_UZYTKOWNIKA) ROLA,
                        CASE U.STATUS WHEN 1 THEN 'TAK' ELSE 'NIE' END STATUS,
                        U.STATUS STATUS_INT,
                        U.HASLO,
                        U.ID_KONTAKTU,
                        UTWORZYL,
                        DATA_UTWORZENIA,
                        ZMIENIL,
                        DATA_ZMIANY 
                       FROM EAC_UZYTKOWNICY U WHERE 1=1 {0} {1} ORDER BY U.NAZWA ", cpsql, byKeyword);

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
        /// Metoda pobiera uzytkowników
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable GetUsers(FbTransaction trans)
        {
            // This returns every user ordered by NAZWA, with no filter. STATUS here is 'A' for
            // status 1 and 'N' otherwise, unlike the TAK/NIE labels of the filtered overload.
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);

                FbTransactionOptions transOptions = new FbTransactionOptions();
                transOptions.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(transOptions);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }
            try
            {
                // The text has no format placeholders, so string.Format returns it unchanged.
                string sql = string.Format(
                   @"SELECT 
                        U.ID,
                        U.NAZWA,
                        U.NAZWA_WYSWIETLANA,
                        CASE U.STATUS WHEN 1 THEN 'A' ELSE 'N' END STATUS
                    FROM EAC_UZYTKOWNICY U ORDER BY U.NAZWA ");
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
        /// Metoda pobiera szczegóły ról
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable GetRoles(FbTransaction trans)
        {
            // This returns every role ordered by name, with a constant LP of 0. It uses the same
            // ownership pattern: its own read transaction when trans is null.
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);

                FbTransactionOptions transOptions = new FbTransactionOptions();
                transOptions.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(transOptions);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }
            try
            {
                string sql = string.Format(
                   @"SELECT 
                        0 LP,  
                        ID,
                        NAZWA
                    FROM EAC_ROLE ORDER BY NAZWA ");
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
        /// Metoda pobiera szczegóły ról danego użytkownika
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable GetUserRoles(FbTransaction trans, int userId)
        {
            // This lists the roles linked to one user through EAC_UZYTKOWNICY_ROLE. An unknown
            // user, or one with no roles, yields an empty table rather than null.
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);

                FbTransactionOptions transOptions = new FbTransactionOptions();
                transOptions.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(transOptions);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }
            try
            {
                // userId is an int, so it is formatted straight into the text.
                string sql = string.Format(
                   @"SELECT 
                        R.ID,
                        R.NAZWA
                    FROM EAC_UZYTKOWNICY_ROLE UR
                    INNER JOIN EAC_ROLE R ON R.ID = UR.ID_ROLI
                    WHERE UR.ID_UZYTKOWNIKA = {0}
                    ORDER BY R.NAZWA ", userId);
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
        /// Metoda sprawdza czy można się zalogować na podanej loginie i haśle
        /// </summary>
        /// <param name="login">Login</param>
        /// <param name="password">Hasło</param>
        /// <returns>Id użytkownika (Zalogował się), 0 (Niepoprawny login lub hasło), -1 (Użytkownik nieaktywny)</returns>
        public int Login(FbTransaction trans, string login, string password)
        {
            // A null login throws at Replace, and a null password throws inside HashMd5.
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);

                FbTransactionOptions transOptions = new FbTransactionOptions();
                transOptions.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(transOptions);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }
            try
            {
                // The typed password is never compared as plain text. It is hashed with HashMd5,
                // the same function InsertUser and UpdateUser use when storing HASLO, and the
                // resulting Base64 strings are compared for equality in SQL. The login quotes are
                // doubled before embedding.
                string sql = string.Format(
                    @"SELECT 
                        U.ID,
                        U.STATUS
                    FROM EAC_UZYTKOWNICY U
                    WHERE NAZWA = '{0}' 
                        AND HASLO = '{1}' ",
                    login.Replace("'", "''"), HashMd5(password).Replace("'", "''"));

                DataTable dt = Helpers.ExecuteSqlDT(this, sql);
                // Any STATUS other than 1 on a matching row yields -1, which lets callers tell a
                // disabled account apart from a wrong login or password, the case that returns 0.
                // Only the first matching row is inspected.
                if (dt.Rows.Count > 0)
                {
                    if (Convert.ToInt32(dt.Rows[0]["STATUS"]) == 1)
                        return Convert.ToInt32(dt.Rows[0]["ID"]);
                    else
                        return -1;
                }
                else
                {
                    return 0;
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
        /// Metoda pobiera szczegóły użytkownika
        /// </summary>
        /// <param name="id">Id użytkownika</param>
        /// <param name="getKseFData">Czy pobierać dane bezpieczeństwa KSeF</param>
        /// <returns>DataRow</returns>
        public DataRow GetUserDetails(FbTransaction trans, int id, bool getKseFData = false)
        {
            // When getKseFData is false, the query reads EAC_UZYTKOWNICY alone. Transaction
            // ownership follows the shared pattern.
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);

                FbTransactionOptions transOptions = new FbTransactionOptions();
                transOptions.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(transOptions);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }
            try
            {                
                string kseFSql = "";
                string kseFJoin = "";
                // The certificate blobs are not returned, only presence flags: each CASE gives 1
                // when its column is non-null. For example, MA_CERTYFIKAT 1 with MA_KLUCZ 0 means
                // a certificate stored without a key. The two password columns come back as
                // stored. The LEFT JOIN keeps users who have no EAC_KSEF_CERT row, and for them
                // every flag is 0.
                if(getKseFData)
                {
                    kseFSql = @"
                        ,CASE WHEN C.CERTYFIKAT IS NULL THEN 0 ELSE 1 END MA_CERTYFIKAT, 
                        CASE WHEN C.KLUCZ IS NULL THEN 0 ELSE 1 END MA_KLUCZ, 
                        C.HASLO,
                        CASE WHEN C.CERTYFIKAT_OFFLINE IS NULL THEN 0 ELSE 1 END MA_CERTYFIKAT_OFF, 
                        CASE WHEN C.KLUCZ_CERT_OFFLINE IS NULL THEN 0 ELSE 1 END MA_KLUCZ_OFF, 
                        C.HASLO_CERT_OFFLINE ";
                    kseFJoin = "LEFT JOIN EAC_KSEF_CERT C ON C.ID_UZYTKOWNIKA = U.ID ";
                }
                                
                // With getKseFData false, {1} and {2} are empty strings. The leading comma in
                // kseFSql is what appends its columns to the list.
                string sql = string.Format(
                    @"SELECT 
                        U.ID,
                        U.NAZWA,
                        U.NAZWA_WYSWIETLANA,
                        U.STATUS,
                        U.ID_POJAZDU,
                        U.ID_KONTAKTU
                        {1}
                        FROM EAC_UZYTKOWNICY U 
                        {2}
                    WHERE ID = {0}", id, kseFSql, kseFJoin);
                DataTable dt = Helpers.ExecuteSqlDT(this, sql);
                // Null means no user has that id.
                if (dt.Rows.Count > 0)
                    return dt.Rows[0];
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
        /// Metoda pobiera certyfikaty KSeF użytkownika
        /// </summary>
        /// <param name="id">Id użytkownika</param>
        /// <returns>DataRow</returns>
        public DataRow GetUserKSeFCertDetails(FbTransaction trans, int id)
        {
            // This returns the raw certificate material for one user, using the shared transaction
            // pattern.
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);

                FbTransactionOptions transOptions = new FbTransactionOptions();
                transOptions.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(transOptions);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }
            try
            {
                // The row holds the online and offline blobs, both passwords and the ENC_ONL and
                // ENC_OFL flags. Because of the LEFT JOIN, a user without a certificate row still
                // yields a row whose certificate columns are null. Null is returned only when the
                // user id does not exist.
                string sql = string.Format(@"SELECT 
                        U.ID,C.CERTYFIKAT, C.KLUCZ, C.HASLO, C.CERTYFIKAT_OFFLINE, C.KLUCZ_CERT_OFFLINE, C.HASLO_CERT_OFFLINE, 
                         C.ENC_ONL, C.ENC_OFL
                    FROM EAC_UZYTKOWNICY U 
                    LEFT JOIN EAC_KSEF_CERT C ON C.ID_UZYTKOWNIKA = U.ID
                    WHERE ID = {0}", id);
                DataTable dt = Helpers.ExecuteSqlDT(this, sql);
                if (dt.Rows.Count > 0)
                {
                    return dt.Rows[0];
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
        /// Metoda pobiera szczegóły użytkownika wg. contactId
        /// </summary>
        /// <param name="contactId">Id kontaktu</param>
        /// <returns>DataRow</returns>
        public DataRow GetUserDetailsByContactId(FbTransaction trans, int contactId)
        {
            // This looks up the user linked to a contact id, using the shared transaction pattern.
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);

                FbTransactionOptions transOptions = new FbTransactionOptions();
                transOptions.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(transOptions);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }
            try
            {
                string sql = string.Format(
                    @"SELECT 
                        U.ID,
                        U.NAZWA,
                        U.NAZWA_WYSWIETLANA,
                        U.STATUS
                    FROM EAC_UZYTKOWNICY U WHERE ID_KONTAKTU = {0}", contactId);
                DataTable dt = Helpers.ExecuteSqlDT(this, sql);
                // There is no ORDER BY, so if several users share a contact id, the first row the
                // server returns is used. Null means none matched.
                if (dt.Rows.Count > 0)
                    return dt.Rows[0];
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
        /// Metoda pobiera szczegóły użytkownika wg. login
        /// </summary>
        /// <param name="login">Login użytkownika</param>
        /// <returns>DataRow</returns>
        public DataRow GetUserDetailsByLogin(FbTransaction trans, string login)
        {
            // This looks up a user by exact login, using the shared transaction pattern. A null
            // login throws at Replace.
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);

                FbTransactionOptions transOptions = new FbTransactionOptions();
                transOptions.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(transOptions);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }
            try
            {
                string sql = string.Format(
                    @"SELECT 
                        U.ID,
                        U.NAZWA,
                        U.NAZWA_WYSWIETLANA,
                        U.STATUS
                    FROM EAC_UZYTKOWNICY U WHERE NAZWA = '{0}'", login.Replace("'", "''"));
                DataTable dt = Helpers.ExecuteSqlDT(this, sql);
                // Null means no user has that login.
                if (dt.Rows.Count > 0)
                    return dt.Rows[0];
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
        /// Metoda pobiera szczegóły roli
        /// </summary>
        /// <param name="id">Id roli</param>
        /// <returns>DataRow</returns>
        public DataRow GetRoleDetails(FbTransaction trans, int id)
        {
            // This reads one role by id, using the shared transaction pattern. It returns null
            // when the role does not exist.
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);

                FbTransactionOptions transOptions = new FbTransactionOptions();
                transOptions.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(transOptions);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }
            try
            {
                string sql = string.Format(
                    @"SELECT 
                       R.ID,
                       R.NAZWA
                    FROM EAC_ROLE R WHERE ID = {0}", id);
                DataTable dt = Helpers.ExecuteSqlDT(this, sql);
                if (dt.Rows.Count > 0)
                    return dt.Rows[0];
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
        /// Metoda pobiera podstawowe szczegóły użytkownika
        /// </summary>
        /// <param name="id">Id usera</param>
        public DataRow GetUserShortDetails(FbTransaction trans, int id)
        {
            // This returns only the creator, creation date, display name and status of one user,
            // or null when the id is unknown.
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);

                FbTransactionOptions transOptions = new FbTransactionOptions();
                transOptions.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(transOptions);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }
            try
            {                
                string sql = string.Format(@"SELECT 
                        U.UTWORZYL,
                        U.DATA_UTWORZENIA,
                        U.NAZWA_WYSWIETLANA,
                        U.STATUS
                            FROM EAC_UZYTKOWNICY U WHERE U.ID = {0}", id);

                DataTable dt = Helpers.ExecuteSqlDT(this, sql);
                if (dt.Rows.Count > 0)
                    return dt.Rows[0];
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
        /// Metoda pobiera szczegóły dotyczące uprawnień z przypisaniem uprawnienia do konkretnego użytkwnika
        /// wyróżniając uprawnienia roli
        /// </summary>
        public DataTable GetUserPermissions(FbTransaction trans, int id, int[] roles)
        {
            // This lists every permission together with two flags for one user, using the shared
            // transaction pattern.
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);

                FbTransactionOptions transOptions = new FbTransactionOptions();
                transOptions.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(transOptions);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
                // rol is the text placed inside IN (...). When roles is null, it becomes a
                // subquery of the roles stored for user id. Otherwise the given ids follow a -1
                // seed: {2,7} gives -1,2,7 and an empty array gives -1, so the list is never
                // empty. Passing roles makes UPR_ROLI reflect that array instead of the stored
                // links.
                string rol = "-1,";
                if (roles == null)
                    rol = string.Format("SELECT UZR.ID_ROLI FROM EAC_UZYTKOWNICY_ROLE UZR WHERE UZR.ID_UZYTKOWNIKA = {0}", id);
                else
                {
                    foreach (int item in roles)
                    {
                        rol = rol + item.ToString() + ",";
                    }
                    rol = rol.TrimEnd(',');
                }

                // UPR_ROLI is 1 when at least one listed role grants the permission.
                // UPR_UZYTKOWNIKA encodes the user's own override: TYP 0 gives 1, TYP 1 gives 2,
                // and any other TYP or no row gives 0. InsertUser and UpdateUser read this column
                // back and invert the mapping. Every row of EAC_UPR appears, whether granted or
                // not.
                string sql =
                   string.Format(@"SELECT 
                        U.ID,
                        UK.NAZWA KONTEKST,
                        UK.ID ID_KONTEKSTU,
                        U.NAZWA UPRAWNIENIE,
                        CASE (SELECT COUNT(UR1.ID_ROLI) 
                              FROM EAC_UPR_ROLI UR1 
                              WHERE UR1.ID_ROLI IN ({1})                               
                                AND UR1.ID_UPR = U.ID)
                        WHEN 0 THEN 0
                        ELSE 1
                        END UPR_ROLI,
                        COALESCE((SELECT CASE UUR1.TYP WHEN 0 THEN 1 WHEN 1 THEN 2 ELSE 0 END FROM EAC_UPR_UZYTKOWNIKA UUR1 WHERE UUR1.ID_UZYTKOWNIKA = {0} AND UUR1.ID_UPR = U.ID), 0) UPR_UZYTKOWNIKA
                    FROM EAC_UPR U 
                    INNER JOIN EAC_UPR_KONTEKSTY UK ON UK.ID = U.ID_KONTEKSTU                   
                    ORDER BY UK.NAZWA, U.NAZWA ", id, rol);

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
        /// This produces the same permission list as GetUserPermissions, but for a single role id
        /// and without the user override column. InsertRole and UpdateRole read its UPR_ROLI back,
        /// where any nonzero value means granted.
        /// </summary>
        public DataTable GetRolePermissions(FbTransaction trans, int id)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);

                FbTransactionOptions transOptions = new FbTransactionOptions();
                transOptions.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(transOptions);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
                // The role id fills the IN list alone, so UPR_ROLI is 1 exactly when that role has
                // a link row for the permission.
                string sql =
                   string.Format(@"SELECT 
                        U.ID,
                        UK.NAZWA KONTEKST,
                        UK.ID ID_KONTEKSTU,
                        U.NAZWA UPRAWNIENIE,
                        CASE (SELECT COUNT(UR1.ID_ROLI) 
                              FROM EAC_UPR_ROLI UR1 
                              WHERE UR1.ID_ROLI IN ({0})                               
                                AND UR1.ID_UPR = U.ID)
                        WHEN 0 THEN 0
                        ELSE 1
                        END UPR_ROLI
                    FROM EAC_UPR U 
                    INNER JOIN EAC_UPR_KONTEKSTY UK ON UK.ID = U.ID_KONTEKSTU                    
                    ORDER BY UK.NAZWA, U.NAZWA ", id);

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
        /// Metoda sprawdza czy login użytkownika jest wykorzystany
        /// </summary>
        /// <param name="login">Login użytkownika</param>
        public bool UserExists(FbTransaction trans, string login)
        {
            // The login must match exactly, and unlike RoleExists no id is excluded. A null login
            // throws at Replace.
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);

                FbTransactionOptions transOptions = new FbTransactionOptions();
                transOptions.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(transOptions);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }
            try
            {
                string sql = string.Format(@"SELECT U.ID FROM EAC_UZYTKOWNICY U WHERE NAZWA = '{0}'", login.Replace("'", "''"));
                DataTable dt = Helpers.ExecuteSqlDT(this, sql);
                if (dt.Rows.Count > 0)
                    return true;
                else
                    return false;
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
        /// Metoda sprawdza czy nazwa roli jest wykorzystana
        /// </summary>
        /// <param name="id">Id roli</param>
        /// <param name="name">Nazwa roli</param>
        public bool RoleExists(FbTransaction trans, int id, string name)
        {
            // This checks whether another role already uses the name, using the shared transaction
            // pattern. A null name throws at Replace.
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);

                FbTransactionOptions transOptions = new FbTransactionOptions();
                transOptions.TransactionBehavior = FbTransactionBehavior.Read;
                BeginTransaction(transOptions);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }
            try
            {
                // The check is case-insensitive because both sides are upper-cased. The given id
                // is excluded, so keeping a role's current name is not a conflict; for a new role,
                // pass an id that no role has. LIKE without added wildcards acts as equality
                // unless name contains % or _.
                string sql = string.Format(@"SELECT R.ID FROM EAC_ROLE R WHERE UPPER(NAZWA) LIKE '{0}' AND ID <> {1}", name.Replace("'", "''").ToUpper(), id);
                DataTable dt = Helpers.ExecuteSqlDT(this, sql);
                if (dt.Rows.Count > 0)
                    return true;
                else
                    return false;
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
        /// This creates the user, its role links and its permission overrides as one unit. With
        /// trans null, it commits only after all of them succeed, and on any failure it rolls back
        /// and rethrows. A workerId or vehicleId of -1 means none. roles and dtPermissions are both
        /// enumerated, so neither may be null.
        /// </summary>
        public int InsertUser(FbTransaction trans, int workerId, int vehicleId,
            string login, string name, int status, string password, int[] roles, DataTable dtPermissions, string userName)
        {
            int id = -1;
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);

                FbTransactionOptions transOptions = new FbTransactionOptions();
                transOptions.TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait;
                BeginTransaction(transOptions);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }
            try
            {
                // The id is taken from the generator before any insert, so the same value can key
                // the user, role and permission rows. Firebird generators are not rolled back, so
                // a failed call still uses up a number. If no row came back, id stays -1.
                DataTable dt = Helpers.ExecuteSqlDT(this, "SELECT GEN_ID(EAC_UZYTKOWNICY_ID_GEN, 1) FROM rdb$database;");
                if (dt.Rows.Count > 0)
                {
                    id = Convert.ToInt32(dt.Rows[0][0]);
                }

                string sql = string.Format(@"INSERT INTO EAC_UZYTKOWNICY (ID,ID_KONTAKTU, ID_POJAZDU, NAZWA,NAZWA_WYSWIETLANA,HASLO,UTWORZYL,STATUS )VALUES(@ID,@ID_KONTAKTU, @ID_POJAZDU, @NAZWA,@NAZWA_WYSWIETLANA,@HASLO,@UTWORZYL,@STATUS)");
                SortedList sl = new SortedList();
                sl.Add("@ID", id);
                // A value of -1 is stored as NULL. For example, workerId 12 is stored as 12, while
                // -1 leaves ID_KONTAKTU empty. vehicleId is handled the same way below.
                if (workerId != -1)
                    sl.Add("@ID_KONTAKTU", workerId);
                else
                    sl.Add("@ID_KONTAKTU", DBNull.Value);

                if (vehicleId != -1)
                    sl.Add("@ID_POJAZDU", vehicleId);
                else
                    sl.Add("@ID_POJAZDU", DBNull.Value);

                sl.Add("@NAZWA", login);
                sl.Add("@NAZWA_WYSWIETLANA", name);
                // Only the HashMd5 text is stored, and Login hashes the typed password the same
                // way before comparing. A null password throws here.
                sl.Add("@HASLO", HashMd5(password));
                sl.Add("@UTWORZYL", userName);
                sl.Add("@STATUS", status);
                Helpers.ExecuteSql(this, sql, sl);

                string sqlrole = "";
                // Each array element produces one INSERT with the ints formatted into the text,
                // duplicates included. An empty array creates a user with no roles.
                foreach (int item in roles)
                {
                    sqlrole = string.Format("INSERT INTO EAC_UZYTKOWNICY_ROLE (ID_ROLI, ID_UZYTKOWNIKA) VALUES ({0},{1})", item, id);
                    Helpers.ExecuteSql(this, sqlrole, null);
                }

                // Any override rows already keyed to this id are cleared, so the table ends up
                // holding exactly the rows built below.
                sql = string.Format(@"DELETE FROM EAC_UPR_UZYTKOWNIKA WHERE ID_UZYTKOWNIKA = {0}", id);
                Helpers.ExecuteSql(this, sql, null);
                foreach (DataRow dr in dtPermissions.Rows)
                {
                    int uprId = Convert.ToInt32(dr["ID"]);
                    // UPR_UZYTKOWNIKA follows the encoding of GetUserPermissions. A value of 0
                    // stores nothing, 1 stores TYP 0, and 2 or any other nonzero value stores TYP
                    // 1. For example, a row with ID 40 and value 2 becomes (40, id, 1).
                    int uprAkcja = Convert.ToInt32(dr["UPR_UZYTKOWNIKA"]);

                    if (uprAkcja == 0) //Brak akcji - nie zmieniamy nic
                        continue;

                    sql = string.Format(
                    @"INSERT INTO EAC_UPR_UZYTKOWNIKA (ID_UPR, ID_UZYTKOWNIKA, TYP )
                        VALUES(@ID_UPR, @ID_UZYTKOWNIKA, @TYP)");
                    sl = new SortedList();
                    sl.Add("@ID_UPR", uprId);
                    sl.Add("@ID_UZYTKOWNIKA", id);
                    sl.Add("@TYP", (uprAkcja == 1 ? 0 : 1));
                    Helpers.ExecuteSql(this, sql, sl);
                }

                // The commit comes after every insert, so with an owned transaction a committed
                // user always has its roles and overrides. When the caller's transaction is used,
                // nothing is committed here.
                if (trans == null)
                    CommitTransaction();
                return id;
            }
            catch
            {
                // Rollback happens only when this method started the transaction; a caller's
                // transaction is left for the caller to roll back. The exception is rethrown in
                // both cases.
                if (trans == null)
                    RollbackTransaction();
                throw;
            }
            finally
            {
                if (trans == null)
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// This creates a role and its permission links as one unit, with the same generator,
        /// commit and rollback pattern as InsertUser. The name is not checked for duplicates here;
        /// RoleExists performs that check. dtPermissions must not be null.
        /// </summary>
        public int InsertRole(FbTransaction trans, string name, DataTable dtPermissions)
        {
            int id = -1;
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);

                FbTransactionOptions transOptions = new FbTransactionOptions();
                transOptions.TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait;
                BeginTransaction(transOptions);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }
            try
            {
                // The role id comes from its own generator before the insert, and it stays -1 if
                // no row is returned.
                DataTable dt = Helpers.ExecuteSqlDT(this, "SELECT GEN_ID(EAC_ROLE_ID_GEN, 1) FROM rdb$database;");
                if (dt.Rows.Count > 0)
                {
                    id = Convert.ToInt32(dt.Rows[0][0]);
                }

                string sql = string.Format(@"INSERT INTO EAC_ROLE (ID,NAZWA)VALUES(@ID,@NAZWA)");
                SortedList sl = new SortedList();
                sl.Add("@ID", id);
                sl.Add("@NAZWA", name);
                Helpers.ExecuteSql(this, sql, sl);

                foreach (DataRow dr in dtPermissions.Rows)
                {
                    int uprId = Convert.ToInt32(dr["ID"]);
                    // Any nonzero UPR_ROLI links the permission to the role, and 0 skips it. No
                    // delete is needed first because the role id is new.
                    int uprAkcja = Convert.ToInt32(dr["UPR_ROLI"]);

                    if (uprAkcja == 0) //Brak akcji - nie zmieniamy nic
                        continue;

                    sql = string.Format(
                    @"INSERT INTO EAC_UPR_ROLI (ID_UPR, ID_ROLI )
                        VALUES(@ID_UPR, @ID_ROLI)");
                    sl = new SortedList();
                    sl.Add("@ID_UPR", uprId);
                    sl.Add("@ID_ROLI", id);                    
                    Helpers.ExecuteSql(this, sql, sl);
                }

                if (trans == null)
                    CommitTransaction();
                return id;
            }
            catch
            {
                if (trans == null)
                    RollbackTransaction();
                throw;
            }
            finally
            {
                if (trans == null)
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// This rewrites a user's contact, vehicle, display name and status, and optionally the
        /// password. It then replaces the whole set of role links and overrides. The login (NAZWA)
        /// is never changed here. The return value is the id passed in.
        /// </summary>
        public int UpdateUser(FbTransaction trans, int id, int workerId, int vehicleId,
            string name, int status, string password, int[] roles, DataTable dtPermissions, string userName)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);

                FbTransactionOptions transOptions = new FbTransactionOptions();
                transOptions.TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait;
                BeginTransaction(transOptions);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }
            try
            {
                string sql = "";
                // An empty password keeps the stored hash: the second statement omits HASLO, and
                // @HASLO is added to the list only in the first case. A null password is not equal
                // to "", so it reaches HashMd5 and throws.
                if (password != "")
                {
                    sql = string.Format(@"UPDATE EAC_UZYTKOWNICY SET ID_KONTAKTU = @ID_KONTAKTU, ID_POJAZDU = @ID_POJAZDU, NAZWA_WYSWIETLANA = @NAZWA_WYSWIETLANA,HASLO = @HASLO,ZMIENIL = @ZMIENIL,DATA_ZMIANY = CURRENT_TIMESTAMP,STATUS = @STATUS WHERE ID = @ID");
                }
                else
                {
                    sql = string.Format(@"UPDATE EAC_UZYTKOWNICY SET ID_KONTAKTU = @ID_KONTAKTU, ID_POJAZDU = @ID_POJAZDU, NAZWA_WYSWIETLANA = @NAZWA_WYSWIETLANA,ZMIENIL = @ZMIENIL,DATA_ZMIANY = CURRENT_TIMESTAMP,STATUS = @STATUS WHERE ID = @ID");
                }
                SortedList sl = new SortedList();
                sl.Add("@ID", id);
                // -1 becomes NULL here, the same as in InsertUser.
                if (workerId != -1)
                    sl.Add("@ID_KONTAKTU", workerId);
                else
                    sl.Add("@ID_KONTAKTU", DBNull.Value);

                if (vehicleId != -1)
                    sl.Add("@ID_POJAZDU", vehicleId);
                else
                    sl.Add("@ID_POJAZDU", DBNull.Value);

                sl.Add("@NAZWA_WYSWIETLANA", name);

                if (password != "")
                    sl.Add("@HASLO", HashMd5(password));

                // ZMIENIL records userName, while DATA_ZMIANY is set from the server clock inside
                // the statement.
                sl.Add("@ZMIENIL", userName);

                sl.Add("@STATUS", status);
                Helpers.ExecuteSql(this, sql, sl);

                //Roles
                sql = string.Format("DELETE FROM EAC_UZYTKOWNICY_ROLE WHERE ID_UZYTKOWNIKA = {0}", id);
                // Role links are deleted and then reinserted, so roles must list every role the
                // user keeps; an empty array removes them all. When the transaction is owned here,
                // a failure in between rolls back to the old links.
                Helpers.ExecuteSql(this, sql, null);
                foreach (int item in roles)
                {
                    sql = string.Format("INSERT INTO EAC_UZYTKOWNICY_ROLE (ID_ROLI, ID_UZYTKOWNIKA) VALUES ({0},{1})", item, id);
                    Helpers.ExecuteSql(this, sql, null);
                }
                
                // Overrides are replaced the same way. Rows with value 0 are skipped, so any
                // permission marked 0 in dtPermissions ends with no override, even if it had one
                // before.
                sql = string.Format(@"DELETE FROM EAC_UPR_UZYTKOWNIKA WHERE ID_UZYTKOWNIKA = {0}", id);
                Helpers.ExecuteSql(this, sql, null);
                foreach (DataRow dr in dtPermissions.Rows)
                {
                    int uprId = Convert.ToInt32(dr["ID"]);
                    int uprAkcja = Convert.ToInt32(dr["UPR_UZYTKOWNIKA"]);

                    if (uprAkcja == 0) //Brak akcji - nie zmieniamy nic
                        continue;

                    sql = string.Format(
                    @"INSERT INTO EAC_UPR_UZYTKOWNIKA (ID_UPR, ID_UZYTKOWNIKA, TYP )
                        VALUES(@ID_UPR, @ID_UZYTKOWNIKA, @TYP)");
                    sl = new SortedList();
                    sl.Add("@ID_UPR", uprId);
                    sl.Add("@ID_UZYTKOWNIKA", id);
                    sl.Add("@TYP", (uprAkcja == 1 ? 0 : 1));
                    Helpers.ExecuteSql(this, sql, sl);
                }

                // The commit runs only for a transaction owned here, after every step has
                // succeeded.
                if (trans == null)
                    CommitTransaction();
                return id;
            }
            catch
            {
                if (trans == null)
                    RollbackTransaction();
                throw;
            }
            finally
            {
                if (trans == null)
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// Metoda aktualizuje dane sertyfikatów KSeF użytkownika
        /// </summary>
        public void UpdateUserCert(FbTransaction trans, int userId, 
            byte[] certData, byte[] certKey, string certPswd, 
            byte[] certOfflineData, byte[] certOfflineKey, string certOfflinePswd)
        {
            // This writes both certificate passwords, plus any supplied certificate and key blobs,
            // in one UPDATE OR INSERT. There is no catch; when trans is null, the finally commits
            // and closes.
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);

                FbTransactionOptions transOptions = new FbTransactionOptions();
                transOptions.TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait;
                BeginTransaction(transOptions);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }
            try
            {
                string certOnlineFields = "";
                string certOnlineParams = "";

                string certOfflineFields = "";
                string certOfflineParams = "";
                
                SortedList sl = new SortedList();
                // Each non-null blob adds its column and its value in the same order. A null blob
                // is left out, so an existing row keeps its stored value for that column.
                // Supplying a certificate also writes 0 into its ENC flag. For example, certData
                // and certKey alone give the columns ,CERTYFIKAT, ENC_ONL,KLUCZ with values
                // ,@CERTYFIKAT, 0,@KLUCZ.
                if(certData != null)
                {
                    certOnlineFields += ",CERTYFIKAT, ENC_ONL";
                    certOnlineParams += ",@CERTYFIKAT, 0";
                    sl.Add("@CERTYFIKAT", certData);
                }
                if(certKey != null)
                {
                    certOnlineFields += ",KLUCZ";
                    certOnlineParams += ",@KLUCZ";
                    sl.Add("@KLUCZ", certKey);
                }
                if(certOfflineData != null)
                {
                    certOfflineFields += ",CERTYFIKAT_OFFLINE, ENC_OFL";
                    certOfflineParams += ",@CERTYFIKAT_OFFLINE, 0";
                    sl.Add("@CERTYFIKAT_OFFLINE", certOfflineData);
                }
                if(certOfflineKey != null)
                {
                    certOfflineFields += ",KLUCZ_CERT_OFFLINE";
                    certOfflineParams += ",@KLUCZ_CERT_OFFLINE";
                    sl.Add("@KLUCZ_CERT_OFFLINE", certOfflineKey);
                }
                // MATCHING (ID_UZYTKOWNIKA) updates the row with that user id, or inserts one when
                // none exists. HASLO and HASLO_CERT_OFFLINE are always in the list, so a null
                // password argument overwrites the stored value with NULL.
                string sql = $@"UPDATE OR INSERT INTO EAC_KSEF_CERT (
                        ID_UZYTKOWNIKA,
                        HASLO,
                        HASLO_CERT_OFFLINE
                        {certOnlineFields}
                        {certOfflineFields}
                    ) VALUES (
                        @ID_UZYTKOWNIKA,
                        @HASLO,
                        @HASLO_CERT_OFFLINE
                        {certOnlineParams}
                        {certOfflineParams}
                    ) MATCHING (ID_UZYTKOWNIKA);";

                sl.Add("@ID_UZYTKOWNIKA", userId);
                sl.Add("@HASLO", certPswd);
                sl.Add("@HASLO_CERT_OFFLINE", certOfflinePswd);
                Helpers.ExecuteSql(this, sql, sl);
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
        /// Metoda aktualizuje dane sertyfikatów KSeF online użytkownika
        /// </summary>
        public void UpdateUserOnlineCert(FbTransaction trans, int userId, byte[] certData, byte[] certKey, string certPswd)
        {
            // This writes all online certificate columns at once. Null arguments store NULL, and
            // ENC_ONL is reset to 0. On an existing row, the offline columns are not touched.
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);

                FbTransactionOptions transOptions = new FbTransactionOptions();
                transOptions.TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait;
                BeginTransaction(transOptions);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }
            try
            {                
                SortedList sl = new SortedList();
                // This is the same MATCHING upsert as UpdateUserCert, but with a fixed column
                // list, so every online column is always written.
                string sql = $@"UPDATE OR INSERT INTO EAC_KSEF_CERT (
                        ID_UZYTKOWNIKA,
                        CERTYFIKAT,
                        KLUCZ,
                        HASLO,
                        ENC_ONL
                    ) VALUES (
                        @ID_UZYTKOWNIKA,
                        @CERTYFIKAT,
                        @KLUCZ,
                        @HASLO,
                        0
                    ) MATCHING (ID_UZYTKOWNIKA);";

                sl.Add("@ID_UZYTKOWNIKA", userId);
                sl.Add("@CERTYFIKAT", certData);
                sl.Add("@KLUCZ", certKey);
                sl.Add("@HASLO", certPswd);
                Helpers.ExecuteSql(this, sql, sl);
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
        /// Metoda usuwa dane sertyfikatów KSeF online użytkownika
        /// </summary>
        public void ClearUserOnlineCert(FbTransaction trans, int userId)
        {
            // This is a plain UPDATE that nulls the online certificate, key and password and
            // writes 0 to ENC_ONL. A user without a row is left as is, and no error is raised.
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);

                FbTransactionOptions transOptions = new FbTransactionOptions();
                transOptions.TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait;
                BeginTransaction(transOptions);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }
            try
            {                
                SortedList sl = new SortedList();
                string sql = $@"UPDATE EAC_KSEF_CERT SET                        
                        CERTYFIKAT = NULL,
                        KLUCZ = NULL,
                        HASLO = NULL,
                        ENC_ONL = 0
                    WHERE 
                        ID_UZYTKOWNIKA = @ID_UZYTKOWNIKA";

                sl.Add("@ID_UZYTKOWNIKA", userId);
                Helpers.ExecuteSql(this, sql, sl);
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
        /// Metoda usuwa dane sertyfikatów KSeF offline użytkownika
        /// </summary>
        public void ClearUserOfflineCert(FbTransaction trans, int userId)
        {
            // This is the offline counterpart of ClearUserOnlineCert. It nulls the three offline
            // columns and writes 0 to ENC_OFL, and the online columns are untouched. A missing row
            // means nothing is changed.
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);

                FbTransactionOptions transOptions = new FbTransactionOptions();
                transOptions.TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait;
                BeginTransaction(transOptions);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }
            try
            {       
                SortedList sl = new SortedList();
                string sql = $@"UPDATE EAC_KSEF_CERT SET                        
                        CERTYFIKAT_OFFLINE = NULL,
                        KLUCZ_CERT_OFFLINE = NULL,
                        HASLO_CERT_OFFLINE = NULL,
                        ENC_OFL = 0
                    WHERE 
                        ID_UZYTKOWNIKA = @ID_UZYTKOWNIKA";

                sl.Add("@ID_UZYTKOWNIKA", userId);
                Helpers.ExecuteSql(this, sql, sl);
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
        /// Metoda aktualizuje dane sertyfikatów KSeF offline użytkownika
        /// </summary>
        public void UpdateUserOfflineCert(FbTransaction trans, int userId, byte[] certData, byte[] certKey, string certPswd)
        {
            // This writes all offline certificate columns through the MATCHING upsert. Null
            // arguments store NULL, ENC_OFL is reset to 0, and the online columns of an existing
            // row stay unchanged.
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);

                FbTransactionOptions transOptions = new FbTransactionOptions();
                transOptions.TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait;
                BeginTransaction(transOptions);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }
            try
            {
                SortedList sl = new SortedList();
                string sql = $@"UPDATE OR INSERT INTO EAC_KSEF_CERT (
                        ID_UZYTKOWNIKA,
                        CERTYFIKAT_OFFLINE,
                        KLUCZ_CERT_OFFLINE,
                        HASLO_CERT_OFFLINE,
                        ENC_OFL
                    ) VALUES (
                        @ID_UZYTKOWNIKA,
                        @CERTYFIKAT_OFFLINE,
                        @KLUCZ_CERT_OFFLINE,
                        @HASLO_CERT_OFFLINE,
                        0
                    ) MATCHING (ID_UZYTKOWNIKA);";

                sl.Add("@ID_UZYTKOWNIKA", userId);
                sl.Add("@CERTYFIKAT_OFFLINE", certData);
                sl.Add("@KLUCZ_CERT_OFFLINE", certKey);
                sl.Add("@HASLO_CERT_OFFLINE", certPswd);
                Helpers.ExecuteSql(this, sql, sl);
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
        /// Metoda aktualizuje zaszyfrowane dane sertyfikatów KSeF użytkownika
        /// </summary>
        public void UpdateUserCertEncoded(FbTransaction trans, int userId, byte[] certData, byte[] certKey, string certPswd, bool isOnlineCert)
        {
            // This is a plain UPDATE, so the row must already exist, for example from
            // UpdateUserCert; otherwise nothing is written. It writes 1 into the chosen set's ENC
            // flag, the counterpart of the 0 the other certificate methods store.
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);

                FbTransactionOptions transOptions = new FbTransactionOptions();
                transOptions.TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait;
                BeginTransaction(transOptions);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }
            try
            {
                string sql = "";
                // Both statements use the same parameter names, so one parameter list serves
                // either branch; isOnlineCert only picks which columns receive the values.
                if (isOnlineCert)
                {
                    sql = 
                       @"UPDATE EAC_KSEF_CERT SET
                                CERTYFIKAT = @CERTYFIKAT,
                                KLUCZ = @KLUCZ,
                                HASLO = @HASLO,
                                ENC_ONL = 1
                            WHERE
                                ID_UZYTKOWNIKA = @ID_UZYTKOWNIKA                
                        ";
                }
                else
                {
                    sql = 
                       @"UPDATE EAC_KSEF_CERT SET
                                CERTYFIKAT_OFFLINE = @CERTYFIKAT,
                                KLUCZ_CERT_OFFLINE = @KLUCZ,
                                HASLO_CERT_OFFLINE = @HASLO,
                                ENC_OFL = 1
                            WHERE
                                ID_UZYTKOWNIKA = @ID_UZYTKOWNIKA                
                        ";
                }

                SortedList sl = new SortedList();
                sl.Add("@ID_UZYTKOWNIKA", userId);
                sl.Add("@CERTYFIKAT", certData);
                sl.Add("@KLUCZ", certKey);
                sl.Add("@HASLO", certPswd);
                Helpers.ExecuteSql(this, sql, sl);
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
        /// This replaces only the role's permission links and leaves the name untouched. The delete
        /// and the inserts share one transaction, so when it is owned here, a failure partway
        /// restores the old set through rollback. The return value is the id passed in.
        /// </summary>
        public int UpdateRole(FbTransaction trans, int id, DataTable dtPermissions)
        {
            if (trans == null)
            {
                Open("company|" + Connection.CompanyName);

                FbTransactionOptions transOptions = new FbTransactionOptions();
                transOptions.TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait;
                BeginTransaction(transOptions);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }
            try
            {
                // Every existing link of the role is removed first, so the final set is exactly
                // the nonzero rows of dtPermissions.
                string sql = string.Format(@"DELETE FROM EAC_UPR_ROLI WHERE ID_ROLI = {0}", id);
                Helpers.ExecuteSql(this, sql, null);
                foreach (DataRow dr in dtPermissions.Rows)
                {
                    int uprId = Convert.ToInt32(dr["ID"]);
                    // The rule is the same as in InsertRole: nonzero UPR_ROLI grants the
                    // permission, and 0 leaves it out.
                    int uprAkcja = Convert.ToInt32(dr["UPR_ROLI"]);

                    if (uprAkcja == 0) //Brak akcji - nie zmieniamy nic
                        continue;

                    sql = string.Format(
                    @"INSERT INTO EAC_UPR_ROLI (ID_UPR, ID_ROLI )
                        VALUES(@ID_UPR, @ID_ROLI)");
                    SortedList sl = new SortedList();
                    sl.Add("@ID_UPR", uprId);
                    sl.Add("@ID_ROLI", id);
                    Helpers.ExecuteSql(this, sql, sl);
                }

                if (trans == null)
                    CommitTransaction();
                return id;
            }
            catch
            {
                if (trans == null)
                    RollbackTransaction();
                throw;
            }
            finally
            {
                if (trans == null)
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// The UTF-8 bytes of input go through MD5, and the 16-byte digest is Base64-encoded into
        /// 24 characters ending in ==. HASLO holds exactly this text, and Login compares against
        /// it. Null input throws in GetBytes.
        /// </summary>
        public static string HashMd5(string input)
        {
            // Create MD5 hashing instance
            MD5 md5 = MD5.Create();

            // Convert the input to bytes
            UTF8Encoding objUtf8 = new UTF8Encoding();
            byte[] inputBytes = objUtf8.GetBytes(input);

            // Compute the hash of the input (output is in bytes)
            byte[] hasBytes = md5.ComputeHash(inputBytes);

            // Convert back to string
            return Convert.ToBase64String(hasBytes);
        }
    }
}
