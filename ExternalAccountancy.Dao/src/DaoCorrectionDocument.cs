namespace ExternalAccountancy.Dao;

/// <summary>
/// Rules shared by the posting of imported documents: the document kind (a negative sale or
/// purchase is posted as its correction), the NIP check, period end dates, and the codes the
/// pattern file stores as ints.
/// </summary>
public static class DaoCorrectionDocument
{
    /// <summary>
    /// Date sources of the pattern (ACCOUNT_DATE_SOURCE, OPERATION_DATE_SOURCE, VAT_DATE_SOURCE,
    /// SETTLE_*_DATE). An empty settlement date in an option reads as 1.
    /// </summary>
    public enum ClassificationOperation
    {
        DelivererInvoiceReceiptDate = 0,
        BusinessTransactionDate = 1,
        InvoiceDate = 2,
        PaymentDate = 3,
        DelivererInvoiceIssueDate = 4,
        SaleCorrectionVatRateOther = 5,
        VatRR20 = 6,
        MK = 7,
        VatRR8 = 8,
        MKV = 9,
        OPVBO = 10,
        MonthLastDay = 11,
        QuarterLastDay = 12,
        KSeF = 13
    }

    /// <summary>
    /// AMOUNT_TYPE of a decree option.
    /// </summary>
    public enum PatternAmount
    {
        Netto = 0,
        NettoCustomerAttr = 1,
        NettoCustomerSourceDocumentAttr = 2,
        NettoPositionGroup = 3,
        VatTax = 4,
        VatCustomerAttr = 5,
        VatCustomerSourceDocumentAttr = 6,
        VatPositionGroup = 7,
        Brutto = 8,
        BruttoCustomerAttr = 9,
        BruttoCustomerSourceDocumentAttr = 10,
        BruttoPositionGroup = 11,
        InvoiceRecalculated = 12
    }

    /// <summary>
    /// USE_TAGS_PARAM. 0 means no markers; options and registers read markers only above 1.
    /// </summary>
    public enum StoreRules
    {
        ExcludeOnMatch = 1,
        ExcludeOnMiss = 2,
        IncludeOnMatch = 3,
        IncludeOnMiss = 4
    }

    /// <summary>
    /// AMOUNT_TYPE and SETTLE_AMOUNT_TYPE of a tax-book entry.
    /// </summary>
    public enum BookEntryAmount
    {
        Netto = 0,
        Vat = 1,
        Brutto = 2,
        NettoCustomerAttr = 3,
        VatCustomerAttr = 4,
        BruttoCustomerAttr = 5
    }

    /// <summary>
    /// KWOTA_DODATKOWA_TYP of a tax-book entry.
    /// </summary>
    public enum BookEntryAdditionalAmount
    {
        None = 0,
        ForCustomerDebit = 1,
        ForCustomerDebitAndBoth = 2
    }

    /// <summary>
    /// USE_FOR_CONTACT_TYPE of a tax-book entry, as in the decree options: 1 applies without a
    /// linked customer, 2 with one.
    /// </summary>
    public enum BookEntryCustomerAttribute
    {
        Trade = 1,
        Customer = 2
    }

    /// <summary>
    /// GENERATE_SETTLEMENT of a tax-book entry: 0 none, 1 receivable, 2 liability.
    /// </summary>
    public enum BookEntryRatringType
    {
        Null = 0
    }

    /// <summary>
    /// KSeF designation of the document (OFF, BFK, DI); -1 means none.
    /// </summary>
    public enum AccountDocumentDesignation
    {
        OF = 0,
        BFK = 1,
        DI = 2
    }

    /// <summary>
    /// DOC_KIND_ID of an accounting document, as the pattern's DOC_TYPE gives it.
    /// </summary>
    public enum AccountDocumentTypes
    {
        Faktura_sprzedazy = 0,
        Korekta_sprzedazy = 1,
        Faktura_zakupu = 2,
        Korekta_zakupu = 3
    }

    /// <summary>
    /// The pattern's kind, except that a sale or purchase invoice with a negative gross total is
    /// posted as the matching correction.
    /// </summary>
    public static AccountDocumentTypes GetDocumentKind(this DaoExternalDocument document, int patternDocType)
    {
        AccountDocumentTypes kind = (AccountDocumentTypes)patternDocType;
        if (document.AmountBruttoPln < 0 && kind == AccountDocumentTypes.Faktura_sprzedazy)
            return AccountDocumentTypes.Korekta_sprzedazy;
        if (document.AmountBruttoPln < 0 && kind == AccountDocumentTypes.Faktura_zakupu)
            return AccountDocumentTypes.Korekta_zakupu;
        return kind;
    }

    /// <summary>
    /// Polish NIP: ten digits whose weighted sum modulo 11 equals the last digit.
    /// </summary>
    public static bool NIPValidate(string nip)
    {
        if (nip == null || nip.Length != 10 || !nip.All(c => c is >= '0' and <= '9'))
            return false;
        int[] weights = { 6, 5, 7, 2, 3, 4, 5, 6, 7 };
        int sum = 0;
        for (int i = 0; i < weights.Length; i++)
            sum += weights[i] * (nip[i] - '0');
        return sum % 11 == nip[9] - '0';
    }

    public static DateTime GetLastDayOfMonth(DateTime date)
    {
        return new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month));
    }

    public static DateTime GetLastDayOfQuarter(DateTime date)
    {
        return GetLastDayOfMonth(new DateTime(date.Year, (date.Month - 1) / 3 * 3 + 3, 1));
    }
}
