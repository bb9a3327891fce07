// Stand-in for the KSeF client library (KSeF.Client): registration, crypto, sign-in request and signature, and the
// small clients, written from the project's calls. The crypto is real: AES-256-CBC session keys encrypted with the
// service's RSA key (OAEP; SHA-1 here, the padding Mono's RSA supports), SHA-256 hashes, XML-DSig signatures.
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using KSeF.Client.Clients;
using KSeF.Client.Core.Interfaces.Clients;
using KSeF.Client.Core.Interfaces.Rest;
using KSeF.Client.Core.Interfaces.Services;
using KSeF.Client.Core.Models.Authorization;
using KSeF.Client.Core.Models.QRCode;
using KSeF.Client.Core.Models.RateLimits;
using KSeF.Client.Core.Models.Sessions;
using KSeF.Client.DI;
using Microsoft.Extensions.DependencyInjection;

namespace KSeF.Client.DI
{
    public class KSeFClientOptions
    {
        /// <summary>The service's address; here the folder of the local KSeF store.</summary>
        public string BaseUrl { get; set; }
        public string BaseQRUrl { get; set; }
        public Dictionary<string, string> CustomHeaders { get; set; }
    }

    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddKSeFClient(this IServiceCollection services, Action<KSeFClientOptions> configure)
        {
            var options = new KSeFClientOptions();
            configure(options);
            services.AddSingleton(options);
            services.AddSingleton<IRestClient, RestClient>();
            services.AddSingleton<IKSeFClient, KSeFClient>();
            services.AddSingleton<ILimitsClient, LimitsClient>();
            services.AddSingleton<ITestDataClient, TestDataClient>();
            services.AddSingleton<IVerificationLinkService, Api.Services.VerificationLinkService>();
            return services;
        }
    }
}

namespace KSeF.Client.Clients
{
    /// <summary>
    /// These three classes have empty bodies in this stub, so they send no requests, unlike the
    /// library's clients, which call the KSeF REST API.
    /// </summary>
    public sealed class CryptographyClient : ICryptographyClient { }

    internal sealed class RestClient : IRestClient { }

    internal sealed class LimitsClient : ILimitsClient { }

    internal sealed class TestDataClient : ITestDataClient
    {
        // The local store enforces no rate limits, so there is nothing to set or restore.
        public Task SetRateLimitsAsync(EffectiveApiRateLimitsRequest requestPayload, string accessToken, CancellationToken cancellationToken = default) => Task.CompletedTask;

        public Task RestoreRateLimitsAsync(string accessToken, CancellationToken cancellationToken = default) => Task.CompletedTask;
    }
}

namespace KSeF.Client.Api.Services
{
    public sealed class DefaultCertificateFetcher : ICertificateFetcher
    {
        private readonly KSeFClientOptions options;

        public DefaultCertificateFetcher(KSeFClientOptions options) => this.options = options;

        /// <summary>
        /// Reads the key from the local store at BaseUrl, where the library's fetcher downloads the
        /// service's public key certificates from the KSeF API.
        /// </summary>
        public RSA GetSymmetricKeyEncryptionKey()
        {
            using RSA serviceKey = new LocalStore(options.BaseUrl).ServiceKey();
            RSA publicKey = RSA.Create();
            publicKey.ImportParameters(serviceKey.ExportParameters(false));
            return publicKey;
        }
    }

    public sealed class CryptographyService : ICryptographyService
    {
        private readonly ICertificateFetcher certificateFetcher;

        public CryptographyService(ICertificateFetcher certificateFetcher) => this.certificateFetcher = certificateFetcher;

        public EncryptionData GetEncryptionData()
        {
            using Aes aes = Aes.Create();
            aes.KeySize = 256;
            aes.GenerateKey();
            aes.GenerateIV();
            using RSA serviceKey = certificateFetcher.GetSymmetricKeyEncryptionKey();
            return new EncryptionData
            {
                CipherKey = aes.Key,
                CipherIv = aes.IV,
                EncryptionInfo = new EncryptionInfo
                {
                    EncryptedSymmetricKey = Convert.ToBase64String(serviceKey.Encrypt(aes.Key, RSAEncryptionPadding.OaepSHA1)),
                    InitializationVector = Convert.ToBase64String(aes.IV)
                }
            };
        }

        public FileMetadata GetMetaData(byte[] file) => new FileMetadata { FileSize = file.Length, HashSHA = Crypto.Sha256Base64(file) };

        public byte[] EncryptBytesWithAES256(byte[] content, byte[] key, byte[] iv) => Crypto.Aes256(true, content, key, iv);

        public byte[] DecryptBytesWithAES256(byte[] content, byte[] key, byte[] iv) => Crypto.Aes256(false, content, key, iv);
    }

    public static class SignatureService
    {
        /// <summary>Signs the document with an enveloped XML-DSig signature (RSA-SHA256) carrying the certificate.</summary>
        public static string Sign(string xml, X509Certificate2 certificate)
        {
            var document = new XmlDocument { PreserveWhitespace = true };
            document.LoadXml(xml);
            var signedXml = new SignedXml(document) { SigningKey = certificate.GetRSAPrivateKey() };
            signedXml.SignedInfo.SignatureMethod = Crypto.RsaSha256Url;
            var reference = new Reference("") { DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256" };
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            signedXml.AddReference(reference);
            signedXml.KeyInfo = new KeyInfo();
            signedXml.KeyInfo.AddClause(new KeyInfoX509Data(certificate));
            signedXml.ComputeSignature();
            document.DocumentElement.AppendChild(document.ImportNode(signedXml.GetXml(), true));
            return document.OuterXml;
        }
    }

