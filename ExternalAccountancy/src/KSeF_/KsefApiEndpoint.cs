/*
 * Names KSeF API operations with explicit values 0 to 9: invoice lookup and export, batch and
 * online session steps, invoice status, and Other.
 */
namespace ExternalAccountancy.KSeF_
{
    public enum KsefApiEndpoint
    {
        InvoiceQueryMetadata = 0,
        InvoiceExport = 1,
        InvoiceGetByNumber = 2,
        SessionBatchOpen = 3,
        SessionBatchClose = 4,
        SessionOnlineOpen = 5,
        SessionOnlineSendInvoice = 6,
        SessionOnlineClose = 7,
        SessionInvoiceStatus = 8,
        Other = 9
    }
}
