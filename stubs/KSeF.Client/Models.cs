// Stand-in for the KSeF client library (KSeF.Client): the models the project uses, with the members its calls
// and the local KSeF store (KSeFClient.cs) need.
using System.Xml.Linq;
using KSeF.Client.Core.Models.Invoices;
using KSeF.Client.Core.Models.Sessions;

namespace KSeF.Client.Core.Models
{
    public class StatusInfo
    {
        public int Code { get; set; }
        public string Description { get; set; }
        public List<string> Details { get; set; }
    }

    public class OperationResponse
    {
        public string ReferenceNumber { get; set; }
    }
}

namespace KSeF.Client.Core.Models.Authorization
{
    public enum AuthenticationTokenContextIdentifierType { Nip }

    public enum AuthenticationTokenSubjectIdentifierTypeEnum { CertificateSubject }

    public class AuthenticationChallengeResponse
    {
        public string Challenge { get; set; }
    }

    public class AuthenticationTokenRequest
    {
        public string Challenge { get; set; }
        public AuthenticationTokenContextIdentifierType ContextIdentifierType { get; set; }
        public string ContextIdentifierValue { get; set; }
        public AuthenticationTokenSubjectIdentifierTypeEnum SubjectIdentifierType { get; set; }
        public XElement AuthorizationPolicy { get; set; }
    }

    public class TokenInfo
    {
        public string Token { get; set; }
        public DateTimeOffset ValidUntil { get; set; }
    }

    public class SignatureResponse
    {
        public string ReferenceNumber { get; set; }
        public TokenInfo AuthenticationToken { get; set; }
    }

    public class AuthStatus
    {
        public StatusInfo Status { get; set; }
    }

    public class AuthenticationOperationStatusResponse
    {
        public TokenInfo AccessToken { get; set; }
        public TokenInfo RefreshToken { get; set; }
    }

    public class RefreshTokenResponse
    {
        public TokenInfo AccessToken { get; set; }
    }
}

namespace KSeF.Client.Core.Models.QRCode
{
    public enum QRCodeContextIdentifierType { Nip }
}

namespace KSeF.Client.Core.Models.RateLimits
{
    public class EffectiveApiRateLimitValues
    {
        public int PerSecond { get; set; }
        public int PerMinute { get; set; }
        public int PerHour { get; set; }
    }

    public class EffectiveApiRateLimits
    {
        public EffectiveApiRateLimitValues OnlineSession { get; set; }
        public EffectiveApiRateLimitValues BatchSession { get; set; }
        public EffectiveApiRateLimitValues InvoiceSend { get; set; }
        public EffectiveApiRateLimitValues InvoiceStatus { get; set; }
        public EffectiveApiRateLimitValues SessionList { get; set; }
        public EffectiveApiRateLimitValues SessionInvoiceList { get; set; }
        public EffectiveApiRateLimitValues SessionMisc { get; set; }
        public EffectiveApiRateLimitValues InvoiceMetadata { get; set; }
        public EffectiveApiRateLimitValues InvoiceExport { get; set; }
        public EffectiveApiRateLimitValues InvoiceExportStatus { get; set; }
        public EffectiveApiRateLimitValues InvoiceDownload { get; set; }
        public EffectiveApiRateLimitValues Other { get; set; }
    }

    public class EffectiveApiRateLimitsRequest
    {
        public EffectiveApiRateLimits RateLimits { get; set; }
    }
}

namespace KSeF.Client.Core.Models.Invoices
{
    public enum SystemCode { FA3 }

    public static class SystemCodeHelper
    {
        public static string GetSystemCode(SystemCode code) => code switch
        {
            SystemCode.FA3 => "FA (3)",
            _ => code.ToString()
        };
    }

    /// <summary>Subject1: the signed-in NIP is the seller; Subject2: it is the buyer.</summary>
    public enum InvoiceSubjectType { Subject1, Subject2 }

    public enum DateType { PermanentStorage }

    public class DateRange
    {
        public DateType DateType { get; set; }
        public DateTime From { get; set; }
        public DateTime To { get; set; }
        public bool RestrictToPermanentStorageHwmDate { get; set; }
    }

    public class InvoiceQueryFilters
    {
        public InvoiceSubjectType SubjectType { get; set; }
        public DateRange DateRange { get; set; }
    }

    public class InvoiceExportRequest
    {
        public InvoiceQueryFilters Filters { get; set; }
        public EncryptionInfo Encryption { get; set; }
    }

    public class InvoiceExportPackagePart
    {
        public int OrdinalNumber { get; set; }
        public string Url { get; set; }
    }

    public class InvoiceExportPackage
    {
        public List<InvoiceExportPackagePart> Parts { get; set; }
        public bool IsTruncated { get; set; }
        public DateTimeOffset? LastPermanentStorageDate { get; set; }
        public DateTimeOffset? PermanentStorageHwmDate { get; set; }
    }

    public class InvoiceExportStatusResponse
    {
        public StatusInfo Status { get; set; }
        public InvoiceExportPackage Package { get; set; }
    }

    public class InvoicePackageMetadata
    {
        public List<InvoiceSummary> Invoices { get; set; }
    }

