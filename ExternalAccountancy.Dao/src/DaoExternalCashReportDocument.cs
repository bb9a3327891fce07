/*
 * Posts a cash report into the host's ledger as one accounting document. Register opens a single
 * write transaction on a DaoAccount and passes it to every DaoCustomer lookup and insert. It then
 * turns each report line into a temporary DaoExternalDocument, whose StoreDecrees writes that
 * line's decrees under the shared header. GetCustomerAccount supplies each line's purchaser and
 * deliverer analytic numbers and creates missing accounts on demand. The item class carries one
 * report line, with display names for a grid.
 */
using System.ComponentModel;
using System.Data;
using FirebirdSql.Data.FirebirdClient;

namespace ExternalAccountancy.Dao;

/// <summary>
/// A cash report (one file) posted as one accounting document, one decree set per cash line.
/// </summary>
public class DaoExternalCashReportDocument
{
    [DisplayName("Nr dokumentu")]
    public string DocumentNumber { get; set; }
    [DisplayName("Kod dokumentu")]
    public string DocumentCode { get; set; }
    [DisplayName("Data wystawienia")]
    public DateTime DocumentDate { get; set; }
    [DisplayName("Pozycje")]
    public List<DaoExternalCashReportItem> Items { get; set; }

    /// <summary>
    /// Posts the report in one Write/NoWait transaction through the pattern for DocumentCode: the
    /// duplicate check, daybook and financial year as in DaoExternalDocument.Register, one header,
    /// then each line's decrees and settlements by the pattern's options. A line's customer must
    /// exist; its missing analytic account is created. Lines are told apart by the marker
    /// PODTYP_DOKUMENTU (KP or KW). It never throws: a failure rolls back and is in result.Error.
    /// </summary>
    public DaoExternalAccountDocumentRegisterResult Register(Dictionary<string, DaoAccountPatterns> patterns,
        bool customerAccountAsTaxid,
        string acccountPrefix,
        bool commonCustomerNumeration,
        string creator)
    {
        // Both DAO objects work in daoAccount's transaction, because every call below passes
        // daoAccount.SqlTran. The whole report therefore commits or rolls back as one unit.
        var result = new DaoExternalAccountDocumentRegisterResult();
        DaoAccount daoAccount = new DaoAccount();
        DaoCustomer daoCustomer = new DaoCustomer();
        try
        {
            daoAccount.Open("company|" + Common.Connection.CompanyName);
            daoAccount.BeginTransaction(new FbTransactionOptions
            {
                TransactionBehavior = FbTransactionBehavior.Write | FbTransactionBehavior.NoWait
            });
            daoAccount.SetUserContext(daoAccount.SqlTran, creator);
            // Set before the checks so that an error result still carries the source number.
            result.SourceDocumentNumber = DocumentNumber;
            if (string.IsNullOrEmpty(DocumentNumber))
                throw new Exception("Brak numeru dokumentu");

            // A report already posted is not posted again. The result points at the existing
            // document, whose number comes back through accountDocumentNumber, so a repeated
            // import succeeds without writing anything.
            if (daoAccount.DocumentRegistred(daoAccount.SqlTran, DocumentNumber, null, out string accountDocumentNumber, out int accountDocumentId))
            {
                result.AlreadyRegistered = true;
                result.AccountDocumentId = accountDocumentId;
            }
            else
            {
                if (!patterns.ContainsKey(DocumentCode))
                    throw new Exception("Brak definicji wzorca dla kodu dokumentu " + DocumentCode);
                DaoAccountPatterns pattern = patterns[DocumentCode];
                DataRow dbRowDaybook = daoAccount.GetDaybook(daoAccount.SqlTran, pattern.DaybookSymbol, 3);
                if (dbRowDaybook == null)
                    throw new Exception("Brak definicji kodu dziennika " + pattern.DaybookSymbol);
                // -1 means no financial year covers DocumentDate. The year id found here scopes
                // every account lookup and account creation for the lines.
                int financialYearId = daoAccount.GetFinancialYearId(daoAccount.SqlTran, DocumentDate);
                if (financialYearId == -1)
                    throw new Exception($"Brak definicji roku obrachunkowego dla daty {DocumentDate:yyyy-MM-dd}");

                // DocumentDate is passed for every date argument of the header.
                // accountDocumentNumber is filled here for the result.
                accountDocumentId = daoAccount.InsertAccountDocument(daoAccount.SqlTran, pattern.DocType, DocumentNumber, DocumentDate,
                    pattern.DaybookSymbol, Convert.ToInt32(dbRowDaybook["ID"]), financialYearId, DocumentDate, "U", DocumentDate,
                    -1, "", "PL", "", "", "", "", "", "", "", "", true, false, false, false, false, null, null, null, -1,
                    creator, out accountDocumentNumber);

                // Each item becomes a DaoExternalDocument so the pattern-driven posting of
                // ordinary documents can be reused. Net and gross are both the cash amount, in
                // PLN, with no VAT positions. Any line that throws aborts the whole report.
                foreach (DaoExternalCashReportItem item in Items)
                {
                    // Type "W" (no customer code) posts without a customer, like type "K".
                    var line = new DaoExternalDocument
                    {
                        DocumentCode = DocumentCode,
                        DocumentNumber = item.CashDocumentNumber,
                        DocumentSubtype = item.CashDocumentType,
                        DocumentDescription = item.PaidDocumentNumber,
                        DocumentDate = item.Date,
                        BusinessTransactionDate = item.Date,
                        PaymentDate = item.Date,
                        CustomerType = item.CustomerType == "W" ? "K" : item.CustomerType,
                        CustomerTaxid = item.CustomerIdentifierNumber,
                        CustomerBarcode = item.CustomerCode,
                        CurrencyCode = "PLN",
                        AmountNettoPln = item.Amount,
                        AmountBruttoPln = item.Amount,
                        GroupedPositions = new List<DaoExternalTaxValues>()
                    };
                    int customerId = -1;
                    string purchaserAccount = null;
                    string delivererAccount = null;
                    // Type "K" (and so "W") skips the customer lookup: customerId stays -1 and
                    // both accounts stay null.
                    if (line.CustomerType != "K")
                    {
                        // The tax id wins when present. Only without one is the customer looked up
                        // by code, e.g. an empty NIP with code "C001" searches by barcode "C001".
                        // A missing customer aborts the report.
                        DataRow customer = !string.IsNullOrEmpty(line.CustomerTaxid)
                            ? daoCustomer.GetCustomerByTaxid(daoAccount.SqlTran, line.CustomerTaxid, line.CustomerTaxidCountry)
                            : daoCustomer.GetCustomerByBarcode(daoAccount.SqlTran, line.CustomerBarcode);
                        if (customer == null)
                            throw new Exception($"Brak kontrahenta {item.CustomerCode} {item.CustomerIdentifierNumber} dla dokumentu {item.CashDocumentNumber}");
                        customerId = Convert.ToInt32(customer["ID"]);
                        line.CustomerShortName = Convert.ToString(customer["SHORT_NAME"]);
                        line.CustomerFullName = Convert.ToString(customer["FULL_NAME"]);
                        // A type "D" line gets no purchaser account, and a type "O" line no
                        // deliverer account. Only the line's own side passes a parent account, so
                        // only that side can be created. For any other type, both stored numbers
                        // are read and nothing is created.
                        purchaserAccount = line.CustomerType == "D" ? null : GetCustomerAccount(daoAccount, daoCustomer, customer, "P",
                            line.CustomerType == "O" ? pattern.getCustomerParentAccount("o") : null, line.CustomerTaxid,
                            customerAccountAsTaxid, acccountPrefix, commonCustomerNumeration, financialYearId, creator);
                        delivererAccount = line.CustomerType == "O" ? null : GetCustomerAccount(daoAccount, daoCustomer, customer, "D",
                            line.CustomerType == "D" ? pattern.getCustomerParentAccount("d") : null, line.CustomerTaxid,
                            customerAccountAsTaxid, acccountPrefix, commonCustomerNumeration, financialYearId, creator);
                    }
                    // Every line's decrees go under the one header accountDocumentId and carry the
                    // report's DocumentDate.
                    line.StoreDecrees(daoAccount, accountDocumentId, DocumentDate, pattern, customerId, line.CustomerFullName,
                        purchaserAccount, delivererAccount, financialYearId);
                }
                result.AlreadyRegistered = false;
                result.AccountDocumentId = accountDocumentId;
            }
            // Reached on both paths. For an already registered report, this commits a transaction
            // that wrote nothing.
            daoAccount.CommitTransaction();
            result.AccountDocumentNumber = accountDocumentNumber;
        }
        catch (Exception ex)
        {
            // SqlTran is null when opening the connection failed before a transaction began, so
            // there is nothing to roll back then.
            if (daoAccount.SqlTran != null)
                daoAccount.RollbackTransaction();
            result.Error = ex;
        }
        finally
        {
            // Runs after commit and after rollback alike, releasing the connection.
            daoAccount.Close();
        }
        return result;
    }

