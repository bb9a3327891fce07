/*
 * Computes a CRC-32 checksum over the UTF-8 bytes of a string using a 256-entry lookup table that
 * is built once per instance, and formats a result as eight uppercase hex digits.
 */
using System.Text;

namespace ExternalAccountancy.Utils;

/// <summary>
/// The standard CRC-32 (polynomial 0xEDB88320, reflected, initial and final value 0xFFFFFFFF).
/// </summary>
public class Crc32
{
    private readonly uint[] table = new uint[256];

    public Crc32()
    {
        for (uint i = 0; i < 256; i++)
        {
            uint c = i;
            for (int k = 0; k < 8; k++)
                c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
            table[i] = c;
        }
    }

    public uint CRC(string text)
    {
        uint crc = 0xFFFFFFFFu;
        foreach (byte b in Encoding.UTF8.GetBytes(text))
            crc = table[(crc ^ b) & 0xFF] ^ (crc >> 8);
        return crc ^ 0xFFFFFFFFu;
    }

    public static string FormatCRC32Result(uint result)
    {
        return result.ToString("X8");
    }
}
