/*
 * Reads the host system's lookup tables into DataTables, each sorted either for display or by ID,
 * through one private helper. Every public reader takes an optional transaction. With one, it
 * reuses that transaction's connection. Without one, it opens the company database in a read-only
 * transaction of its own and releases it afterwards.
 */
using ExternalAccountancy.Dao.Common;
using FirebirdSql.Data.FirebirdClient;
using System.Collections;
using System.Data;

namespace ExternalAccountancy.Dao;

/// <summary>
/// The host system's dictionaries: countries, currencies, GTU codes, VAT procedures and rates,
/// storages and operators.
/// </summary>
public class DaoDictionary : Connection
{
    public DataTable GetCountries(FbTransaction? trans)
    {
        return Read(trans, "SELECT EU_CODE, NAME FROM R3_COUNTRIES ORDER BY NAME");
    }

    public DataTable GetCurrenices(FbTransaction? trans)
    {
        return Read(trans, "SELECT KOD, ID FROM R3_CURRENCIES ORDER BY KOD");
    }

    /// <summary>
    /// Ordered by ID: callers take a code's position from its row index.
    /// </summary>
    public DataTable GetGtu(FbTransaction? trans)
    {
        return Read(trans, "SELECT ID, OZNACZENIE, OPIS_SKROT FROM R3_VAT_GRUPY_TOWAROW_I_USLUG ORDER BY ID");
    }

    /// <summary>
    /// side: "N" sale, "O" purchase. Ordered by ID, as GetGtu.
    /// </summary>
    public DataTable GetTaxProcedures(FbTransaction? trans, string side)
    {
        // The side code is bound as a parameter and never placed into the SQL text.
        var prms = new SortedList();
        prms.Add("@RODZAJ", side);
        return Read(trans, "SELECT ID, OZNACZENIE, OPIS_SKROT FROM R3_VAT_PROCEDURY WHERE RODZAJ = @RODZAJ ORDER BY ID", prms);
    }

    public DataTable GetTaxes(FbTransaction? trans)
    {
        return Read(trans, "SELECT ID, SKROT, WARTOSC, CZYPOKAZ FROM R3_STAWKI_VAT ORDER BY ID");
    }

    public DataTable GetStorages(FbTransaction? trans)
    {
        return Read(trans, "SELECT ID, NAZWA, NUMER FROM GM_MAGAZYNY ORDER BY NUMER");
    }

    public DataTable GetUsers(FbTransaction? trans)
    {
        return Read(trans, "SELECT ID, NAME, IDENTIFIER FROM R3_USERS ORDER BY NAME");
    }

    /// <summary>
    /// Borrowing a caller's transaction sets this instance's SqlConn and SqlTran to it, so the
    /// instance holds per-call state. The caller keeps ownership, and nothing here commits or
    /// closes it.
    /// </summary>
    private DataTable Read(FbTransaction? trans, string sql, SortedList? prms = null)
    {
        if (trans == null)
        {
            Open("company|" + Connection.CompanyName);
            this.BeginTransaction(new FbTransactionOptions { TransactionBehavior = FbTransactionBehavior.Read });
        }
        else
        {
            this.SqlConn = trans.Connection;
            this.SqlTran = trans;
        }
        try
        {
            return Helpers.ExecuteSqlDT(this, sql, prms);
        }
        finally
        {
            // Only a transaction opened here is ended. It is committed and the connection closed
            // even when the query threw, and the exception still propagates afterwards.
            if (trans == null)
            {
                this.CommitTransaction();
                this.Close();
            }
        }
    }
}
