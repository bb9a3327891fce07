namespace ExternalAccountancy.Dao;

/// <summary>
/// Kind of bookkeeping the import posts to, stored as an int in ACC_IMP_ACCOUNTANCY_TYPE.
/// TradingBook posts decrees, every other mode posts tax-book entries.
/// </summary>
public enum AccountingMode
{
    TradingBook = 0,
    BookEntry = 1,
    Micro = 2,
    BothKsiegowaAndPodatkowa = 3
}
