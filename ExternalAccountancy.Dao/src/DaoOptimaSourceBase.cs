/*
 * Holds shared helpers for XML register importers. CreateTaxValues turns one position node into
 * amounts and a tax id, using the rate map and the document's currency fields. The two Prepare
 * methods then fold a document's finished Positions into per-tax-id and per-category totals.
 * Callers must set the document's CurrencyId, CurrencyRate and CurrencyMultiple before positions
 * are built. They must call the Prepare methods only after every position has been added.
 */
using ExternalAccountancy.Dao.Common;
using System.Xml;

namespace ExternalAccountancy.Dao;

/// <summary>
/// Every member here is static; derived readers call these helpers while building each document,
/// and no instance state is kept.
/// </summary>
public class DaoOptimaSourceBase
{
    /// <summary>
    /// Lista odwzorowań stawek VAT
    /// </summary>
    protected static readonly Dictionary<string, int> RaksTaxRateMap = new Dictionary<string, int>
    {
        {"23,00|opodatkowana", 12},
        {"23|opodatkowana", 12},
        {"8,00|opodatkowana", 13},
        {"8|opodatkowana", 13},
        {"7,00|opodatkowana", 14},
        {"7|opodatkowana", 14},
        {"5,00|opodatkowana", 15},
        {"5|opodatkowana", 15},
        {"4,00|opodatkowana", 16},
        {"4|opodatkowana", 16},
        {"0,00|nie podlega", 7},
        {"0|nie podlega", 7},
        {"0|zwolniona", 6},
        {"0,00|zwolniona", 6},
        {"0,00|opodatkowana", 8},
        {"0|opodatkowana", 8},
    };

