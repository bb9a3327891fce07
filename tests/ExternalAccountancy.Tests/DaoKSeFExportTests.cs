/*
 * Tests the KSeF export data access against the test company's database, where the DAO calls
 * commit their own work, so set-up and clean-up go through DaoTestDb.Commit instead of a
 * rolled-back transaction. The constructor commits two sales invoices. Each test opens a session
 * with InsertSession, fills it through StoreBoth, moves the invoices' statuses on and checks the
 * lists the DAO returns. The session id is shared with Dispose, which deletes the session's
 * invoice rows, the session, the KSeF records and the invoices, each referring row before the row
 * it refers to.
 */
using ExternalAccountancy.Dao;
using ExternalAccountancy.Dao.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xunit;

namespace ExternalAccountancy.Tests;

/// <summary>
/// Each test adds two host sales invoices of its own (GM_FS, ids doc and doc + 1, numbers
/// "FS/T/doc/A" and "/B") and removes them, their session and their KSeF record afterwards.
/// </summary>
public class DaoKSeFExportTests : IDisposable
{
    /// <summary>
    /// The upper bound is exclusive, so doc is at most 1999999999 and doc + 1 still fits in an int;
    /// xUnit builds a fresh instance per test, so each test gets its own pair.
    /// </summary>
    private readonly int doc = new Random().Next(1000000, 2000000000);
    private readonly DaoKSeFExport dao = new DaoKSeFExport();
    /// <summary>
    /// Stays -1 when a test creates no session, and Dispose then deletes by that id.
    /// </summary>
    private int session = -1;

    public DaoKSeFExportTests()
    {
        Connection.CompanyName = "DEMO";
        Config.User = "EAC";
        Config.Password = "eac";
        // P3 binds KSEF_TRYB: 0 for the first invoice, 2 for the second.
        const string insert = "INSERT INTO GM_FS (ID, NUMER, DATA_WYSTAWIENIA, ID_MAGAZYNU, NIP_PLATNIKA, KSEF_TRYB) VALUES (@P0, @P1, @P2, 1, '1111111111', @P3)";
        DaoTestDb.Commit(insert, doc, $"FS/T/{doc}/A", new DateTime(2026, 3, 2), 0);
        DaoTestDb.Commit(insert, doc + 1, $"FS/T/{doc}/B", new DateTime(2026, 3, 3), 2);
    }

    public void Dispose()
    {
        DaoTestDb.Commit("DELETE FROM EAC_KSEF_SESJE_FAKT WHERE ID_SESJI = @P0", session);
        DaoTestDb.Commit("DELETE FROM EAC_KSEF_SESJE WHERE ID = @P0", session);
        DaoTestDb.Commit("DELETE FROM GM_KSEF WHERE ID_FS IN (@P0, @P1)", doc, doc + 1);
        DaoTestDb.Commit("DELETE FROM GM_FS WHERE ID IN (@P0, @P1)", doc, doc + 1);
    }

    /// <summary>The sessions list counts a session's invoices registered and rejected by KSeF.</summary>
    [Fact]
    public void SessionsListCountsRegisteredAndRejectedInvoices()
    {
        session = dao.InsertSession(transaction: null, sessionType: 2, sessionRef: "", status: 100, time: DateTime.Now, user: "test");
        StoreBoth(100);
        // Both status columns take P1, and rows are found by the invoice key in the FS_<id> form
        // that StoreBoth used.
        const string answer = "UPDATE EAC_KSEF_SESJE_FAKT SET STATUS = @P1, STATUS_KSEF = @P1, NR_KSEF = @P2 WHERE ID_FAKTURY = @P0";
        DaoTestDb.Commit(answer, $"FS_{doc}", 200, "1111111111-20260302-ABCDEF012345-01");
        DaoTestDb.Commit(answer, $"FS_{doc + 1}", 450, null);

        // Filtering by the second invoice's number still yields the whole session, counted over
        // both of its invoices.
        DataRow row = dao.GetSessions(null, "INVOICE_DOC_NO", $"FS/T/{doc}/B", "", "", false).Rows.Cast<DataRow>().Single();
        // Worked example: 2 invoices, 1 at 200 with a KSeF number and 1 at 450, so completion is 1
        // / 2 = 0.5. Convert.ToDecimal makes the database's number types compare equal to the
        // decimal literals.
        Assert.Equal(new object[] { 2m, 1m, 1m, 0.5m }, new[] { "ILOSC_WSZYSTKICH", "ILOSC_ZAREJESTROWANYCH", "ILOSC_BLEDNYCH", "PROCENT_REALIZACJI" }.Select(c => (object)Convert.ToDecimal(row[c])));
    }

    [Fact]
    public void InvoicesListFiltersByKSeFStatus()
    {
        // The lowercase prefix matches the uppercase numbers, so the filter ignores case; rows
        // come back as their FS_<id> keys.
        Func<int[], bool, string[]> list = (statuses, toExport) => dao.GetInvoices(null, "[T].NUMER", $"fs/t/{doc}/", "2026-03-01", "2026-03-31",
            statuses.ToList(), "", 1, 1, null, toExport).Rows.Cast<DataRow>().Select(r => Convert.ToString(r["ID_FAKTURY"])).ToArray();

        Assert.Equal(new[] { $"FS_{doc}" }, list(new[] { 100 }, false));
        Assert.Equal(new[] { $"FS_{doc}", $"FS_{doc + 1}" }, list(new[] { 110, 111, 100 }, true));

        session = dao.InsertSession(null, 2, "", 0, DateTime.Now, "test");
        StoreBoth(1);
        dao.UpdateSessionInvoice(null, $"FS_{doc}", "FS", doc, "1111111111-20260302-ABCDEF012345-02", DateTime.Now, "", null, null, 200, 200, null);

        // Once stored in a session, neither invoice is offered for export again.
        Assert.Empty(list(new[] { 110, 111, 100 }, true));
        Assert.Equal(new[] { $"FS_{doc + 1}" }, list(new[] { 1 }, false));
        Assert.Equal(new[] { $"FS_{doc}" }, list(new[] { 6 }, false));
    }

    [Fact]
    public void InvoicesSentToKSeFCannotLeaveTheirSession()
    {
        session = dao.InsertSession(null, 2, "", 100, DateTime.Now, "test");
        StoreBoth(100);

        Assert.Throws<Exception>(() => dao.DeleteSessionInvoice(null, $"FS_{doc}"));
        Assert.Throws<Exception>(() => dao.DeleteSession(null, session));
        Assert.Equal(2, dao.GetSessionInvoices(null, session).Rows.Count);
    }

    private void StoreBoth(int status)
    {
        var invoices = new Dictionary<string, (int statusCode, string xml, DateTime invoiceDate, string sha, string? onlineInvoiceLink, string? onlineInvoiceQr)>
        {
            { $"FS_{doc}", (status, "<Faktura>A</Faktura>", new DateTime(2026, 3, 2), "", "https://qr/invoice/A", null) },
            { $"FS_{doc + 1}", (status, "<Faktura>B</Faktura>", new DateTime(2026, 3, 3), "", "https://qr/invoice/B", null) }
        };
        dao.StoreSessionInvoices(session, invoices, "test", DateTime.Now);
    }
}
