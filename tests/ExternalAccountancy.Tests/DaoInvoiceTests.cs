/*
 * Exercises DaoInvoice's reads of sales invoices, their corrections, and prepayment invoices with
 * their corrections. The constructor seeds a unit and a goods row that every item row points at.
 * Each test then adds headers, items, tax rows, payments, releases and orders, and asserts on what
 * the DAO's queries return. Tax rows are added through the Tax helper, and the rows of one kind
 * are told apart by the TYP values given to it.
 */
using ExternalAccountancy.Dao;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xunit;
using static ExternalAccountancy.Tests.DaoTestDb;

namespace ExternalAccountancy.Tests;

/// <summary>
/// Each test adds the host's documents under one fresh id (its item, goods, unit and tax rows
/// share it; a second row takes id + 1) and rolls them back.
/// </summary>
public class DaoInvoiceTests : IDisposable
{
    private readonly DaoTestDb db = new DaoTestDb();
    private readonly DaoInvoice dao = new DaoInvoice();
    /// <summary>
    /// Taken once per test, because xUnit builds a new instance for each test. Header, item, goods,
    /// unit and link rows all reuse it so they join to each other.
    /// </summary>
    private readonly int id = NewId();

    public DaoInvoiceTests()
    {
        // Items read through GetInvoiceItems take their unit "szt" from this row and their GTU
        // from ID_GTU_VAT. For example, 6 comes back as "06", zero-padded to two digits.
        db.Sql("INSERT INTO GM_MIARY (ID, SKROT) VALUES (@P0, 'szt')", id);
        db.Sql("INSERT INTO GM_TOWARY (ID, PKWIU, JEDNOSTKA, ID_GTU_VAT, TYP) VALUES (@P0, '10.51', @P0, 6, 0)", id);
    }

    public void Dispose() => db.Dispose();

    /// <summary>
    /// The document argument picks the header column the tax row hangs on (ID_FS, ID_KS or ID_FZL)
    /// and is put into the SQL text; all values go in as parameters.
    /// </summary>
    private void Tax(int rowId, string document, int documentId, int type, int rate, decimal net) =>
        db.Sql($"INSERT INTO GM_SPRZEDAZ_VAT (ID, {document}, TYP, ID_STAWKI, NETTO) VALUES (@P0, @P1, @P2, @P3, @P4)", rowId, documentId, type, rate, net);

    /// <summary>
    /// Throws unless the table has exactly one row, so each use also asserts the row count.
    /// </summary>
    private static DataRow Single(DataTable dt) => dt.Rows.Cast<DataRow>().Single();

    [Fact]
    public void SalesInvoiceIsReadWithItsItemsTaxesPaymentsReleasesAndOrders()
    {
        byte[] extra = { 1, 2, 3 };
        // The byte array goes into KSEF_INF_DODATKOWE. GetKSeFExtraData reads it back by table
        // name, and that name must pass a check, as the ";" case shows.
        db.Sql("INSERT INTO GM_FS (ID, NUMER, DATA_WYSTAWIENIA, NIP_PLATNIKA, KSEF_INF_DODATKOWE) VALUES (@P0, @P1, '2026-03-02', '5260000000', @P2)", id, "FS/" + id, extra);
        db.Sql("INSERT INTO GM_FSPOZ (ID, ID_GLOWKI, ID_TOWARU, LP, NAZWA_ALTERNATYWNA, ILOSC_ALT, ID_STAWKI, ID_POZYCJI_ZAMOWIENIA) VALUES (@P0, @P0, @P0, 1, 'Mleko', 2, 12, @P0)", id);
        // Two tax rows of different types: the false flag returns only the type 3 row (100) and
        // the true flag only the type 11 row (50).
        Tax(id, "ID_FS", id, 3, 12, 100m);
        Tax(id + 1, "ID_FS", id, 11, 12, 50m);
        // Payments of document types 1 and 9 both point at the invoice. Filtering on the list {1}
        // leaves only "przelew".
        db.Sql("INSERT INTO R3_SP_PLATNOSCI (ID, ID_DOKUMENTU, TYP_DOKUMENTU, NAZWA_SPOSOBU_ZAPLATY) VALUES (@P0, @P0, 1, 'przelew')", id);
        db.Sql("INSERT INTO R3_SP_PLATNOSCI (ID, ID_DOKUMENTU, TYP_DOKUMENTU, NAZWA_SPOSOBU_ZAPLATY) VALUES (@P0, @P1, 9, 'gotówka')", id + 1, id);
        // The release links to the invoice by ID_FS, and its item to the invoice item by ID_FSPOZ.
        // The supplier serial number is read back as SERIAL_NO.
        db.Sql("INSERT INTO GM_WZ (ID, ID_FS, NUMER) VALUES (@P0, @P0, @P1)", id, "WZ/" + id);
        db.Sql("INSERT INTO GM_WZPOZ (ID, ID_FSPOZ, LP, NUMER_SERYJNY_DOSTAWCY) VALUES (@P0, @P0, 1, 'SN-1')", id);
        // The order is reached only through the invoice item's ID_POZYCJI_ZAMOWIENIA, which points
        // at this order item and from there at ZK/id.
        db.Sql("INSERT INTO GM_ZK (ID, NUMER) VALUES (@P0, @P1)", id, "ZK/" + id);
        db.Sql("INSERT INTO GM_ZKPOZ (ID, ID_GLOWKI) VALUES (@P0, @P0)", id);

        Assert.Equal("FS/" + id, dao.GetInvoiceHeader(db.Tran, id)["NUMER"]);
        Assert.Equal(extra, dao.GetKSeFExtraData(db.Tran, id, "GM_FS"));
        Assert.Throws<ArgumentException>(() => dao.GetKSeFExtraData(db.Tran, id, "GM_FS;"));
        DataRow item = Single(dao.GetInvoiceItems(db.Tran, id));
        Assert.Equal(new object[] { "Mleko", "szt", "06" }, new[] { item["NAZWA_ALTERNATYWNA"], item["JEDNOSTKA"], item["GTU"] });
        Assert.Equal(100m, Single(dao.GetInvoiceTaxValues(db.Tran, id, false))["NETTO"]);
        Assert.Equal(50m, Single(dao.GetInvoiceTaxValues(db.Tran, id, true))["NETTO"]);
        Assert.Equal(new[] { "przelew" }, Column(dao.GetInvoicePayments(db.Tran, id, new List<int> { 1 }), "NAZWA_SPOSOBU_ZAPLATY"));
        Assert.Equal(new[] { "WZ/" + id }, Column(dao.GetInvoiceReleases(db.Tran, id), "NUMER"));
        Assert.Equal(new[] { "SN-1" }, Column(dao.GetInvoiceReleaseItems(db.Tran, id), "SERIAL_NO"));
        Assert.Equal(new[] { "ZK/" + id }, Column(dao.GetInvoiceOrders(db.Tran, id), "NUMER"));
    }

