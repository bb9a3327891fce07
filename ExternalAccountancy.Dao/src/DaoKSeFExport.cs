/*
 * Keeps the KSeF sending data around the host's sales documents. It covers a document list with a
 * derived status, sessions with invoice counts, and per-invoice records holding the sent XML,
 * KSeF's answer, the UPO and verification links. Every public method runs its SQL through Run,
 * which either joins the caller's transaction or opens, commits and closes its own. Query text is
 * assembled from fixed fragments, and user values are bound as named parameters via Prms and
 * Filter. A KSeF number stored for an invoice is copied to GM_KSEF, from which the document list
 * derives its accepted status.
 */
using ExternalAccountancy.Dao.Common;
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace ExternalAccountancy.Dao;

/// <summary>
/// Sending invoices to KSeF: the host's sales documents (GM_FS, GM_KS, GM_FZL) with their KSeF
/// status, the sending sessions (EAC_KSEF_SESJE) and their invoices (EAC_KSEF_SESJE_FAKT). A
/// document is in at most one session, under ID_FAKTURY = "&lt;TYP&gt;_&lt;ID_DOK&gt;", e.g. "FS_12".
/// STATUS_KSEF of an invoice: 1 waiting, 100-199 sent and being processed, 200 registered, above
/// 200 rejected.
/// </summary>
public class DaoKSeFExport : Connection
{
    /// <summary>
    /// One row per host sales document: TYP, ID_DOK, PODTYP, NUMER, DATA_WYSTAWIENIA, ID_MAGAZYNU,
    /// OPERATOR, NIP_PLATNIKA, NAZWA_SKROCONA_PLATNIKA, PLN_WARTOSC_NETTO/BRUTTO, KSEF_TRYB, NR_KSEF.
    /// </summary>
    private const string HostDocuments = @"
        SELECT CAST('FS' AS VARCHAR(3)) TYP, T.ID ID_DOK, CAST(T.TYP_DOK_MAGAZYNOWEGO AS VARCHAR(3)) PODTYP, T.NUMER, T.DATA_WYSTAWIENIA,
            T.ID_MAGAZYNU, T.OPERATOR, T.NIP_PLATNIKA, T.NAZWA_SKROCONA_PLATNIKA, T.PLN_WARTOSC_NETTO, T.PLN_WARTOSC_BRUTTO, T.KSEF_TRYB, K.NR_KSEF
        FROM GM_FS T LEFT JOIN GM_KSEF K ON K.ID_FS = T.ID
        UNION ALL
        SELECT 'KS', T.ID, CAST(CASE WHEN T.ID_FAKTURY IS NULL THEN 'ZBR' ELSE FS.TYP_DOK_MAGAZYNOWEGO END AS VARCHAR(3)), T.NUMER, T.DATA_WYSTAWIENIA,
            T.ID_MAGAZYNU, T.OPERATOR, T.NIP_PLATNIKA, T.NAZWA_SKROCONA_PLATNIKA, T.PLN_WARTOSC_NETTO, T.PLN_WARTOSC_BRUTTO, T.KSEF_TRYB, K.NR_KSEF
        FROM GM_KS T LEFT JOIN GM_FS FS ON FS.ID = T.ID_FAKTURY LEFT JOIN GM_KSEF K ON K.ID_KS = T.ID
        UNION ALL
        SELECT 'FZL', T.ID, CAST(CASE WHEN T.KOREKTA = 1 THEN 'KZL' ELSE 'FZL' END AS VARCHAR(3)), T.NUMER, T.DATA_WYSTAWIENIA,
            T.ID_MAGAZYNU, T.OPERATOR, T.NIP_PLATNIKA, T.NAZWA_SKROCONA_PLATNIKA, T.PLN_WARTOSC_NETTO_ZALICZKI, T.PLN_WARTOSC_BRUTTO_ZALICZKI, T.KSEF_TRYB, K.NR_KSEF
        FROM GM_FZL T LEFT JOIN GM_KSEF K ON K.ID_FZL = T.ID";

    /// <summary>
    /// Invoices that KSeF holds or is processing; they can't leave their session.
    /// </summary>
    private const string SentToKSeF = "(NR_KSEF IS NOT NULL OR STATUS_KSEF BETWEEN 100 AND 200)";

