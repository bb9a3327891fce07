/*
 * Connects the program to the KSeF invoice API through the KSeF client library, for one context
 * identifier and one signing certificate. Initialize loads the PEM certificate and key and builds
 * the dependency-injection container that every client property resolves from. Authorize then
 * reuses, refreshes or newly obtains an access token by signing a server challenge. With that
 * token the class downloads invoices through encrypted asynchronous exports, and sends invoices as
 * an encrypted batch session that is later closed and queried for status. The access token is
 * static and shared by all instances, while batch and export encryption keys are kept per
 * instance.
 */
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using KSeF.Client.Api.Builders.Auth;
using KSeF.Client.Api.Services;
using KSeF.Client.Api.Services.Internal;
using KSeF.Client.Clients;
using KSeF.Client.Core.Interfaces.Clients;
using KSeF.Client.Core.Interfaces.Rest;
using KSeF.Client.Core.Interfaces.Services;
using KSeF.Client.Core.Models;
using KSeF.Client.Core.Models.Authorization;
using KSeF.Client.Core.Models.Invoices;
using KSeF.Client.Core.Models.QRCode;
using KSeF.Client.Core.Models.RateLimits;
using KSeF.Client.Core.Models.Sessions;
using KSeF.Client.Core.Models.Sessions.BatchSession;
using KSeF.Client.Core.Models.Sessions.OnlineSession;
using KSeF.Client.DI;
using KSeF.Client.Extensions;
using Microsoft.Extensions.DependencyInjection;

namespace ExternalAccountancy.KSeF_
{
    internal class KSeFTool : IDisposable
    {
        /// <summary>
        /// Certificate with its private key attached, built by LoadCertificate in Initialize;
        /// Authorize signs the challenge XML with it.
        /// </summary>
        protected X509Certificate2 ksefCeftificate;
        /// <summary>
        /// Context identifier and its type (NIP by default) placed in the authentication request;
        /// Initialize sets both before Authorize reads them.
        /// </summary>
        protected string contextId;
        /// <summary>
        /// Static, so one token is shared by every instance; IsAuthorized and the early return in
        /// Initialize read it, and the export calls send AccessToken.AccessToken from it.
        /// </summary>
        public static KSeFAccessToken AccessToken;
        /// <summary>
        /// Static token read only by RefreshAccessToken; the other methods take a cancellation
        /// token argument or pass CancellationToken.None.
        /// </summary>
        public static CancellationToken CancellationToken = CancellationToken.None;
        protected AuthenticationTokenContextIdentifierType contextType = AuthenticationTokenContextIdentifierType.Nip;

        /// <summary>
        /// Schema version and form code written into the open-batch request together with
        /// SystemCode.FA3.
        /// </summary>
        private const string DefaultSchemaVersion = "1-0E";
        private const string DefaultFormCodeValue = "FA";
        /// <summary>
        /// Export status is polled every 2 seconds for at most 30 attempts, which gives about 60
        /// seconds of delays in total for one export.
        /// </summary>
        private static readonly TimeSpan ExportPollingDelay = TimeSpan.FromSeconds(2);
        private const int MaxExportStatusRetries = 30;
        /// <summary>
        /// Status code that WaitForExportCompletionAsync treats as a finished export.
        /// </summary>
        private const int SuccessStatusCode = 200;
        /// <summary>
        /// Entry of an export package that carries the invoice summaries; other entries ending in
        /// .xml are invoice documents keyed by file name.
        /// </summary>
        private const string MetadataEntryName = "_metadata.json";
        private const string XmlFileExtension = ".xml";
        /// <summary>
        /// Metadata is read with case-insensitive property names and with enum values written as
        /// strings rather than numbers.
        /// </summary>
        private static readonly JsonSerializerOptions MetadataSerializerOptions = new()
        {
            PropertyNameCaseInsensitive = true,
            Converters = { new JsonStringEnumConverter() }
        };
        /// <summary>
        /// Key material for batch sending; it is assigned only on the full challenge path of
        /// Authorize, so that path must have run on this instance before SendInvoiceBatch encrypts
        /// parts.
        /// </summary>
        private EncryptionData? encryptionData;
        private IServiceScope? _scope;
        private ServiceProvider? _root;
        /// <summary>
        /// Resolves through _scope, which only Initialize or BuildCertificateVerificationUrl
        /// create; before either runs, every client property below throws NullReferenceException.
        /// </summary>
        protected IServiceProvider Services => _scope!.ServiceProvider;
        /// <summary>
        /// Each property access resolves again from the container; services registered as
        /// singletons come back as the same object every time.
        /// </summary>
        protected T Get<T>() => Services.GetRequiredService<T>();
        protected ICryptographyService CryptographyService => Get<ICryptographyService>();
        protected IVerificationLinkService VerificationLinkService => Get<IVerificationLinkService>();
        protected IKSeFClient KsefClient => Get<IKSeFClient>();
        protected IRestClient RestClient => Get<IRestClient>();
        protected ILimitsClient LimitsClient => Get<ILimitsClient>();
        protected ITestDataClient TestDataClient => Get<ITestDataClient>();
        ServiceProvider? _serviceProvider = null;

        bool _isInitialized = false;