    [Fact]
    public void CorrectionIsReadWithTheInvoiceItCorrects()
    {
        // The corrected invoice carries the warehouse document type "WZ" and, through GM_KSEF, a
        // KSeF number. The correction header reads both through ID_FAKTURY.
        db.Sql("INSERT INTO GM_FS (ID, NUMER, TYP_DOK_MAGAZYNOWEGO) VALUES (@P0, @P1, 'WZ')", id, "FS/" + id);
        db.Sql("INSERT INTO GM_KSEF (ID_FS, NR_KSEF) VALUES (@P0, @P1)", id, "KSEF-" + id);
        db.Sql("INSERT INTO GM_POWODY_KOREKTY (ID, NAZWA) VALUES (@P0, 'Rabat')", id);
        db.Sql("INSERT INTO GM_KS (ID, NUMER, ID_FAKTURY, ID_POWODU_KOREKTY) VALUES (@P0, @P1, @P0, @P0)", id, "KS/" + id);
        db.Sql("INSERT INTO GM_KSPOZ (ID, ID_GLOWKI, ID_TOWARU, LP, NUMER_SERYJNY_SPRZEDAZY) VALUES (@P0, @P0, @P0, 1, 'SN-2')", id);
        // An invoice item with LP 3 points at the correction item through ID_POZYCJI_KOREKTY,
        // which is where LP_PRZED "3" comes from.
        db.Sql("INSERT INTO GM_FSPOZ (ID, ID_GLOWKI, ID_TOWARU, LP, ID_POZYCJI_KOREKTY) VALUES (@P0, @P0, @P0, 3, @P0)", id);
        // Type 1 (100) is read with the flag true and type 3 (90) with false. The values are
        // trimmed at 665 because the text columns may come back padded.
        Tax(id, "ID_KS", id, 1, 12, 100m);
        Tax(id + 1, "ID_KS", id, 3, 12, 90m);

        DataRow header = dao.GetInvoiceCorrectionHeader(db.Tran, id);
        Assert.Equal(new[] { "KS/" + id, "WZ", "Rabat", "KSEF-" + id },
            new[] { "NUMER", "TYP_DOK_MAGAZYNOWEGO", "POWOD_KOREKTY", "NR_KSEF_FAKTURY_KORYGOWANEJ" }.Select(c => Convert.ToString(header[c]).Trim()));
        Assert.Equal(new[] { "3" }, Column(dao.GetInvoiceCorrectionItems(db.Tran, id), "LP_PRZED"));
        Assert.Equal(100m, Single(dao.GetInvoiceCorrectionTaxValues(db.Tran, id, true))["NETTO"]);
        Assert.Equal(90m, Single(dao.GetInvoiceCorrectionTaxValues(db.Tran, id, false))["NETTO"]);
        Assert.Equal(new[] { "SN-2" }, Column(dao.GetInvoiceCorrectionReleaseItems(db.Tran, id), "SERIAL_NO"));
    }