    /// <summary>
    /// Shared by GetSessions and GetSession so both show the same STATUS_NAZWA. A status outside 0,
    /// 100, 150, 170 and 200 is shown as an error carrying its code, e.g. 300 gives 'Błąd (300)'.
    /// </summary>
    private const string SessionColumns = @"S.ID, S.TYP_SESJI, S.NUMER_REF, S.STATUS, S.DATA_UTWORZENIA, S.UTWORZYL, S.KOMENTARZ,
        CASE S.STATUS WHEN 0 THEN 'Niewysłana' WHEN 100 THEN 'Wysłana' WHEN 150 THEN 'Przetwarzana' WHEN 170 THEN 'Zamknięta'
            WHEN 200 THEN 'Przetworzona' ELSE 'Błąd (' || S.STATUS || ')' END STATUS_NAZWA";

    /// <summary>
    /// Filter keys of the documents list, mapped to the columns of the list.
    /// </summary>
    private static readonly Dictionary<string, string> InvoiceFilters = new Dictionary<string, string>
    {
        { "K.NR_KSEF", "X.NR_KSEF" },
        { "[T].NUMER", "X.NUMER" },
        { "[T].NIP_PLATNIKA", "X.NIP_NABYWCY" },
        { "[T].NAZWA_SKROCONA_PLATNIKA", "X.SKROT_NABYWCY" }
    };

    /// <summary>
    /// Filter keys of the sessions list; INVOICE_DOC_NO compares whole numbers, the others search.
    /// </summary>
    private static readonly Dictionary<string, string> SessionFilters = new Dictionary<string, string>
    {
        { "INVOICE_KSEF_NO", "EXISTS (SELECT 1 FROM EAC_KSEF_SESJE_FAKT F2 WHERE F2.ID_SESJI = S.ID AND UPPER(F2.NR_KSEF) LIKE @KEYWORD)" },
        { "INVOICE_DOC_NO", "EXISTS (SELECT 1 FROM EAC_KSEF_SESJE_FAKT F2 JOIN (" + HostDocuments + ") D ON D.TYP = F2.TYP AND D.ID_DOK = F2.ID_DOK WHERE F2.ID_SESJI = S.ID AND UPPER(D.NUMER) = @KEYWORD)" },
        { "S.NUMER_REF", "UPPER(S.NUMER_REF) LIKE @KEYWORD" },
        { "S.KOMENTARZ", "UPPER(S.KOMENTARZ) LIKE @KEYWORD" }
    };

