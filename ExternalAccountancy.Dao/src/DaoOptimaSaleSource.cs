/*
 * Reads a sales VAT register XML export into external documents. LoadFromFile requires a ROOT
 * element, visits each REJESTR_SPRZEDAZY_VAT inside REJESTRY_SPRZEDAZY_VAT and builds one document
 * per entry through CreateDocument. Each document gets its header fields from named child
 * elements, one position per POZYCJA through the inherited CreateTaxValues with totals summed as
 * they are added, and then tax values and grouped positions from the inherited helpers.
 */
using ExternalAccountancy.Dao.Common;
using System.Xml;

namespace ExternalAccountancy.Dao;

public class DaoOptimaSaleSource : DaoOptimaSourceBase
{
    public static List<DaoExternalDocument> LoadFromFile(string fileName)
    {
        List<DaoExternalDocument> result = [];

        XmlDocument doc = new XmlDocument();

        doc.Load(fileName);

        XmlNode root = doc.DocumentElement;

        if (root.Name.ToUpper() != "ROOT") throw new Exception("Nieobsługiwany format pliku");

        // True once the sales register container is found, even if it holds no entries, in which
        // case an empty list is returned.
        bool toDocument = false;

        foreach (XmlNode node in root.ChildNodes)
        {
            if (node.Name.ToUpper() == "REJESTRY_SPRZEDAZY_VAT")
            {
                toDocument = true;
                foreach (XmlNode childItem in node.ChildNodes)
                {
                    if (childItem.Name.ToUpper() == "REJESTR_SPRZEDAZY_VAT")
                    {
                        DaoExternalDocument doc_ = CreateDocument(childItem);

                        result.Add(doc_);
                    }
                }
            }
        }

        if (!toDocument) throw new Exception("Oczekiwano węzła REJESTRY_SPRZEDAZY_VAT");

        return result;
    }

    public static DaoExternalDocument CreateDocument(XmlNode node)
    {
        DaoExternalDocument result = new DaoExternalDocument();
        result.Positions = [];
        result.TaxValues = [];

        // The customer type is "O" here, and no document type is assigned for sales.
        result.CustomerType = "O";
        result.CurrencyCode = "PLN";
        // The rate and multiple stay 1 unless the rate elements are present.
        result.CurrencyRate = 1;
        result.CurrencyMultiple = 1;
        result.DocumentName = "SPRZEDAŻ";
        result.DocumentCode = "SPRZEDAŻ";
        foreach (XmlNode item in node.ChildNodes)
        {
            if (item.Name.ToUpper() == "DATA_WYSTAWIENIA")
            {
                // The issue date fills only DocumentDate here.
                result.DocumentDate = Convert.ToDateTime(item.InnerText);
            }
            else if (item.Name.ToUpper() == "DATA_SPRZEDAZY")
            {
                result.BusinessTransactionDate = Convert.ToDateTime(item.InnerText);
            }
            else if (item.Name.ToUpper() == "TERMIN")
            {
                result.PaymentDate = Convert.ToDateTime(item.InnerText);
            }
            else if (item.Name.ToUpper() == "NUMER")
            {
                result.DocumentNumber = item.InnerText;
            }
            else if (item.Name.ToUpper() == "PODMIOT")
            {
                result.CustomerShortName = item.InnerText;
            }
            else if (item.Name.ToUpper() == "NAZWA1")
            {
                result.CustomerFullName = item.InnerText;
            }
            else if (item.Name.ToUpper() == "NAZWA2")
            {
                // The second and third name lines are concatenated directly onto NAZWA1, so
                // element order decides the final name.
                if (!string.IsNullOrEmpty(item.InnerText))
                {
                    result.CustomerFullName += item.InnerText;
                }
            }
            else if (item.Name.ToUpper() == "NAZWA3")
            {
                if (!string.IsNullOrEmpty(item.InnerText))
                {
                    result.CustomerFullName += item.InnerText;
                }
            }
            else if (item.Name.ToUpper() == "NIP_KRAJ")
            {
                result.CustomerTaxidCountry = item.InnerText;
            }
            else if (item.Name.ToUpper() == "NIP")
            {
                result.CustomerTaxid = item.InnerText;
            }
            else if (item.Name.ToUpper() == "KRAJ")
            {
                // Longer than 2 characters counts as a country name, otherwise a country code; an
                // empty value goes to the code.
                if (!string.IsNullOrEmpty(item.InnerText) && item.InnerText.Length > 2)
                {
                    result.CustomerCountry = item.InnerText;
                }
                else
                {
                    result.CustomerCountryCode = item.InnerText;
                }
            }
            else if (item.Name.ToUpper() == "ULICA")
            {
                result.CustomerStreet = item.InnerText;
            }
            else if (item.Name.ToUpper() == "NR_DOMU")
            {
                result.CustomerBuildingNo = item.InnerText;
            }
            else if (item.Name.ToUpper() == "NR_LOKALU")
            {
                result.CustomerApartmentNo = item.InnerText;
            }
            else if (item.Name.ToUpper() == "MIASTO")
            {
                result.CustomerPlace = item.InnerText;
            }
            else if (item.Name.ToUpper() == "KOD_POCZTOWY")
            {
                result.CustomerZipcode = item.InnerText;
            }
            else if (item.Name.ToUpper() == "FORMA_PLATNOSCI")
            {
                result.PaymentName = item.InnerText;
            }
            else if (item.Name.ToUpper() == "WALUTA")
            {
                // An empty currency falls back to PLN before the map lookup; any code missing from
                // the map stops the load with an exception.
                result.CurrencyCode = string.IsNullOrEmpty(item.InnerText) ? "PLN": item.InnerText;
                if (!DaoExternalBaseDocument.RaksCurrencyMap.ContainsKey(result.CurrencyCode)) throw new Exception("Brak definicji waluty o kodzie: " + result.CurrencyCode);
                result.CurrencyId = DaoExternalBaseDocument.RaksCurrencyMap[result.CurrencyCode];
            }
            else if (item.Name.ToUpper() == "NOTOWANIE_WALUTY_ILE")
            {
                // The text is parsed with the current culture after dots are turned into commas,
                // so it expects a comma as decimal separator.
                result.CurrencyRate = Convert.ToDecimal(item.InnerText.Replace(".", ","));
            }
            else if (item.Name.ToUpper() == "NOTOWANIE_WALUTY_ZA_ILE")
            {
                result.CurrencyMultiple = Convert.ToDecimal(item.InnerText.Replace(".", ","));
            }
            else if (item.Name.ToUpper() == "POZYCJE")
            {
                foreach (XmlNode posItem in item.ChildNodes)
                {
                    if (posItem.Name.ToUpper() == "POZYCJA")
                    {
                        // Each position is built from the document in its current state, so only
                        // header elements read earlier are set on it.
                        DaoExternalTaxValues pos = CreateTaxValues(posItem, result);
                        result.Positions.Add(pos);

                        // Every position adds into all six document totals.
                        result.AmountBruttoCurrency += pos.AmountBruttoCurrency;
                        result.AmountBruttoPln += pos.AmountBruttoPln;
                        result.AmountNettoCurrency += pos.AmountNettoCurrency;
                        result.AmountNettoPln += pos.AmountNettoPln;
                        result.AmountVatCurrency += pos.AmountVatCurrency;
                        result.AmountVatPln += pos.AmountVatPln;
                    }
                }
            }
        }

        // Called only after the loop so the helpers work on every position and the final totals.
        result.TaxValues = PrepareTaxValues(result);
        result.GroupedPositions = PrepareGroupedPositions(result);

        return result;
    }
}
