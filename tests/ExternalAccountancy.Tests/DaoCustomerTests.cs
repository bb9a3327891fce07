/*
 * Exercises DaoCustomer against the test database that DaoTestDb opens. xUnit builds a new
 * instance for each test, so every test gets its own DaoTestDb, its own unique name from NewName
 * and a Dispose at the end. Each test seeds the host tables with raw SQL through db.Sql, creates a
 * customer through the Insert helper, and then reads it back through the DAO's list, detail,
 * address, contact and GPS queries. All inserts and DAO calls share db.Tran, so rows a test writes
 * are visible to the queries that follow it.
 */
using ExternalAccountancy.Dao;
using System;
using System.Data;
using System.Linq;
using Xunit;
using static ExternalAccountancy.Tests.DaoTestDb;

namespace ExternalAccountancy.Tests;

public class DaoCustomerTests : IDisposable
{
    private readonly DaoTestDb db = new DaoTestDb();
    private readonly DaoCustomer dao = new DaoCustomer();
    /// <summary>
    /// Used as the short name, group name and search text. Because it is unique per test, searches
    /// find only this test's rows, which is what lets Single and exact-array asserts hold.
    /// </summary>
    private readonly string name = NewName();

    public void Dispose() => db.Dispose();

    /// <summary>
    /// Always writes the same company data that later asserts check: tax id 5260000000 (found by
    /// the "526" search), REGON 012345678, EU code PL, street Długa, place Warszawa. Only the
    /// group, phone, fax and e-mail vary between callers. Returns the new customer id.
    /// </summary>
    private int Insert(int groupId, string phone, string fax, string email) =>
        dao.InsertCustomer(db.Tran, name, name + " Sp. z o.o.", "5260000000", "012345678", "PLN", "PL", groupId, -1, 1,
            "Długa", "2", "5", "00-001", "Warszawa", "Polska", phone, fax, email, "test");

