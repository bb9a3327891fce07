using ExternalAccountancy.Dao;
using ExternalAccountancy.Dao.Common;
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace ExternalAccountancy.Tests;

public class DaoDictionaryTests
{
    public DaoDictionaryTests()
    {
        Connection.CompanyName = "DEMO";
        Config.User = "EAC";
        Config.Password = "eac";
    }

    [Fact]
    public void DictionariesReturnTheSeededRows()
    {
        var dao = new DaoDictionary();
        Func<DataTable, string, string[]> col = (dt, name) => dt.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[name])).ToArray();

        Assert.Contains("Polska", col(dao.GetCountries(null), "NAME"));
        Assert.Contains("PLN", col(dao.GetCurrenices(null), "KOD"));
        Assert.Equal("01", col(dao.GetGtu(null), "OZNACZENIE")[0]);
        Assert.Contains("TT_D", col(dao.GetTaxProcedures(null, "N"), "OZNACZENIE"));
        Assert.Equal(new[] { "MPP", "IMP" }, col(dao.GetTaxProcedures(null, "O"), "OZNACZENIE"));
        DataRow rate = dao.GetTaxes(null).Rows.Cast<DataRow>().Single(r => Convert.ToString(r["SKROT"]) == "23%");
        Assert.Equal(12, Convert.ToInt32(rate["ID"]));
        Assert.True(Convert.ToBoolean(rate["CZYPOKAZ"]));
        Assert.Contains("Magazyn główny", col(dao.GetStorages(null), "NAZWA"));
        Assert.Contains("ADMIN", col(dao.GetUsers(null), "IDENTIFIER"));
    }
}
