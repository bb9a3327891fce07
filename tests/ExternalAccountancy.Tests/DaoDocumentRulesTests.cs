using System.IO;
using System.Xml.Serialization;
using ExternalAccountancy.Dao;
using ExternalAccountancy.DaoCore;
using Xunit;
using static ExternalAccountancy.Dao.DaoCorrectionDocument;

namespace ExternalAccountancy.Tests;

public class DaoDocumentRulesTests
{
    [Theory]
    [InlineData("1234563218", true)]
    [InlineData("1234563219", false)]
    [InlineData("123456321", false)]
    public void NIPValidate_ChecksTheControlDigit(string nip, bool valid)
    {
        Assert.Equal(valid, NIPValidate(nip));
    }

    [Fact]
    public void PeriodEnds()
    {
        Assert.Equal(new DateTime(2024, 3, 31), GetLastDayOfQuarter(new DateTime(2024, 2, 10)));
        Assert.Equal(new DateTime(2025, 12, 31), GetLastDayOfQuarter(new DateTime(2025, 10, 1)));
        Assert.Equal(new DateTime(2024, 2, 29), GetLastDayOfMonth(new DateTime(2024, 2, 3)));
    }

    [Fact]
    public void NegativeSaleIsPostedAsSaleCorrection()
    {
        int sale = (int)AccountDocumentTypes.Faktura_sprzedazy;
        Assert.Equal(AccountDocumentTypes.Korekta_sprzedazy, new DaoExternalDocument { AmountBruttoPln = -123m }.GetDocumentKind(sale));
        Assert.Equal(AccountDocumentTypes.Faktura_sprzedazy, new DaoExternalDocument { AmountBruttoPln = 123m }.GetDocumentKind(sale));
    }

    [Fact]
    public void KindRulesRoundTripThroughXml()
    {
        var rules = new DaoKSeFInvoiceKindRules
        {
            RulesMode = 1,
            AmountSource = 1,
            DefaultItemGroup = "TOWARY",
            ItemGroupingRulesMode = 2,
            Rules = { new DaoKSeFInvoiceKindRule { Kind = "Zakupy", Taxids = new() { "5260000000" }, MarkInvoiceAsReadyToRegister = true } },
            ItemGroupingRules = { new DaoKSeFInvoiceItemGroupRule { Expression = "usług*", Group = "USLUGI" } }
        };
        var serializer = new XmlSerializer(typeof(DaoKSeFInvoiceKindRules));
        var writer = new StringWriter();
        serializer.Serialize(writer, rules);

        var read = (DaoKSeFInvoiceKindRules)serializer.Deserialize(new StringReader(writer.ToString()));

        Assert.Equal(1, read.RulesMode);
        Assert.Equal(1, read.AmountSource);
        Assert.Equal(2, read.ItemGroupingRulesMode);
        Assert.Equal("TOWARY", read.DefaultItemGroup);
        Assert.Equal("Zakupy", Assert.Single(read.Rules).Kind);
        Assert.Equal(new[] { "5260000000" }, read.Rules[0].Taxids);
        Assert.True(read.Rules[0].MarkInvoiceAsReadyToRegister);
        Assert.Equal("USLUGI", Assert.Single(read.ItemGroupingRules).Group);
    }
}
