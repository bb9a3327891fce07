namespace ExternalAccountancy.KSeF_
{
    /// <summary>
    /// Raised when KSeF refuses the requested date range of an invoice download; the import form shows it with a hint
    /// to wait before asking again.
    /// </summary>
    public class KseFGetDataRangeException : Exception
    {
    }
}