        /// <summary>
        /// Per-export encryption data keyed by the export's reference number, ignoring case:
        /// InitiateInvoiceExportAsync adds an entry, GetInvoices reads it to decrypt that export's
        /// package and then removes it.
        /// </summary>
        private readonly Dictionary<string, EncryptionData> _exportEncryptionByOperation = new(StringComparer.OrdinalIgnoreCase);

        public bool IsInitialized
        {
            get { return _isInitialized; }
        }

        /// <summary>
        /// Checks only that a token is present, not that it is still valid.
        /// </summary>
        public bool IsAuthorized
        {
            get { return AccessToken != null; }
        }

        /// <summary>
        /// Returns early when this instance is initialized and the shared token is still usable;
        /// otherwise it stores the context, loads the certificate and builds a new container.
        /// privKeyPass is the password of the encrypted PEM key.
        /// </summary>
        public void Initialize(string apiUrl, string qrUrl, byte[] certData, byte[] privKeyData, string privKeyPass, string contextId, AuthenticationTokenContextIdentifierType contextType = AuthenticationTokenContextIdentifierType.Nip)
        {
            #region AccessToken management

            if (AccessToken != null)
            {
                // Only the access token's expiry is compared with local time here. While either
                // the access token or the refresh token is still valid, an already initialized
                // instance returns without loading the certificate or building services again. Because AccessToken is static,
                // this check sees tokens obtained by any instance.
                if (AccessToken.AccessTokenValidUntil.LocalDateTime < DateTime.Now)
                {
                    // Both tokens expired: the shared token is cleared so Authorize starts a full
                    // challenge, and initialization continues below even on an initialized
                    // instance.
                    if (AccessToken.RefreshTokenValidUntil.Value.LocalDateTime < DateTime.Now)
                    {
                        AccessToken = null;
                    }
                    else
                    {
                        if (_isInitialized) return;
                    }
                }
                else
                {
                    if (_isInitialized) return;
                }
            }

            #endregion

            // Reached when this instance is not yet initialized, when there is no token, or when
            // both tokens have expired.
            this.contextId = contextId;
            this.contextType = contextType;
            // The certificate is loaded before the container is built, so a bad PEM or a wrong
            // password throws here and leaves _isInitialized unchanged.
            ksefCeftificate = LoadCertificate(certData, privKeyData, privKeyPass);

            CryptographyConfigInitializer.EnsureInitialized();

            var services = new ServiceCollection();
            _root = services.BuildServiceProvider();
            _scope = _root.CreateScope();

            // Registers the KSeF clients with the API base address and the QR verification base
            // address.
            services.AddKSeFClient(options =>
            {
                options.BaseUrl = apiUrl;
                options.BaseQRUrl = qrUrl;
                //Ustaw własne nagłówki http
                options.CustomHeaders = new Dictionary<string, string>();
            });
            services.AddSingleton<ICryptographyClient, CryptographyClient>();
            services.AddSingleton<ICertificateFetcher, DefaultCertificateFetcher>();
            services.AddSingleton<ICryptographyService, CryptographyService>();
            services.AddSingleton<CryptographyWarmupHostedService>();

            // ValidateOnBuild and ValidateScopes make missing or mis-scoped registrations fail
            // here at build time rather than at first resolution.
            _serviceProvider = services.BuildServiceProvider(new ServiceProviderOptions()
            {
                ValidateOnBuild = true,
                ValidateScopes = true
            });

            // Client properties resolve from this scope; the warm-up service is started
            // synchronously, so Initialize returns only after StartAsync has completed.
            _scope = _serviceProvider.CreateScope();
            _scope.ServiceProvider.GetRequiredService<CryptographyWarmupHostedService>().StartAsync(CancellationToken.None).GetAwaiter().GetResult();

            _isInitialized = true;
        }

        /// <summary>
        /// Runs the synchronous Dispose on a thread-pool thread; the returned task completes when
        /// disposal ends.
        /// </summary>
        public Task DisposeAsync() => Task.Run(() => Dispose());

