// Stand-in for .NET 5+ APIs that net48 and Mono lack: X509Certificate2.CreateFromPem, ImportFromEncryptedPem,
// ImportPkcs8PrivateKey and ExportPkcs8PrivateKey, written from the project's calls. Keys are read as the real
// APIs read them: PEM "ENCRYPTED PRIVATE KEY" holding PKCS#8 with PBES2 (PBKDF2, AES-CBC).
using System.Formats.Asn1;
using System.Linq;
using System.Text;

namespace System.Security.Cryptography.X509Certificates
{
    public static class X509Certificate2PemExtensions
    {
        extension(X509Certificate2)
        {
            public static X509Certificate2 CreateFromPem(string certPem) => new X509Certificate2(PemKeyExtensions.PemData(certPem, "CERTIFICATE"));
        }
    }
}

namespace System.Security.Cryptography
{
    public static class PemKeyExtensions
    {
        private const string EcPublicKeyOid = "1.2.840.10045.2.1";

        public static void ImportFromEncryptedPem(this RSA rsa, ReadOnlySpan<char> input, ReadOnlySpan<char> password)
        {
            // The algorithm that ReadPrivateKey reports is discarded, so any PKCS#8 key is parsed
            // as if it were RSA. .NET's RSA.ImportFromEncryptedPem refuses a key of another
            // algorithm with a CryptographicException.
            AsnReader key = ReadPrivateKey(DecryptPkcs8(input.ToString(), password.ToString()), out _, out _).ReadSequence();
            key.ReadInteger();
            byte[] n = Unsigned(key), e = Unsigned(key), d = Unsigned(key), p = Unsigned(key), q = Unsigned(key);
            byte[] dp = Unsigned(key), dq = Unsigned(key), qi = Unsigned(key);
            int half = (n.Length + 1) / 2;
            rsa.ImportParameters(new RSAParameters
            {
                Modulus = n, Exponent = e, D = Pad(d, n.Length), P = Pad(p, half), Q = Pad(q, half),
                DP = Pad(dp, half), DQ = Pad(dq, half), InverseQ = Pad(qi, half)
            });
        }

        public static void ImportFromEncryptedPem(this ECDsa ecdsa, ReadOnlySpan<char> input, ReadOnlySpan<char> password) =>
            ecdsa.ImportPkcs8PrivateKey(DecryptPkcs8(input.ToString(), password.ToString()), out _);

        public static void ImportPkcs8PrivateKey(this ECDsa ecdsa, ReadOnlySpan<byte> source, out int bytesRead)
        {
            byte[] privateKeyInfo = source.ToArray();
            AsnReader key = ReadPrivateKey(privateKeyInfo, out string algorithm, out string curve).ReadSequence();
            if (algorithm != EcPublicKeyOid)
                throw new CryptographicException($"Not an EC private key ({algorithm}).");
            key.ReadInteger();
            byte[] d = key.ReadOctetString();
            var parametersTag = new Asn1Tag(TagClass.ContextSpecific, 0);
            // The curve given in the key's own [0] parameters is skipped, so only a curve named in
            // the algorithm identifier is used. .NET also takes the curve from here.
            if (key.PeekTag().HasSameClassAndValue(parametersTag))
                key.ReadSequence(parametersTag);
            byte[] q = key.ReadSequence(new Asn1Tag(TagClass.ContextSpecific, 1)).ReadBitString(out _);
            int size = (q.Length - 1) / 2;
            ecdsa.ImportParameters(new ECParameters
            {
                Curve = ECCurve.CreateFromValue(curve), D = d,
                Q = new ECPoint { X = q.Skip(1).Take(size).ToArray(), Y = q.Skip(1 + size).ToArray() }
            });
            // Set to the length of the whole input, whereas .NET counts only the bytes of the
            // PrivateKeyInfo and ignores anything after it.
            bytesRead = privateKeyInfo.Length;
        }

        public static byte[] ExportPkcs8PrivateKey(this ECDsa ecdsa)
        {
            ECParameters parameters = ecdsa.ExportParameters(true);
            var ecKey = new AsnWriter(AsnEncodingRules.DER);
            using (ecKey.PushSequence())
            {
                ecKey.WriteInteger(1);
                ecKey.WriteOctetString(parameters.D);
                using (ecKey.PushSequence(new Asn1Tag(TagClass.ContextSpecific, 1)))
                    ecKey.WriteBitString(new byte[] { 4 }.Concat(parameters.Q.X).Concat(parameters.Q.Y).ToArray());
            }
            var writer = new AsnWriter(AsnEncodingRules.DER);
            using (writer.PushSequence())
            {
                writer.WriteInteger(0);
                using (writer.PushSequence())
                {
                    writer.WriteObjectIdentifier(EcPublicKeyOid);
                    writer.WriteObjectIdentifier(parameters.Curve.Oid.Value ?? new Oid(parameters.Curve.Oid.FriendlyName).Value);
                }
                writer.WriteOctetString(ecKey.Encode());
            }
            return writer.Encode();
        }

