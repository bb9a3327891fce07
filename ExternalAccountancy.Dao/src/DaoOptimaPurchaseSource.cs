/*
 * Reads a purchase VAT register XML export into external documents. LoadFromFile checks the root,
 * walks each REJESTR_ZAKUPU_VAT under REJESTRY_ZAKUPU_VAT and hands it to CreateDocument. That
 * method copies header elements by name into one document, builds a position per POZYCJA through
 * the inherited CreateTaxValues, sums their amounts, and finally derives tax values and grouped
 * positions with the other inherited helpers. Element names are compared after ToUpper, so case
 * does not matter.
 */
using ExternalAccountancy.Dao.Common;
using System.Xml;

namespace ExternalAccountancy.Dao;

public class DaoOptimaPurchaseSource : DaoOptimaSourceBase
{
    public static List<DaoExternalDocument> LoadFromFile(string fileName)
    {
        List<DaoExternalDocument> result = [];

        XmlDocument doc = new XmlDocument();

        doc.Load(fileName);

        XmlNode root = doc.DocumentElement;

        if (root.Name.ToUpper() != "ROOT") throw new Exception("Nieobsługiwany format pliku");

        // Set as soon as the register container is seen, so a container with no entries yields an
        // empty list rather than an error.
        bool toDocument = false;

        foreach (XmlNode node in root.ChildNodes)
        {
            if (node.Name.ToUpper() == "REJESTRY_ZAKUPU_VAT")
            {
                toDocument = true;
                foreach (XmlNode childItem in node.ChildNodes)
                {
                    if (childItem.Name.ToUpper() == "REJESTR_ZAKUPU_VAT")
                    {
                        DaoExternalDocument doc_ = CreateDocument(childItem);

                        result.Add(doc_);
                    }
                }
            }
        }

        if (!toDocument) throw new Exception("Oczekiwano węzła REJESTRY_ZAKUPU_VAT");

        return result;
    }

    public static DaoExternalDocument CreateDocument(XmlNode node)
    {
        DaoExternalDocument result = new DaoExternalDocument();
        // Currency defaults to PLN at rate 1 per 1, and these stay unless WALUTA or the rate
        // elements appear.
        result.Positions = [];
        result.TaxValues = [];

        result.CustomerType = "D";
        // The document type is set here for purchases.
        result.DocumetnType = (int)DocumetnType.Purchase;
        result.CurrencyCode = "PLN";
        result.CurrencyRate = 1;
        result.CurrencyMultiple = 1;
        result.DocumentName = "ZAKUPY";
        result.DocumentCode = "ZAKUPY";
        foreach (XmlNode item in node.ChildNodes)
        {
            if (item.Name.ToUpper() == "DATA_WYSTAWIENIA")
            {
                // The issue date also fills the supplier invoice date.
                result.DocumentDate = Convert.ToDateTime(item.InnerText);
                result.DelievereInvoiceDate = Convert.ToDateTime(item.InnerText);
            }
            else if (item.Name.ToUpper() == "DATA_ZAKUPU")
            {
                result.BusinessTransactionDate = Convert.ToDateTime(item.InnerText);
            }
            else if (item.Name.ToUpper() == "DATA_WPLYWU")
            {
                result.DelivererInvoiceReceiptDate = Convert.ToDateTime(item.InnerText);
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
                // NAZWA2 and NAZWA3 are appended without a separator, e.g. "ABC Sp." and "z o.o."
                // give "ABC Sp.z o.o."; since NAZWA1 assigns, a NAZWA1 that comes later in the
                // file replaces anything appended before it.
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
                // A value longer than 2 characters is taken as a country name, anything else as a
                // code: "Polska" fills CustomerCountry, "PL" fills CustomerCountryCode.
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
                // The code is stored exactly as read and must be a key of the shared currency map,
                // otherwise the whole load throws.
                result.CurrencyCode = item.InnerText;
                if (!DaoExternalBaseDocument.RaksCurrencyMap.ContainsKey(result.CurrencyCode)) throw new Exception("Brak definicji waluty o kodzie: " + result.CurrencyCode);
                result.CurrencyId = DaoExternalBaseDocument.RaksCurrencyMap[result.CurrencyCode];
            }
            else if (item.Name.ToUpper() == "NOTOWANIE_WALUTY_ILE")
            {
                // Dots become commas before parsing with the current culture, so "4.2135" reads as
                // 4.2135 only where the comma is the decimal separator.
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
                        // CreateTaxValues receives the document as filled so far, that is, with
                        // only the elements that came before POZYCJE.
                        DaoExternalTaxValues pos = CreateTaxValues(posItem, result);
                        result.Positions.Add(pos);

                        // Document totals are running sums of every position, in both currency and
                        // PLN.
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

        // Runs after all elements, so the helpers see the complete position list and totals.
        result.TaxValues = PrepareTaxValues(result);
        result.GroupedPositions = PrepareGroupedPositions(result);

        return result;
    }
}
