// Stand-in for the KSeF client library (KSeF.Client): the interfaces the project resolves and calls.
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using KSeF.Client.Core.Models;
using KSeF.Client.Core.Models.Authorization;
using KSeF.Client.Core.Models.Invoices;
using KSeF.Client.Core.Models.QRCode;
using KSeF.Client.Core.Models.RateLimits;
using KSeF.Client.Core.Models.Sessions;
using KSeF.Client.Core.Models.Sessions.BatchSession;

namespace KSeF.Client.Core.Interfaces.Clients
{
    public interface IKSeFClient
    {
        Task<AuthenticationChallengeResponse> GetAuthChallengeAsync(CancellationToken cancellationToken = default);
        Task<SignatureResponse> SubmitXadesAuthRequestAsync(string signedXML, bool verifyCertificateChain = false, bool enforceXadesCompliance = false, CancellationToken cancellationToken = default);
        Task<AuthStatus> GetAuthStatusAsync(string authOperationReferenceNumber, string authenticationToken, CancellationToken cancellationToken = default);
        Task<AuthenticationOperationStatusResponse> GetAccessTokenAsync(string authenticationToken, CancellationToken cancellationToken = default);
        Task<RefreshTokenResponse> RefreshAccessTokenAsync(string refreshToken, CancellationToken cancellationToken = default);

        Task<OpenBatchSessionResponse> OpenBatchSessionAsync(OpenBatchSessionRequest requestPayload, string accessToken, CancellationToken cancellationToken = default);
        Task SendBatchPartsAsync(OpenBatchSessionResponse openBatchSessionResponse, ICollection<BatchPartSendingInfo> parts, CancellationToken cancellationToken = default);
        Task CloseBatchSessionAsync(string batchSessionReferenceNumber, string accessToken, CancellationToken cancellationToken = default);
        Task<SessionStatusResponse> GetSessionStatusAsync(string sessionReferenceNumber, string accessToken, CancellationToken cancellationToken = default);
        Task<SessionInvoicesResponse> GetSessionInvoicesAsync(string sessionReferenceNumber, string accessToken, int pageSize = 10, string continuationToken = null, CancellationToken cancellationToken = default);
        Task<SessionInvoicesResponse> GetSessionFailedInvoicesAsync(string sessionReferenceNumber, string accessToken, int pageSize = 10, string continuationToken = null, CancellationToken cancellationToken = default);

        Task<OperationResponse> ExportInvoicesAsync(InvoiceExportRequest requestPayload, string accessToken, bool includeMetadata = true, CancellationToken cancellationToken = default);
        Task<InvoiceExportStatusResponse> GetInvoiceExportStatusAsync(string referenceNumber, string accessToken, CancellationToken cancellationToken = default);
    }

    public interface ILimitsClient { }

    public interface ITestDataClient
    {
        Task SetRateLimitsAsync(EffectiveApiRateLimitsRequest requestPayload, string accessToken, CancellationToken cancellationToken = default);
        Task RestoreRateLimitsAsync(string accessToken, CancellationToken cancellationToken = default);
    }

    public interface ICryptographyClient { }
}

namespace KSeF.Client.Core.Interfaces.Rest
{
    public interface IRestClient { }
}

namespace KSeF.Client.Core.Interfaces.Services
{
    public interface ICryptographyService
    {
        EncryptionData GetEncryptionData();
        FileMetadata GetMetaData(byte[] file);
        byte[] EncryptBytesWithAES256(byte[] content, byte[] key, byte[] iv);
        byte[] DecryptBytesWithAES256(byte[] content, byte[] key, byte[] iv);
    }

    public interface ICertificateFetcher
    {
        /// <summary>The service's public key that session keys are encrypted with.</summary>
        RSA GetSymmetricKeyEncryptionKey();
    }

    public interface IVerificationLinkService
    {
        string BuildCertificateVerificationUrl(string nip, QRCodeContextIdentifierType contextIdentifierType, string contextIdentifierValue,
            string invoiceHash, X509Certificate2 certificate, string privateKeyBase64);
    }
}
