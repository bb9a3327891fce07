/*
 * Checks that a seller can send two invoices in one batch session and get KSeF numbers and UPO
 * files, and that the buyer, signed in next, downloads the same invoices. Each test gets a fresh
 * temp store folder; Dispose removes it and clears the static access token. SignIn must run before
 * SendBatch, because SendBatch reads its token from the static KSeFTool.AccessToken.
 */
using System.Text;
using ExternalAccountancy.KSeF_;
using KSeF.Client.Core.Models.Authorization;
using KSeF.Client.Core.Models.Invoices;
using KSeF.Client.Core.Models.Sessions;
using Xunit;

namespace ExternalAccountancy.Tests
{
    /// <summary>
    /// KSeFTool as the KSeF forms call it, against a local KSeF store of its own in a temp folder.
    /// </summary>
    public class KSeFToolTests : IDisposable
    {
        private const string SellerNip = "5260250274";
        private const string BuyerNip = "7010002139";
        private const string KeyPassword = "KSeF-test-123";
        // The KSeF number format that KSeFExportSessionForm checks.
        private const string KsefNumberPattern = @"^[0-9]{10}-[0-9]{8}-[0-9A-F]{12}-[0-9A-F]{2}$";
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets a store folder of its own.
        /// </summary>
        private readonly string store = Path.Combine(Path.GetTempPath(), "eac-ksef-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The token is static, so clearing it here keeps a later test from using this test's
            // sign-in.
            KSeFTool.AccessToken = null;
            if (Directory.Exists(store))
                Directory.Delete(store, true);
        }

        /// <summary>
        /// Test files are read from the Data folder next to the test assembly.
        /// </summary>
        private static string Data(string name) => File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name));

        private async Task<KSeFTool> SignIn(string nip)
        {
            // A sign-in of its own: the shared token belongs to the previous user or company.
            KSeFTool.AccessToken = null;
            var ksef = new KSeFTool();
            // The seller and the buyer use the same certificate and key and differ only in the NIP
            // context. The QR folder sits inside the store, so Dispose removes it too.
            ksef.Initialize(store, store + "/qr", Encoding.UTF8.GetBytes(Data("ksef-user-cert.pem")), Encoding.UTF8.GetBytes(Data("ksef-user-key.pem")),
                KeyPassword, nip, AuthenticationTokenContextIdentifierType.Nip);
            await ksef.Authorize(CancellationToken.None);
            return ksef;
        }

        private static async Task<(SessionStatusResponse, List<SessionInvoice>)> SendBatch(KSeFTool ksef, params string[] files)
        {
            string token = KSeFTool.AccessToken.AccessToken;
            // The session is closed before its status is read. The invoice, failed and successful
            // counts from that status are then passed on to the per-invoice status query.
            string session = await ksef.SendInvoiceBatch(token, files.Select(Data).ToList(), CancellationToken.None);
            await ksef.CloseBatchSession(session, token, CancellationToken.None);
            SessionStatusResponse status = await ksef.GetSessionStatus(session, token, CancellationToken.None);
            return (status, await ksef.GetSessionInvoicesStatus(session, token, status.InvoiceCount, status.FailedInvoiceCount, status.SuccessfulInvoiceCount));
        }

        [Fact]
        public async Task BatchOfTwoInvoices_GetsKsefNumbersAndUpos_AndTheBuyerDownloadsThem()
        {
            List<SessionInvoice> sent;
            using (KSeFTool seller = await SignIn(SellerNip))
            {
                (SessionStatusResponse status, sent) = await SendBatch(seller, "ksef/fa3-invoice-1.xml", "ksef/fa3-invoice-2.xml");
                // A 200 session code, with both invoices counted as sent and as successful.
                Assert.Equal((200, 2, 2), (status.Status.Code, status.InvoiceCount, status.SuccessfulInvoiceCount));
            }
            Assert.Equal(new[] { "FV/1/2026", "FV/2/2026" }, sent.Select(i => i.InvoiceNumber));
            Assert.All(sent, i =>
            {
                Assert.Matches(KsefNumberPattern, i.KsefNumber);
                // Here the UPO URL is a file URI, so its local path can be read and searched for
                // the KSeF number.
                Assert.Contains(i.KsefNumber, File.ReadAllText(new Uri(i.UpoDownloadUrl).LocalPath));
            });

            using KSeFTool buyer = await SignIn(BuyerNip);
            // The window runs from one hour before now to eight hours after. The Subject2 filter
            // asks for the signed-in company's invoices as buyer. Sorting by invoice number puts
            // the results in the order they were sent.
            List<KSeFTool.InvoiceResult> received = (await buyer.GetInvoices(DateTime.UtcNow.AddHours(-1), DateTime.UtcNow.AddHours(8),
                new[] { InvoiceSubjectType.Subject2 }, CancellationToken.None)).OrderBy(r => r.summary.InvoiceNumber).ToList();
            Assert.Equal(sent.Select(i => i.KsefNumber), received.Select(r => r.summary.KsefNumber));
            // The downloaded XML must match each sent file exactly.
            Assert.Equal(new[] { Data("ksef/fa3-invoice-1.xml"), Data("ksef/fa3-invoice-2.xml") }, received.Select(r => r.xmlData));
            InvoiceSummary first = received[0].summary;
            // Expected amounts for the first invoice: 100 net, 23 VAT, 123 gross.
            Assert.Equal((SellerNip, BuyerNip, 100m, 23m, 123m), (first.Seller.Nip, first.Buyer.Identifier.Value, first.NetAmount, first.VatAmount, first.GrossAmount));
        }
    }
}
