namespace ExternalAccountancy.Dao;

/// <summary>
/// RakSQL VAT rate ids for the JPK_VAT fields, the same ids as the KSeF rate map.
/// </summary>
public enum TaxRates
{
    /// <summary>K_10, exempt ("zw").</summary>
    T0 = 6,
    /// <summary>K_11, outside the country ("np").</summary>
    Us0 = 7,
    /// <summary>K_13, 0% domestic.</summary>
    Tk0 = 8,
    T23 = 12,
    T8 = 13,
    T5 = 15
}

/// <summary>
/// JPK_VAT document side, stored in DaoExternalDocument.DocumetnType (0 is a sale).
/// </summary>
public enum DocumentTypes
{
    FSS = 0,
    FZT = 1
}
