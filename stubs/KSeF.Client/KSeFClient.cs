// Stand-in for the KSeF service and the library's client of it. Every call works on a local store, the folder that
// KSeFClientOptions.BaseUrl names (AppSettings.KSeFUrl), so what one run of the program sends a later run can read:
//   service-key.xml                              the service's RSA key, that session keys are encrypted for
//   challenges/<challenge>, auth/<token>.json, tokens/<token>.json       sign-in
//   sessions/<reference>/session.json            batch session: request, owner NIP, status and its invoices
//   sessions/<reference>/part_<n>.zip.aes, upo/<KSeF number>.xml          parts as sent, UPOs
//   invoices/<KSeF number>.xml, .json            accepted invoices as sent and their metadata
//   exports/<reference>/status.json, part_1.zip.aes                       invoice exports
using System.Globalization;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Xml;
using System.Xml.Linq;
using KSeF.Client.Api.Builders.Auth;
using KSeF.Client.Core.Exceptions;
using KSeF.Client.Core.Interfaces.Clients;
using KSeF.Client.Core.Models;
using KSeF.Client.Core.Models.Authorization;
using KSeF.Client.Core.Models.Invoices;
using KSeF.Client.Core.Models.Sessions;
using KSeF.Client.Core.Models.Sessions.BatchSession;
using KSeF.Client.DI;

namespace KSeF.Client.Clients
{
    internal sealed class KSeFClient : IKSeFClient
    {
        private static readonly XNamespace Fa3 = "http://crd.gov.pl/wzor/2025/06/25/13775/";
        private static readonly XNamespace Upo = "http://upo.schematy.mf.gov.pl/KSeF/v4-3";
        private readonly LocalStore store;

        /// <summary>
        /// BaseUrl is used here as a local folder path that every call reads and writes, whereas
        /// the library's client sends HTTPS requests to the KSeF service at that address; no method
        /// of this stub uses its CancellationToken.
        /// </summary>
        public KSeFClient(KSeFClientOptions options) => store = new LocalStore(options.BaseUrl);

        #region Sign-in

        public Task<AuthenticationChallengeResponse> GetAuthChallengeAsync(CancellationToken cancellationToken = default)
        {
            string challenge = NewReference("CR");
            File.WriteAllText(store.File("challenges", challenge), DateTimeOffset.UtcNow.ToString("O"));
            return Task.FromResult(new AuthenticationChallengeResponse { Challenge = challenge });
        }

