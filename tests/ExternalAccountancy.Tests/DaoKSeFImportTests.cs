/*
 * Tests the KSeF import DAO inside one DaoTestDb transaction that Dispose rolls back, so nothing a
 * test stores stays. A fresh random name serves both as a document kind's code and as an invoice's
 * KSeF number. Invoice adds a header together with its XML data, so kinds and item groups have an
 * invoice to attach to.
 */
using ExternalAccountancy.Dao;
using ExternalAccountancy.DaoCore;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Xunit;
using static ExternalAccountancy.Tests.DaoTestDb;

namespace ExternalAccountancy.Tests;

public class DaoKSeFImportTests : IDisposable
{
    private readonly DaoTestDb db = new DaoTestDb();
    private readonly DaoKSeFImport dao = new DaoKSeFImport();
    private readonly string name = NewName();

    public void Dispose() => db.Dispose();

    private static byte[] Rules(string defaultGroup)
    {
        // Only DefaultItemGroup is set, and the serialized text is turned into UTF-8 bytes, the
        // form in which the DAO takes a kind's rules.
        var writer = new StringWriter();
        new XmlSerializer(typeof(DaoKSeFInvoiceKindRules)).Serialize(writer, new DaoKSeFInvoiceKindRules { DefaultItemGroup = defaultGroup });
        return Encoding.UTF8.GetBytes(writer.ToString());
    }

    private int Invoice(int status)
    {
        int id = dao.InsertInvoiceHeader(db.Tran, name, status, DateTime.Now, "test");
        dao.InsertInvoiceData(db.Tran, id, Encoding.UTF8.GetBytes("<Faktura/>"));
        return id;
    }

    [Fact]
    public void DocumentKindsAreKeptWithTheirRules()
    {
        int kind = dao.InsertInvoiceKind(db.Tran, name, "Zakupy towarów", Rules("TOWARY"));
        // The lowercase filter finds the uppercase code, so the search ignores case.
        Assert.Equal(new[] { kind.ToString() }, Column(dao.GetInvoiceKinds(db.Tran, "R.KOD", name.ToLower()), "ID"));
        dao.UpdateInvoiceKind(db.Tran, kind, name, "Zakupy usług", Rules("USLUGI"));
        Assert.Equal("Zakupy usług", dao.GetInvoiceKindDetails(db.Tran, kind)["OPIS"]);
        // The unfiltered call returns the rules keyed by kind id, read back from what
        // UpdateInvoiceKind stored.
        Assert.Equal("USLUGI", dao.GetInvoiceKinds(db.Tran)[kind].DefaultItemGroup);

        // A kind that an invoice uses can't be deleted.
        int invoice = Invoice(0);
        dao.UpdateInvoiceHeaderDocKindId(db.Tran, invoice, kind);
        Assert.False(dao.CanDeleteInvoiceKind(db.Tran, kind));
        dao.DeleteInvoice(db.Tran, invoice);
        Assert.True(dao.CanDeleteInvoiceKind(db.Tran, kind));
        dao.DeleteInvoiceKind(db.Tran, kind);
        Assert.Null(dao.GetInvoiceKindDetails(db.Tran, kind));
    }

    [Fact]
    public void InvoiceIsReadWithItsXmlAndItemGroups()
    {
        int invoice = Invoice(1);
        // With no kind set, the invoice is returned only when rulesOptional is true.
        Assert.Null(dao.GetInvoice(db.Tran, invoice));
        var row = dao.GetInvoice(db.Tran, invoice, rulesOptional: true);
        Assert.Equal(new object[] { name, "<Faktura/>" }, new[] { row["KSEFNUMBER"], Encoding.UTF8.GetString((byte[])row["DANE"]) });

        dao.UpdateInvoiceItemGroup(db.Tran, invoice, 1, "TOWARY");
        dao.UpdateInvoiceItemGroup(db.Tran, invoice, 2, "USLUGI");
        // A second update of item 1 replaces its group, and clearing item 2 drops it, leaving one
        // entry.
        dao.UpdateInvoiceItemGroup(db.Tran, invoice, 1, "PALIWO");
        dao.ClearInvoiceItemGroup(db.Tran, invoice, 2);
        Assert.Equal(new Dictionary<int, string> { { 1, "PALIWO" } }, dao.GetInvoiceItemGroups(db.Tran, invoice));
    }

    [Fact]
    public void KindIsSetOnlyOnDownloadedOrReadyInvoices()
    {
        int kind = dao.InsertInvoiceKind(db.Tran, name, "Zakupy", Rules("TOWARY"));
        int downloaded = Invoice(0), ignored = Invoice(2);
        dao.UpdateInvoiceHeaderDocKindId(db.Tran, downloaded, kind);
        dao.UpdateInvoiceHeaderDocKindId(db.Tran, ignored, kind);
        Assert.Equal(name, dao.GetInvoice(db.Tran, downloaded)["KOD"]);
        // The status 2 invoice reads back as null although the same kind was set on it.
        Assert.Null(dao.GetInvoice(db.Tran, ignored));
    }
}
