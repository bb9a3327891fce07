namespace ExternalAccountancy.Dao;

/// <summary>
/// Side of a document; DaoExternalDocument.DocumetnType 0 is a sale.
/// </summary>
public enum DocumetnType
{
    Sale = 0,
    Purchase = 1
}

/// <summary>
/// Whether the source priced the document from net or gross amounts.
/// </summary>
public enum DaoCalculationMethod
{
    Net = 0,
    Gross = 1
}
