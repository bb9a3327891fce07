/*
 * Takes a named lock by inserting context plus id into SEMAFORY, returning false instead of
 * throwing when the database rejects the insert.
 */
using ExternalAccountancy.Dao.Common;
using FirebirdSql.Data.FirebirdClient;
using System.Collections;


namespace ExternalAccountancy.Dao;

public class DaoLock : Connection
{
    public bool SetLock(FbTransaction? trans, string context, int id)
    {
        try
        {
            string sql = string.Format(@"INSERT INTO SEMAFORY (NAZWA) VALUES (@NAZWA)");

            SortedList bookmarks = new SortedList();
            bookmarks.Add("@NAZWA", $"{context}{id}");

            // With a transaction given, the insert runs on its connection inside it; context "DOC"
            // and id 15 give the name "DOC15".
            if (trans != null)
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }
            Helpers.ExecuteSql(this, sql, bookmarks);

            return true;
        }
        catch (FbException)
        {
            return false;
        }
    }
}