        internal static byte[] PemData(string pem, string label)
        {
            string begin = $"-----BEGIN {label}-----";
            int start = pem.IndexOf(begin, StringComparison.Ordinal);
            int end = pem.IndexOf($"-----END {label}-----", StringComparison.Ordinal);
            if (start < 0 || end < start)
                throw new CryptographicException($"No PEM '{label}' found.");
            start += begin.Length;
            return Convert.FromBase64String(pem.Substring(start, end - start));
        }

        // EncryptedPrivateKeyInfo (PBES2: PBKDF2 with an HMAC, AES-CBC) -> PrivateKeyInfo.
        private static byte[] DecryptPkcs8(string pem, string password)
        {
            try
            {
                AsnReader info = new AsnReader(PemData(pem, "ENCRYPTED PRIVATE KEY"), AsnEncodingRules.DER).ReadSequence();
                AsnReader algorithm = info.ReadSequence();
                // Only PBES2 with an AES cipher is decrypted here. .NET's ImportFromEncryptedPem
                // also reads PBES1 keys and PBES2 keys encrypted with 3DES-CBC.
                if (algorithm.ReadObjectIdentifier() != "1.2.840.113549.1.5.13")
                    throw new CryptographicException("Only PBES2-encrypted keys are supported.");
                AsnReader pbes2 = algorithm.ReadSequence();
                AsnReader kdf = pbes2.ReadSequence();
                kdf.ReadObjectIdentifier();
                AsnReader kdfParams = kdf.ReadSequence();
                byte[] salt = kdfParams.ReadOctetString();
                int iterations = (int)kdfParams.ReadInteger();
                if (kdfParams.HasData && kdfParams.PeekTag().HasSameClassAndValue(Asn1Tag.Integer))
                    kdfParams.ReadInteger();
                string prf = kdfParams.HasData ? kdfParams.ReadSequence().ReadObjectIdentifier() : "1.2.840.113549.2.7";
                HashAlgorithmName hash = prf switch
                {
                    "1.2.840.113549.2.7" => HashAlgorithmName.SHA1,
                    "1.2.840.113549.2.9" => HashAlgorithmName.SHA256,
                    "1.2.840.113549.2.10" => HashAlgorithmName.SHA384,
                    "1.2.840.113549.2.11" => HashAlgorithmName.SHA512,
                    _ => throw new CryptographicException($"Unsupported PBKDF2 PRF {prf}.")
                };
                AsnReader cipher = pbes2.ReadSequence();
                int keySize = cipher.ReadObjectIdentifier() switch
                {
                    "2.16.840.1.101.3.4.1.2" => 16,
                    "2.16.840.1.101.3.4.1.22" => 24,
                    "2.16.840.1.101.3.4.1.42" => 32,
                    string oid => throw new CryptographicException($"Unsupported key cipher {oid}.")
                };
                byte[] iv = cipher.ReadOctetString();
                byte[] encrypted = info.ReadOctetString();
                using var kdf2 = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(password), salt, iterations, hash);
                using Aes aes = Aes.Create();
                using ICryptoTransform decryptor = aes.CreateDecryptor(kdf2.GetBytes(keySize), iv);
                return decryptor.TransformFinalBlock(encrypted, 0, encrypted.Length);
            }
            catch (Exception ex) when (!(ex is CryptographicException))
            {
                throw new CryptographicException("The encrypted private key could not be read.", ex);
            }
        }

        // PrivateKeyInfo -> the algorithm's key structure.
        private static AsnReader ReadPrivateKey(byte[] privateKeyInfo, out string algorithm, out string parameter)
        {
            try
            {
                AsnReader info = new AsnReader(privateKeyInfo, AsnEncodingRules.DER).ReadSequence();
                info.ReadInteger();
                AsnReader algorithmId = info.ReadSequence();
                algorithm = algorithmId.ReadObjectIdentifier();
                parameter = algorithmId.HasData && algorithmId.PeekTag().HasSameClassAndValue(Asn1Tag.ObjectIdentifier) ? algorithmId.ReadObjectIdentifier() : null;
                return new AsnReader(info.ReadOctetString(), AsnEncodingRules.DER);
            }
            catch (AsnContentException ex)
            {
                throw new CryptographicException("The private key could not be read; the password may be wrong.", ex);
            }
        }

        private static byte[] Unsigned(AsnReader reader) => reader.ReadIntegerBytes().ToArray().SkipWhile(b => b == 0).ToArray();

        private static byte[] Pad(byte[] value, int length) => new byte[Math.Max(0, length - value.Length)].Concat(value).ToArray();
    }
}