    [Fact]
    public void CustomersAreListedAndSearched()
    {
        // Three ids come from one NewId call, so the test also relies on group + 1 and group + 2
        // being unused.
        int group = NewId(), ext = group + 1, worker = group + 2;
        // Parent 0 puts the group at the top level, which is what GetGroups(db.Tran, 0) lists
        // further down. The ext group's parent is this group, which is what GetExtGroups(group)
        // reads.
        db.Sql("INSERT INTO R3_CONTACT_GROUPS (ID, ID_PARENT, NAME) VALUES (@P0, 0, @P1)", group, name);
        db.Sql("INSERT INTO R3_CONTACT_EXT_GROUPS (ID, ID_PARENT, NAME) VALUES (@P0, @P1, @P2)", ext, group, name);
        // CANVASSER = 1 is what puts this contact in GetCanvassers. Its FULL_NAME "Anna Nowak" is
        // the value expected in the AKWIZYTOR column once GM_KONTRAHENCI points at it.
        db.Sql("INSERT INTO R3_CONTACTS (ID, SHORT_NAME, FULL_NAME, CONTACT_TYPE, CANVASSER) VALUES (@P0, @P1, 'Anna Nowak', 1, 1)", worker, name + "A");
        db.Sql("INSERT INTO R3_CONTACTS_WORKERS (CONTACT_ID, PESEL) VALUES (@P0, '90010112345')", worker);
        int id = Insert(group, "600100200", "", "biuro@firma.pl");
        // The host keeps its trade data in GM_KONTRAHENCI; the list joins it.
        db.Sql("INSERT INTO GM_KONTRAHENCI (ID, IDK, AKWIZYTORD) VALUES (@P0, @P0, @P1)", id, worker);
        db.Sql("INSERT INTO R3_CONTACTS_GROUPS_RELATIONS (CONTACT_ID, GROUP_ID) VALUES (@P0, @P1)", id, ext);

        // The lower-cased name still yields exactly one row, so the text search ignores case. The
        // worker id is passed as a filter, and the row carries the phone, e-mail and canvasser
        // name.
        DataRow row = dao.GetCustomers(db.Tran, "C.SHORT_NAME", name.ToLower(), group, false, worker, true, false, true, true).Rows.Cast<DataRow>().Single();
        Assert.Equal(new object[] { id, "600100200", "biuro@firma.pl", "Anna Nowak" }, new[] { row["ID"], row["NUMER_TELEFONU"], row["EMAIL"], row["AKWIZYTOR"] });
        // The same search with different flags and no worker filter returns nothing, so those
        // arguments can exclude a customer that otherwise matches.
        Assert.Empty(dao.GetCustomers(db.Tran, "C.SHORT_NAME", name, group, false, -1, false, true, false, false).Rows);
        // "526" matches the start of the tax id 5260000000. Here the ext group id is used as the
        // group filter instead of its parent.
        Assert.Equal(new[] { id.ToString() }, Column(dao.GetCustomers(db.Tran, "C.TAXID", "526", ext, false, -1, false, false, false, false, true, false), "ID"));
        // This overload takes group ids and a phone type. Type 1 returns the phone number, not the
        // fax: 515–516 show that type 1 is Telefon and type 2 is Faks.
        Assert.Equal(new[] { "600100200" }, Column(dao.GetCustomers(db.Tran, new[] { ext }, 1), "NUMBER"));
        // The sort column goes into the SQL text, so a value carrying a stray ")" has to be
        // refused with ArgumentException rather than run.
        Assert.Throws<ArgumentException>(() => dao.GetCustomers(db.Tran, "C.SHORT_NAME)", name, group, false, -1, true, false, false, false));

        Assert.Contains(name, Column(dao.GetGroups(db.Tran, 0), "NAME"));
        Assert.Equal(new[] { name }, Column(dao.GetExtGroups(db.Tran, group), "NAME"));
        Assert.Contains(name + "A", Column(dao.GetCanvassers(db.Tran), "SHORT_NAME"));
        // The PESEL lives in R3_CONTACTS_WORKERS, so the lookup returns the worker contact's id,
        // not a customer's.
        Assert.Equal(worker, dao.GetCustomerByPesel(db.Tran, "90010112345")["ID"]);
    }

    [Fact]
    public void CustomerDetailsAndContactsAreRead()
    {
        int ext = NewId();
        // Group 0 keeps the customer out of any seeded group. Passing both a phone and a fax gives
        // two phone rows.
        int id = Insert(0, "600100200", "226000000", "biuro@firma.pl");
        db.Sql("INSERT INTO R3_CONTACTS_GROUPS_RELATIONS (CONTACT_ID, GROUP_ID) VALUES (@P0, @P1)", id, ext);

        DataRow details = dao.GetCustomerDetails(db.Tran, id);
        // Insert leaves the purchaser account unset, and it reads back as an empty string rather
        // than DBNull.
        Assert.Equal(new object[] { name, "012345678", "", "PL" }, new[] { details["SHORT_NAME"], details["REGON"], details["PURCHASER_ACCOUNT"], details["EU_CODE"] });
        Assert.Equal("Warszawa", dao.GetCustomerDetailsDataTable(db.Tran, id).Rows[0]["PLACE"]);
        int address = Convert.ToInt32(details["ADDRESS_ID"]);
        Assert.Equal("Długa", dao.GetCustomerAddress(db.Tran, address)["STREET"]);
        // The single address created by Insert is reported with the type name "Adres główny".
        Assert.Equal(new[] { "Adres główny" }, Column(dao.GetCustomerAddresses(db.Tran, id), "TYP"));
        Assert.Equal(address, dao.GetFirstCustomerAddress(db.Tran, id)["ID"]);

        Assert.Equal(new[] { "Telefon", "Faks" }, Column(dao.GetCustomerPhones(db.Tran, id), "PHONE_TYPE"));
        // Passing type 2 narrows the list to the fax, 226000000.
        Assert.Equal(new[] { "226000000" }, Column(dao.GetCustomerPhones(db.Tran, id, 2), "PHONE_NUMBER"));
        Assert.Equal(new[] { "600100200" }, Column(dao.GetCustomerPhones(db.Tran, new[] { ext }, 1), "NUMBER"));
        Assert.Equal("600100200", dao.GetFirstCustomerPhone(db.Tran, id, 1)["NUMBER"]);
        Assert.Equal(new[] { "biuro@firma.pl" }, Column(dao.GetCustomerEmails(db.Tran, id, -1), "ADDRESS"));
        Assert.Equal("biuro@firma.pl", dao.GetFirstCustomerEmail(db.Tran, id)["ADDRESS"]);
        Assert.Equal("biuro@firma.pl", dao.GetDefaultCustomerEmail(db.Tran, id)["ADDRESS"]);
    }

