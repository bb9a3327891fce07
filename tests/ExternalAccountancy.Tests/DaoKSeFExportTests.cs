using ExternalAccountancy.Dao;
using ExternalAccountancy.Dao.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Xunit;

namespace ExternalAccountancy.Tests;

/// <summary>
/// Each test adds two host sales invoices of its own (GM_FS, ids doc and doc + 1, numbers
/// "FS/T/doc/A" and "/B") and removes them, their session and their KSeF record afterwards.
/// </summary>
public class DaoKSeFExportTests : IDisposable
{
    private readonly int doc = new Random().Next(1000000, 2000000000);
    private readonly DaoKSeFExport dao = new DaoKSeFExport();
    private int session = -1;

    public DaoKSeFExportTests()
    {
        Connection.CompanyName = "DEMO";
        Config.User = "EAC";
        Config.Password = "eac";
        Sql($@"INSERT INTO GM_FS (ID, NUMER, DATA_WYSTAWIENIA, ID_MAGAZYNU, NIP_PLATNIKA, KSEF_TRYB) VALUES ({doc}, 'FS/T/{doc}/A', '2026-03-02', 1, '1111111111', 0)");
        Sql($@"INSERT INTO GM_FS (ID, NUMER, DATA_WYSTAWIENIA, ID_MAGAZYNU, NIP_PLATNIKA, KSEF_TRYB) VALUES ({doc + 1}, 'FS/T/{doc}/B', '2026-03-03', 1, '1111111111', 2)");
    }

    public void Dispose()
    {
        Sql($"DELETE FROM EAC_KSEF_SESJE_FAKT WHERE ID_SESJI = {session}");
        Sql($"DELETE FROM EAC_KSEF_SESJE WHERE ID = {session}");
        Sql($"DELETE FROM GM_KSEF WHERE ID_FS IN ({doc}, {doc + 1})");
        Sql($"DELETE FROM GM_FS WHERE ID IN ({doc}, {doc + 1})");
    }

    [Fact]
    public void SessionKeepsItsInvoicesAndKSeFAnswers()
    {
        session = dao.InsertSession(transaction: null, sessionType: 2, sessionRef: "", status: 0, time: DateTime.Now, user: "test");
        StoreBoth(1);
        DataTable invoices = dao.GetSessionInvoices(null, session);
        Assert.Equal(new[] { $"FS/T/{doc}/A", $"FS/T/{doc}/B" }, invoices.Rows.Cast<DataRow>().Select(r => Convert.ToString(r["NUMER"])));
        Assert.Equal("TAK", invoices.Rows[0]["JEST_QR_FAKTURY"]);
        Assert.Equal("<Faktura>A</Faktura>", Encoding.UTF8.GetString(dao.GetSessionInvoiceXml(null, $"FS_{doc}")));

        // Sending: the statuses and the reference, as KSeFExportInvoicesAltForm stores them.
        dao.StoreSessionInvoices(session, new Dictionary<string, int> { { $"FS_{doc}", 100 }, { $"FS_{doc + 1}", 100 } }, "test", DateTime.Now);
        dao.UpdateSessionReference(null, session, "REF-" + doc);
        Assert.Equal(100, Convert.ToInt32(dao.GetSession(null, session)["STATUS"]));

        // KSeF's answers in one transaction, as KSeFExportSessionForm links an invoice.
        string ksefNo = "1111111111-20260302-ABCDEF012345-01";
        dao.Open("company|DEMO");
        var tran = dao.BeginWritableTransaction();
        dao.UpdateSessionInvoice(tran, $"FS_{doc}", "FS", doc, ksefNo, DateTime.Now, "", null, null, 200, 200, null);
        dao.UpdateSessionInvoice(tran, $"FS_{doc + 1}", "FS", doc + 1, null, null, null, null, "Odrzucona", 400, 450, "Błąd schematu");
        tran.Commit();
        dao.Close();

        DataRow row = dao.GetSessions(null, "INVOICE_DOC_NO", $"FS/T/{doc}/B", "", "", false).Rows.Cast<DataRow>().Single();
        Assert.Equal(new object[] { 2m, 1m, 1m, 0.5m }, new[] { "ILOSC_WSZYSTKICH", "ILOSC_ZAREJESTROWANYCH", "ILOSC_BLEDNYCH", "PROCENT_REALIZACJI" }.Select(c => (object)Convert.ToDecimal(row[c])));
        Assert.Equal("Błąd schematu", dao.GetSessionInvoiceError(null, $"FS_{doc + 1}"));
        dao.DeleteSessionInvoice(null, $"FS_{doc + 1}");
        Assert.Equal(ksefNo, dao.GetSessionInvoices(null, session).Rows.Cast<DataRow>().Single()["NUMER_KSEF"]);
    }

    [Fact]
    public void InvoicesListFiltersByKSeFStatus()
    {
        Func<int[], bool, string[]> list = (statuses, toExport) => dao.GetInvoices(null, "[T].NUMER", $"fs/t/{doc}/", "2026-03-01", "2026-03-31",
            statuses.ToList(), "", 1, 1, null, toExport).Rows.Cast<DataRow>().Select(r => Convert.ToString(r["ID_FAKTURY"])).ToArray();

        Assert.Equal(new[] { $"FS_{doc}" }, list(new[] { 100 }, false));
        Assert.Equal(new[] { $"FS_{doc}", $"FS_{doc + 1}" }, list(new[] { 110, 111, 100 }, true));

        session = dao.InsertSession(null, 2, "", 0, DateTime.Now, "test");
        StoreBoth(1);
        dao.UpdateSessionInvoice(null, $"FS_{doc}", "FS", doc, "1111111111-20260302-ABCDEF012345-02", DateTime.Now, "", null, null, 200, 200, null);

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
        Assert.Equal("ungWv48Bz+pBQUDeXa4iI7ADYaOWF3qctBD/YfIAFa0=", DaoKSeFExport.ComputeSha256Hash("abc"));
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

    private static void Sql(string sql)
    {
        var c = new Connection();
        c.Open("company|DEMO");
        var t = c.BeginWritableTransaction();
        Helpers.ExecuteSql(c, sql);
        t.Commit();
        c.Close();
    }
}