    /// <summary>
    /// The customer's stored analytic number for side "P" (purchaser) or "D" (deliverer). When the
    /// pattern gives a parent account and the account is missing in the year, it is created as in
    /// DaoExternalDocument.Register, and a number the customer lacked is stored.
    /// </summary>
    private static string GetCustomerAccount(DaoAccount daoAccount, DaoCustomer daoCustomer, DataRow customer, string side,
        string parentAccount, string taxid, bool customerAccountAsTaxid, string acccountPrefix, bool commonCustomerNumeration,
        int financialYearId, string creator)
    {
        // A stored NULL comes back as an empty string here, which marks a customer that has no
        // number yet.
        string number = Convert.ToString(customer[side == "P" ? "PURCHASER_ACCOUNT" : "DELIVERER_ACCOUNT"]);
        // Nothing is created without a parent account, and an existing parent-number account in
        // the year is reused. For example, parent "201" with number "15" reuses "201-15" when the
        // year has it; otherwise a "201" analytic account is created with number 15.
        if (string.IsNullOrEmpty(parentAccount)
            || (number != "" && daoAccount.GetAccountSchemaItemByYear(daoAccount.SqlTran, parentAccount + "-" + number, financialYearId) != null))
            return number;
        // With customerAccountAsTaxid, the new account is numbered by the tax id, so a customer
        // without one can't get an account.
        if (customerAccountAsTaxid && string.IsNullOrEmpty(taxid))
            throw new Exception("Brak numeru NIP kontrahenta");
        // The number passed is the tax id, the stored number, or null when the customer has none.
        // A null leaves the numbering to the insert, under acccountPrefix and
        // commonCustomerNumeration.
        var paramOut = daoCustomer.InsertCustomerAccountSchema(daoAccount.SqlTran, Convert.ToInt32(customer["ID"]),
            Convert.ToString(customer["SHORT_NAME"]), side, customerAccountAsTaxid ? taxid : number == "" ? null : number,
            acccountPrefix, parentAccount, financialYearId, commonCustomerNumeration, "PLN", creator);
        string accountNo = paramOut["AccountNo"].ToString();
        // Only a customer that had no number gets the created one stored. A customer whose account
        // was merely missing in this year keeps its number.
        if (number == "")
            daoCustomer.UpdateCustomerAccountNumber(daoAccount.SqlTran, Convert.ToInt32(customer["ID"]), side, accountNo);
        return accountNo;
    }
}

/// <summary>
/// One line of a cash report: a KP or KW paying PaidDocumentNumber.
/// </summary>
public class DaoExternalCashReportItem
{
    [DisplayName("Data")]
    public DateTime Date { get; set; }
    [DisplayName("Nr dokumentu kasowego")]
    public string CashDocumentNumber { get; set; }
    [DisplayName("Rodzaj")]
    public string CashDocumentType { get; set; }
    [DisplayName("Dokument zapłacony")]
    public string PaidDocumentNumber { get; set; }
    [DisplayName("Kwota")]
    public decimal Amount { get; set; }
    [DisplayName("Kod kontrahenta")]
    public string CustomerCode { get; set; }
    [DisplayName("Nip kontrahenta")]
    public string CustomerIdentifierNumber { get; set; }
    /// <summary>
    /// Hidden from the grid. It selects how Register treats the line: "K" or "W" posts without a
    /// customer, "O" uses the purchaser side and "D" the deliverer side.
    /// </summary>
    [Browsable(false)]
    public string CustomerType { get; set; }
}
