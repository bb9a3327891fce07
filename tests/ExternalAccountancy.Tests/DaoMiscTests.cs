/*
 * Checks several DAO classes against the DEMO Firebird database. xUnit creates a new instance for
 * every test, so each test gets its own DaoTestDb and a fresh name from NewName to use as a key.
 * Calls given db.Tran see rows written in that transaction, and calls given null do not, which
 * several asserts use to check what is visible where. Writes made without a transaction are
 * removed with Commit in a finally block.
 */
using ExternalAccountancy.Dao;
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using Xunit;
using static ExternalAccountancy.Tests.DaoTestDb;

namespace ExternalAccountancy.Tests;

/// <summary>Import folders, install checks, settings, financial years and attachments.</summary>
public class DaoMiscTests : IDisposable
{
    private readonly DaoTestDb db = new DaoTestDb();
    private readonly string name = NewName();

    public void Dispose() => db.Dispose();

    [Fact]
    public void ImportFolderConfigurationsAreKept()
    {
        var dao = new DaoImportConfig();
        // Import type 2 is listed as "JPK VAT" by GetConfigurations, while GetConfiguration at 292
        // returns the raw code "6". So only the list translates the code into a name, and Trim
        // removes its padding.
        int id = dao.InsertImportConfig(db.Tran, 2, @"C:\Import\JPK", @"C:\Import\Zrobione");
        DataRow listed = dao.GetConfigurations(db.Tran).Rows.Cast<DataRow>().Single(r => Convert.ToInt32(r["ID"]) == id);
        Assert.Equal(new object[] { "JPK VAT", @"C:\Import\JPK" }, new[] { Convert.ToString(listed["TYP_IMPORTU"]).Trim(), listed["FOLDER_ZRODLOWY"] });
        dao.UpdateImportConfig(db.Tran, id, 6, @"D:\Okna", @"D:\Okna\OK");
        DataRow row = dao.GetConfiguration(db.Tran, id);
        Assert.Equal(new[] { "6", @"D:\Okna\OK" }, new[] { Convert.ToString(row["TYP_IMPORTU"]), row["FOLDER_DOCELOWY"] });
        dao.DeleteImportConfig(db.Tran, id);
        // A deleted id gives null, not an empty row.
        Assert.Null(dao.GetConfiguration(db.Tran, id));
    }

    [Fact]
    public void InstallChecksSeeTheSchemaAndAnUnfinishedUpgrade()
    {
        var dao = new DaoInstall();
        var company = new FbConnectionStringBuilder(ConfigurationManager.ConnectionStrings["company|DEMO"].ConnectionString);
        // The right password opens the connection without an error, and a wrong one raises
        // FbException.
        dao.TestConnection(company.DataSource, company.Database, "EAC", "eac");
        Assert.ThrowsAny<FbException>(() => new DaoInstall().TestConnection(company.DataSource, company.Database, "EAC", "zle"));
        Assert.True(dao.DbSchemaExists(null));
        Assert.False(dao.DbIsLocked(null));
        Assert.Equal("1", dao.GetCurrentAppVersion(null)["DB_VERSION"]);
        Assert.InRange(dao.GetCurrentDate(null), DateTime.Now.AddMinutes(-5), DateTime.Now.AddMinutes(5));

        // An unfinished version row is added only inside db.Tran. The highest int id is used so
        // that it sorts after every real row.
        dao.ExecuteSql(db.Tran, "INSERT INTO EAC_APP_VERSION (ID, DB_VERSION, IS_FINISHED) VALUES (2147483647, '2', 0)");
        Assert.True(dao.DbIsLocked(db.Tran));
        // The unfinished version is not taken as the current one; the finished "1" still is.
        Assert.Equal("1", dao.GetCurrentAppVersion(db.Tran)["DB_VERSION"]);
    }

