/*
 * Exposes the running assembly, its version and a timestamp read from the assembly file's header
 * bytes, each computed on first access and cached in a static nullable field.
 */
using System;
using System.IO;
using System.Reflection;

namespace ExternalAccountancy.Dao;
/// <summary>
/// Klasa daje dostęp do daty kompilacji
/// </summary>
public class DaoLinkerInfo
{
    private static Assembly? executingAssembly;
    private static Version? executingAssemblyVersion;

    private static DateTime? compileDate;

    /// <summary>
    /// Wykonywane środowisko
    /// </summary>
    public static Assembly ExecutingAssembly => executingAssembly ??= Assembly.GetExecutingAssembly();
    public static Version ExecutingAssemblyVersion => executingAssemblyVersion ??= ExecutingAssembly.GetName().Version;

    /// <summary>
    /// Data kompilacji
    /// </summary>
    public static DateTime CompileDate
    {
        get
        {
            // The file is opened only on the first call; later calls return the cached value.
            compileDate ??= RetrieveLinkerTimestamp(ExecutingAssembly.Location);

            return compileDate.GetValueOrDefault();
        }
    }

    /// <summary>
    /// Pobranie znacznika czasu (wykorzystane jako data kompilacji)
    /// </summary>
    /// <param name="filePath"></param>
    private static DateTime RetrieveLinkerTimestamp(string filePath)
    {
        byte[] data = new byte[2048];

        FileStream? stream = null;

        try
        {
            stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            stream.Read(data, 0, 2048);
        }
        finally
        {
            stream?.Close();
        }

        // The Int32 at offset 0x3c gives a position, and the Int32 eight bytes past it is read as
        // seconds since 1970; both must fall inside the 2048 bytes read above, or BitConverter
        // throws.
        int secondsSince1970 = BitConverter.ToInt32(data, BitConverter.ToInt32(data, 0x3c) + 8);

        DateTime result = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(secondsSince1970);

        TimeSpan offset = TimeZone.CurrentTimeZone.GetUtcOffset(result);

        // Only the whole hours of the local offset are added, so a +5:30 zone shifts the result by
        // 5 hours.
        return result.AddHours(offset.Hours);
    }
}
