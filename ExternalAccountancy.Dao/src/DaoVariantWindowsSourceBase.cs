/*
 * Builds one sale or purchase document from an XML item element that holds a FAKTURA block and a
 * KONTRAHENT block. CreateDocument walks the item's children in file order, so later values
 * overwrite earlier ones and several checks depend on which elements came first. The FAKTURA pass
 * records a single tax entry, derives the VAT and PLN amounts from it, and copies them to the
 * document totals. It then turns the optional extra amounts into grouped positions through
 * AddGroupedAmount, and for FPO documents it replaces the tax entry with a deductible part and a
 * non-deductible part. The KONTRAHENT pass fills the customer fields and country codes. The tax
 * rate map is protected so subclasses can use it.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml;

namespace ExternalAccountancy.Dao
{
    public class DaoVariantWindowsSourceBase
    {
        /// <summary>
        /// Only guards the parse: Unknown remains until RODZAJ holds a recognised code, and an
        /// Unknown type at the end of the FAKTURA pass or of the whole method raises an exception.
        /// </summary>
        public enum DocTypes
        {
            Unknown,
            SaleInvoice,
            PurchaseInvoice
        }

        /// <summary>
        /// Maps a VAT rate written twice and joined by a bar to the TaxId stored on the tax entry.
        /// A STAWKA_VAT value with no key here, for example 22, is rejected with an exception.
        /// </summary>
        protected static readonly Dictionary<string, int> IxvotiaTaxRateMap = new Dictionary<string, int>
        {
            { "23|23", 12 },
            { "8|8",   13 },
            { "7|7",   14 },
            { "5|5",   15 },
            { "4|4",   16 },
            { "0|0",    7 },
        };


        /// <summary>
        /// Expects an item element whose children are read in file order. It returns the filled
        /// document or throws with a Polish message, and never returns a partial document.
        /// </summary>
        public static DaoExternalDocument CreateDocument(XmlNode node)
        {
            DaoExternalDocument retVal = new DaoExternalDocument();

            retVal.Positions = new List<DaoExternalTaxValues>();
            retVal.TaxValues = new List<DaoExternalTaxValues>();
            // Every PLN conversion below multiplies by both CurrencyRate and CurrencyMultiple, so
            // the multiple is fixed at 1 and only the rate scales the amounts.
            retVal.CurrencyMultiple = 1;

            var docType = DocTypes.Unknown;

            // FAKTURA and KONTRAHENT are matched by name in any case and other children are
            // skipped. A repeated block is processed again over the same document.
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name.ToUpper() == "FAKTURA")
                {
                    foreach (XmlNode fvChild in child.ChildNodes)
                    {
                        if (fvChild.Name.ToUpper() == "RODZAJ")
                        {
                            // FS and KFS, FE and WDT are all sales with customer type O and differ
                            // only in DocumentName. DocumentCode keeps the raw code in every
                            // branch. The codes are compared case-sensitively, so fs falls through
                            // to the exception.
                            if (fvChild.InnerText == "FS" || fvChild.InnerText == "KFS")
                            {
                                docType = DocTypes.SaleInvoice;
                                retVal.CustomerType = "O";
                                retVal.DocumentName = "SPRZEDAŻ";
                                retVal.DocumentCode = fvChild.InnerText;

                            }
                            else if (fvChild.InnerText == "FE")
                            {
                                docType = DocTypes.SaleInvoice;
                                retVal.CustomerType = "O";
                                retVal.DocumentName = "EKSPORTOWA";
                                retVal.DocumentCode = fvChild.InnerText;

                            }
                            else if (fvChild.InnerText == "WDT")
                            {
                                docType = DocTypes.SaleInvoice;
                                retVal.CustomerType = "O";
                                retVal.DocumentName = "WDT";
                                retVal.DocumentCode = fvChild.InnerText;

                            }
                            else if (fvChild.InnerText == "FZ" || fvChild.InnerText == "FZK" || fvChild.InnerText == "FK" || fvChild.InnerText == "KFZ" || fvChild.InnerText == "FPO")
                            {
                                docType = DocTypes.PurchaseInvoice;
                                retVal.CustomerType = "D";
                                retVal.DocumetnType = (int)DocumetnType.Purchase;
                                retVal.DocumentName = "ZAKUPY";
                                retVal.DocumentCode = fvChild.InnerText;
                            }
                            else
                            {
                                throw new Exception("Nieobsługiwany rodzaj dokumentu: " + fvChild.InnerText);
                            }
                        }
                        else if (fvChild.Name.ToUpper() == "DATA_WYSTAWIENIA")
                        {
                            // Purchase invoices copy the issue date into both deliverer dates, but
                            // only if RODZAJ came earlier in the file. Otherwise docType is still
                            // Unknown here and those dates are not set.
                            retVal.DocumentDate = Convert.ToDateTime(fvChild.InnerText);

                            if (docType == DocTypes.PurchaseInvoice)
                            {
                                retVal.DelievereInvoiceDate = retVal.DocumentDate;
                                retVal.DelivererInvoiceReceiptDate = retVal.DocumentDate;
                            }
                        }
                        else if (fvChild.Name.ToUpper() == "DATA_SPRZEDAZY")
                        {
                            retVal.BusinessTransactionDate = Convert.ToDateTime(fvChild.InnerText);
                        }
                        else if (fvChild.Name.ToUpper() == "TERMIN_PLATNOSCI")
                        {
                            retVal.PaymentDate = Convert.ToDateTime(fvChild.InnerText);
                        }
                        else if (fvChild.Name.ToUpper() == "NUMER")
                        {
                            retVal.DocumentNumber = fvChild.InnerText;
                        }

                        else if (fvChild.Name.ToUpper() == "WALUTA")
                        {
                            // An empty WALUTA means PLN. The code must be a key of
                            // IxvotiaCurrencyMap, and its value becomes CurrencyId.
                            retVal.CurrencyCode = string.IsNullOrEmpty(fvChild.InnerText) ? "PLN" : fvChild.InnerText;

                            if (!DaoExternalBaseDocument.IxvotiaCurrencyMap.ContainsKey(retVal.CurrencyCode)) throw new Exception("Brak definicji waluty o kodzie: " + retVal.CurrencyCode);

                            retVal.CurrencyId = DaoExternalBaseDocument.IxvotiaCurrencyMap[retVal.CurrencyCode];

                        }
                        else if (fvChild.Name.ToUpper() == "KURS_WALUTY")
                        {
                            // The dot is replaced by a comma so that Convert.ToDecimal, which
                            // parses with the current culture, reads the text with a comma decimal
                            // separator; for example, 4.2150 is passed on as 4,2150.
                            retVal.CurrencyRate = Convert.ToDecimal(fvChild.InnerText.Replace(".", ","));
                        }
                        else if (fvChild.Name.ToUpper() == "STAWKA_VAT")
                        {
                            // The map key repeats the rate twice, as "23|23", to match the key
                            // shape of IxvotiaTaxRateMap.
                            var vatRateKey = string.Format("{0}|{1}", fvChild.InnerText, fvChild.InnerText);
                            if (!IxvotiaTaxRateMap.ContainsKey(vatRateKey)) throw new Exception("Brak definicji stawki VAT: " + fvChild.InnerText);

                            // Each STAWKA_VAT element adds a new tax entry, but NETTO, BRUTTO and
                            // the totals below use only the first one, TaxValues[0].
                            var val = new DaoExternalTaxValues();
                            val.TaxId = IxvotiaTaxRateMap[vatRateKey];
                            val.TaxRate = Convert.ToDecimal(fvChild.InnerText);
                            retVal.TaxValues.Add(val);

                        }
                        else if (fvChild.Name.ToUpper() == "NETTO")
                        {
                            // NETTO and BRUTTO must follow a STAWKA_VAT element, since they write
                            // into the first tax entry and throw when none exists yet.
                            if (retVal.TaxValues.Count == 0) throw new Exception("Brak pozycji wartości w stawkach");
                            var val = retVal.TaxValues[0];
                            val.AmountNettoCurrency = Convert.ToDecimal(fvChild.InnerText.Replace(".", ","));


                        }
                        else if (fvChild.Name.ToUpper() == "BRUTTO")
                        {
                            if (retVal.TaxValues.Count == 0) throw new Exception("Brak pozycji wartości w stawkach");
                            var val = retVal.TaxValues[0];
                            val.AmountBruttoCurrency = Convert.ToDecimal(fvChild.InnerText.Replace(".", ","));
                        }
                        else if (fvChild.Name.ToUpper() == "NETTO75")
                        {
                            
                            // The five extra amounts are stored under their element names. They
                            // feed AddGroupedAmount and, for FPO, the VAT of the two split
                            // entries.
                            retVal.ExtraAmounts.Add("NETTO75", Convert.ToDecimal(fvChild.InnerText.Replace(".", ",")));
                        }
                        else if (fvChild.Name.ToUpper() == "NETTO25")
                        {

                            retVal.ExtraAmounts.Add("NETTO25", Convert.ToDecimal(fvChild.InnerText.Replace(".", ",")));
                        }
                        else if (fvChild.Name.ToUpper() == "VAT50ODL")
                        {

                            retVal.ExtraAmounts.Add("VAT50ODL", Convert.ToDecimal(fvChild.InnerText.Replace(".", ",")));
                        }
                        else if (fvChild.Name.ToUpper() == "VAT75NODL")
                        {

                            retVal.ExtraAmounts.Add("VAT75NODL", Convert.ToDecimal(fvChild.InnerText.Replace(".", ",")));
                        }
                        else if (fvChild.Name.ToUpper() == "VAT25NODL")
                        {

                            retVal.ExtraAmounts.Add("VAT25NODL", Convert.ToDecimal(fvChild.InnerText.Replace(".", ",")));
                        }
                        else if (fvChild.Name.ToUpper() == "NR_KSEF")
                        {

                            retVal.KSeFInvoiceNumer = fvChild.InnerText;
                        }
                        else if (fvChild.Name.ToUpper() == "DATA_KSEF")
                        {
                            // An empty DATA_KSEF leaves KSeFInvoiceDate unset instead of failing
                            // in Convert.ToDateTime.
                            if (!string.IsNullOrEmpty(fvChild.InnerText))
                                retVal.KSeFInvoiceDate = Convert.ToDateTime(fvChild.InnerText);
                        }
                        else if (fvChild.Name.ToUpper() == "NR_KSEF_FAKTURY_KORYGOWANEJ")
                        {

                            retVal.KSeFCorrectedInvoiceNumer = fvChild.InnerText;
                        }
                        else if (fvChild.Name.ToUpper() == "OZNACZENIE_DOWODU")
                        {

                            retVal.DocumentDesignation = fvChild.InnerText;
                        }


                    }

                    // These two checks run after the whole FAKTURA block, so element order inside
                    // the block does not affect them.
                    if (docType == DocTypes.Unknown) throw new Exception("Nieobsługiwany rodzaj dokumentu.");
                    if (retVal.TaxValues.Count == 0) throw new Exception("Brak pozycji wartości w stawkach");

                    var tax = retVal.TaxValues[0];
                    // VAT is gross minus net in both currencies. PLN net and gross are rounded
                    // separately to 2 places away from zero, and PLN VAT is their difference, so
                    // net plus VAT equals gross exactly. Example: net 100.00, gross 123.00 and
                    // rate 4.215 give VAT 23.00, net PLN 421.50, gross PLN 518.445 rounded to
                    // 518.45, and VAT PLN 96.95.
                    tax.AmountVatCurrency = tax.AmountBruttoCurrency - tax.AmountNettoCurrency;
                    tax.AmountNettoPln = Math.Round(tax.AmountNettoCurrency * retVal.CurrencyRate * retVal.CurrencyMultiple, 2, MidpointRounding.AwayFromZero);
                    tax.AmountBruttoPln = Math.Round(tax.AmountBruttoCurrency * retVal.CurrencyRate * retVal.CurrencyMultiple, 2, MidpointRounding.AwayFromZero);
                    tax.AmountVatPln = tax.AmountBruttoPln - tax.AmountNettoPln;

                    // Document totals are copied from the first tax entry and are set before any
                    // FPO split below.
                    retVal.AmountBruttoCurrency = tax.AmountBruttoCurrency;
                    retVal.AmountBruttoPln = tax.AmountBruttoPln;
                    retVal.AmountNettoCurrency = tax.AmountNettoCurrency;
                    retVal.AmountNettoPln = tax.AmountNettoPln;
                    retVal.AmountVatCurrency = tax.AmountVatCurrency;
                    retVal.AmountVatPln = tax.AmountVatPln;

                    // A new list is created each time and filled in a fixed order: NETTO75,
                    // NETTO25, VAT50ODL, VAT75NODL, VAT25NODL. Only amounts that are present get
                    // an entry, and all entries share the tax id and rate of the first tax entry.
                    retVal.GroupedPositions = new List<DaoExternalTaxValues>();

                    AddGroupedAmount(retVal, "NETTO75", tax.TaxId, tax.TaxRate, tax.TaxRateName);
                    AddGroupedAmount(retVal, "NETTO25", tax.TaxId, tax.TaxRate, tax.TaxRateName);
                    AddGroupedAmount(retVal, "VAT50ODL", tax.TaxId, tax.TaxRate, tax.TaxRateName);
                    AddGroupedAmount(retVal, "VAT75NODL", tax.TaxId, tax.TaxRate, tax.TaxRateName);
                    AddGroupedAmount(retVal, "VAT25NODL", tax.TaxId, tax.TaxRate, tax.TaxRateName);

                    // FPO replaces the single tax entry with two entries. The variable tax still
                    // refers to the removed entry, so its amounts stay available after Clear.
                    if(retVal.DocumentCode.ToUpper() == "FPO")
                    {
                        retVal.TaxValues.Clear();

                        var v1 = new DaoExternalTaxValues();
                        v1.TaxId = tax.TaxId;
                        v1.TaxRate = tax.TaxRate;
                        v1.TaxRateName = tax.TaxRateName;
                        v1.Group = "ODLICZENIA_VAT_W_CALOSCI";
                        // The net is halved and rounded away from zero. The smaller of the half
                        // and the remainder goes to the deductible part and the larger to the
                        // non-deductible part, so the two always add up to the original net.
                        // Example: 100.01 halves to 50.005, which rounds to 50.01 and leaves a
                        // remainder of 50.00, so v1 gets 50.00 and v2 gets 50.01.
                        v1.AmountNettoCurrency = Math.Min(Math.Round(tax.AmountNettoCurrency / 2, 2, MidpointRounding.AwayFromZero), tax.AmountNettoCurrency - Math.Round(tax.AmountNettoCurrency / 2, 2, MidpointRounding.AwayFromZero));
                        // These keys are read without a ContainsKey check, so an FPO document
                        // relies on VAT50ODL, and below VAT75NODL and VAT25NODL, having been read
                        // from the file.
                        v1.AmountVatCurrency = retVal.ExtraAmounts["VAT50ODL"];
                        v1.AmountBruttoCurrency = v1.AmountNettoCurrency + v1.AmountVatCurrency;
                        // Each part's PLN figures follow the same rule as the main entry: net and
                        // gross are rounded separately, and VAT is their difference.
                        v1.AmountNettoPln = Math.Round(v1.AmountNettoCurrency * retVal.CurrencyRate * retVal.CurrencyMultiple, 2, MidpointRounding.AwayFromZero);
                        v1.AmountBruttoPln = Math.Round(v1.AmountBruttoCurrency * retVal.CurrencyRate * retVal.CurrencyMultiple, 2, MidpointRounding.AwayFromZero);
                        v1.AmountVatPln = v1.AmountBruttoPln - v1.AmountNettoPln;

                        retVal.TaxValues.Add(v1);

                        var v2 = new DaoExternalTaxValues();
                        v2.TaxId = tax.TaxId;
                        v2.TaxRate = tax.TaxRate;
                        v2.TaxRateName = tax.TaxRateName;
                        v2.Group = "BEZ_PRAWA_ODLICZENIA_VAT";
                        v2.AmountNettoCurrency = Math.Max(Math.Round(tax.AmountNettoCurrency / 2, 2, MidpointRounding.AwayFromZero), tax.AmountNettoCurrency - Math.Round(tax.AmountNettoCurrency / 2, 2, MidpointRounding.AwayFromZero));
                        v2.AmountVatCurrency = retVal.ExtraAmounts["VAT75NODL"] + retVal.ExtraAmounts["VAT25NODL"];
                        v2.AmountBruttoCurrency = v2.AmountNettoCurrency + v2.AmountVatCurrency;
                        v2.AmountNettoPln = Math.Round(v2.AmountNettoCurrency * retVal.CurrencyRate * retVal.CurrencyMultiple, 2, MidpointRounding.AwayFromZero);
                        v2.AmountBruttoPln = Math.Round(v2.AmountBruttoCurrency * retVal.CurrencyRate * retVal.CurrencyMultiple, 2, MidpointRounding.AwayFromZero);
                        v2.AmountVatPln = v2.AmountBruttoPln - v2.AmountNettoPln;

                        retVal.TaxValues.Add(v2);


                    }
                }
                else if (child.Name.ToUpper() == "KONTRAHENT")
                {
                    foreach (XmlNode custChild in child.ChildNodes)
                    {
                        if (custChild.Name.ToUpper() == "NAZWA")
                        {
                            // The same name text is passed through DaoSourceBase.TrimStr with
                            // limit 200 for the full name and 50 for the short name. The other
                            // customer fields use their own limits.
                            retVal.CustomerFullName = DaoSourceBase.TrimStr(custChild.InnerText, 200);
                            retVal.CustomerShortName = DaoSourceBase.TrimStr(custChild.InnerText, 50);
                        }
                        else if (custChild.Name.ToUpper() == "ADRES")
                        {
                            retVal.CustomerStreet = DaoSourceBase.TrimStr(custChild.InnerText, 40);
                        }
                        else if (custChild.Name.ToUpper() == "KOD")
                        {
                            retVal.CustomerZipcode = DaoSourceBase.TrimStr(custChild.InnerText, 10);
                        }
                        else if (custChild.Name.ToUpper() == "MIEJSCOWOSC")
                        {
                            retVal.CustomerPlace = DaoSourceBase.TrimStr(custChild.InnerText, 40);
                        }
                        else if (custChild.Name.ToUpper() == "KRAJ")
                        {
                            // Empty, pl or polska (in any case) means Poland. Other values are
                            // lower-cased, trimmed and looked up in DaoSourceBase.CountyCodes. A
                            // country not found there leaves all three country fields unchanged,
                            // while a found one keeps CustomerCountry as written in the file.
                            if (custChild.InnerText == "" || custChild.InnerText.ToLower() == "pl" || custChild.InnerText.ToLower() == "polska")
                            {
                                retVal.CustomerTaxidCountry = "PL";
                                retVal.CustomerCountryCode = "PL";
                                retVal.CustomerCountry = "Polska";
                            }
                            else
                            {
                                if (DaoSourceBase.CountyCodes != null && DaoSourceBase.CountyCodes.ContainsKey(custChild.InnerText.ToLower().Trim()))
                                {

                                    retVal.CustomerTaxidCountry = DaoSourceBase.CountyCodes[custChild.InnerText.ToLower().Trim()];
                                    retVal.CustomerCountryCode = retVal.CustomerTaxidCountry;
                                    retVal.CustomerCountry = custChild.InnerText;

                                }
                            }
                        }
                        else if (custChild.Name.ToUpper() == "NIP")
                        {
                            retVal.CustomerTaxid = DaoSourceBase.TrimStr(custChild.InnerText, 25);
                        }
                        else if (custChild.Name.ToUpper() == "NR_MAGAZYNU")
                        {
                            retVal.WarehouseNumber = custChild.InnerText;
                        }

                    }

                    // A customer without a tax id becomes type K, but only if FAKTURA came before
                    // KONTRAHENT. With the reverse order, docType is still Unknown here, and the
                    // FAKTURA pass later sets type O or D anyway.
                    if (docType == DocTypes.SaleInvoice || docType == DocTypes.PurchaseInvoice)
                    {
                        if (string.IsNullOrEmpty(retVal.CustomerTaxid) || retVal.CustomerTaxid.Trim() == "") { retVal.CustomerType = "K"; }
                    }

                }
            }

            // Catches items with no FAKTURA block at all, since the FAKTURA pass already throws on
            // its own otherwise.
            if (docType == DocTypes.Unknown) throw new Exception("Nieobsługiwany rodzaj dokumentu.");

            return retVal;
        }

        /// <summary>
        /// Adds one grouped position for an extra amount when the document holds that key, reusing
        /// the tax id, rate and rate name passed in. Nothing is added when the key is absent.
        /// </summary>
        private static void AddGroupedAmount(DaoExternalDocument doc, string amountName, int taxId, decimal taxRate, string taxRateName)
        {
            DaoExternalTaxValues val = null;
            if (doc.ExtraAmounts.ContainsKey(amountName))
            {
                val = new DaoExternalTaxValues();
                val.Group = amountName;
                val.TaxId = taxId;
                val.TaxRate = taxRate;
                val.TaxRateName = taxRateName;
                val.AmountNettoCurrency = doc.ExtraAmounts[amountName];
                // Only the PLN net is converted, rounded to 2 places away from zero; for example,
                // 10.005 at rate 1 gives 10.01.
                val.AmountNettoPln = Math.Round(val.AmountNettoCurrency * doc.CurrencyRate * doc.CurrencyMultiple, 2, MidpointRounding.AwayFromZero);

                // The same extra amount is copied into net, gross and VAT in both currencies, so
                // the entry carries one value under its Group name.
                val.AmountBruttoCurrency = val.AmountNettoCurrency;
                val.AmountBruttoPln = val.AmountNettoPln;
                val.AmountVatCurrency = val.AmountNettoCurrency;
                val.AmountVatPln = val.AmountNettoPln;



                doc.GroupedPositions.Add(val);

            }
        }

    }
}
