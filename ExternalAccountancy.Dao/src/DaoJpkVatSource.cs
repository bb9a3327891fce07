/*
 * Turns a JPK VAT XML file into a list of DaoExternalDocument objects, one for each sale row
 * (SprzedazWiersz) and each purchase row (ZakupWiersz). LoadFromFile walks the top of the tree and
 * passes each row to CreateSaleDocument or CreatePurchaseDocument. Those methods fill in fixed
 * defaults (PLN at rate 1, Poland, a document type), copy the contractor, number and date fields,
 * and turn the numbered K_ amount fields into per-rate tax lines plus document totals. Purchase
 * rows infer their VAT rate from the ratio of tax to net through getTaxName, then resolve it to a
 * tax id through getTaxRate, which reads DaoExternalDocument.TaxRatesDictionary. That is why
 * LoadFromFile calls DaoExternalDocument.LoadDictionaries before it parses any row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;


namespace ExternalAccountancy.Dao
{
    /// <summary>
    /// Static importer built on DaoSourceBase. Its CountyCodes map and ParseAddress helper are used
    /// by the row builders; the class keeps no state of its own between calls.
    /// </summary>
    public class DaoJpkVatSource : DaoSourceBase
    {
        /// <summary>
        /// Returns every recognised row in document order. Rows may sit directly under the root
        /// element or one level down inside an Ewidencja element. Deeper nesting is not searched,
        /// and any other element is ignored. paymentTerm is a number of days added to each row's
        /// document date to get its payment date.
        /// </summary>
        public static List<DaoExternalDocument> LoadFromFile(string fileName, int paymentTerm)
        {
            List<DaoExternalDocument> result = new List<DaoExternalDocument>();
            // Must come before any row is built, because getTaxRate reads
            // DaoExternalDocument.TaxRatesDictionary while purchase rows are being parsed.
            DaoExternalDocument.LoadDictionaries();
            XmlDocument xDoc = new XmlDocument();
            // With no resolver, the loader does not fetch external DTDs or entities that the file
            // refers to.
            xDoc.XmlResolver = null;
            xDoc.Load(fileName);
            // Child element names are compared together with the root's namespace prefix. For a
            // root element tns:JPK the prefix becomes "tns:" and a row must be named
            // tns:SprzedazWiersz; with no prefix the bare names are used. The comparisons here
            // ignore case.
            string prefix = xDoc.DocumentElement.Prefix;
            if (!String.IsNullOrEmpty(prefix)) prefix += ":";
            foreach (XmlNode n in xDoc.DocumentElement.ChildNodes)
            {
                // Rows found inside Ewidencja go through the same two checks as rows found at the
                // top level in the else branch below, so both file layouts give the same result.
                if (n.Name.ToLower() == (prefix + "Ewidencja").ToLower())
                {
                    foreach (XmlNode n2 in n.ChildNodes)
                    {
                        if (n2.Name.ToLower() == (prefix + "SprzedazWiersz").ToLower())
                        {
                            var d = CreateSaleDocument(n2, xDoc, paymentTerm);
                            result.Add(d);
                        }
                        if (n2.Name.ToLower() == (prefix + "ZakupWiersz").ToLower())
                        {
                            var d = CreatePurchaseDocument(n2, xDoc, paymentTerm);
                            result.Add(d);
                        }
                    }
                }
                else
                {
                    if (n.Name.ToLower() == (prefix + "SprzedazWiersz").ToLower())
                    {
                        var d = CreateSaleDocument(n, xDoc, paymentTerm);
                        result.Add(d);
                    }
                    if (n.Name.ToLower() == (prefix + "ZakupWiersz").ToLower())
                    {
                        var d = CreatePurchaseDocument(n, xDoc, paymentTerm);
                        result.Add(d);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds one sale document from a SprzedazWiersz node. Single fields are found with
        /// local-name(), so their prefix does not matter. The K_ amount fields, by contrast, are
        /// matched by their full, case-sensitive name with the root prefix. Throws if a rate's VAT
        /// field is missing or if an unsupported K_ field holds a non-zero amount.
        /// </summary>
        public static DaoExternalDocument CreateSaleDocument(XmlNode node, XmlDocument xDoc, int paymentTerm)
        {
            #region Podstawowe informacje o dokumencie
            // The three lists start empty. Only TaxValues is filled here, and it is replaced by a
            // new list again before the amount loop.
            DaoExternalDocument d = new DaoExternalDocument();
            d.Positions = new List<DaoExternalTaxValues>();
            d.TaxValues = new List<DaoExternalTaxValues>();
            d.GroupedPositions = new List<DaoExternalTaxValues>();
            String prefix = xDoc.DocumentElement.Prefix;
            if (!String.IsNullOrEmpty(prefix)) prefix += ":";
            #endregion
            #region Domyślne wartoschi słownikowe
            //faktura sprzedaży
            d.DocumetnType = (int)DocumentTypes.FSS;
            d.DocumentCode = "SPRZEDAŻ";
            d.DocumentName = "Faktura sprzedaży";
            //dane kontrahenta
            d.CustomerType = "O";
            d.CustomerCountry = "Polska";
            //przypisanie waluty
            d.CurrencyCode = "PLN";
            d.CurrencyRate = 1;
            d.CurrencyMultiple = 1;
            d.CurrencyId = 0;
            #endregion

            #region pobieranie danych kontrahenta
            XmlNode n = node.SelectSingleNode("*[local-name()='NrKontrahenta']");
            if (n != null) d.CustomerTaxid = n.InnerXml;
            // Runs after the NrKontrahenta read, so an empty element and a missing element both
            // lead to type "K".
            if (String.IsNullOrEmpty(d.CustomerTaxid)) d.CustomerType = "K";
            n = node.SelectSingleNode("*[local-name()='NazwaKontrahenta']");
            if (n != null)
            {
                d.CustomerFullName = n.InnerXml;
                d.CustomerShortName = d.CustomerFullName;
            }
            n = node.SelectSingleNode("*[local-name()='NazwaKontrahenta']");
            if (n != null)
            {
                d.CustomerFullName = n.InnerXml;
                d.CustomerShortName = d.CustomerFullName;
            }
            n = node.SelectSingleNode("*[local-name()='KodKrajuNadaniaTIN']");
            if (n != null && !String.IsNullOrEmpty(n.InnerXml))
            {
                // CountyCodes maps a country name to a code. The first entry whose code matches
                // the trimmed TIN country code, ignoring case, sets both the name and the
                // upper-case code. With no match the default "Polska" stays and
                // CustomerCountryCode is not set.
                foreach (String item in CountyCodes.Keys)
                {
                    if (CountyCodes[item].ToUpper() == n.InnerXml.Trim().ToUpper())
                    {
                        d.CustomerCountry = item;
                        d.CustomerCountryCode = n.InnerXml.Trim().ToUpper();
                        break;
                    }
                }
            }
            #endregion

            #region Rozliczanie informacji dot. daty dokumentu, daty płatności
            n = node.SelectSingleNode("*[local-name()='DowodSprzedazy']");
            if (n != null) d.DocumentNumber = n.InnerXml;
            n = node.SelectSingleNode("*[local-name()='DataWystawienia']");
            // Convert.ToDateTime parses with the current culture. If DataWystawienia is missing,
            // DocumentDate keeps whatever value the new object gave it, and the sale and payment
            // dates below are derived from that value.
            if (n != null) d.DocumentDate = Convert.ToDateTime(n.InnerXml);

            n = node.SelectSingleNode("*[local-name()='DataSprzedazy']");
            if (n != null) d.BusinessTransactionDate = Convert.ToDateTime(n.InnerXml);
            else d.BusinessTransactionDate = d.DocumentDate;
            // The payment date is always the issue date plus paymentTerm days; for example, with
            // paymentTerm 14 it is two weeks after DataWystawienia.
            d.PaymentDate = d.DocumentDate.AddDays(paymentTerm);
            #endregion

            #region Pobranie numeru i daty KSeF (obsługa faktury ustrukturyzowanej)
            // The KSeF number is copied as given, and its date is taken to be the issue date,
            // because no separate KSeF date is read.
            n = node.SelectSingleNode("*[local-name()='NrKSeF']");
            if (n != null)
            {
                d.KSeFInvoiceNumer = n.InnerXml;
                d.KSeFInvoiceDate = d.DocumentDate;
            }
            #endregion

            //tworzenie kwot poszczególnych rodzajów podatku
            d.TaxValues = new List<DaoExternalTaxValues>();
            // Each child of the row is checked against the known K_ names in turn. The net field
            // of a rate creates one tax line and adds to the document totals. Its paired VAT field
            // is read from inside that branch through SelectSingleNode, so when the loop reaches
            // the VAT field itself it only skips it. Children whose names do not start with K_
            // match no branch and are ignored.
            foreach (XmlNode n2 in node.ChildNodes)
            {
                #region podatek 0%
                if (n2.Name == (prefix + "K_10"))
                {
                    DaoExternalTaxValues t = new DaoExternalTaxValues();
                    t.TaxId = (int)TaxRates.T0;
                    t.TaxRate = 0;
                    // Amounts are parsed with en-US culture, so the file must use a dot as decimal
                    // separator ("1234.56"). A non-numeric value throws a FormatException. A zero
                    // net amount adds no tax line.
                    t.AmountNettoPln = Convert.ToDecimal(n2.InnerXml, new System.Globalization.CultureInfo("en-US"));
                    if (t.AmountNettoPln == 0) continue;
                    t.AmountVatPln = 0;
                    t.AmountBruttoPln = t.AmountNettoPln;
                    t.AmountVatCurrency = t.AmountVatPln;
                    t.AmountNettoCurrency = t.AmountNettoPln;
                    t.AmountBruttoCurrency = t.AmountBruttoPln;
                    d.AmountVatPln += t.AmountVatPln;
                    d.AmountNettoPln += t.AmountNettoPln;
                    d.AmountBruttoPln += t.AmountBruttoPln;
                    d.TaxValues.Add(t);
                }
                #endregion

                #region Towary i usługi 0% - krajowe
                else if (n2.Name == (prefix + "K_13"))
                {
                    DaoExternalTaxValues t = new DaoExternalTaxValues();
                    t.TaxId = (int)TaxRates.Tk0;
                    t.TaxRate = 0;
                    t.AmountNettoPln = Convert.ToDecimal(n2.InnerXml, new System.Globalization.CultureInfo("en-US"));
                    if (t.AmountNettoPln == 0) continue;
                    t.AmountVatPln = 0;
                    t.AmountBruttoPln = t.AmountNettoPln;
                    t.AmountVatCurrency = t.AmountVatPln;
                    t.AmountNettoCurrency = t.AmountNettoPln;
                    t.AmountBruttoCurrency = t.AmountBruttoPln;
                    d.AmountVatPln += t.AmountVatPln;
                    d.AmountNettoPln += t.AmountNettoPln;
                    d.AmountBruttoPln += t.AmountBruttoPln;
                    d.TaxValues.Add(t);
                }
                #endregion

                #region podatek VAT 5%
                else if (n2.Name == (prefix + "K_15"))
                {
                    DaoExternalTaxValues t = new DaoExternalTaxValues();
                    t.TaxId = (int)TaxRates.T5;
                    t.TaxRate = 5;
                    t.AmountNettoPln = Convert.ToDecimal(n2.InnerXml, new System.Globalization.CultureInfo("en-US"));
                    if (t.AmountNettoPln == 0) continue;
                    // The VAT amount for the 5% rate comes from K_16. If K_15 is non-zero and K_16
                    // is absent, the whole import stops with this exception.
                    XmlNode nx = node.SelectSingleNode("*[local-name()='K_16']");
                    if (nx != null) t.AmountVatPln = Convert.ToDecimal(nx.InnerXml, new System.Globalization.CultureInfo("en-US"));
                    else throw new Exception("Brak definicji kwoty podatku (K_16)");
                    // Gross is net plus the VAT stated in the file, not recomputed from the rate.
                    // For example, K_15 = 100.00 and K_16 = 5.00 give a gross of 105.00, and all
                    // three are added to the document totals. Currency amounts copy the PLN ones
                    // because the rate is fixed at 1.
                    t.AmountBruttoPln = t.AmountNettoPln + t.AmountVatPln;
                    t.AmountVatCurrency = t.AmountVatPln;
                    t.AmountNettoCurrency = t.AmountNettoPln;
                    t.AmountBruttoCurrency = t.AmountBruttoPln;
                    d.AmountVatPln += t.AmountVatPln;
                    d.AmountNettoPln += t.AmountNettoPln;
                    d.AmountBruttoPln += t.AmountBruttoPln;
                    d.TaxValues.Add(t);
                }
                else if (n2.Name == (prefix + "K_16")) { continue; }
                #endregion

                #region podatek VAT 8%
                else if (n2.Name == (prefix + "K_17"))
                {
                    DaoExternalTaxValues t = new DaoExternalTaxValues();
                    t.TaxId = (int)TaxRates.T8;
                    t.TaxRate = 8;
                    t.AmountNettoPln = Convert.ToDecimal(n2.InnerXml, new System.Globalization.CultureInfo("en-US"));
                    if (t.AmountNettoPln == 0) continue;
                    XmlNode nx = node.SelectSingleNode("*[local-name()='K_18']");
                    if (nx != null) t.AmountVatPln = Convert.ToDecimal(nx.InnerXml, new System.Globalization.CultureInfo("en-US"));
                    else throw new Exception("Brak definicji kwoty podatku (K_18)");
                    t.AmountBruttoPln = t.AmountNettoPln + t.AmountVatPln;
                    t.AmountVatCurrency = t.AmountVatPln;
                    t.AmountNettoCurrency = t.AmountNettoPln;
                    t.AmountBruttoCurrency = t.AmountBruttoPln;
                    d.AmountVatPln += t.AmountVatPln;
                    d.AmountNettoPln += t.AmountNettoPln;
                    d.AmountBruttoPln += t.AmountBruttoPln;
                    d.TaxValues.Add(t);
                }
                else if (n2.Name == (prefix + "K_18")) { continue; }
                #endregion

                #region podatek VAT 23%
                else if (n2.Name == (prefix + "K_19"))
                {
                    DaoExternalTaxValues t = new DaoExternalTaxValues();
                    t.TaxId = (int)TaxRates.T23;
                    t.TaxRate = 23;
                    t.AmountNettoPln = Convert.ToDecimal(n2.InnerXml, new System.Globalization.CultureInfo("en-US"));
                    if (t.AmountNettoPln == 0) continue;
                    XmlNode nx = node.SelectSingleNode("*[local-name()='K_20']");
                    if (nx != null) t.AmountVatPln = Convert.ToDecimal(nx.InnerXml, new System.Globalization.CultureInfo("en-US"));
                    else throw new Exception("Brak definicji kwoty podatku (K_20)");
                    t.AmountBruttoPln = t.AmountNettoPln + t.AmountVatPln;
                    t.AmountVatCurrency = t.AmountVatPln;
                    t.AmountNettoCurrency = t.AmountNettoPln;
                    t.AmountBruttoCurrency = t.AmountBruttoPln;
                    d.AmountVatPln += t.AmountVatPln;
                    d.AmountNettoPln += t.AmountNettoPln;
                    d.AmountBruttoPln += t.AmountBruttoPln;
                    d.TaxValues.Add(t);
                }
                else if (n2.Name == (prefix + "K_20")) { continue; }
                #endregion

                #region Podatek 0% - usługi
                else if (n2.Name == (prefix + "K_11"))
                {
                    // This branch sets no VAT amount, so the line carries the VAT value that a new
                    // DaoExternalTaxValues starts with. K_12 is skipped below without being read.
                    DaoExternalTaxValues t = new DaoExternalTaxValues();
                    t.TaxId = (int)TaxRates.Us0;
                    t.TaxRate = 0;
                    t.AmountNettoPln = Convert.ToDecimal(n2.InnerXml, new System.Globalization.CultureInfo("en-US"));
                    if (t.AmountNettoPln == 0) continue;
                    t.AmountBruttoPln = t.AmountNettoPln;
                    t.AmountVatCurrency = t.AmountVatPln;
                    t.AmountNettoCurrency = t.AmountNettoPln;
                    t.AmountBruttoCurrency = t.AmountBruttoPln;
                    d.AmountVatPln += t.AmountVatPln;
                    d.AmountNettoPln += t.AmountNettoPln;
                    d.AmountBruttoPln += t.AmountBruttoPln;
                    d.TaxValues.Add(t);
                }
                else if (n2.Name == (prefix + "K_12")) { continue; }
                #endregion

                #region Podatek 0% eksport
                else if (n2.Name == (prefix + "K_21"))
                {
                    // K_21 is accepted only when it is zero; any non-zero amount aborts the
                    // import.
                    if (Convert.ToDecimal(n2.InnerXml, new System.Globalization.CultureInfo("en-US")) != 0)
                        throw new Exception("Nieobsługiwany rodzaj kwoty " + n2.Name);
                }
                #endregion

                #region Podatek - WNT
                else if (n2.Name == (prefix + "K_34"))
                {
                    // K_34 with its VAT in K_35, and K_29 below with its VAT in K_30, are both
                    // booked as T23 at 23% whatever ratio the amounts have.
                    DaoExternalTaxValues t = new DaoExternalTaxValues();
                    t.TaxId = (int)TaxRates.T23;
                    t.TaxRate = 23;
                    t.AmountNettoPln = Convert.ToDecimal(n2.InnerXml, new System.Globalization.CultureInfo("en-US"));
                    if (t.AmountNettoPln == 0) continue;
                    XmlNode nx = node.SelectSingleNode("*[local-name()='K_35']");
                    if (nx != null) t.AmountVatPln = Convert.ToDecimal(nx.InnerXml, new System.Globalization.CultureInfo("en-US"));
                    else throw new Exception("Brak definicji kwoty podatku (K_35)");
                    t.AmountBruttoPln = t.AmountNettoPln + t.AmountVatPln;
                    t.AmountVatCurrency = t.AmountVatPln;
                    t.AmountNettoCurrency = t.AmountNettoPln;
                    t.AmountBruttoCurrency = t.AmountBruttoPln;
                    d.AmountVatPln += t.AmountVatPln;
                    d.AmountNettoPln += t.AmountNettoPln;
                    d.AmountBruttoPln += t.AmountBruttoPln;
                    d.TaxValues.Add(t);
                }
                else if (n2.Name == (prefix + "K_35")) continue;
                #endregion

                #region Podatek - usługi
                else if (n2.Name == (prefix + "K_29"))
                {
                    DaoExternalTaxValues t = new DaoExternalTaxValues();
                    t.TaxId = (int)TaxRates.T23;
                    t.TaxRate = 23;
                    t.AmountNettoPln = Convert.ToDecimal(n2.InnerXml, new System.Globalization.CultureInfo("en-US"));
                    if (t.AmountNettoPln == 0) continue;
                    XmlNode nx = node.SelectSingleNode("*[local-name()='K_30']");
                    if (nx != null) t.AmountVatPln = Convert.ToDecimal(nx.InnerXml, new System.Globalization.CultureInfo("en-US"));
                    else throw new Exception("Brak definicji kwoty podatku (K_30)");
                    t.AmountBruttoPln = t.AmountNettoPln + t.AmountVatPln;
                    t.AmountVatCurrency = t.AmountVatPln;
                    t.AmountNettoCurrency = t.AmountNettoPln;
                    t.AmountBruttoCurrency = t.AmountBruttoPln;
                    d.AmountVatPln += t.AmountVatPln;
                    d.AmountNettoPln += t.AmountNettoPln;
                    d.AmountBruttoPln += t.AmountBruttoPln;
                    d.TaxValues.Add(t);
                }
                else if (n2.Name == (prefix + "K_30")) continue;
                #endregion

                #region Procedura przemieszczania towarów
                else if (n2.Name == (prefix + "K_23"))
                {
                    // Unlike the other branches, this one also changes document-level fields. A
                    // non-zero K_23 turns the whole sale row into an FZT document with code WNT
                    // and customer type "D", and this holds even for tax lines already added from
                    // earlier K_ fields.
                    DaoExternalTaxValues t = new DaoExternalTaxValues();
                    t.AmountNettoPln = Convert.ToDecimal(n2.InnerXml, new System.Globalization.CultureInfo("en-US"));
                    if (t.AmountNettoPln == 0) continue;
                    XmlNode nx = node.SelectSingleNode("*[local-name()='K_24']");
                    if (nx != null) t.AmountVatPln = Convert.ToDecimal(nx.InnerXml, new System.Globalization.CultureInfo("en-US"));
                    else throw new Exception("Brak definicji kwoty podatku (K_24)");
                    d.DocumetnType = (int)DocumentTypes.FZT;
                    d.DocumentCode = "WNT";
                    d.DocumentName = "Faktura zakupu WNT";
                    d.CustomerType = "D";
                    // The rate is chosen from the K_24 amount. A VAT of 0 gives Tk0 at 0%, and any
                    // other value gives T23 at 23%, with no check of the ratio.
                    if (t.AmountVatPln == 0)
                    {
                        t.TaxId = (int)TaxRates.Tk0;
                        t.TaxRate = 0;
                    }
                    else
                    {
                        t.TaxId = (int)TaxRates.T23;
                        t.TaxRate = 23;
                    }
                    t.AmountBruttoPln = t.AmountNettoPln + t.AmountVatPln;
                    t.AmountVatCurrency = t.AmountVatPln;
                    t.AmountNettoCurrency = t.AmountNettoPln;
                    t.AmountBruttoCurrency = t.AmountBruttoPln;
                    d.AmountVatPln += t.AmountVatPln;
                    d.AmountNettoPln += t.AmountNettoPln;
                    d.AmountBruttoPln += t.AmountBruttoPln;
                    d.TaxValues.Add(t);

                }
                else if (n2.Name == (prefix + "K_24")) continue;
                #endregion

                else if (n2.Name.StartsWith(prefix + "K_"))
                {
                    // Catch-all that runs only after every named branch above has failed to match.
                    // An unrecognised K_ field is allowed when it is zero and stops the import
                    // when it is not. For example, K_22 = 0.00 is ignored, while K_22 = 10.00
                    // throws.
                    Decimal v = Convert.ToDecimal(n2.InnerXml, new System.Globalization.CultureInfo("en-US"));
                    if (v != 0)
                        throw new Exception("Nieobsługiwany rodzaj kwoty " + n2.Name);
                }
            }
            // The document totals equal the sums over TaxValues, since every added line was added
            // to the totals as well.
            return d;
        }

        /// <summary>
        /// Builds one purchase document from a ZakupWiersz node, as an FZT document with customer
        /// type "D". Unlike the sale path, the tax rate is not fixed by the field name. It is
        /// derived from the VAT-to-net ratio, and lines with the same rate are merged into one.
        /// </summary>
        public static DaoExternalDocument CreatePurchaseDocument(XmlNode node, XmlDocument xdoc, int paymentTerm)
        {
            String prefix = xdoc.DocumentElement.Prefix;
            if (!String.IsNullOrEmpty(prefix)) prefix += ":";
            #region Podstawowe informacje

            DaoExternalDocument d = new DaoExternalDocument();
            d.Positions = new List<DaoExternalTaxValues>();
            d.TaxValues = new List<DaoExternalTaxValues>();
            d.GroupedPositions = new List<DaoExternalTaxValues>();
            //faktura zakupu
            d.DocumetnType = (int)DocumentTypes.FZT;
            d.DocumentCode = "ZAKUPY";
            d.DocumentName = "Faktura zakupu";
            //dane kontrahenta
            d.CustomerType = "D";
            d.CustomerCountry = "Polska";
            //przypisanie waluty
            d.CurrencyCode = "PLN";
            d.CurrencyRate = 1;
            d.CurrencyMultiple = 1;
            d.CurrencyId = 0;
            #endregion
            #region pobieranie danych kontrahenta
            XmlNode n = node.SelectSingleNode("*[local-name()='NrDostawcy']");
            if (n != null) d.CustomerTaxid = n.InnerXml;
            n = node.SelectSingleNode("*[local-name()='NazwaDostawcy']");
            if (n != null)
            {
                d.CustomerFullName = n.InnerXml;
                d.CustomerShortName = d.CustomerFullName;
            }
            n = node.SelectSingleNode("*[local-name()='AdresDostawcy']");
            // The supplier address is passed as one text to ParseAddress, which fills the
            // document's address fields from it.
            if (n != null)
                ParseAddress(d, n.InnerXml);
            #endregion
            #region Rozliczanie informacji dot. daty dokumentu, daty płatności
            n = node.SelectSingleNode("*[local-name()='DowodZakupu']");
            if (n != null) d.DocumentNumber = n.InnerXml;
            n = node.SelectSingleNode("*[local-name()='DataZakupu']");
            // DataZakupu provides both the document date and the business transaction date. When
            // the field is missing, both dates keep the new object's value.
            if (n != null) d.DocumentDate = Convert.ToDateTime(n.InnerXml);

            n = node.SelectSingleNode("*[local-name()='DataZakupu']");
            if (n != null) d.BusinessTransactionDate = Convert.ToDateTime(n.InnerXml);
            else d.BusinessTransactionDate = d.DocumentDate;

            // The supplier's invoice date is set to the document date, because no separate invoice
            // date is read from the row.
            d.DelievereInvoiceDate = d.DocumentDate;


            // The receipt date falls back to the document date when DataWplywu is absent.
            n = node.SelectSingleNode("*[local-name()='DataWplywu']");
            if (n != null) d.DelivererInvoiceReceiptDate = Convert.ToDateTime(n.InnerXml);
            else d.DelivererInvoiceReceiptDate = d.DocumentDate;

            // As for sales, the payment date is the document date plus paymentTerm days.
            d.PaymentDate = d.DocumentDate.AddDays(paymentTerm);
            #endregion
            #region Podatki
            //tworzenie kwot poszczególnych rodzajów podatku
            d.TaxValues = new List<DaoExternalTaxValues>();
            // value_lines is keyed by rate name such as "23%". It collects one tax line per rate
            // so that field pairs with the same rate are summed instead of listed twice.
            Dictionary<String, DaoExternalTaxValues> value_lines = new Dictionary<string, DaoExternalTaxValues>();
            Dictionary<string, string> taxes_list = new Dictionary<string, string>();
            // Each key is the field that holds the VAT amount and its value is the field that
            // holds the net amount: K_40 is net with K_41 as VAT, and K_42 is net with K_43 as
            // VAT.
            taxes_list.Add("K_41", "K_40");
            taxes_list.Add("K_43", "K_42");
            // Only the keys are used. Any of these fields holding a non-zero amount stops the
            // import before any tax line is built. Fields that are absent or zero are allowed.
            Dictionary<string, string> unsuported_list = new Dictionary<string, string>();
            unsuported_list.Add("K_44", "K_44");
            unsuported_list.Add("K_45", "K_45");
            unsuported_list.Add("K_46", "K_46");
            unsuported_list.Add("K_47", "K_47");
            unsuported_list.Add("ZakupVAT_Marza", "ZakupVAT_Marza");
            foreach (string item in unsuported_list.Keys)
            {
                n = node.SelectSingleNode(String.Format("*[local-name()='{0}']", item));
                if (n != null && Convert.ToDecimal(n.InnerXml, new System.Globalization.CultureInfo("en-US")) != 0)
                {
                    throw new Exception(String.Format("Nieobsługiwane pole: {0}", item));
                }
            }
            // A pair is used only when both fields are present and non-zero. If either one is
            // missing or zero, the pair adds nothing and no error is raised.
            foreach (string item in taxes_list.Keys)
            {
                Decimal value, vat;
                string vat_tax;
                string vatColumn = taxes_list[item];
                Int32 taxid;
                XmlNode nx = node.SelectSingleNode(String.Format("*[local-name()='{0}']", vatColumn));
                n = node.SelectSingleNode(String.Format("*[local-name()='{0}']", item));
                if (nx != null &&
                    Convert.ToDecimal(nx.InnerXml, new System.Globalization.CultureInfo("en-US")) != 0 &&
                        n != null &&
                        Convert.ToDecimal(n.InnerXml, new System.Globalization.CultureInfo("en-US")) != 0)
                {
                    // value is read from the net column (the dictionary value) and vat from the
                    // key column. Both were already checked as non-zero, so the ratio in
                    // getTaxName cannot divide by zero.
                    value = Convert.ToDecimal(nx.InnerXml, new System.Globalization.CultureInfo("en-US"));
                    vat = Convert.ToDecimal(n.InnerXml, new System.Globalization.CultureInfo("en-US"));
                    // Works out the rate name from the amounts. For example, net 100.00 and VAT
                    // 8.00 give "8%", while net 100.00 and VAT 7.00 give null.
                    vat_tax = getTaxName(vat, value);
                    if (vat_tax == null)
                    {
                        // When the ratio matches no known rate, the line is booked at "0%" and a
                        // warning is left on the document. If both pairs fall back this way, the
                        // warning simply holds the same message.
                        d.Warning = "Brak możliwości określenia stawki VAT, zastosowano stawkę 0%";
                        vat_tax = "0%";
                    }
                    Decimal taxrate;
                    // The rate name must exist in the tax-rate dictionary as a visible entry. If
                    // even the "0%" fallback is not found, the import stops here.
                    if (!getTaxRate(vat_tax, out taxid, out taxrate))
                    {
                        throw new Exception(String.Format("Brak defincji stawki VAT: {0}", vat_tax));
                    }
                    // Merging by rate name: K_40 = 100.00 with K_41 = 23.00, plus K_42 = 50.00
                    // with K_43 = 11.50, both come out as 23%. They form one line with net 150.00,
                    // VAT 34.50 and gross 184.50.
                    if (value_lines.ContainsKey(vat_tax))
                    {
                        DaoExternalTaxValues dv = value_lines[vat_tax];
                        dv.AmountNettoPln += value;
                        dv.AmountVatPln += vat;
                        dv.AmountBruttoPln += value + vat;
                        dv.AmountNettoCurrency = dv.AmountNettoPln;
                        dv.AmountVatCurrency = dv.AmountVatPln;
                        dv.AmountBruttoCurrency = dv.AmountBruttoPln;
                    }
                    else
                    {
                        DaoExternalTaxValues dv = new DaoExternalTaxValues();
                        dv.AmountNettoPln = value;
                        dv.AmountVatPln = vat;
                        dv.AmountBruttoPln = value + vat;
                        dv.AmountNettoCurrency = dv.AmountNettoPln;
                        dv.AmountVatCurrency = dv.AmountVatPln;
                        dv.AmountBruttoCurrency = dv.AmountBruttoPln;
                        dv.TaxId = taxid;
                        dv.TaxRate = taxrate;
                        dv.TaxRateName = vat_tax;
                        value_lines.Add(vat_tax, dv);
                    }
                }
            }
            //na podstawie list pozycji oblicz wartości dokumentu
            foreach (DaoExternalTaxValues item in value_lines.Values)
            {
                // Document totals are built only from the merged lines, so they always match the
                // sum of TaxValues. A row with no usable pair has zero totals and no tax lines.
                d.AmountVatPln += item.AmountVatPln;
                d.AmountNettoPln += item.AmountNettoPln;
                d.AmountBruttoPln += item.AmountBruttoPln;
                d.TaxValues.Add(item);
            }
            #endregion
            return d;
        }

        /// <summary>
        /// Returns a rate name when vat/netto×100 lies within 0.02 percentage points of 23, 8 or 5,
        /// checked in that order, and null otherwise. The caller makes sure netto is not zero.
        /// </summary>
        private static string getTaxName(decimal vat, decimal netto)
        {
            // For example, vat 23.01 and netto 100.00 give 23.01, which differs from 23 by 0.01,
            // so the result is "23%". A ratio of 23.03 lies outside the tolerance and returns
            // null.
            decimal proc = vat / netto * 100;
            String retval = null;
            if (Math.Abs(proc - 23) < 0.02m) retval = "23%";
            else if (Math.Abs(proc - 8) < 0.02m) retval = "8%";
            else if (Math.Abs(proc - 5) < 0.02m) retval = "5%";
            return retval;
        }

        /// <summary>
        /// Finds a tax rate by its short name (SKROT), ignoring case. Returns true with the row's
        /// ID and WARTOSC values, or false with id -1 and value 0 when there is no match.
        /// </summary>
        private static bool getTaxRate(string name, out Int32 id, out Decimal value)
        {
            // Rows are searched in table order, and the first matching row with CZYPOKAZ set to
            // true wins.
            foreach (DataRow row in DaoExternalDocument.TaxRatesDictionary.Rows)
            {
                if (Convert.ToString(row["SKROT"]).ToLower() == name.ToLower())
                {
                    // A row whose name matches but whose CZYPOKAZ is false is skipped, and the
                    // search goes on to later rows with the same name.
                    if (Convert.ToBoolean(row["CZYPOKAZ"]) == true)
                    {
                        id = Convert.ToInt32(row["ID"]);
                        value = Convert.ToDecimal(row["WARTOSC"]);
                        return true;
                    }

                }
            }
            id = -1;
            value = 0;
            return false;
        }
    }

}