    [Fact]
    public void SettingsAreStoredAndLoaded()
    {
        var dao = new DaoGlobalSettings();
        try
        {
            Assert.False(dao.SettingExists(null, name));
            dao.InsertSettingItem(name, "1");
            Assert.ThrowsAny<FbException>(() => dao.InsertSettingItem(name, "2")); // a name already there: rolled back and told, the first value stays
            Assert.Equal("1", dao.GetSettingItemDb(null, name));
            dao.UpdateSettingItem(name, "3");
            Assert.True(dao.SettingExists(null, name));
            DataTable all = dao.GetSettings(null);
            // A name that is not stored reads as an empty string, not null.
            Assert.Equal(new[] { "3", "" }, new[] { DaoGlobalSettings.GetSettingItem(all, name), DaoGlobalSettings.GetSettingItem(all, name + "X") });
        }
        finally
        {
            // InsertSettingItem and UpdateSettingItem take no transaction, so their row is
            // committed and has to be deleted explicitly.
            Commit("DELETE FROM EAC_GLOBAL_SETTINGS WHERE PARAM_NAME = @P0", name);
        }
        // After the test row is removed, _Load reads the DEMO company's stored values.
        GlobalSettings._Load();
        Assert.Equal(new[] { "Przykładowa Firma", "9876543210", "Łódź", "PL" },
            new[] { GlobalSettings.CompanyShortName, GlobalSettings.CompanyTaxid, GlobalSettings.CompanyPlace, GlobalSettings.CompanyCountryCode });
    }

    [Fact]
    public void FinancialYearsAndUserContextAreRead()
    {
        var dao = new DaoAccount();
        Assert.Contains("2026", Column(dao.GetFinancialYears(null), "NUMER"));
        // An existing year gives its id, and a missing year gives -1.
        Assert.Equal(2, dao.GetFinancialYearId(null, 2026));
        Assert.Equal(-1, dao.GetFinancialYearId(null, 1999));
        dao.SetUserContext(db.Tran, "ADMINISTRATOR");
        // The stored user context keeps only 8 characters: "ADMINISTRATOR" comes back as
        // "ADMINIST".
        Assert.Equal("ADMINIST", dao.GetUserContext(db.Tran));
    }

    [Fact]
    public void AccountedDocumentIsNumberedByItsCodesMask()
    {
        // "@" is the month as it is, "@@" with a leading zero.
        db.Sql("UPDATE R3_KODY_DOK SET NUM_MASKA = @P0 WHERE ID = 1", "FS/####/@/@@/$$$$");
        var date = new DateTime(2026, 3, 14);
        new DaoAccount { SqlConn = db.Tran.Connection }.InsertAccountDocument(db.Tran, 0, name, date, "FS", 1, 2, date, "W", date, -1, "", "", name, name, "", "", "", "", "", "PL",
            false, false, false, false, false, null, null, null, -1, "test", out string number);
        // Date 2026-03-14 with the mask FS/####/@/@@/$$$$ gives FS, then a four-digit counter,
        // then 3, 03 and 2026.
        Assert.Matches(@"^FS/\d{4}/3/03/2026$", number);
    }

    [Fact]
    public void AttachmentIsReadByName()
    {
        // Attachments live in a separate database with its own transaction.
        using var attachments = new DaoTestDb("attachment|DEMO");
        int id = NewId();
        attachments.Sql("INSERT INTO R3_VFS_DB (ID, NAME, PARENT_ID, NODE_TYPE) VALUES (@P0, @P1, 0, 1)", id, name + ".xml");
        attachments.Sql("INSERT INTO R3_VFS_DB_DATA (ID, DATA) VALUES (@P0, @P1)", id, new byte[] { 60, 47, 62 });

        Assert.Equal(new byte[] { 60, 47, 62 }, new DaoAttachment().GetAttachmentData(attachments.Tran, name + ".xml"));
        // Without a transaction, the uncommitted attachment is not visible, so null comes back.
        Assert.Null(new DaoAttachment().GetAttachmentData(null, name + ".xml"));
    }
}
