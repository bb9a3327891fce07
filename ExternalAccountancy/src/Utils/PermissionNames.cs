namespace ExternalAccountancy.Utils
{
    /// <summary>
    /// Permission names within a context; each is stored as its name in EAC_UPR.NAZWA.
    /// </summary>
    public enum PermissionNames
    {
        Import,
        Edit,
        Execute
    }
}