        /// <summary>Checks the enveloped signature against the certificate it carries and the challenge against the ones issued.
        /// enforceXadesCompliance is not applied: SignatureService here signs with plain XML-DSig, without XAdES properties.</summary>
        public Task<SignatureResponse> SubmitXadesAuthRequestAsync(string signedXML, bool verifyCertificateChain = false, bool enforceXadesCompliance = false, CancellationToken cancellationToken = default)
        {
            var document = new XmlDocument { PreserveWhitespace = true };
            document.LoadXml(signedXML);
            var signedXml = new SignedXml(document);
            signedXml.LoadXml((XmlElement)document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
            X509Certificate2 certificate = signedXml.KeyInfo.OfType<KeyInfoX509Data>().SelectMany(d => d.Certificates.Cast<X509Certificate2>()).First();
            XElement request = XElement.Parse(signedXML);
            XNamespace ns = AuthenticationTokenRequestSerializer.Namespace;
            string challengeFile = store.File("challenges", Path.GetFileName((string)request.Element(ns + "Challenge")));
            bool valid = File.Exists(challengeFile) && signedXml.CheckSignature(certificate, true) && (!verifyCertificateChain || certificate.Verify());
            File.Delete(challengeFile);

            // The outcome of the check is stored as the final status at once, so
            // GetAuthStatusAsync never reports a sign-in that is still being processed, which the
            // service can do.
            var operation = new AuthOperation
            {
                ReferenceNumber = NewReference("AU"),
                Nip = (string)request.Element(ns + "ContextIdentifier")?.Element(ns + "Nip"),
                Status = valid
                    ? new StatusInfo { Code = 200, Description = "Uwierzytelnianie zakończone sukcesem" }
                    : new StatusInfo { Code = 470, Description = "Uwierzytelnianie zakończone niepowodzeniem: nieprawidłowy podpis lub wyzwanie" }
            };
            TokenInfo authenticationToken = NewToken(TimeSpan.FromMinutes(15));
            store.Write(operation, "auth", authenticationToken.Token + ".json");
            return Task.FromResult(new SignatureResponse { ReferenceNumber = operation.ReferenceNumber, AuthenticationToken = authenticationToken });
        }

        public Task<AuthStatus> GetAuthStatusAsync(string authOperationReferenceNumber, string authenticationToken, CancellationToken cancellationToken = default)
        {
            AuthOperation operation = AuthOperationOf(authenticationToken);
            if (operation.ReferenceNumber != authOperationReferenceNumber)
                throw new KsefApiException($"Nieznana operacja uwierzytelnienia {authOperationReferenceNumber}.", HttpStatusCode.NotFound);
            return Task.FromResult(new AuthStatus { Status = operation.Status });
        }

        public Task<AuthenticationOperationStatusResponse> GetAccessTokenAsync(string authenticationToken, CancellationToken cancellationToken = default)
        {
            AuthOperation operation = AuthOperationOf(authenticationToken);
            if (operation.Status.Code != 200)
                throw new KsefApiException(operation.Status.Description, HttpStatusCode.Unauthorized);
            return Task.FromResult(new AuthenticationOperationStatusResponse
            {
                AccessToken = IssueToken(operation.Nip, false),
                RefreshToken = IssueToken(operation.Nip, true)
            });
        }

        public Task<RefreshTokenResponse> RefreshAccessTokenAsync(string refreshToken, CancellationToken cancellationToken = default) =>
            Task.FromResult(new RefreshTokenResponse { AccessToken = IssueToken(NipOf(refreshToken, true), false) });

        #endregion

        #region Batch session

        public Task<OpenBatchSessionResponse> OpenBatchSessionAsync(OpenBatchSessionRequest requestPayload, string accessToken, CancellationToken cancellationToken = default)
        {
            var session = new BatchSessionRecord
            {
                Nip = NipOf(accessToken, false),
                Request = requestPayload,
                Status = new SessionStatusResponse { Status = new StatusInfo { Code = 100, Description = "Sesja wsadowa rozpoczęta" } }
            };
            string reference = NewReference("SB");
            store.Write(session, "sessions", reference, "session.json");
            // The upload URLs handed back are file URIs into the session folder, not the service's
            // HTTPS upload addresses.
            return Task.FromResult(new OpenBatchSessionResponse
            {
                ReferenceNumber = reference,
                PartUploadRequests = requestPayload.BatchFile.FileParts.Select(p => new PackagePartUploadRequest
                {
                    OrdinalNumber = p.OrdinalNumber,
                    Url = new Uri(store.File("sessions", reference, $"part_{p.OrdinalNumber}.zip.aes")).AbsoluteUri
                }).ToList()
            });
        }

        public Task SendBatchPartsAsync(OpenBatchSessionResponse openBatchSessionResponse, ICollection<BatchPartSendingInfo> parts, CancellationToken cancellationToken = default)
        {
            foreach (BatchPartSendingInfo part in parts)
            {
                PackagePartUploadRequest upload = openBatchSessionResponse.PartUploadRequests.Single(u => u.OrdinalNumber == part.OrdinalNumber);
                // Each part is written straight to the local path of its URL, where the library
                // uploads it to that address over HTTP.
                File.WriteAllBytes(new Uri(upload.Url).LocalPath, part.Data);
            }
            return Task.CompletedTask;
        }

        /// <summary>Closes the session and processes it: decrypts and unpacks the parts, and accepts or rejects each invoice.</summary>
        public Task CloseBatchSessionAsync(string batchSessionReferenceNumber, string accessToken, CancellationToken cancellationToken = default)
        {
            BatchSessionRecord session = SessionOf(batchSessionReferenceNumber, accessToken);
            BatchFileInfo batchFile = session.Request.BatchFile;
            // The whole batch is decrypted, checked and processed during this call, so the status
            // that GetSessionStatusAsync reads afterwards is already final, whereas the service
            // processes a closed session later and reports it as in progress until then.
            try
            {
                byte[] key = DecryptSymmetricKey(session.Request.Encryption);
                byte[] iv = Convert.FromBase64String(session.Request.Encryption.InitializationVector);
                var zip = new MemoryStream();
                foreach (BatchFilePartInfo part in batchFile.FileParts.OrderBy(p => p.OrdinalNumber))
                {
                    byte[] encrypted = File.ReadAllBytes(store.File("sessions", batchSessionReferenceNumber, $"part_{part.OrdinalNumber}.zip.aes"));
                    if (Crypto.Sha256Base64(encrypted) != part.FileHash)
                        throw new InvalidDataException($"Skrót części {part.OrdinalNumber} nie zgadza się z zadeklarowanym.");
                    byte[] plain = Crypto.Aes256(false, encrypted, key, iv);
                    zip.Write(plain, 0, plain.Length);
                }
                if (Crypto.Sha256Base64(zip.ToArray()) != batchFile.FileHash)
                    throw new InvalidDataException("Skrót paczki nie zgadza się z zadeklarowanym.");
                using var archive = new ZipArchive(zip, ZipArchiveMode.Read);
                int ordinal = 0;
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    using var content = new MemoryStream();
                    using (Stream entryStream = entry.Open())
                        entryStream.CopyTo(content);
                    session.Invoices.Add(AcceptInvoice(session, batchSessionReferenceNumber, ++ordinal, entry.Name, content.ToArray()));
                }
                session.Status.Status = session.Invoices.Any(i => i.Status.Code == 200)
                    ? new StatusInfo { Code = 200, Description = "Sesja przetworzona pomyślnie" }
                    : new StatusInfo { Code = 445, Description = "Błąd weryfikacji, brak poprawnych faktur" };
            }
            catch (Exception ex) when (ex is CryptographicException || ex is InvalidDataException)
            {
                session.Status.Status = new StatusInfo { Code = 435, Description = "Błąd odszyfrowania lub rozpakowania paczki", Details = new List<string> { ex.Message } };
            }
            session.Status.InvoiceCount = session.Invoices.Count;
            session.Status.SuccessfulInvoiceCount = session.Invoices.Count(i => i.Status.Code == 200);
            session.Status.FailedInvoiceCount = session.Invoices.Count - session.Status.SuccessfulInvoiceCount;
            store.Write(session, "sessions", batchSessionReferenceNumber, "session.json");
            return Task.CompletedTask;
        }