    [Fact]
    public void CustomerIsEditedWithItsContactsAndExtraData()
    {
        int id = Insert(0, "600100200", "226000000", "");
        // The address, phone (type 1) and fax (type 2) row ids are fetched first, because
        // UpdateCustomer takes them to change those rows in place. The e-mail id is given as -1,
        // since Insert was passed no e-mail.
        int address = Convert.ToInt32(dao.GetCustomerDetails(db.Tran, id)["ADDRESS_ID"]);
        int phone = Convert.ToInt32(dao.GetFirstCustomerPhone(db.Tran, id, 1)["ID"]);
        int fax = Convert.ToInt32(dao.GetFirstCustomerPhone(db.Tran, id, 2)["ID"]);

        // A new phone number, the fax removed, an e-mail added.
        dao.UpdateCustomer(db.Tran, id, address, phone, fax, -1, name, "Nowa Firma SA", "5250000000", "999", "201-1", "EUR", "DE", 0,
            "Krótka", "", "7", "30-001", "Kraków", "Polska", "600999999", "", "nowy@firma.pl", "edytor");
        // The two calls target the same customer. The second one replaces the first, so
        // NUMER_UMOWY reads U/2, and the -1 in place of 14 comes back as DBNull in
        // FK_MAKS_ILOSC_DNI_PO_TERMINE.
        dao.InsertOrUpdateExtraData(db.Tran, id, 14, "U/1", "rampa");
        dao.InsertOrUpdateExtraData(db.Tran, id, -1, "U/2", "rampa");

        DataRow details = dao.GetCustomerDetails(db.Tran, id);
        Assert.Equal(new object[] { "Nowa Firma SA", "999", "201-1", "Kraków", "U/2", DBNull.Value },
            new[] { "FULL_NAME", "REGON", "PURCHASER_ACCOUNT", "PLACE", "NUMER_UMOWY", "FK_MAKS_ILOSC_DNI_PO_TERMINE" }.Select(c => details[c]));
        Assert.Equal("Krótka", dao.GetCustomerAddress(db.Tran, address)["STREET"]);
        // Only the new number is listed, so passing an empty fax removed the fax row instead of
        // leaving it blank.
        Assert.Equal(new[] { "600999999" }, Column(dao.GetCustomerPhones(db.Tran, id), "PHONE_NUMBER"));
        Assert.Equal("nowy@firma.pl", dao.GetDefaultCustomerEmail(db.Tran, id)["ADDRESS"]);
    }

    [Fact]
    public void GpsLocationIsKeptPerAddress()
    {
        // A fresh id with no address row behind it. The lookup gives null when nothing has been
        // stored for it.
        int address = NewId();
        Assert.Null(dao.GetGpsLocation(db.Tran, address));
        // The second call updates the same row rather than adding one. The asserts show the
        // argument order: 21.01 lands in GPS_LON and 52.23 in GPS_LAT.
        dao.InsertOrUpdateGpsLocation(db.Tran, address, 19.94, 50.06);
        dao.InsertOrUpdateGpsLocation(db.Tran, address, 21.01, 52.23);
        DataRow gps = dao.GetGpsLocation(db.Tran, address);
        Assert.Equal(new object[] { 21.01, 52.23 }, new[] { gps["GPS_LON"], gps["GPS_LAT"] });
    }
}
