/*
 * Fetches a stored file's bytes by name from the attachment database, opened as "attachment|" plus
 * the company name rather than the company database. Like the other DAO classes, it uses its own
 * read-only transaction, committed and closed in finally, unless a caller's FbTransaction is
 * given.
 */
using System.Data;
using ExternalAccountancy.Dao.Common;
using FirebirdSql.Data.FirebirdClient;

namespace ExternalAccountancy.Dao
{
    /// <summary>
    /// Pobieranie załączników z bazy
    /// </summary>
    public class DaoAttachment : Connection
    {
        /// <summary>
        /// Pobranie załacznika
        /// </summary>
        /// <param name="name">Nazwa pliku</param>
        public byte[] GetAttachmentData(FbTransaction trans, string name)
        {
            if (trans == null)
            {
                Open("attachment|" + CompanyName);
                
                FbTransactionOptions settings = new FbTransactionOptions
                {
                    TransactionBehavior = FbTransactionBehavior.Read 
                };

                BeginTransaction(settings);
            }
            else
            {
                SqlConn = trans.Connection;
                SqlTran = trans;
            }

            try
            {
                // Takes the first entry with that exact name whose PARENT_ID is 0 and NODE_TYPE is
                // 1, joined by ID to the table holding its content. Quotes in the name are doubled
                // to stay inside the literal.
                string sql = string.Format(@"
                            SELECT FIRST 1 
                                DATA 
                            FROM R3_VFS_DB H 
                                INNER JOIN R3_VFS_DB_DATA D ON H.ID = D.ID 
                            WHERE H.NAME = '{0}' AND PARENT_ID = 0 AND NODE_TYPE = 1 
                        ", name.Replace("'", "''"));

                DataRow dr = Helpers.ExecuteSqlDr(this, sql);

                // Returns null when no row matches.
                if (dr != null)
                    return (byte[])dr["DATA"];
                return null;
            }
            finally
            {
                if (trans == null)
                {
                    CommitTransaction();
                    Close();
                }
            }
        }
    }
}