    [Fact]
    public void PrepaymentInvoiceAndItsCorrectionAreRead()
    {
        // The contact is both payer and recipient of the prepayment, and its GLN is read back as
        // GLN_PLATNIKA.
        db.Sql("INSERT INTO R3_CONTACTS (ID, SHORT_NAME, GLN) VALUES (@P0, 'ACME', '5901234123457')", id);
        db.Sql("INSERT INTO GM_FZL (ID, NUMER, ID_PLATNIKA, ID_ODBIORCY, KOREKTA, ID_FS) VALUES (@P0, @P1, @P0, @P0, 0, @P0)", id, "FZL/" + id);
        // The correction (KOREKTA 1) points at the original through ID_FZL. Its header takes
        // NUMER_FAKTURY from the original and NR_KSEF_FAKTURY_KORYGOWANEJ from the original's
        // GM_KSEF row.
        db.Sql("INSERT INTO GM_FZL (ID, NUMER, ID_PLATNIKA, ID_ODBIORCY, KOREKTA, ID_FZL) VALUES (@P0, @P1, @P2, @P2, 1, @P2)", id + 1, "KFZL/" + id, id);
        db.Sql("INSERT INTO GM_KSEF (ID_FZL, NR_KSEF) VALUES (@P0, @P1)", id, "KSEF-" + id);
        db.Sql("INSERT INTO GM_FZLPOZ (ID, ID_GLOWKI, ID_TOWARU, LP, STAWKA_PO) VALUES (@P0, @P0, @P0, 1, 23)", id);
        // Two description rows with rates 12 and 13. Without a rate filter both come back; with 13
        // only "Zaliczka 8%".
        db.Sql("INSERT INTO GM_FZL_OPISY (ID, ID_GLOWKI, ID_STAWKI, NAZWA) VALUES (@P0, @P0, 12, 'Zaliczka 23%')", id);
        db.Sql("INSERT INTO GM_FZL_OPISY (ID, ID_GLOWKI, ID_STAWKI, NAZWA) VALUES (@P0, @P1, 13, 'Zaliczka 8%')", id + 1, id);
        db.Sql("INSERT INTO GM_ZK (ID, ID_FZL, NUMER) VALUES (@P0, @P0, @P1)", id, "ZK/" + id);
        // Worked through the asserts: on the invoice, type 1 gives 100 with true and type 4 gives
        // 50 with false. On the correction, the two type 3 rows at rate 12 are summed into one row
        // of 30, and the extra true flag instead returns the type 0 row, 5.
        Tax(id, "ID_FZL", id, 1, 12, 100m);
        Tax(id + 1, "ID_FZL", id, 4, 12, 50m);
        Tax(id + 2, "ID_FZL", id + 1, 3, 12, 10m);
        Tax(id + 3, "ID_FZL", id + 1, 3, 12, 20m);
        Tax(id + 4, "ID_FZL", id + 1, 0, 12, 5m);

        DataRow header = dao.GetPrepaymentInvoiceHeader(db.Tran, id);
        // The type comes back padded to three characters, "ZL " for the invoice against "KZL" for
        // its correction, so the assert keeps the trailing space.
        Assert.Equal(new object[] { "ZL ", "5901234123457" }, new[] { header["TYP_DOK_MAGAZYNOWEGO"], header["GLN_PLATNIKA"] });
        DataRow correction = dao.GetPrepaymentInvoiceHeader(db.Tran, id + 1);
        Assert.Equal(new object[] { "KZL", "FZL/" + id, "KSEF-" + id }, new[] { correction["TYP_DOK_MAGAZYNOWEGO"], correction["NUMER_FAKTURY"], correction["NR_KSEF_FAKTURY_KORYGOWANEJ"] });
        Assert.Equal(new[] { "1" }, Column(dao.GetPrepaymentInvoiceItems(db.Tran, id), "LP"));
        Assert.Equal(2, dao.GetPrepaymentInvoiceItemsByTaxes(db.Tran, id).Rows.Count);
        Assert.Equal(new[] { "Zaliczka 8%" }, Column(dao.GetPrepaymentInvoiceItemsByTaxes(db.Tran, id, 13), "NAZWA"));
        Assert.Equal(100m, Single(dao.GetPrepaymentInvoiceTaxValues(db.Tran, id, true))["NETTO"]);
        Assert.Equal(50m, Single(dao.GetPrepaymentInvoiceTaxValues(db.Tran, id, false))["NETTO"]);
        Assert.Equal(30m, Single(dao.GetPrepaymentInvoiceCorrectionTaxValues(db.Tran, id + 1, true))["NETTO"]);
        Assert.Equal(5m, Single(dao.GetPrepaymentInvoiceCorrectionTaxValues(db.Tran, id + 1, true, true))["NETTO"]);
        Assert.Equal(new[] { "ZK/" + id }, Column(dao.GetPrepaymentInvoiceOrders(db.Tran, id), "NUMER"));

        // The sales invoice that settles the prepayment (GM_FZL.ID_FS).
        Assert.Equal(new[] { "KSEF-" + id }, Column(dao.GetSettlementPrepaymentInvoices(db.Tran, id), "NR_KSEF"));
        // The order reaches the prepayment invoice through GM_ZK.ID_FZL.
        Assert.Equal(new[] { "ZK/" + id }, Column(dao.GetOrderPrepaymentInvoices(db.Tran, id), "NUMER"));
    }
}