        public Task<SessionStatusResponse> GetSessionStatusAsync(string sessionReferenceNumber, string accessToken, CancellationToken cancellationToken = default) =>
            Task.FromResult(SessionOf(sessionReferenceNumber, accessToken).Status);

        public Task<SessionInvoicesResponse> GetSessionInvoicesAsync(string sessionReferenceNumber, string accessToken, int pageSize = 10, string continuationToken = null, CancellationToken cancellationToken = default) =>
            Task.FromResult(Page(SessionOf(sessionReferenceNumber, accessToken).Invoices, pageSize, continuationToken));

        public Task<SessionInvoicesResponse> GetSessionFailedInvoicesAsync(string sessionReferenceNumber, string accessToken, int pageSize = 10, string continuationToken = null, CancellationToken cancellationToken = default) =>
            Task.FromResult(Page(SessionOf(sessionReferenceNumber, accessToken).Invoices.Where(i => i.Status.Code != 200).ToList(), pageSize, continuationToken));

        private static SessionInvoicesResponse Page(List<SessionInvoice> invoices, int pageSize, string continuationToken)
        {
            // The continuation token is the plain offset of the next invoice, not an opaque value
            // from the service: with 25 invoices and pageSize 10, the tokens go from null to "10",
            // to "20", then back to null, because 20 + 10 is not below 25.
            int skip = continuationToken == null ? 0 : int.Parse(continuationToken, CultureInfo.InvariantCulture);
            return new SessionInvoicesResponse
            {
                Invoices = invoices.Skip(skip).Take(pageSize).ToList(),
                ContinuationToken = skip + pageSize < invoices.Count ? (skip + pageSize).ToString(CultureInfo.InvariantCulture) : null
            };
        }

