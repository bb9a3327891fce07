/*
 * Checks the pure rules in DaoCorrectionDocument and DaoExternalDocument: NIP validation,
 * period-end dates, and how a sale is classed by the sign of its gross amount. None of these tests
 * use a database.
 */
using ExternalAccountancy.Dao;
using Xunit;
using static ExternalAccountancy.Dao.DaoCorrectionDocument;

namespace ExternalAccountancy.Tests;

public class DaoDocumentRulesTests
{
    /// <summary>
    /// The first value has ten digits, which should fail on its control digit. The second has only
    /// nine, which should fail on length.
    /// </summary>
    [Theory]
    [InlineData("1234563219")]
    [InlineData("123456321")]
    public void NIPValidate_RefusesAWrongControlDigitOrLength(string nip)
    {
        Assert.False(NIPValidate(nip));
    }

    [Fact]
    public void PeriodEnds()
    {
        // February 10 falls in Q1, which ends March 31. October 1 checks the first day of Q4. The
        // last case checks the leap-year February 29.
        Assert.Equal(new DateTime(2024, 3, 31), GetLastDayOfQuarter(new DateTime(2024, 2, 10)));
        Assert.Equal(new DateTime(2025, 12, 31), GetLastDayOfQuarter(new DateTime(2025, 10, 1)));
        Assert.Equal(new DateTime(2024, 2, 29), GetLastDayOfMonth(new DateTime(2024, 2, 3)));
    }

    [Fact]
    public void NegativeSaleIsPostedAsSaleCorrection()
    {
        int sale = (int)AccountDocumentTypes.Faktura_sprzedazy;
        // The same sale type gives a sale correction when the gross PLN amount is negative (-123)
        // and a plain sale invoice when it is positive.
        Assert.Equal(AccountDocumentTypes.Korekta_sprzedazy, new DaoExternalDocument { AmountBruttoPln = -123m }.GetDocumentKind(sale));
        Assert.Equal(AccountDocumentTypes.Faktura_sprzedazy, new DaoExternalDocument { AmountBruttoPln = 123m }.GetDocumentKind(sale));
    }
}