    public enum IdentifierType { None, Nip, VatUe, Other }

    public enum InvoicingMode { Online, Offline }

    public enum InvoiceType { Vat, Zal, Kor, Roz, Upr, KorZal, KorRoz }

    public class SubjectIdentifier
    {
        public IdentifierType Type { get; set; }
        public string Value { get; set; }
    }

    public class InvoiceSeller
    {
        public string Nip { get; set; }
        public string Name { get; set; }
    }

    public class InvoiceBuyer
    {
        public SubjectIdentifier Identifier { get; set; } = new();
        public string Name { get; set; }
    }

    public class InvoiceThirdSubject
    {
        public SubjectIdentifier Identifier { get; set; } = new();
        public string Name { get; set; }
        public int Role { get; set; }
    }

    public class InvoiceSummary
    {
        public string KsefNumber { get; set; }
        public string InvoiceNumber { get; set; }
        public DateTimeOffset IssueDate { get; set; }
        public DateTimeOffset InvoicingDate { get; set; }
        public DateTimeOffset AcquisitionDate { get; set; }
        public DateTimeOffset PermanentStorageDate { get; set; }
        public InvoiceSeller Seller { get; set; } = new();
        public InvoiceBuyer Buyer { get; set; } = new();
        public List<InvoiceThirdSubject> ThirdSubjects { get; set; } = new();
        public decimal NetAmount { get; set; }
        public decimal GrossAmount { get; set; }
        public decimal VatAmount { get; set; }
        public string Currency { get; set; }
        public InvoicingMode InvoicingMode { get; set; }
        public InvoiceType InvoiceType { get; set; }
        public FormCode FormCode { get; set; } = new();
        public bool IsSelfInvoicing { get; set; }
        public bool HasAttachment { get; set; }
        public string InvoiceHash { get; set; }
    }
}

namespace KSeF.Client.Core.Models.Sessions
{
    public class FormCode
    {
        public string SystemCode { get; set; }
        public string SchemaVersion { get; set; }
        public string Value { get; set; }
    }

    /// <summary>The session's AES-256 key and IV, and the key as encrypted for the service.</summary>
    public class EncryptionData
    {
        public byte[] CipherKey { get; set; }
        public byte[] CipherIv { get; set; }
        public EncryptionInfo EncryptionInfo { get; set; }
    }

    public class EncryptionInfo
    {
        public string EncryptedSymmetricKey { get; set; }
        public string InitializationVector { get; set; }
    }

    public class FileMetadata
    {
        public long FileSize { get; set; }
        public string HashSHA { get; set; }
    }

    public class SessionStatusResponse
    {
        public StatusInfo Status { get; set; }
        public int InvoiceCount { get; set; }
        public int SuccessfulInvoiceCount { get; set; }
        public int FailedInvoiceCount { get; set; }
    }

    public class SessionInvoice
    {
        public int OrdinalNumber { get; set; }
        public string InvoiceFileName { get; set; }
        public string InvoiceNumber { get; set; }
        public string KsefNumber { get; set; }
        public string InvoiceHash { get; set; }
        public string UpoDownloadUrl { get; set; }
        public DateTimeOffset? AcquisitionDate { get; set; }
        public StatusInfo Status { get; set; }
    }

    public class SessionInvoicesResponse
    {
        public List<SessionInvoice> Invoices { get; set; }
        public string ContinuationToken { get; set; }
    }
}

namespace KSeF.Client.Core.Models.Sessions.BatchSession
{
    public class BatchPartSendingInfo
    {
        public byte[] Data { get; set; }
        public int OrdinalNumber { get; set; }
        public FileMetadata Metadata { get; set; }
    }

    public class BatchFilePartInfo
    {
        public int OrdinalNumber { get; set; }
        public long FileSize { get; set; }
        public string FileHash { get; set; }
    }

    public class BatchFileInfo
    {
        public long FileSize { get; set; }
        public string FileHash { get; set; }
        public List<BatchFilePartInfo> FileParts { get; set; }
    }

    public class OpenBatchSessionRequest
    {
        public FormCode FormCode { get; set; }
        public BatchFileInfo BatchFile { get; set; }
        public EncryptionInfo Encryption { get; set; }
    }

    public class PackagePartUploadRequest
    {
        public int OrdinalNumber { get; set; }
        public string Url { get; set; }
    }

    public class OpenBatchSessionResponse
    {
        public string ReferenceNumber { get; set; }
        public List<PackagePartUploadRequest> PartUploadRequests { get; set; }
    }
}

namespace KSeF.Client.Core.Models.Sessions.OnlineSession
{
    // KSeFTool imports this namespace but sends invoices only in batch sessions, so it uses none of its types;
    // the online session's answer is the one type kept here, without members.
    public class OpenOnlineSessionResponse
    {
    }
}

namespace KSeF.Client.Core.Exceptions
{
    /// <summary>An error answer of the service, with its HTTP status (429 when a rate limit is hit).</summary>
    public class KsefApiException : Exception
    {
        public KsefApiException(string message, System.Net.HttpStatusCode statusCode) : base(message)
        {
            StatusCode = statusCode;
        }

        public System.Net.HttpStatusCode StatusCode { get; }
    }
}
