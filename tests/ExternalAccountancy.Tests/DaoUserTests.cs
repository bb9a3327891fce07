/*
 * Tests the users DAO: roles and users with their permission tables, logins, KSeF certificates,
 * record locks and document locks. Most tests work in a DaoTestDb transaction that is rolled back
 * on Dispose, and each uses a fresh random name for its role, user or lock context. The record
 * lock calls take no transaction, so that test deletes its locks with a committed statement in
 * finally. The document lock test opens two DaoLock connections to see one block the other.
 */
using ExternalAccountancy.Dao;
using System;
using System.Data;
using System.Linq;
using Xunit;
using static ExternalAccountancy.Tests.DaoTestDb;

namespace ExternalAccountancy.Tests;

/// <summary>Seeded permissions: 1 AccountancyDocImport/Import, 2 ImportFromKSeF/Edit, 3 ImportFromKSeF/Execute.</summary>
public class DaoUserTests : IDisposable
{
    private readonly DaoTestDb db = new DaoTestDb();
    private readonly DaoUser dao = new DaoUser();
    private readonly string name = NewName();

    public void Dispose() => db.Dispose();

    [Fact]
    public void UsersAndRolesAreStoredWithTheirPermissions()
    {
        // Permissions for id -1 are the blank table for a new role; Set grants permission 1 in the
        // role column before the role is stored.
        int role = dao.InsertRole(db.Tran, name, Set(dao.GetRolePermissions(db.Tran, -1), "UPR_ROLI", 1, 1));
        // An id of -1 excludes no role, and the lowercase name still matches, so the check ignores
        // case.
        Assert.True(dao.RoleExists(db.Tran, -1, name.ToLower()));
        // Once the role's own id is excluded, no other role has the name.
        Assert.False(dao.RoleExists(db.Tran, role, name));
        Assert.Contains(name, Column(dao.GetRoles(db.Tran), "NAZWA"));
        Assert.Equal(name, dao.GetRoleDetails(db.Tran, role)["NAZWA"]);
        dao.UpdateRole(db.Tran, role, Set(dao.GetRolePermissions(db.Tran, role), "UPR_ROLI", 2, 1));
        // Rows come in permission id order: 1 granted at insert, 2 granted by the update, 3 never.
        Assert.Equal(new[] { "1", "1", "0" }, Column(dao.GetRolePermissions(db.Tran, role), "UPR_ROLI"));

        int contact = NewId();
        Assert.False(dao.UserExists(db.Tran, name));
        int user = dao.InsertUser(db.Tran, contact, -1, name, "Jan Testowy", 1, "tajne", new[] { role }, dao.GetUserPermissions(db.Tran, -1, new int[0]), "test");
        Assert.True(dao.UserExists(db.Tran, name));
        DataRow listed = dao.GetUsers(db.Tran, "U.NAZWA", name.ToLower(), new[] { role }).Rows.Cast<DataRow>().Single();
        // Status 1 lists as TAK, and ROLA carries the role's name.
        Assert.Equal(new object[] { user, name, "TAK" }, new[] { listed["ID"], listed["ROLA"], listed["STATUS"] });
        Assert.Contains(name, Column(dao.GetUsers(db.Tran), "NAZWA"));
        Assert.Equal(new[] { name }, Column(dao.GetUserRoles(db.Tran, user), "NAZWA"));
        Assert.Equal(user, dao.GetUserDetailsByLogin(db.Tran, name)["ID"]);
        Assert.Equal(user, dao.GetUserDetailsByContactId(db.Tran, contact)["ID"]);

        // Contact -1 clears the contact link and the empty role list removes the user's roles, as
        // the asserts below show; the creator stays the original one.
        dao.UpdateUser(db.Tran, user, -1, -1, "Jan Zmieniony", 1, "", new int[0], dao.GetUserPermissions(db.Tran, user, null), "admin");
        Assert.Equal(DBNull.Value, dao.GetUserDetails(db.Tran, user)["ID_KONTAKTU"]);
        Assert.Equal(new object[] { "Jan Zmieniony", "test" }, new[] { "NAZWA_WYSWIETLANA", "UTWORZYL" }.Select(c => dao.GetUserShortDetails(db.Tran, user)[c]));
        Assert.Empty(dao.GetUserRoles(db.Tran, user).Rows);
    }

    [Fact]
    public void LoginAndPermissionsFollowTheRoleAndTheUsersOwnGrants()
    {
        // The seeded administrator gets id 1, and a null transaction works too.
        Assert.Equal(1, dao.Login(null, "admin", "admin"));
        int role = dao.InsertRole(db.Tran, name, Set(dao.GetRolePermissions(db.Tran, -1), "UPR_ROLI", 1, 1));
        // The user's own column: 1 grants, 2 denies.
        DataTable own = Set(Set(dao.GetUserPermissions(db.Tran, -1, new int[0]), "UPR_UZYTKOWNIKA", 1, 2), "UPR_UZYTKOWNIKA", 2, 1);
        int user = dao.InsertUser(db.Tran, -1, -1, name, name, 1, "tajne", new[] { role }, own, "test");

        DataTable perms = dao.GetUserPermissions(db.Tran, user, null);
        Assert.Equal(new[] { "Import", "Edit", "Execute" }, Column(perms, "UPRAWNIENIE"));
        Assert.Equal(new[] { "1", "0", "0" }, Column(perms, "UPR_ROLI"));
        // The role column and the user's own column are kept apart: the role grants Import, while
        // the user denies it and grants Edit.
        Assert.Equal(new[] { "2", "1", "0" }, Column(perms, "UPR_UZYTKOWNIKA"));

        // Login returns the user's id on a match, 0 on a wrong password and -1 once the user's
        // status is 0.
        Assert.Equal(user, dao.Login(db.Tran, name, "tajne"));
        Assert.Equal(0, dao.Login(db.Tran, name, "zle"));
        dao.UpdateUser(db.Tran, user, -1, -1, name, 0, "", new[] { role }, own, "admin");
        Assert.Equal(-1, dao.Login(db.Tran, name, "tajne"));
    }

