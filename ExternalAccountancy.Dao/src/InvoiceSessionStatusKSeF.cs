namespace ExternalAccountancy.Dao;

/// <summary>
/// STATUS of an invoice in a sending session (EAC_KSEF_SESJE_FAKT, see DaoKSeFExport).
/// </summary>
public enum InvoiceSessionStatusKSeF
{
    OK_INVOICE_SENT = 200
}