        private SessionInvoice AcceptInvoice(BatchSessionRecord session, string sessionReference, int ordinal, string fileName, byte[] content)
        {
            DateTimeOffset now = DateTimeOffset.UtcNow;
            var result = new SessionInvoice { OrdinalNumber = ordinal, InvoiceFileName = fileName, InvoiceHash = Crypto.Sha256Base64(content) };
            InvoiceSummary summary;
            try
            {
                summary = ReadFa3(content);
            }
            catch (Exception ex) when (ex is XmlException || ex is InvalidDataException || ex is FormatException)
            {
                result.Status = new StatusInfo { Code = 450, Description = "Błąd weryfikacji semantyki dokumentu faktury", Details = new List<string> { ex.Message } };
                return result;
            }
            result.InvoiceNumber = summary.InvoiceNumber;
            if (summary.Seller.Nip != session.Nip)
            {
                result.Status = new StatusInfo { Code = 410, Description = "Nieprawidłowy zakres uprawnień", Details = new List<string> { $"Sprzedawca {summary.Seller.Nip} nie jest kontekstem sesji {session.Nip}." } };
                return result;
            }

            // Each accepted invoice gets its KSeF number and its UPO within the close call, and
            // the UPO written below is plain unsigned XML of a few fields, unlike the service's
            // signed UPO.
            string ksefNumber = NewKsefNumber(summary.Seller.Nip, now);
            summary.KsefNumber = ksefNumber;
            summary.AcquisitionDate = summary.PermanentStorageDate = now;
            summary.InvoiceHash = result.InvoiceHash;
            summary.InvoicingMode = InvoicingMode.Online;
            summary.FormCode = session.Request.FormCode;
            File.WriteAllBytes(store.File("invoices", ksefNumber + ".xml"), content);
            store.Write(summary, "invoices", ksefNumber + ".json");

            string upoFile = store.File("sessions", sessionReference, "upo", ksefNumber + ".xml");
            new XElement(Upo + "Potwierdzenie",
                new XElement(Upo + "NazwaPodmiotuPrzyjmujacego", "Ministerstwo Finansów"),
                new XElement(Upo + "NumerReferencyjnySesji", sessionReference),
                new XElement(Upo + "Uwierzytelnienie", new XElement(Upo + "IdKontekstu", new XElement(Upo + "Nip", session.Nip))),
                new XElement(Upo + "Dokument",
                    new XElement(Upo + "NipSprzedawcy", summary.Seller.Nip),
                    new XElement(Upo + "NumerKSeFDokumentu", ksefNumber),
                    new XElement(Upo + "NumerFaktury", summary.InvoiceNumber),
                    new XElement(Upo + "DataWystawieniaFaktury", summary.IssueDate.ToString("yyyy-MM-dd")),
                    new XElement(Upo + "DataPrzeslaniaDokumentu", now.ToString("O")),
                    new XElement(Upo + "DataNadaniaNumeruKSeF", now.ToString("O")),
                    new XElement(Upo + "SkrotDokumentu", result.InvoiceHash))).Save(upoFile);

            result.KsefNumber = ksefNumber;
            result.AcquisitionDate = now;
            result.UpoDownloadUrl = new Uri(upoFile).AbsoluteUri;
            result.Status = new StatusInfo { Code = 200, Description = "Sukces" };
            return result;
        }

