namespace ExternalAccountancy.Dao.Common;

/// <summary>
/// The database user and password that Connection.Open puts in place of DB_USER and DB_PASS.
/// </summary>
public static class Config
{
    public static string User { get; set; } = "";
    public static string Password { get; set; } = "";
}
