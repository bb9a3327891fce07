namespace ExternalAccountancy.Dao;

/// <summary>
/// A GTU code of a document; it has the same columns as a tax procedure.
/// </summary>
public class DaoExterlnalGtu : DaoExternalTaxProcedure
{
}