        /// <summary>Reads the metadata of an FA(3) invoice; throws when the document is not one.</summary>
        private static InvoiceSummary ReadFa3(byte[] content)
        {
            XElement invoice;
            using (var stream = new MemoryStream(content))
                invoice = XDocument.Load(stream).Root;
            if (invoice.Name != Fa3 + "Faktura")
                throw new InvalidDataException($"Element główny {invoice.Name} nie jest fakturą FA(3) ({Fa3.NamespaceName}).");
            XElement fa = Required(invoice, "Fa");
            XElement seller = Required(Required(invoice, "Podmiot1"), "DaneIdentyfikacyjne");
            XElement buyer = Required(Required(invoice, "Podmiot2"), "DaneIdentyfikacyjne");
            string rodzaj = Required(fa, "RodzajFaktury").Value.Replace("_", "");
            return new InvoiceSummary
            {
                InvoiceNumber = Required(fa, "P_2").Value,
                IssueDate = DateTimeOffset.Parse(Required(fa, "P_1").Value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal),
                InvoicingDate = DateTimeOffset.Parse(Required(Required(invoice, "Naglowek"), "DataWytworzeniaFa").Value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal),
                Seller = new InvoiceSeller { Nip = Required(seller, "NIP").Value, Name = (string)seller.Element(Fa3 + "Nazwa") },
                Buyer = new InvoiceBuyer { Identifier = IdentifierOf(buyer), Name = (string)buyer.Element(Fa3 + "Nazwa") },
                ThirdSubjects = invoice.Elements(Fa3 + "Podmiot3").Select(p => new InvoiceThirdSubject
                {
                    Identifier = IdentifierOf(Required(p, "DaneIdentyfikacyjne")),
                    Name = (string)p.Element(Fa3 + "DaneIdentyfikacyjne").Element(Fa3 + "Nazwa"),
                    Role = (int?)p.Element(Fa3 + "Rola") ?? 0
                }).ToList(),
                Currency = Required(fa, "KodWaluty").Value,
                NetAmount = Sum(fa, e => e.StartsWith("P_13_")),
                VatAmount = Sum(fa, e => e.StartsWith("P_14_") && !e.EndsWith("W")),
                GrossAmount = decimal.Parse(Required(fa, "P_15").Value, CultureInfo.InvariantCulture),
                InvoiceType = Enum.GetValues(typeof(InvoiceType)).Cast<InvoiceType>().Single(t => string.Equals(t.ToString(), rodzaj, StringComparison.OrdinalIgnoreCase)),
                IsSelfInvoicing = (string)fa.Element(Fa3 + "Adnotacje")?.Element(Fa3 + "P_17") == "1",
                HasAttachment = invoice.Element(Fa3 + "Zalacznik") != null
            };
        }

        private static XElement Required(XElement parent, string name) =>
            parent.Element(Fa3 + name) ?? throw new InvalidDataException($"Brak elementu {name} w {parent.Name.LocalName}.");

        private static decimal Sum(XElement fa, Func<string, bool> field) =>
            fa.Elements().Where(e => field(e.Name.LocalName)).Sum(e => decimal.Parse(e.Value, CultureInfo.InvariantCulture));

        private static SubjectIdentifier IdentifierOf(XElement data)
        {
            if (data.Element(Fa3 + "NIP") is XElement nip)
                return new SubjectIdentifier { Type = IdentifierType.Nip, Value = nip.Value };
            if (data.Element(Fa3 + "NrVatUE") is XElement vatUe)
                return new SubjectIdentifier { Type = IdentifierType.VatUe, Value = (string)data.Element(Fa3 + "KodUE") + vatUe.Value };
            if (data.Element(Fa3 + "NrID") is XElement other)
                return new SubjectIdentifier { Type = IdentifierType.Other, Value = other.Value };
            return new SubjectIdentifier { Type = IdentifierType.None };
        }

        /// <summary>NIP-YYYYMMDD-12 hex digits-CRC-8 (polynomial 0x07) of the 32 characters before it.</summary>
        private static string NewKsefNumber(string nip, DateTimeOffset date)
        {
            string number = $"{nip}-{date:yyyyMMdd}-{RandomHex(6)}";
            byte crc = 0;
            foreach (char c in number)
            {
                crc ^= (byte)c;
                for (int bit = 0; bit < 8; bit++)
                    crc = (byte)((crc & 0x80) != 0 ? (crc << 1) ^ 0x07 : crc << 1);
            }
            return $"{number}-{crc:X2}";
        }

        #endregion

