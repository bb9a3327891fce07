namespace ExternalAccountancy.DaoCore;

/// <summary>
/// Rules of a KSeF document kind, kept as XML in EAC_KSEF_RODZAJE_DOK.REGULY: which invoices get
/// the kind, where their amounts come from, and how their rows are grouped.
/// </summary>
public class DaoKSeFInvoiceKindRules
{
    /// <summary>0: one matching rule is enough; otherwise every rule must match.</summary>
    public int RulesMode { get; set; }
    public List<DaoKSeFInvoiceKindRule> Rules { get; set; } = new();
    /// <summary>0: amounts from the FaWiersz rows; otherwise from the P_13/P_14 totals.</summary>
    public int AmountSource { get; set; }
    public string DefaultItemGroup { get; set; }
    public List<DaoKSeFInvoiceItemGroupRule> ItemGroupingRules { get; set; } = new();
    /// <summary>0: no grouping, 1: by Indeks, 2: by P_7.</summary>
    public int ItemGroupingRulesMode { get; set; }
}

/// <summary>
/// One condition of a kind. A null or empty list accepts any value.
/// </summary>
public class DaoKSeFInvoiceKindRule
{
    /// <summary>"Sprzedaż" or "Zakupy".</summary>
    public string Kind { get; set; }
    public List<string> Taxids { get; set; }
    public List<string> Currencies { get; set; }
    public List<string> Types { get; set; }
    public List<string> IdTypes { get; set; }
    public bool MarkInvoiceAsReadyToRegister { get; set; }
}

/// <summary>
/// Puts an invoice row whose text matches Expression into Group.
/// </summary>
public class DaoKSeFInvoiceItemGroupRule
{
    public string Expression { get; set; }
    public string Group { get; set; }
}