    /// <summary>
    /// Reads one position node into a new object. Child tags not matched below are ignored, and a
    /// repeated tag overwrites the earlier value because the last one read wins.
    /// </summary>
    protected static DaoExternalTaxValues CreateTaxValues(XmlNode node, DaoExternalDocument doc)
    {
        DaoExternalTaxValues result = new DaoExternalTaxValues();

        foreach (XmlNode item in node.ChildNodes)
        {
            if (item.Name.ToUpper() == "STAWKA_VAT")
            {
                // "NP" counts as rate 0, so it maps through the "0|..." keys together with the VAT
                // status.
                if (item.InnerText != null && item.InnerText.Trim().ToUpper() == "NP") result.TaxRate = 0;
                else
                    result.TaxRate = Convert.ToDecimal(item.InnerText.Replace(".", ","));

            }
            else if (item.Name.ToUpper() == "STATUS_VAT")
            {
                // The status text is used verbatim in the map key, and the dictionary compares
                // case-sensitively, so its case and spacing must match the entries exactly.
                result.TaxRateName = item.InnerText;
            }
            else if (item.Name.ToUpper() == "NETTO")
            {
                result.AmountNettoCurrency = Convert.ToDecimal(item.InnerText.Replace(".", ","));
            }
            else if (item.Name.ToUpper() == "VAT")
            {
                result.AmountVatCurrency = Convert.ToDecimal(item.InnerText.Replace(".", ","));
            }
            else if (item.Name.ToUpper() == "KATEGORIA_POS")
            {
                result.Group = item.InnerText;
            }
        }

        // Rate text keeps the parsed scale: "23.00" parses to 23,00 and gives
        // "23,00|opodatkowana".
        string key = string.Format("{0}|{1}", result.TaxRate.ToString(), result.TaxRateName);

        // An unknown rate and status pair throws and aborts the whole document. For example
        // "23|zwolniona" has no entry.
        if (RaksTaxRateMap.ContainsKey(key)) result.TaxId = RaksTaxRateMap[key];
        else throw new Exception("Brak definicji stawki VAT dla: " + key);

        // Gross is derived from net plus VAT, never read from the file.
        result.AmountBruttoCurrency = result.AmountNettoCurrency + result.AmountVatCurrency;

        // Currency id 0 is treated as PLN and amounts are copied unconverted.
        if (doc.CurrencyId == 0)
        {
            result.AmountNettoPln = result.AmountNettoCurrency;
            result.AmountVatPln = result.AmountVatCurrency;
            result.AmountBruttoPln = result.AmountBruttoCurrency;
        }
        else
        {
            // Rounded per position to 2 places. Example: 100,00 × 4,2 ÷ 1 = 420,00 PLN.
            result.AmountNettoPln = Math.Round(result.AmountNettoCurrency * doc.CurrencyRate / doc.CurrencyMultiple, 2);
            // VAT is converted on its own rather than derived from converted gross, so both parts
            // carry their own rounding.
            result.AmountVatPln = Math.Round(result.AmountVatCurrency * doc.CurrencyRate / doc.CurrencyMultiple, 2);

            // Gross PLN is the sum of rounded parts, so it may differ by a cent from converting
            // gross directly.
            result.AmountBruttoPln = result.AmountNettoPln + result.AmountVatPln;
        }
        return result;
    }
    /// <summary>
    /// One entry per TaxId; the first position is cloned so summing does not alter Positions.
    /// </summary>
    protected static List<DaoExternalTaxValues> PrepareTaxValues(DaoExternalDocument document)
    {
        // A document whose Positions is null yields an empty list, not null.
        List<DaoExternalTaxValues> result = [];

        if (document.Positions != null)
        {
            Dictionary<int, DaoExternalTaxValues> dict = [];

            foreach (var pos in document.Positions)
            {
                if (!dict.ContainsKey(pos.TaxId))
                {
                    // Apart from the summed amounts, the entry keeps every other field, such as
                    // rate, status and group, from the first position with that tax id.
                    dict.Add(pos.TaxId, pos.Clone());

                }
                else
                {
                    // Example: two positions with tax id 12 and nets 100,00 and 50,00 give one
                    // entry with net 150,00.
                    dict[pos.TaxId].AmountBruttoCurrency += pos.AmountBruttoCurrency;
                    dict[pos.TaxId].AmountBruttoPln += pos.AmountBruttoPln;
                    dict[pos.TaxId].AmountNettoCurrency += pos.AmountNettoCurrency;
                    dict[pos.TaxId].AmountNettoPln += pos.AmountNettoPln;
                    dict[pos.TaxId].AmountVatCurrency += pos.AmountVatCurrency;
                    dict[pos.TaxId].AmountVatPln += pos.AmountVatPln;
                }
            }

            result = dict.Values.ToList();
        }

        return result;
    }

    /// <summary>
    /// One entry per category; positions with an empty category are left out of these totals.
    /// </summary>
    protected static List<DaoExternalTaxValues> PrepareGroupedPositions(DaoExternalDocument document)
    {
        List<DaoExternalTaxValues> result = [];

        if (document.Positions != null)
        {
            Dictionary<string, DaoExternalTaxValues> dict = [];

            foreach (var pos in document.Positions)
            {
                if (!string.IsNullOrEmpty(pos.Group))
                {
                    // Category keys compare case-sensitively, so "A" and "a" form separate
                    // entries.
                    if (!dict.ContainsKey(pos.Group))
                    {
                        // A category mixing several VAT rates keeps the tax id and rate of its
                        // first position only, while its amounts sum across all rates.
                        dict.Add(pos.Group, pos.Clone());

                    }
                    else
                    {
                        dict[pos.Group].AmountBruttoCurrency += pos.AmountBruttoCurrency;
                        dict[pos.Group].AmountBruttoPln += pos.AmountBruttoPln;
                        dict[pos.Group].AmountNettoCurrency += pos.AmountNettoCurrency;
                        dict[pos.Group].AmountNettoPln += pos.AmountNettoPln;
                        dict[pos.Group].AmountVatCurrency += pos.AmountVatCurrency;
                        dict[pos.Group].AmountVatPln += pos.AmountVatPln;
                    }
                }
            }

            result = dict.Values.ToList();
        }

        return result;
    }
}