        #region Export

        public Task<OperationResponse> ExportInvoicesAsync(InvoiceExportRequest requestPayload, string accessToken, bool includeMetadata = true, CancellationToken cancellationToken = default)
        {
            string nip = NipOf(accessToken, false);
            DateRange range = requestPayload.Filters.DateRange;
            List<InvoiceSummary> invoices = Directory.GetFiles(store.Folder("invoices"), "*.json")
                .Select(f => JsonSerializer.Deserialize<InvoiceSummary>(File.ReadAllText(f), LocalStore.Json))
                .Where(s => requestPayload.Filters.SubjectType == InvoiceSubjectType.Subject1
                    ? s.Seller.Nip == nip
                    : s.Buyer.Identifier.Type == IdentifierType.Nip && s.Buyer.Identifier.Value == nip)
                .Where(s => s.PermanentStorageDate.UtcDateTime >= range.From && s.PermanentStorageDate.UtcDateTime < range.To)
                .OrderBy(s => s.PermanentStorageDate)
                .ToList();

            // The export is finished within this call as one encrypted part that is never
            // truncated, whereas the service builds the package in the background, can split it
            // into several parts and can cut it short with IsTruncated set.
            var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            {
                if (includeMetadata)
                    Add(archive, "_metadata.json", JsonSerializer.SerializeToUtf8Bytes(new InvoicePackageMetadata { Invoices = invoices }, LocalStore.Json));
                foreach (InvoiceSummary invoice in invoices)
                    Add(archive, invoice.KsefNumber + ".xml", File.ReadAllBytes(store.File("invoices", invoice.KsefNumber + ".xml")));
            }

            string reference = NewReference("EX");
            string partFile = store.File("exports", reference, "part_1.zip.aes");
            File.WriteAllBytes(partFile, Crypto.Aes256(true, zip.ToArray(), DecryptSymmetricKey(requestPayload.Encryption), Convert.FromBase64String(requestPayload.Encryption.InitializationVector)));
            DateTimeOffset now = DateTimeOffset.UtcNow;
            store.Write(new InvoiceExportStatusResponse
            {
                Status = new StatusInfo { Code = 200, Description = "Eksport faktur zakończony sukcesem" },
                Package = new InvoiceExportPackage
                {
                    Parts = new List<InvoiceExportPackagePart> { new() { OrdinalNumber = 1, Url = new Uri(partFile).AbsoluteUri } },
                    IsTruncated = false,
                    LastPermanentStorageDate = invoices.LastOrDefault()?.PermanentStorageDate,
                    PermanentStorageHwmDate = range.To < now.UtcDateTime ? new DateTimeOffset(range.To, TimeSpan.Zero) : now
                }
            }, "exports", reference, "status.json");
            return Task.FromResult(new OperationResponse { ReferenceNumber = reference });
        }

        public Task<InvoiceExportStatusResponse> GetInvoiceExportStatusAsync(string referenceNumber, string accessToken, CancellationToken cancellationToken = default)
        {
            NipOf(accessToken, false);
            return Task.FromResult(store.Read<InvoiceExportStatusResponse>("exports", Path.GetFileName(referenceNumber), "status.json"));
        }

        private static void Add(ZipArchive archive, string name, byte[] content)
        {
            using Stream entry = archive.CreateEntry(name).Open();
            entry.Write(content, 0, content.Length);
        }

        #endregion

        #region Tokens, references, keys

        private TokenInfo NewToken(TimeSpan validity) => new TokenInfo { Token = RandomHex(32), ValidUntil = DateTimeOffset.UtcNow.Add(validity) };

        private TokenInfo IssueToken(string nip, bool refresh)
        {
            TokenInfo token = NewToken(refresh ? TimeSpan.FromDays(7) : TimeSpan.FromMinutes(15));
            store.Write(new StoredToken { Nip = nip, Refresh = refresh, ValidUntil = token.ValidUntil }, "tokens", token.Token + ".json");
            return token;
        }