    [Fact]
    public void KSeFCertificatesAreStoredAndCleared()
    {
        int user = dao.InsertUser(db.Tran, -1, -1, name, name, 1, "x", new int[0], dao.GetUserPermissions(db.Tran, -1, new int[0]), "test");
        dao.UpdateUserCert(db.Tran, user, new byte[] { 1, 2 }, new byte[] { 3 }, "online", null, null, null);
        dao.UpdateUserOfflineCert(db.Tran, user, new byte[] { 4 }, new byte[] { 5 }, "offline");
        DataRow cert = dao.GetUserKSeFCertDetails(db.Tran, user);
        Assert.Equal(new object[] { new byte[] { 1, 2 }, "online", new byte[] { 4 }, "offline" }, new[] { cert["CERTYFIKAT"], cert["HASLO"], cert["CERTYFIKAT_OFFLINE"], cert["HASLO_CERT_OFFLINE"] });

        // With false, the encoded pair replaces the offline certificate, and the flags then read
        // ENC_ONL 0 and ENC_OFL 1.
        dao.UpdateUserCertEncoded(db.Tran, user, new byte[] { 9 }, new byte[] { 8 }, "zaszyfrowane", false);
        cert = dao.GetUserKSeFCertDetails(db.Tran, user);
        Assert.Equal(new object[] { new byte[] { 9 }, "0", "1" }, new[] { cert["CERTYFIKAT_OFFLINE"], Convert.ToString(cert["ENC_ONL"]), Convert.ToString(cert["ENC_OFL"]) });

        dao.UpdateUserOnlineCert(db.Tran, user, new byte[] { 6 }, null, "nowe");
        dao.ClearUserOfflineCert(db.Tran, user);
        // The MA_ flags come with true: the online certificate is there, its key was given as
        // null, and the offline pair was cleared.
        DataRow details = dao.GetUserDetails(db.Tran, user, true);
        Assert.Equal(new[] { "1", "0", "0", "0" }, new[] { "MA_CERTYFIKAT", "MA_KLUCZ", "MA_CERTYFIKAT_OFF", "MA_KLUCZ_OFF" }.Select(c => Convert.ToString(details[c])));
        dao.ClearUserOnlineCert(db.Tran, user);
        Assert.Equal(DBNull.Value, dao.GetUserKSeFCertDetails(db.Tran, user)["CERTYFIKAT"]);
    }

    [Fact]
    public void RecordLockIsHeldUntilItsSessionReleasesIt()
    {
        try
        {
            // These calls take no transaction. A lock is keyed by the context (here the test name)
            // and the row id, and it belongs to the first argument's session.
            Assert.True(dao.LockRecord("S1" + name, "host1", "10.0.0.1", "jan", name, 5));
            Assert.False(dao.LockRecord("S2" + name, "host2", "10.0.0.2", "ewa", name, 5));
            Assert.Equal("jan", dao.GetLockInfo(name, 5)["UZYTKOWNIK"]);
            Assert.True(dao.LockRecord("S1" + name, "host1", "10.0.0.1", "jan", name, 6));
            // UZYTKOWNIK is filtered by prefix, and the ids are sorted because their order is not
            // asserted.
            Assert.Equal(new[] { "5", "6" }, Column(dao.GetLocks(null, "UZYTKOWNIK", "ja", new[] { name }, ""), "ID_WIERSZA").OrderBy(s => s));
            Assert.True(dao.UnlockRecord("S1" + name, name, 5));
            Assert.Null(dao.GetLockInfo(name, 5));
            Assert.True(dao.UnlockRecords("S1" + name));
            Assert.Empty(dao.GetLocks(null, "UZYTKOWNIK", "", new[] { name }, "").Rows);
        }
        finally
        {
            Commit("DELETE FROM EAC_BLOKADY WHERE KONTEKST = @P0", name);
        }
    }

    [Fact]
    public void DocumentLockFailsWhileAnotherTransactionHoldsIt()
    {
        int doc = NewId();
        DaoLock first = new DaoLock(), second = new DaoLock();
        first.Open("company|DEMO");
        second.Open("company|DEMO");
        var held = first.BeginLockTransaction();
        var waiting = second.BeginLockTransaction();

        Assert.True(first.SetLock(held, "GM_FS", doc));
        // SetLock returns false instead of waiting while the other transaction holds the row; the
        // random id needs no stored document.
        Assert.False(second.SetLock(waiting, "GM_FS", doc));
        held.Rollback();
        // Rolling back the holder releases the lock.
        Assert.True(second.SetLock(waiting, "GM_FS", doc));
        waiting.Rollback();
        first.Close();
        second.Close();
    }

    private static DataTable Set(DataTable perms, string column, int permissionId, int value)
    {
        // Single throws unless exactly one row has the id, and the same table is returned so calls
        // can be chained.
        perms.Rows.Cast<DataRow>().Single(r => Convert.ToInt32(r["ID"]) == permissionId)[column] = value;
        return perms;
    }
}
