namespace ExternalAccountancy.Dao;

/// <summary>
/// Decodes the licence's extra data (DaoRegistration.ExtraData) into the source flags. The encoding
/// belongs to the licence generator and is not part of this code: this class exists so that the
/// code compiles and decodes nothing; it is reached only with a licence key.
/// </summary>
public static class Bit12Encoder
{
    public static string Decode(string data)
    {
        return "";
    }
}