    internal sealed class VerificationLinkService : IVerificationLinkService
    {
        private readonly KSeFClientOptions options;

        public VerificationLinkService(KSeFClientOptions options) => this.options = options;

        /// <summary>KOD II: {BaseQRUrl}/certificate/{context type}/{context}/{NIP}/{certificate serial}/{hash}/{signature of the link}.</summary>
        public string BuildCertificateVerificationUrl(string nip, QRCodeContextIdentifierType contextIdentifierType, string contextIdentifierValue,
            string invoiceHash, X509Certificate2 certificate, string privateKeyBase64)
        {
            string link = $"{options.BaseQRUrl.TrimEnd('/')}/certificate/{contextIdentifierType}/{contextIdentifierValue}/{nip}/{certificate.SerialNumber}/{Crypto.Base64Url(Convert.FromBase64String(invoiceHash))}";
            using ECDsa key = ECDsa.Create();
            key.ImportPkcs8PrivateKey(Convert.FromBase64String(privateKeyBase64), out _);
            return $"{link}/{Crypto.Base64Url(key.SignData(Encoding.UTF8.GetBytes(link), HashAlgorithmName.SHA256))}";
        }
    }
}

namespace KSeF.Client.Api.Services.Internal
{
    public static class CryptographyConfigInitializer
    {
        /// <summary>Checks that XML-DSig knows the RSA-SHA256 signature method the sign-in request is signed with
        /// (.NET Framework 4.6.2+ and Mono register it themselves).</summary>
        public static void EnsureInitialized()
        {
            if (CryptoConfig.CreateFromName(Crypto.RsaSha256Url) == null)
                throw new PlatformNotSupportedException($"XML-DSig signature method {Crypto.RsaSha256Url} is not available.");
        }
    }

    public sealed class CryptographyWarmupHostedService
    {
        private readonly ICertificateFetcher certificateFetcher;

        public CryptographyWarmupHostedService(ICertificateFetcher certificateFetcher) => this.certificateFetcher = certificateFetcher;

        /// <summary>Fetches the service's key once, so a store that can't be reached fails here. Finishes synchronously.</summary>
        public Task StartAsync(CancellationToken cancellationToken)
        {
            certificateFetcher.GetSymmetricKeyEncryptionKey().Dispose();
            return Task.CompletedTask;
        }
    }
}

namespace KSeF.Client.Api.Builders.Auth
{
    public sealed class AuthTokenRequestBuilder
    {
        private readonly AuthenticationTokenRequest request = new();

        public static AuthTokenRequestBuilder Create() => new();

        public AuthTokenRequestBuilder WithChallenge(string challenge)
        {
            request.Challenge = challenge;
            return this;
        }

        public AuthTokenRequestBuilder WithContext(AuthenticationTokenContextIdentifierType type, string value)
        {
            request.ContextIdentifierType = type;
            request.ContextIdentifierValue = value;
            return this;
        }

        public AuthTokenRequestBuilder WithIdentifierType(AuthenticationTokenSubjectIdentifierTypeEnum type)
        {
            request.SubjectIdentifierType = type;
            return this;
        }

        public AuthTokenRequestBuilder WithAuthorizationPolicy(XElement authorizationPolicy)
        {
            request.AuthorizationPolicy = authorizationPolicy;
            return this;
        }

        public AuthenticationTokenRequest Build() => request;
    }

    public static class AuthenticationTokenRequestSerializer
    {
        public static readonly XNamespace Namespace = "http://ksef.mf.gov.pl/auth/token/2.0";

        public static string SerializeToXmlString(AuthenticationTokenRequest request)
        {
            string subjectType = request.SubjectIdentifierType.ToString();
            return new XElement(Namespace + "AuthTokenRequest",
                new XElement(Namespace + "Challenge", request.Challenge),
                new XElement(Namespace + "ContextIdentifier", new XElement(Namespace + request.ContextIdentifierType.ToString(), request.ContextIdentifierValue)),
                new XElement(Namespace + "SubjectIdentifierType", char.ToLowerInvariant(subjectType[0]) + subjectType.Substring(1)),
                request.AuthorizationPolicy).ToString(SaveOptions.DisableFormatting);
        }
    }
}

namespace KSeF.Client.Extensions
{
    public static class CertificateExtensions
    {
        /// <summary>A copy of the certificate with its private key, read from encrypted PKCS#8 PEM.</summary>
        public static X509Certificate2 MergeWithPemKey(this X509Certificate2 certificate, string privateKeyPem, string password)
        {
            if (certificate.GetKeyAlgorithm() == "1.2.840.10045.2.1")
            {
                ECDsa ecdsa = ECDsa.Create();
                ecdsa.ImportFromEncryptedPem(privateKeyPem.AsSpan(), password.AsSpan());
                return certificate.CopyWithPrivateKey(ecdsa);
            }
            RSA rsa = RSA.Create();
            rsa.ImportFromEncryptedPem(privateKeyPem.AsSpan(), password.AsSpan());
            return certificate.CopyWithPrivateKey(rsa);
        }
    }
}

namespace KSeF.Client
{
    internal static class Crypto
    {
        public const string RsaSha256Url = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";

        public static byte[] Aes256(bool encrypt, byte[] content, byte[] key, byte[] iv)
        {
            using Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            using ICryptoTransform transform = encrypt ? aes.CreateEncryptor(key, iv) : aes.CreateDecryptor(key, iv);
            return transform.TransformFinalBlock(content, 0, content.Length);
        }

        public static string Sha256Base64(byte[] content)
        {
            using SHA256 sha = SHA256.Create();
            return Convert.ToBase64String(sha.ComputeHash(content));
        }

        public static string Base64Url(byte[] data) => Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}