    /// <summary>
    /// Hashes the UTF-8 bytes of the text, so the same XML always gives the same value. The 32-byte
    /// SHA-256 digest comes back as a 44-character Base64 string.
    /// </summary>
    public static string ComputeSha256Hash(string xml)
    {
        using var sha = SHA256.Create();
        return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(xml)));
    }

    /// <summary>
    /// The host's sales documents with their KSeF status (STATUS_KOD, STATUS): 6 accepted (has a
    /// KSeF number), 1 in a session, else by KSEF_TRYB 110 offline in preparation, 111 offline to
    /// send, 100 online to send. docKind: 0 all, 1 FS, 2 KS, 3 FZL; storageId -1 and operatorId
    /// null mean all; selectToExport leaves out documents already in a session.
    /// </summary>
    public DataTable GetInvoices(FbTransaction? trans, string field, string keyword, string from, string to, List<int> statuses, string nip,
        int docKind, int storageId, string? operatorId, bool selectToExport)
    {
        // Uses a read-only transaction when it opens its own.
        return Run(trans, false, () =>
        {
            var prms = new SortedList();
            string where = "";
            string outerWhere = "";
            // docKind picks the type by index: 1 gives "FS" and 3 gives "FZL". A value of 0 or
            // less filters nothing, and a value above 3 throws IndexOutOfRangeException.
            if (docKind > 0)
                where += Filter(prms, " AND D.TYP = @TYP", "@TYP", new[] { "FS", "KS", "FZL" }[docKind - 1]);
            if (!string.IsNullOrEmpty(from))
                where += Filter(prms, " AND D.DATA_WYSTAWIENIA >= @FROM", "@FROM", from);
            if (!string.IsNullOrEmpty(to))
                where += Filter(prms, " AND D.DATA_WYSTAWIENIA <= @TO", "@TO", to);
            // Any storageId of 0 or below lists all storages, not only -1.
            if (storageId > 0)
                where += Filter(prms, " AND D.ID_MAGAZYNU = @MAGAZYN", "@MAGAZYN", storageId);
            if (operatorId != null)
                where += Filter(prms, " AND D.OPERATOR = @OPERATOR", "@OPERATOR", operatorId);
            // A document in any session has a row in EAC_KSEF_SESJE_FAKT, so the null join keeps
            // only documents never put in one.
            if (selectToExport)
                where += " AND SF.ID_FAKTURY IS NULL";
            // Keyword filters go to the outer query because they use NIP_NABYWCY and
            // SKROT_NABYWCY, aliases defined inside it. field must be a key of InvoiceFilters,
            // e.g. "[T].NUMER" with "fs/1" gives UPPER(X.NUMER) LIKE '%FS/1%'. Only the mapped
            // fragment enters the SQL text.
            if (!string.IsNullOrEmpty(keyword))
                outerWhere += Filter(prms, $" AND UPPER({InvoiceFilters[field]}) LIKE @KEYWORD", "@KEYWORD", "%" + keyword.ToUpper() + "%");
            // Each status gets its own parameter: [6, 1] gives X.STATUS_KOD IN (@S0,@S1) with @S0
            // = 6 and @S1 = 1. STATUS_KOD exists only after the inner select, which is why this
            // filter is outer.
            if (statuses != null && statuses.Count > 0)
            {
                outerWhere += string.Format(" AND X.STATUS_KOD IN ({0})", string.Join(",", statuses.Select((s, i) => "@S" + i)));
                for (int i = 0; i < statuses.Count; i++)
                    prms.Add("@S" + i, statuses[i]);
            }

            // The CASE order sets priority. A KSeF number gives 6 even when the document sits in a
            // session. Session membership gives 1 before the offline mode is considered. Any
            // KSEF_TRYB other than 1 or 2 counts as online, 100.
            string sql = @"SELECT X.*,
                    CASE X.STATUS_KOD WHEN 6 THEN 'Zaakceptowana' WHEN 1 THEN 'Przetwarzana' WHEN 110 THEN 'Offline - w przygotowaniu'
                        WHEN 111 THEN 'Offline - do wysłania' ELSE 'Online - do wysłania' END STATUS
                FROM (SELECT D.TYP || '_' || D.ID_DOK ID_FAKTURY, D.TYP, D.ID_DOK, D.PODTYP, D.NUMER, D.DATA_WYSTAWIENIA, M.NAZWA MAGAZYN,
                        D.OPERATOR, D.NIP_PLATNIKA NIP_NABYWCY, D.NAZWA_SKROCONA_PLATNIKA SKROT_NABYWCY, D.PLN_WARTOSC_NETTO, D.PLN_WARTOSC_BRUTTO,
                        CASE WHEN D.KSEF_TRYB IN (1, 2) THEN 'Offline' ELSE 'Online' END TRYB_KSEF,
                        D.NR_KSEF, SF.DATA_KSEF DATA_REJESTRACJI, SF.UZYTKOWNIK WYSLAL, SF.BLAD,
                        CASE WHEN D.NR_KSEF IS NOT NULL THEN 6 WHEN SF.ID_FAKTURY IS NOT NULL THEN 1
                            WHEN D.KSEF_TRYB = 1 THEN 110 WHEN D.KSEF_TRYB = 2 THEN 111 ELSE 100 END STATUS_KOD
                    FROM (" + HostDocuments + @") D
                        LEFT JOIN EAC_KSEF_SESJE_FAKT SF ON SF.TYP = D.TYP AND SF.ID_DOK = D.ID_DOK
                        LEFT JOIN GM_MAGAZYNY M ON M.ID = D.ID_MAGAZYNU
                    WHERE 1=1" + where + @") X
                WHERE 1=1" + outerWhere + @"
                ORDER BY X.DATA_WYSTAWIENIA, X.NUMER";
            return Helpers.ExecuteSqlDT(this, sql, prms);
        });
    }

    /// <summary>
    /// Sessions with their invoice counts and PROCENT_REALIZACJI, the share registered (0 to 1, shown
    /// as a percentage); hideRealized leaves out sessions whose every invoice has a KSeF number.
    /// </summary>
    public DataTable GetSessions(FbTransaction? trans, string field, string keyword, string from, string to, bool hideRealized)
    {
        // Uses a read-only transaction when it opens its own.
        return Run(trans, false, () =>
        {
            var prms = new SortedList();
            string where = "";
            // INVOICE_DOC_NO is matched against the whole upper-cased number, so "fs/1" finds FS/1
            // but not FS/10. The other fields get percent wildcards on both sides of the keyword.
            if (!string.IsNullOrEmpty(keyword))
                where += Filter(prms, " AND " + SessionFilters[field], "@KEYWORD", field == "INVOICE_DOC_NO" ? keyword.ToUpper() : "%" + keyword.ToUpper() + "%");
            // The creation timestamp is cast to a date, so a to date includes sessions created at
            // any time that day.
            if (!string.IsNullOrEmpty(from))
                where += Filter(prms, " AND CAST(S.DATA_UTWORZENIA AS DATE) >= @FROM", "@FROM", from);
            if (!string.IsNullOrEmpty(to))
                where += Filter(prms, " AND CAST(S.DATA_UTWORZENIA AS DATE) <= @TO", "@TO", to);

            // COUNT of a column skips NULLs, so a session with no invoices counts 0 despite its
            // single LEFT JOIN row. The ID_FAKTURY test stops that row counting as one unsent
            // invoice through COALESCE. The cast avoids integer division: 3 registered of 4 gives
            // 0.75, not 0, and zero invoices gives 0. hideRealized still keeps empty and partly
            // registered sessions.
            string sql = "SELECT " + SessionColumns + @",
                    COUNT(F.ID_FAKTURY) ILOSC_WSZYSTKICH,
                    COUNT(F.NR_KSEF) ILOSC_ZAREJESTROWANYCH,
                    SUM(CASE WHEN F.ID_FAKTURY IS NOT NULL AND COALESCE(F.STATUS_KSEF, 1) = 1 THEN 1 ELSE 0 END) ILOSC_NIEWYSLANYCH,
                    SUM(CASE WHEN F.NR_KSEF IS NULL AND F.STATUS_KSEF BETWEEN 100 AND 199 THEN 1 ELSE 0 END) ILOSC_PRZETWARZANYCH,
                    SUM(CASE WHEN F.BLAD IS NOT NULL OR F.STATUS_KSEF > 200 THEN 1 ELSE 0 END) ILOSC_BLEDNYCH,
                    CASE WHEN COUNT(F.ID_FAKTURY) = 0 THEN 0 ELSE CAST(COUNT(F.NR_KSEF) AS DOUBLE PRECISION) / COUNT(F.ID_FAKTURY) END PROCENT_REALIZACJI
                FROM EAC_KSEF_SESJE S LEFT JOIN EAC_KSEF_SESJE_FAKT F ON F.ID_SESJI = S.ID
                WHERE 1=1" + where + @"
                GROUP BY S.ID, S.TYP_SESJI, S.NUMER_REF, S.STATUS, S.DATA_UTWORZENIA, S.UTWORZYL, S.KOMENTARZ" +
                (hideRealized ? " HAVING NOT (COUNT(F.ID_FAKTURY) > 0 AND COUNT(F.NR_KSEF) = COUNT(F.ID_FAKTURY))" : "") + @"
                ORDER BY S.DATA_UTWORZENIA DESC";
            return Helpers.ExecuteSqlDT(this, sql, prms);
        });
    }

    public DataRow GetSession(FbTransaction? trans, int sessionId)
    {
        // Same status columns as the list, without the invoice counts.
        return Run(trans, false, () => Helpers.ExecuteSqlDr(this, "SELECT " + SessionColumns + " FROM EAC_KSEF_SESJE S WHERE S.ID = @ID", Prms("@ID", sessionId)));
    }

    public int InsertSession(FbTransaction? transaction, int sessionType, string sessionRef, int status, DateTime time, string user)
    {
        return Run(transaction, true, () =>
        {
            // The id is drawn from the generator first, so the insert can use it and the method
            // can return it without reading the row back. A generator value is used up even if the
            // insert is rolled back.
            int id = Convert.ToInt32(Helpers.ExecuteSqlDT(this, "SELECT GEN_ID(EAC_KSEF_SESJE_ID_GEN, 1) FROM rdb$database").Rows[0][0]);
            Helpers.ExecuteSql(this, @"INSERT INTO EAC_KSEF_SESJE (ID, TYP_SESJI, NUMER_REF, STATUS, DATA_UTWORZENIA, UTWORZYL)
                VALUES (@ID, @TYP_SESJI, @NUMER_REF, @STATUS, @DATA_UTWORZENIA, @UTWORZYL)",
                Prms("@ID", id, "@TYP_SESJI", sessionType, "@NUMER_REF", sessionRef, "@STATUS", status, "@DATA_UTWORZENIA", time, "@UTWORZYL", user));
            return id;
        });
    }

    /// <summary>
    /// A new session (status 0) becomes a sent one (100) once KSeF has given its reference.
    /// </summary>
    public void UpdateSessionReference(FbTransaction? transaction, int sessionId, string sessionRef)
    {
        // Setting the reference again keeps a status already beyond 0, e.g. 150 stays 150 while 0
        // becomes 100.
        Run(transaction, () => Helpers.ExecuteSql(this,
            "UPDATE EAC_KSEF_SESJE SET NUMER_REF = @NUMER_REF, STATUS = CASE WHEN STATUS = 0 THEN 100 ELSE STATUS END WHERE ID = @ID",
            Prms("@ID", sessionId, "@NUMER_REF", sessionRef)));
    }

    /// <summary>
    /// The session's status as KSeF reports it (see EAC_KSEF_SESJE.STATUS).
    /// </summary>
    public void UpdateSessionStatus(FbTransaction? trans, int sessionId, int status)
    {
        Run(trans, () => Helpers.ExecuteSql(this, "UPDATE EAC_KSEF_SESJE SET STATUS = @STATUS WHERE ID = @ID", Prms("@ID", sessionId, "@STATUS", status)));
    }

    public void UpdateSessionComment(FbTransaction? trans, int sessionId, string comment)
    {
        Run(trans, () => Helpers.ExecuteSql(this, "UPDATE EAC_KSEF_SESJE SET KOMENTARZ = @KOMENTARZ WHERE ID = @ID", Prms("@ID", sessionId, "@KOMENTARZ", comment)));
    }

    /// <summary>
    /// Refused while the session holds an invoice sent to KSeF (see SentToKSeF).
    /// </summary>
    public void DeleteSession(FbTransaction? trans, int sessionId)
    {
        Run(trans, () =>
        {
            SortedList prms = Prms("@ID", sessionId);
            // The check and both deletes share one transaction, so a refusal leaves the session
            // and its invoices untouched.
            if (Helpers.ExecuteSqlDr(this, "SELECT FIRST 1 1 FROM EAC_KSEF_SESJE_FAKT WHERE ID_SESJI = @ID AND " + SentToKSeF, prms) != null)
                throw new Exception("Nie można usunąć sesji, która zawiera faktury wysłane do KSeF.");
            // Invoice rows are removed first and then the session row, so no invoice is left
            // pointing at a removed session.
            Helpers.ExecuteSql(this, "DELETE FROM EAC_KSEF_SESJE_FAKT WHERE ID_SESJI = @ID", prms);
            Helpers.ExecuteSql(this, "DELETE FROM EAC_KSEF_SESJE WHERE ID = @ID", prms);
        });
    }

    /// <summary>
    /// Stores new invoices in a session: the dictionary is keyed by ID_FAKTURY.
    /// </summary>
    public void StoreSessionInvoices(int sessionId, Dictionary<string, (int statusCode, string xml, DateTime invoiceDate, string sha, string? onlineInvoiceLink, string? onlineInvoiceQr)> invoices,
        string user, DateTime time)
    {
        // Run with null always opens its own write transaction. All the invoices are stored
        // together, or none is if one insert fails.
        Run(null, () =>
        {
            foreach (var inv in invoices)
            {
                // The key is split on '_': "FS_12" gives TYP "FS" and ID_DOK 12. A key without a
                // numeric second part makes int.Parse throw, which rolls back the whole batch.
                string[] key = inv.Key.Split('_');
                // STATUS and STATUS_KSEF both start at the given code. The XML is stored as its
                // UTF-8 bytes, which GetSessionInvoiceXml returns as stored.
                Helpers.ExecuteSql(this, @"INSERT INTO EAC_KSEF_SESJE_FAKT (ID_FAKTURY, ID_SESJI, TYP, ID_DOK, STATUS, STATUS_KSEF, XML,
                        LINK_DO_DOKUMENTU, WERYFIKACJA_WYSTAWCY, UZYTKOWNIK, DATA_ZMIANY)
                    VALUES (@ID, @ID_SESJI, @TYP, @ID_DOK, @STATUS, @STATUS, @XML, @LINK, @WERYFIKACJA, @UZYTKOWNIK, @DATA)",
                    Prms("@ID", inv.Key, "@ID_SESJI", sessionId, "@TYP", key[0], "@ID_DOK", int.Parse(key[1]), "@STATUS", inv.Value.statusCode,
                        "@XML", Encoding.UTF8.GetBytes(inv.Value.xml), "@LINK", inv.Value.onlineInvoiceLink, "@WERYFIKACJA", inv.Value.onlineInvoiceQr,
                        "@UZYTKOWNIK", user, "@DATA", time));
            }
        });
    }

    /// <summary>
    /// Sets the status of invoices already in the session, keyed by ID_FAKTURY.
    /// </summary>
    public void StoreSessionInvoices(int sessionId, Dictionary<string, int> statuses, string user, DateTime time)
    {
        // Also runs in its own write transaction, so either all statuses change or none does.
        Run(null, () =>
        {
            foreach (var inv in statuses)
            {
                // Matching on both the id and the session leaves an invoice listed under another
                // session unchanged.
                Helpers.ExecuteSql(this, @"UPDATE EAC_KSEF_SESJE_FAKT SET STATUS = @STATUS, STATUS_KSEF = @STATUS, UZYTKOWNIK = @UZYTKOWNIK, DATA_ZMIANY = @DATA
                    WHERE ID_FAKTURY = @ID AND ID_SESJI = @ID_SESJI",
                    Prms("@ID", inv.Key, "@ID_SESJI", sessionId, "@STATUS", inv.Value, "@UZYTKOWNIK", user, "@DATA", time));
            }
        });
    }

    public DataTable GetSessionInvoices(FbTransaction? trans, int sessionId)
    {
        // Host documents are left-joined, so a session invoice is still listed when its document
        // can't be found, with empty number, date and storage. A stored OPIS_STATUSU wins over the
        // description derived from STATUS_KSEF.
        return Run(trans, false, () => Helpers.ExecuteSqlDT(this, @"SELECT F.ID_FAKTURY, F.TYP, F.ID_DOK, D.NUMER, D.DATA_WYSTAWIENIA, M.NAZWA MAGAZYN,
                F.NR_KSEF, F.NR_KSEF NUMER_KSEF, S.NUMER_REF, F.STATUS, F.STATUS_KSEF,
                COALESCE(F.OPIS_STATUSU, CASE WHEN COALESCE(F.STATUS_KSEF, 1) = 1 THEN 'Oczekuje na wysłanie' WHEN F.STATUS_KSEF < 200 THEN 'Przetwarzana'
                    WHEN F.STATUS_KSEF = 200 THEN 'Zarejestrowana' ELSE 'Odrzucona' END) STATUS_KSEF_OPIS,
                CASE WHEN F.XML IS NULL THEN 'NIE' ELSE 'TAK' END JEST_XML,
                CASE WHEN F.UPO IS NULL THEN 'NIE' ELSE 'TAK' END JEST_UPO,
                CASE WHEN F.BLAD IS NOT NULL OR F.STATUS_KSEF > 200 THEN 'TAK' ELSE 'NIE' END JEST_BLAD,
                CASE WHEN COALESCE(F.LINK_DO_DOKUMENTU, '') = '' THEN 'NIE' ELSE 'TAK' END JEST_QR_FAKTURY,
                CASE WHEN COALESCE(F.WERYFIKACJA_WYSTAWCY, '') = '' THEN 'NIE' ELSE 'TAK' END JEST_QR_WYSTAWCY
            FROM EAC_KSEF_SESJE_FAKT F
                JOIN EAC_KSEF_SESJE S ON S.ID = F.ID_SESJI
                LEFT JOIN (" + HostDocuments + @") D ON D.TYP = F.TYP AND D.ID_DOK = F.ID_DOK
                LEFT JOIN GM_MAGAZYNY M ON M.ID = D.ID_MAGAZYNU
            WHERE F.ID_SESJI = @ID
            ORDER BY D.DATA_WYSTAWIENIA, D.NUMER", Prms("@ID", sessionId)));
    }

    public DataRow GetSessionInvoice(FbTransaction? trans, string id)
    {
        return Run(trans, false, () => Helpers.ExecuteSqlDr(this,
            "SELECT ID_FAKTURY, ID_SESJI, TYP, ID_DOK, STATUS, STATUS_KSEF, NR_KSEF FROM EAC_KSEF_SESJE_FAKT WHERE ID_FAKTURY = @ID", Prms("@ID", id)));
    }

    public byte[]? GetSessionInvoiceXml(FbTransaction? trans, string id)
    {
        return Run(trans, false, () =>
        {
            // Rows without XML are filtered out, so the method returns null instead of casting a
            // database null.
            DataRow row = Helpers.ExecuteSqlDr(this, "SELECT XML FROM EAC_KSEF_SESJE_FAKT WHERE ID_FAKTURY = @ID AND XML IS NOT NULL", Prms("@ID", id));
            return row == null ? null : (byte[])row["XML"];
        });
    }

    /// <summary>
    /// The UPO in DANE, or null when there is none.
    /// </summary>
    public DataRow GetSessionInvoiceUpo(FbTransaction? trans, string id)
    {
        return Run(trans, false, () => Helpers.ExecuteSqlDr(this, "SELECT UPO DANE FROM EAC_KSEF_SESJE_FAKT WHERE ID_FAKTURY = @ID AND UPO IS NOT NULL", Prms("@ID", id)));
    }

    public string GetSessionInvoiceError(FbTransaction? trans, string id)
    {
        // BLAD wins over OPIS_STATUSU. No row, or both values null, gives an empty string, because
        // Convert.ToString turns null and DBNull into one.
        return Run(trans, false, () =>
            Convert.ToString(Helpers.ExecuteSqlDr(this, "SELECT COALESCE(BLAD, OPIS_STATUSU) BLAD FROM EAC_KSEF_SESJE_FAKT WHERE ID_FAKTURY = @ID", Prms("@ID", id))?["BLAD"]));
    }

    public DataRow GetSessionInvoiceLinks(FbTransaction? trans, string id)
    {
        return Run(trans, false, () => Helpers.ExecuteSqlDr(this, "SELECT LINK_DO_DOKUMENTU, WERYFIKACJA_WYSTAWCY FROM EAC_KSEF_SESJE_FAKT WHERE ID_FAKTURY = @ID", Prms("@ID", id)));
    }

    /// <summary>
    /// Refused for an invoice sent to KSeF (see SentToKSeF).
    /// </summary>
    public void DeleteSessionInvoice(FbTransaction? trans, string id)
    {
        Run(trans, () =>
        {
            SortedList prms = Prms("@ID", id);
            // SentToKSeF covers registered invoices (200) and any invoice with a KSeF number. A
            // rejected invoice without a number can still be removed.
            if (Helpers.ExecuteSqlDr(this, "SELECT 1 FROM EAC_KSEF_SESJE_FAKT WHERE ID_FAKTURY = @ID AND " + SentToKSeF, prms) != null)
                throw new Exception("Nie można usunąć faktury wysłanej do KSeF.");
            Helpers.ExecuteSql(this, "DELETE FROM EAC_KSEF_SESJE_FAKT WHERE ID_FAKTURY = @ID", prms);
        });
    }

    /// <summary>
    /// Stores KSeF's answer for an invoice; a KSeF number is also written to the host's GM_KSEF
    /// record of the document (type FS, KS or FZL), where corrections look it up.
    /// </summary>
    public void UpdateSessionInvoice(FbTransaction? trans, string id, string type, int docId, string? ksefNo, DateTime? ksefDate, string? correctionKsefNo,
        byte[]? upo, string? statusDescription, int status, int statusKsef, string? error)
    {
        Run(trans, () =>
        {
            // Every column is overwritten, so null arguments clear earlier values such as an error
            // or a UPO.
            Helpers.ExecuteSql(this, @"UPDATE EAC_KSEF_SESJE_FAKT SET NR_KSEF = @NR_KSEF, DATA_KSEF = @DATA_KSEF, NR_KSEF_KOR = @NR_KSEF_KOR, UPO = @UPO,
                    OPIS_STATUSU = @OPIS, STATUS = @STATUS, STATUS_KSEF = @STATUS_KSEF, BLAD = @BLAD
                WHERE ID_FAKTURY = @ID",
                Prms("@ID", id, "@NR_KSEF", ksefNo, "@DATA_KSEF", ksefDate, "@NR_KSEF_KOR", correctionKsefNo, "@UPO", upo, "@OPIS", statusDescription,
                    "@STATUS", status, "@STATUS_KSEF", statusKsef, "@BLAD", error));
            // Only a non-empty KSeF number reaches GM_KSEF, so a rejection leaves the host record
            // as it was.
            if (!string.IsNullOrEmpty(ksefNo))
            {
                // Only the column for the document's type gets docId, e.g. type "KS" with id 5
                // gives (null, 5, null, number). Matching on all three columns finds that
                // document's existing row and replaces its number rather than adding a second row.
                Helpers.ExecuteSql(this, "UPDATE OR INSERT INTO GM_KSEF (ID_FS, ID_KS, ID_FZL, NR_KSEF) VALUES (@ID_FS, @ID_KS, @ID_FZL, @NR_KSEF) MATCHING (ID_FS, ID_KS, ID_FZL)",
                    Prms("@ID_FS", type == "FS" ? docId : null, "@ID_KS", type == "KS" ? docId : null, "@ID_FZL", type == "FZL" ? docId : null, "@NR_KSEF", ksefNo));
            }
        });
    }

    public void UpdateSessionInvoiceXml(FbTransaction? trans, string id, byte[] xml, string verificationUrl, string certVerificationUrl)
    {
        // Replaces the XML and both links in one statement and keeps the invoice's status and KSeF
        // answer as they are.
        Run(trans, () => Helpers.ExecuteSql(this,
            "UPDATE EAC_KSEF_SESJE_FAKT SET XML = @XML, LINK_DO_DOKUMENTU = @LINK, WERYFIKACJA_WYSTAWCY = @WERYFIKACJA WHERE ID_FAKTURY = @ID",
            Prms("@ID", id, "@XML", xml, "@LINK", verificationUrl, "@WERYFIKACJA", certVerificationUrl)));
    }

    private static SortedList Prms(params object?[] namesAndValues)
    {
        var prms = new SortedList();
        for (int i = 0; i < namesAndValues.Length; i += 2)
            prms.Add(namesAndValues[i], namesAndValues[i + 1]);
        return prms;
    }

    /// <summary>
    /// Binds the value and returns the condition, so a filter is appended and bound in one
    /// expression. Each name can be added only once per list.
    /// </summary>
    private static string Filter(SortedList prms, string condition, string name, object value)
    {
        prms.Add(name, value);
        return condition;
    }

    private void Run(FbTransaction? trans, Action body)
    {
        // Statements without a result always get a write transaction when run alone. The 0 only
        // fits the Func signature and is discarded.
        Run(trans, true, () => { body(); return 0; });
    }

    /// <summary>
    /// Runs body in trans, or, when it is null, in an own transaction on the company database
    /// (read-only unless write), committed and closed afterwards.
    /// </summary>
    private T Run<T>(FbTransaction? trans, bool write, Func<T> body)
    {
        // Uses this instance's connection fields, so one instance must not run two calls at the
        // same time.
        if (trans == null)
        {
            Open("company|" + Connection.CompanyName);
            // NoWait makes a write that meets a lock conflict fail at once instead of waiting.
            this.BeginTransaction(new FbTransactionOptions { TransactionBehavior = write ? FbTransactionBehavior.Write | FbTransactionBehavior.NoWait : FbTransactionBehavior.Read });
        }
        else
        {
            // A caller's transaction is borrowed: its connection and transaction become this
            // instance's, and the caller remains responsible for committing, rolling back and
            // closing them.
            this.SqlConn = trans.Connection;
            this.SqlTran = trans;
        }
        try
        {
            T result = body();
            // Commits only a transaction it opened, so a caller's transaction stays open for
            // further calls.
            if (trans == null)
                this.CommitTransaction();
            return result;
        }
        catch
        {
            // Rolls back its own transaction and rethrows the original exception. A borrowed
            // transaction is left for its owner to roll back.
            if (trans == null)
                this.RollbackTransaction();
            throw;
        }
        finally
        {
            // Closes only a connection opened here, after the commit or rollback.
            if (trans == null)
                this.Close();
        }
    }
}