        public void Dispose()
        {
            // The scope is disposed before the provider that created it.
            _scope?.Dispose();
            _serviceProvider?.Dispose();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Expects both inputs as UTF-8 PEM text, certData holding the certificate and keyData the
        /// encrypted private key opened with password; surrounding whitespace is trimmed before
        /// parsing.
        /// </summary>
        public static X509Certificate2 LoadCertificate(byte[] certData, byte[] keyData, string password)
        {
            string certStr = Encoding.UTF8.GetString(certData).Trim();
            // This key-less certificate is disposed when the method exits; only the result of
            // MergeWithPemKey is returned.
            using var certificate = X509Certificate2.CreateFromPem(certStr);

            string certKeyStr = Encoding.UTF8.GetString(keyData).Trim();
            return certificate.MergeWithPemKey(certKeyStr, password);
        }

        /// <summary>
        /// Returns the shared token while it has more than 3 minutes left, refreshes it when less
        /// remains, and runs the full challenge, sign and poll sequence when there is no token.
        /// Example: a token valid until 12:02 checked at 12:00 is before 12:03, so it is refreshed.
        /// </summary>
        public async Task<KSeFAccessToken> Authorize(CancellationToken _cancellationToken)
        {
            var needRefresh = false;
            if (AccessToken != null)
            {
                if (AccessToken.AccessTokenValidUntil.LocalDateTime < DateTime.Now.AddMinutes(3))
                {
                    needRefresh = true;
                }
                else
                {
                    return AccessToken;
                }
            }

            IKSeFClient ksefClient = KsefClient;

            if (needRefresh)
            {
                // The refresh response carries only a new access token, so the refresh token and
                // its expiry are copied from the current shared token.
                RefreshTokenResponse refreshTokenResponse = await ksefClient.RefreshAccessTokenAsync(AccessToken.RefreshToken, _cancellationToken);
                var result = new KSeFAccessToken
                {
                    AccessToken = refreshTokenResponse.AccessToken.Token,
                    AccessTokenValidUntil = refreshTokenResponse.AccessToken.ValidUntil,
                    RefreshToken = AccessToken.RefreshToken,
                    RefreshTokenValidUntil = AccessToken.RefreshTokenValidUntil
                };
                // The shared token is also updated in place, so other instances and later calls
                // see the new access token, while the caller gets a separate object with the same
                // values.
                AccessToken.AccessToken = refreshTokenResponse.AccessToken.Token;
                AccessToken.AccessTokenValidUntil = refreshTokenResponse.AccessToken.ValidUntil;
                return result;
            }
            else
            {
                // etap 1 pobranie challenge
                AuthenticationChallengeResponse challengeResponse = await ksefClient.GetAuthChallengeAsync(_cancellationToken).ConfigureAwait(false);

                // etap 2 uwierzytelnienie

                // przygotowanie xmla
                AuthenticationTokenRequest authTokenRequest = GetAuthorizationTokenRequest(challengeResponse.Challenge, contextType, contextId);
                string unsignedXml = AuthenticationTokenRequestSerializer.SerializeToXmlString(authTokenRequest);

                // podpisanie xmla certyfikatem KSEF
                string signedXml = SignatureService.Sign(unsignedXml, ksefCeftificate);

                // wysłanie podpisanego xmla
                SignatureResponse authOperationInfo = await ksefClient.SubmitXadesAuthRequestAsync(signedXml, false, true, _cancellationToken).ConfigureAwait(false);

                // pobranie statusu operacji uwierzytelniania
                int requestLimit = 0;
                // Code 100 means the server is still processing; only 200 leads to fetching
                // tokens, and any other code is thrown with its description.
                AuthStatus status = await ksefClient.GetAuthStatusAsync(
                    authOperationInfo.ReferenceNumber,
                    authOperationInfo.AuthenticationToken.Token).ConfigureAwait(false);

                while (status.Status?.Code == 100)
                {
                    // Post-increment compares the old value: the check passes at 0 and 1 and
                    // throws at 2, so at most three status calls with two 5-second waits, about 10
                    // seconds, are made.
                    if (requestLimit++ == 2)
                    {
                        throw new Exception("Przekroczono limit oczekiwania na uwierzytelnienie");
                    }

                    // Only this delay observes the cancellation token; the status calls in this
                    // loop are made without it.
                    await Task.Delay(TimeSpan.FromSeconds(5), _cancellationToken).ConfigureAwait(false);
                    status = await ksefClient.GetAuthStatusAsync(
                    authOperationInfo.ReferenceNumber,
                        authOperationInfo.AuthenticationToken.Token).ConfigureAwait(false);
                }

                if (status.Status?.Code == 200)
                {
                    // odebranie accessToken / refreshToken
                    AuthenticationOperationStatusResponse tokens = await ksefClient.GetAccessTokenAsync(
                        authOperationInfo.AuthenticationToken.Token,
                        _cancellationToken).ConfigureAwait(false);

                    // New encryption data is created right after a full authorization and kept for
                    // batch sending; the refresh path leaves the existing value as it is.
                    this.encryptionData = CryptographyService.GetEncryptionData();

                    var result = new KSeFAccessToken
                    {
                        AccessToken = tokens.AccessToken.Token,
                        AccessTokenValidUntil = tokens.AccessToken.ValidUntil,
                        RefreshToken = tokens.RefreshToken.Token,
                        RefreshTokenValidUntil = tokens.RefreshToken.ValidUntil
                    };

                    // Stored in the static field so IsAuthorized, the expiry check in Initialize
                    // and the export calls use it.
                    AccessToken = result;

                    return result;
                }
                else
                {
                    // The message is the server's description followed by its code in parentheses,
                    // e.g. a description with code 450 becomes "description (450)".
                    throw new Exception($"{status.Status?.Description} ({status.Status?.Code})");
                }
            }
        }

        /// <summary>
        /// Uses the given refresh token and the static CancellationToken; the result holds only the
        /// new access token and its expiry, its refresh fields stay unset, and the static
        /// AccessToken is not changed.
        /// </summary>
        public async Task<KSeFAccessToken> RefreshAccessToken(string refreshToken)
        {
            IKSeFClient ksefClient = KsefClient;

            RefreshTokenResponse refreshTokenResponse = await ksefClient.RefreshAccessTokenAsync(refreshToken, CancellationToken);

            var result = new KSeFAccessToken
            {
                AccessToken = refreshTokenResponse.AccessToken.Token,
                AccessTokenValidUntil = refreshTokenResponse.AccessToken.ValidUntil
            };

            return result;
        }

        /// <summary>
        /// Setting test API limits
        /// </summary>
        public async Task SetTestLimits(string accessToken)
        {
            // Limits per endpoint group in requests per hour, minute and second, sent to the
            // test-data API; ResetTestLimits undoes them through RestoreRateLimitsAsync.
            var request = new EffectiveApiRateLimitsRequest
            {
                RateLimits = new EffectiveApiRateLimits
                {
                    BatchSession = new EffectiveApiRateLimitValues
                    {
                        PerHour = 60,
                        PerMinute = 20,
                        PerSecond = 10
                    },
                    OnlineSession = new EffectiveApiRateLimitValues
                    {
                        PerHour = 120,
                        PerMinute = 30,
                        PerSecond = 10
                    },
                    InvoiceExport = new EffectiveApiRateLimitValues
                    {
                        PerHour = 20,
                        PerMinute = 8,
                        PerSecond = 4
                    },
                    InvoiceSend = new EffectiveApiRateLimitValues
                    {
                        PerHour = 180,
                        PerMinute = 30,
                        PerSecond = 10
                    },
                    InvoiceStatus = new EffectiveApiRateLimitValues
                    {
                        PerHour = 1200,
                        PerMinute = 120,
                        PerSecond = 30
                    },
                    SessionMisc = new EffectiveApiRateLimitValues
                    {
                        PerHour = 1200,
                        PerMinute = 120,
                        PerSecond = 10
                    },
                    SessionList = new EffectiveApiRateLimitValues
                    {
                        PerHour = 60,
                        PerMinute = 10,
                        PerSecond = 5
                    },
                    SessionInvoiceList = new EffectiveApiRateLimitValues
                    {
                        PerHour = 200,
                        PerMinute = 20,
                        PerSecond = 10
                    },
                    InvoiceMetadata = new EffectiveApiRateLimitValues
                    {
                        PerHour = 20,
                        PerMinute = 16,
                        PerSecond = 8
                    },
                    InvoiceDownload = new EffectiveApiRateLimitValues
                    {
                        PerHour = 200,
                        PerMinute = 20,
                        PerSecond = 10
                    },
                    Other = new EffectiveApiRateLimitValues
                    {
                        PerHour = 120,
                        PerMinute = 30,
                        PerSecond = 10
                    },
                    InvoiceExportStatus = new EffectiveApiRateLimitValues
                    {
                        PerHour = 600,
                        PerMinute = 60,
                        PerSecond = 10
                    }
                }
            };

            // CancellationToken.None is passed, so the caller cannot cancel this call.
            await TestDataClient.SetRateLimitsAsync(request, accessToken, CancellationToken.None);
        }

        /// <summary>
        /// Resetting test API limits
        /// </summary>
        public async Task ResetTestLimits(string accessToken)
        {
            await TestDataClient.RestoreRateLimitsAsync(accessToken, CancellationToken.None);
        }

        /// <summary>
        /// Pobieranie faktur.
        /// </summary>
        public async Task<List<InvoiceResult>> GetInvoices(DateTime fromDate, DateTime toDate, IEnumerable<InvoiceSubjectType> subjectTypes, CancellationToken _cancellationToken)
        {
            // Builds one export task per subject type over the whole range and runs them one after
            // another: start an encrypted export, poll until it is ready, download and decrypt the
            // package, then pair each metadata summary with its XML. Invoices are deduplicated
            // across tasks by KSeF number ignoring case, keeping the first seen.
            IKSeFClient ksefClient = KsefClient;
            var uniqueInvoices = new Dictionary<string, InvoiceResult>(StringComparer.OrdinalIgnoreCase);

            int totalMetadataEntries = 0;
            int hwmShiftCount = 0;
            // Holds, per subject type, the date the next export of that type starts from; it is
            // only read again when subjectTypes lists a type more than once.
            var continuationPoints = new Dictionary<InvoiceSubjectType, DateTime?>();

            // Picking one window for the whole time range
            var windows = new List<(DateTime From, DateTime To)> { (fromDate, toDate) };
            // Tasks are ordered by window start, then subject type; with the single window this
            // orders by subject type only, and a repeated subject type gives a repeated task.
            var exportTasks = windows
                .SelectMany(window => subjectTypes.Select(subjectType => new ExportTask(window.From, window.To, subjectType)))
                .OrderBy(task => task.From)
                .ThenBy(task => task.SubjectType)
                .ToList();

            // A short delay before the first export initiation
            await Task.Delay(2000);

            foreach (ExportTask task in exportTasks)
            {
                // Starts from the stored continuation point when one exists for this subject type,
                // otherwise from the window start.
                DateTime effectiveFrom = GetEffectiveStartDate(continuationPoints, task.SubjectType, task.From);
                OperationResponse? exportResponse = await InitiateInvoiceExportAsync(effectiveFrom, task.To, task.SubjectType, _cancellationToken);

                // No export is started when the effective start is not before the end date, for
                // example a continuation point at or after toDate, so the task is skipped.
                if (exportResponse is null || string.IsNullOrWhiteSpace(exportResponse.ReferenceNumber))
                {
                    continue;
                }

                InvoiceExportStatusResponse? exportStatus = await WaitForExportCompletionAsync(exportResponse.ReferenceNumber, _cancellationToken);
                // An export whose status came back without package parts contributes nothing and
                // the loop moves to the next task.
                if (exportStatus?.Package?.Parts is null || exportStatus.Package.Parts.Count == 0)
                {
                    continue;
                }

                // The encryption data of the concrete export is used for processing it
                EncryptionData exportEncryptionData = GetEncryptionDataForOperation(exportResponse.ReferenceNumber);
                // The package is decrypted with the key generated for this particular export, not
                // with the instance's batch encryptionData.
                PackageProcessingResult packageResult = await DownloadAndProcessPackageAsync(exportStatus.Package, exportEncryptionData, _cancellationToken);
                totalMetadataEntries += packageResult.MetadataSummaries.Count;

                // Every summary needs a file named KsefNumber plus ".xml" in the same package,
                // matched ignoring case; if it is absent the dictionary indexer throws
                // KeyNotFoundException. TryAdd keeps an invoice already collected by an earlier
                // task.
                foreach (InvoiceSummary summary in packageResult.MetadataSummaries.DistinctBy(s => s.KsefNumber, StringComparer.OrdinalIgnoreCase))
                {
                    uniqueInvoices.TryAdd(summary.KsefNumber, new InvoiceResult(
                        summary,
                        packageResult.InvoiceXmlFiles[summary.KsefNumber + XmlFileExtension]));
                }

                // If new data appeared over the continuationPoint obtained in the previous step, it means HWM has advanced
                DateTime? previousContinuationPoint = continuationPoints.TryGetValue(task.SubjectType, out DateTime? cp) ? cp : null;

                UpdateContinuationPointIfNeeded(continuationPoints, task.SubjectType, exportStatus.Package);

                DateTime? newContinuationPoint = continuationPoints.TryGetValue(task.SubjectType, out DateTime? ncp) ? ncp : null;
                if (newContinuationPoint.HasValue && newContinuationPoint != previousContinuationPoint)
                {
                    hwmShiftCount++;
                }
                // Once the package has been read, the key for this export is not needed again.
                _exportEncryptionByOperation.Remove(exportResponse.ReferenceNumber);
            }
            return uniqueInvoices.Values.ToList();
        }

        /// <summary>
        /// Send invoices using batch session.
        /// </summary>
        public async Task<string> SendInvoiceBatch(string accessToken, List<string> invoiceXmlList, CancellationToken _cancellationToken)
        {
            int invoiceCount = invoiceXmlList.Count;
            // The whole list goes into one zip that is encrypted and sent as a single part.
            int partQuantity = 1;

            (string referenceNumber, OpenBatchSessionResponse openBatchSessionResponse, List<BatchPartSendingInfo> encryptedParts) = await PrepareAndOpenBatchSessionAsync(
                cryptographyService: CryptographyService,
                invoiceCount: invoiceCount,
                partQuantity: partQuantity,
                systemCode: SystemCode.FA3,
                invoiceXmlList: invoiceXmlList,
                accessToken: accessToken);

            // 3. Wysyłka paczki
            await KsefClient.SendBatchPartsAsync(
                    openBatchSessionResponse,
                    encryptedParts
                    );
            // The returned number identifies the batch session for CloseBatchSession,
            // GetSessionStatus and GetSessionInvoicesStatus.
            return referenceNumber;
        }

        /// <summary>
        /// Closing invoices batch sending session
        /// </summary>
        public async Task CloseBatchSession(string sessionReferenceNumber, string accessToken, CancellationToken _cancellationToken)
        {
            // The predicate is met by the first call that returns, so this polling serves as a
            // retry of the close request: with every exception accepted for retry, at most three
            // attempts are made 5 seconds apart.
            await AsyncPollingUtils.PollAsync(async () =>
                    {
                        await BatchUtils.CloseBatchAsync(KsefClient, sessionReferenceNumber, accessToken)
                            .ConfigureAwait(false);
                        return true;
                    },
                    closed => closed,
                    delay: TimeSpan.FromSeconds(5),
                    maxAttempts: 3,
                    shouldRetryOnException: _ => true,
                    cancellationToken: _cancellationToken);
        }


        /// <summary>
        /// Checking invoices batch sent to KSeF status
        /// </summary>
        public async Task<SessionStatusResponse> GetSessionStatus(string sessionReferenceNumber, string accessToken, CancellationToken _cancellationToken)
        {
            return await KsefClient.GetSessionStatusAsync(sessionReferenceNumber, accessToken, _cancellationToken);
        }

        /// <summary>
        /// When at least one invoice succeeded it pages through all session invoices; only when
        /// none succeeded does it page through the failed list instead. Each page holds 20 invoices
        /// and paging follows ContinuationToken until it is null.
        /// </summary>
        public async Task<List<SessionInvoice>> GetSessionInvoicesStatus(string sessionReferenceNumber, string accessToken,
            int invoiceCount, int failedInvoiceCount, int successfulInvoiceCount)
        {
            int pageSize = 20;
            // The pause between pages grows with the number of pages. Example: 100 invoices give 5
            // requests, under 20, so 500 ms; 1000 invoices give 50 requests, so 60 / 50 * 1000 +
            // 500 = 1700 ms, never below 1000 ms.
            double requestCount = Math.Ceiling((double)invoiceCount / pageSize);
            double sleepTime = 500;

            if (requestCount >= 20)
            {
                sleepTime = Math.Max(1000, 60.0 / Math.Max(1, requestCount) * 1000 + 500);
            }

            List<SessionInvoice> invoices = new List<SessionInvoice>();

            // With no invoices the method returns an empty list without calling the server.
            if (invoiceCount == 0) return invoices;

            if (successfulInvoiceCount > 0)
            {
                string? continueToken = null;
                do
                {
                    SessionInvoicesResponse response = await KsefClient.GetSessionInvoicesAsync(sessionReferenceNumber, accessToken, pageSize, continueToken);
                    invoices.AddRange(response.Invoices);
                    continueToken = response.ContinuationToken;
                    if (continueToken != null)
                    {
                        // The pause blocks the current thread and comes only between pages, never
                        // after the last one.
                        Thread.Sleep((int)sleepTime);
                    }
                } while (continueToken != null);
            }
            else
            {
                string? continueToken = null;
                do
                {
                    SessionInvoicesResponse response = await KsefClient.GetSessionFailedInvoicesAsync(sessionReferenceNumber, accessToken, pageSize, continueToken);
                    invoices.AddRange(response.Invoices);
                    continueToken = response.ContinuationToken;
                    if (continueToken != null)
                    {
                        Thread.Sleep((int)sleepTime);
                    }
                } while (continueToken != null);
            }

            return invoices;
        }

        /// <summary>
        /// Building certificate verification URL.
        /// </summary>
        public string BuildCertificateVerificationUrl(string apiUrl, string qrUrl,
            string sellerNip, string invoiceHash,
            byte[] certData, byte[] certKey,
            string certPswd)
        {
            // Without Initialize it builds the same container but leaves _isInitialized false, so
            // a later Initialize still builds its own; after Initialize the apiUrl and qrUrl
            // arguments are not used.
            if (!_isInitialized)
            {
                CryptographyConfigInitializer.EnsureInitialized();

                var services = new ServiceCollection();
                _root = services.BuildServiceProvider();
                _scope = _root.CreateScope();

                services.AddKSeFClient(options =>
                {
                    options.BaseUrl = apiUrl;
                    options.BaseQRUrl = qrUrl;
                    //Ustaw własne nagłówki http
                    options.CustomHeaders = new Dictionary<string, string>();
                });

                services.AddSingleton<ICryptographyClient, CryptographyClient>();
                services.AddSingleton<ICertificateFetcher, DefaultCertificateFetcher>();
                services.AddSingleton<ICryptographyService, CryptographyService>();
                services.AddSingleton<CryptographyWarmupHostedService>();

                _serviceProvider = services.BuildServiceProvider(new ServiceProviderOptions()
                {
                    ValidateOnBuild = true,
                    ValidateScopes = true
                });

                _scope = _serviceProvider.CreateScope();
                _scope.ServiceProvider.GetRequiredService<CryptographyWarmupHostedService>().StartAsync(CancellationToken.None).GetAwaiter().GetResult();
            }

            // The certificate is loaded from certData without a private key; the key is supplied
            // separately below.
            var certificate = X509CertificateLoader.LoadCertificate(certData);

            string certKeyStr = Encoding.UTF8.GetString(certKey);

            // ECDsa is used, so the key must be an elliptic-curve key in encrypted PEM form; a key
            // of another algorithm makes ImportFromEncryptedPem throw.
            var ecdsa = ECDsa.Create();
            try
            {
                ecdsa.ImportFromEncryptedPem(certKeyStr.AsSpan(), certPswd.AsSpan());
                // The decrypted key is exported as unencrypted PKCS#8 DER and then Base64-encoded,
                // the form privateKeyBase64 takes.
                byte[] pkcs8 = ecdsa.ExportPkcs8PrivateKey();
                string pkcs8Base64 = Convert.ToBase64String(pkcs8);

                // The seller NIP serves as both the NIP and the context identifier value, with the
                // context type fixed to NIP.
                return VerificationLinkService.BuildCertificateVerificationUrl(
                    nip: sellerNip,
                    contextIdentifierType: QRCodeContextIdentifierType.Nip,
                    contextIdentifierValue: sellerNip,
                    invoiceHash: invoiceHash,
                    certificate: certificate,
                    privateKeyBase64: pkcs8Base64);
            }
            finally
            {
                ecdsa.Dispose(); // ✅ zwalnia natywne zasoby ECDsa
            }
        }

        private async Task<OpenBatchSessionResult> PrepareAndOpenBatchSessionAsync(
            ICryptographyService cryptographyService,
            int invoiceCount,
            int partQuantity,
            KSeF.Client.Core.Models.Invoices.SystemCode systemCode,
            List<string> invoiceXmlList,
            string accessToken)
        {
            // 1. Budowa zipa z fakturami
            List<(string FileName, byte[] Content)> invoices = new();
            // Files are named Faktura_1.xml, Faktura_2.xml and so on in list order, each XML
            // encoded as UTF-8.
            int index = 1;
            foreach (string invoiceXml in invoiceXmlList)
            {
                string fileName = $"Faktura_{index++}.xml";
                byte[] content = Encoding.UTF8.GetBytes(invoiceXml);
                invoices.Add((fileName, content));
            }

            (byte[] zipBytes, FileMetadata zipMeta) = BatchUtils.BuildZip(invoices, cryptographyService);

            // The zip is encrypted with the instance encryptionData and split into partQuantity
            // parts; the same encryptionData is also described in the open request.
            List<BatchPartSendingInfo> encryptedParts = BatchUtils.EncryptAndSplit(
                zipBytes,
                encryptionData,
                cryptographyService,
                partQuantity);

            // 2. Rozpoczęcie sesji wsadowej
            OpenBatchSessionRequest openBatchRequest = BatchUtils.BuildOpenBatchRequest(
                zipMeta,
                encryptionData,
                encryptedParts,
                systemCode,
                DefaultSchemaVersion,
                DefaultFormCodeValue);

            // The session is opened on the server before any part is uploaded; SendInvoiceBatch
            // uploads the parts afterwards.
            OpenBatchSessionResponse openBatchSessionResponse = await BatchUtils.OpenBatchAsync(KsefClient, openBatchRequest, accessToken)
                .ConfigureAwait(false);

            return new OpenBatchSessionResult(openBatchSessionResponse.ReferenceNumber, openBatchSessionResponse, encryptedParts);
        }

        private async Task<PackageProcessingResult> DownloadAndProcessPackageAsync(
            InvoiceExportPackage package,
            EncryptionData encryptionData,
            CancellationToken _cancellationToken)
        {
            // All parts are downloaded and decrypted into one in-memory archive, then unzipped;
            // the metadata JSON becomes summaries, XML entries go into a map keyed by file name,
            // and any other entry is ignored.
            var metadataSummaries = new List<InvoiceSummary>();
            var invoiceXmlFiles = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            using MemoryStream decryptedArchiveStream = await BatchUtils.DownloadAndDecryptPackagePartsAsync(
                package.Parts,
                encryptionData,
                CryptographyService,
                null,
                _cancellationToken)
                .ConfigureAwait(false);

            Dictionary<string, string> unzippedFiles = await BatchUtils.UnzipAsync(decryptedArchiveStream, _cancellationToken)
                .ConfigureAwait(false);

            foreach ((string fileName, string content) in unzippedFiles)
            {
                if (fileName.Equals(MetadataEntryName, StringComparison.OrdinalIgnoreCase))
                {
                    // Metadata that deserializes to null or has no invoice list adds no summaries;
                    // malformed JSON throws JsonException.
                    InvoicePackageMetadata? metadata = JsonSerializer.Deserialize<InvoicePackageMetadata>(content, MetadataSerializerOptions);
                    if (metadata?.Invoices != null)
                    {
                        metadataSummaries.AddRange(metadata.Invoices);
                    }
                }
                else if (fileName.EndsWith(XmlFileExtension, StringComparison.OrdinalIgnoreCase))
                {
                    // Keyed by the full file name including ".xml", ignoring case, which
                    // GetInvoices rebuilds from the KSeF number.
                    invoiceXmlFiles[fileName] = content;
                }
            }
            // Both collections are handed back as read-only views.
            return new PackageProcessingResult(new ReadOnlyCollection<InvoiceSummary>(metadataSummaries), new ReadOnlyDictionary<string, string>(invoiceXmlFiles));
        }

        /// <summary>
        /// Retrieves the encryption data associated with a specific export operation identified by its reference number. 
        /// </summary>
        /// <param name="referenceNumber">The unique identifier of the export operation for which to retrieve the encryption data. Must not be null or
        /// empty.</param>
        /// <returns>The <see cref="EncryptionData"/> object associated with the specified export operation. The returned object
        /// will not be null; otherwise, an exception is thrown. </returns>
        /// <exception cref="InvalidOperationException">Thrown if no encryption data is found for the specified export operation reference number.</exception>
        private EncryptionData GetEncryptionDataForOperation(string referenceNumber)
        {
            // The lookup ignores case because the dictionary was built with OrdinalIgnoreCase.
            if (_exportEncryptionByOperation.TryGetValue(referenceNumber, out var data) && data is not null)
            {
                return data;
            }

            throw new InvalidOperationException($"Brak danych szyfrujących dla eksportu {referenceNumber}.");
        }

        private static List<(DateTime From, DateTime To)> BuildIncrementalWindows(DateTime batchStartUtc, DateTime batchCompletedUtc)
        {
            DateTime extendedStart = batchStartUtc.AddMinutes(-10);
            DateTime extendedEnd = batchCompletedUtc.AddMinutes(5);

            DateTime overlapStart = batchStartUtc;
            DateTime overlapEnd = batchCompletedUtc.AddMinutes(10);

            return
            [
                (extendedStart, extendedEnd),
                (overlapStart, overlapEnd)
            ];
        }

        /// <summary>
        /// Example: a stored point of 10:15 for a subject type makes a task whose window starts at
        /// 09:00 begin at 10:15 instead.
        /// </summary>
        private static DateTime GetEffectiveStartDate(
            Dictionary<InvoiceSubjectType, DateTime?> continuationPoints,
            InvoiceSubjectType subjectType,
            DateTime windowFrom)
        {
            if (continuationPoints.TryGetValue(subjectType, out DateTime? continuationPoint) && continuationPoint.HasValue)
            {
                return continuationPoint.Value;
            }

            return windowFrom;
        }

        /// <summary>
        /// Each export gets new encryption data whose EncryptionInfo goes into the request; the
        /// data is stored under the reference number only when the server returns one, so
        /// GetInvoices can decrypt that package later. The filter selects invoices by permanent
        /// storage date between the two bounds.
        /// </summary>
        private async Task<OperationResponse?> InitiateInvoiceExportAsync(DateTime windowFromUtc,
            DateTime windowToUtc,
            InvoiceSubjectType subjectType,
            CancellationToken _cancellationToken)
        {
            // An empty or reversed range returns null without calling the server.
            if (windowToUtc <= windowFromUtc)
            {
                return null;
            }

            EncryptionData exportEncryption = CryptographyService.GetEncryptionData();

            InvoiceQueryFilters filters = new()
            {
                SubjectType = subjectType,
                DateRange = new DateRange
                {
                    DateType = DateType.PermanentStorage,
                    From = windowFromUtc,
                    To = windowToUtc,
                    RestrictToPermanentStorageHwmDate = false
                }
            };

            InvoiceExportRequest request = new()
            {
                Filters = filters,
                Encryption = exportEncryption.EncryptionInfo
            };

            // The rate-limit wrapper makes at most 5 attempts on the InvoiceExport endpoint; the
            // static AccessToken must already be set by Authorize.
            var response = await KsefRateLimitWrapper.ExecuteWithRetryAsync(
                    ct => KsefClient.ExportInvoicesAsync(request, AccessToken.AccessToken, true, _cancellationToken), KsefApiEndpoint.InvoiceExport, LimitsClient, maxAttempts: 5, AccessToken.AccessToken, _cancellationToken).ConfigureAwait(false);

            if (!string.IsNullOrWhiteSpace(response?.ReferenceNumber))
            {
                _exportEncryptionByOperation[response.ReferenceNumber] = exportEncryption;
            }

            return response;
        }

        private async Task<InvoiceExportStatusResponse?> WaitForExportCompletionAsync(string referenceNumber, CancellationToken _cancellationToken)
        {
            // Each status call goes through the rate-limit wrapper with up to 5 attempts, and
            // polling stops once the status code equals 200.
            return await AsyncPollingUtils.PollAsync(
                async () => await KsefRateLimitWrapper.ExecuteWithRetryAsync(
                    ct => KsefClient.GetInvoiceExportStatusAsync(referenceNumber, AccessToken.AccessToken, ct),
                    KsefApiEndpoint.InvoiceExport,
                    LimitsClient,
                    maxAttempts: 5, AccessToken.AccessToken, _cancellationToken).ConfigureAwait(false),
                status => status?.Status?.Code == SuccessStatusCode,
                delay: ExportPollingDelay,
                maxAttempts: MaxExportStatusRetries,
                cancellationToken: _cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// For a truncated package the next export resumes from the last permanent storage date it
        /// contains; otherwise from the high-water-mark date when present; with neither the point
        /// is removed so the window start is used again. Dates are stored in UTC.
        /// </summary>
        private static void UpdateContinuationPointIfNeeded(
            Dictionary<InvoiceSubjectType, DateTime?> continuationPoints,
            InvoiceSubjectType subjectType,
            InvoiceExportPackage package)
        {
            if (package.IsTruncated && package.LastPermanentStorageDate.HasValue)
            {
                continuationPoints[subjectType] = package.LastPermanentStorageDate.Value.UtcDateTime;
            }
            else if (package.PermanentStorageHwmDate.HasValue)
            {
                continuationPoints[subjectType] = package.PermanentStorageHwmDate.Value.UtcDateTime;
            }
            else
            {
                continuationPoints.Remove(subjectType);
            }
        }

        /// <summary>
        /// Builds the request from the challenge and the context, with the subject identified by
        /// certificate subject unless told otherwise, and with no authorization policy.
        /// </summary>
        static AuthenticationTokenRequest GetAuthorizationTokenRequest(
            string challengeToken,
            AuthenticationTokenContextIdentifierType contextIdentifierType,
            string contextIdentifier,
            AuthenticationTokenSubjectIdentifierTypeEnum subjectIdentifierTypeEnum = AuthenticationTokenSubjectIdentifierTypeEnum.CertificateSubject
            )
        {
            AuthenticationTokenRequest authTokenRequest = AuthTokenRequestBuilder
                .Create()
                .WithChallenge(challengeToken)
                .WithContext(contextIdentifierType, contextIdentifier)
                .WithIdentifierType(subjectIdentifierTypeEnum)
                .WithAuthorizationPolicy(null) // authorizationPolicy
                .Build();
            return authTokenRequest;
        }

        /// <summary>
        /// One export to run: a date range and the subject type to filter by.
        /// </summary>
        private sealed record ExportTask(DateTime From, DateTime To, InvoiceSubjectType SubjectType);
        /// <summary>
        /// An invoice's metadata summary paired with the XML text of the same invoice from its
        /// package.
        /// </summary>
        public sealed record InvoiceResult(InvoiceSummary summary, string xmlData);
        private sealed record PackageProcessingResult(IReadOnlyCollection<InvoiceSummary> MetadataSummaries, IReadOnlyDictionary<string, string> InvoiceXmlFiles);
        /// <summary>
        /// Positional record, so SendInvoiceBatch can deconstruct it into three variables.
        /// </summary>
        private sealed record OpenBatchSessionResult(string ReferenceNumber, OpenBatchSessionResponse OpenBatchSessionResponse, List<BatchPartSendingInfo> EncryptedParts);
    }
}
