using System;
using System.Data;

namespace ExternalAccountancy.Utils
{
    /// <summary>
    /// Reads a user's KSeF certificate, its key and the key's password from a
    /// DaoUser.GetUserKSeFCertDetails row: the online one (CERTYFIKAT, KLUCZ, HASLO) or the offline one
    /// (CERTYFIKAT_OFFLINE, KLUCZ_CERT_OFFLINE, HASLO_CERT_OFFLINE). A certificate stored encrypted
    /// (ENC_ONL / ENC_OFL = 1) was encrypted by a tool outside this program with a key that this
    /// program does not hold, so it is refused.
    /// </summary>
    public static class SymmetricEncryptor
    {
        public static (byte[] cert, byte[] key, string pswd) DecodeCert(DataRow dr, bool isOnline = false)
        {
            string suffix = isOnline ? "" : "_OFFLINE";
            object encrypted = dr[isOnline ? "ENC_ONL" : "ENC_OFL"];
            if (encrypted != DBNull.Value && Convert.ToInt32(encrypted) == 1)
                throw new NotSupportedException("Certyfikat KSeF użytkownika jest zaszyfrowany kluczem, którego ten program nie posiada. Wczytaj certyfikat ponownie.");
            byte[] cert = dr["CERTYFIKAT" + suffix] as byte[];
            byte[] key = dr[isOnline ? "KLUCZ" : "KLUCZ_CERT_OFFLINE"] as byte[];
            string pswd = dr["HASLO" + (isOnline ? "" : "_CERT_OFFLINE")] as string;
            return (cert, key, pswd);
        }
    }
}
