/*
 * Names eight permission areas numbered 1 to 8, KSeF import and export among them, so a default
 * zero matches none.
 */
namespace ExternalAccountancy.Utils
{
    public enum PermissionContexts
    {
        User = 1,
        Role = 2,
        Lock = 3,
        Settings = 4,
        AccountancyDocImport = 5,
        Customer = 6,
        ImportFromKSeF = 7,
        ExportToKSeF = 8
    }
}