        /// <summary>The NIP the token was issued for; a token that is unknown, expired or of the other kind is refused.</summary>
        private string NipOf(string token, bool refresh)
        {
            string file = store.File("tokens", Path.GetFileName(token) + ".json");
            StoredToken stored = File.Exists(file) ? JsonSerializer.Deserialize<StoredToken>(File.ReadAllText(file), LocalStore.Json) : null;
            if (stored == null || stored.Refresh != refresh || stored.ValidUntil < DateTimeOffset.UtcNow)
                throw new KsefApiException("Brak lub nieważny token.", HttpStatusCode.Unauthorized);
            return stored.Nip;
        }

        private AuthOperation AuthOperationOf(string authenticationToken) =>
            store.Read<AuthOperation>("auth", Path.GetFileName(authenticationToken) + ".json");

        private BatchSessionRecord SessionOf(string reference, string accessToken)
        {
            string nip = NipOf(accessToken, false);
            BatchSessionRecord session = store.Read<BatchSessionRecord>("sessions", Path.GetFileName(reference), "session.json");
            if (session.Nip != nip)
                throw new KsefApiException($"Sesja {reference} nie należy do kontekstu {nip}.", HttpStatusCode.Forbidden);
            return session;
        }

        private byte[] DecryptSymmetricKey(EncryptionInfo encryption)
        {
            using RSA key = store.ServiceKey();
            return key.Decrypt(Convert.FromBase64String(encryption.EncryptedSymmetricKey), RSAEncryptionPadding.OaepSHA1);
        }

        private static string NewReference(string kind) => $"{DateTime.UtcNow:yyyyMMdd}-{kind}-{RandomHex(5)}-{RandomHex(5)}";

        private static string RandomHex(int bytes)
        {
            var data = new byte[bytes];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(data);
            return BitConverter.ToString(data).Replace("-", "");
        }

        #endregion

        private sealed class AuthOperation
        {
            public string ReferenceNumber { get; set; }
            public string Nip { get; set; }
            public StatusInfo Status { get; set; }
        }

        private sealed class StoredToken
        {
            public string Nip { get; set; }
            public bool Refresh { get; set; }
            public DateTimeOffset ValidUntil { get; set; }
        }

        private sealed class BatchSessionRecord
        {
            public string Nip { get; set; }
            public OpenBatchSessionRequest Request { get; set; }
            public SessionStatusResponse Status { get; set; }
            public List<SessionInvoice> Invoices { get; set; } = new();
        }
    }
}

namespace KSeF.Client
{
    /// <summary>Paths, JSON files and the service's key in the local KSeF store.</summary>
    internal sealed class LocalStore
    {
        public static readonly JsonSerializerOptions Json = new()
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            WriteIndented = true,
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            Converters = { new JsonStringEnumConverter() }
        };

        private readonly string root;

        public LocalStore(string root) => this.root = root;

        public string Folder(params string[] parts) => Directory.CreateDirectory(Path.Combine(new[] { root }.Concat(parts).ToArray())).FullName;

        public string File(params string[] parts) => Path.Combine(Folder(parts.Take(parts.Length - 1).ToArray()), parts.Last());

        public T Read<T>(params string[] parts)
        {
            string file = File(parts);
            if (!System.IO.File.Exists(file))
                throw new KsefApiException($"Nie znaleziono {string.Join("/", parts)}.", HttpStatusCode.NotFound);
            return JsonSerializer.Deserialize<T>(System.IO.File.ReadAllText(file), Json);
        }

        public void Write<T>(T value, params string[] parts) => System.IO.File.WriteAllText(File(parts), JsonSerializer.Serialize(value, Json));

        /// <summary>The service's RSA key pair, made on first use.</summary>
        public RSA ServiceKey()
        {
            string file = File("service-key.xml");
            // The service key pair is generated locally on first use and kept in service-key.xml
            // with its private half, while the real service hands out only its public key in a
            // certificate.
            var key = new RSACryptoServiceProvider(2048);
            if (System.IO.File.Exists(file))
                key.FromXmlString(System.IO.File.ReadAllText(file));
            else
                System.IO.File.WriteAllText(file, key.ToXmlString(true));
            return key;
        }
    }
}
