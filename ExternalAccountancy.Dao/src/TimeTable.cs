namespace ExternalAccountancy.Dao;

/// <summary>
/// Imported with "using static" by the KSeF import screen; it has no members yet.
/// </summary>
public static class TimeTable
{
}
