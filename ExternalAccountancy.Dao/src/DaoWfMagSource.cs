/*
 * Imports sale documents from an XML export whose root element must be MAGIK_EKSPORT. LoadFromFile
 * first loads shared dictionaries and the tax rate table from the database. It then collects every
 * KONTRAHENT from all KARTOTEKA_KONTRAHENTOW blocks by id, and only afterwards builds a document
 * for each DOKUMENT under DOKUMENTY, so customers may appear anywhere in the file. CreateDocument
 * reads the header, resolves the customer by id, attaches GTU codes and tax procedures found in
 * the dictionaries, and adds one tax entry per VAT line while summing the document totals.
 * Purchase documents come back as null and are dropped.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using System.Xml;

namespace ExternalAccountancy.Dao
{
    public class DaoWfMagSource : DaoSourceBase
    {

        /// <summary>
        /// Maps an upper-cased KOD_VAT code to a TaxId. Unlike the bar-joined keys of the other
        /// source, the keys here are single codes and include the NP and ZW markers. The TaxId also
        /// keys the rate table read from the database.
        /// </summary>
        protected static readonly Dictionary<string, int> IxvotiaTaxRateMap = new Dictionary<string, int>
        {
            { "23", 12 },
            { "8",   13 },
            { "7",   14 },
            { "5",   15 },
            { "4",   16 },
            { "NP",   7 },
            { "ZW",   6 },
            { "0",    8 },
        };

        public static List<DaoExternalDocument> LoadFromFile(string fileName)
        {
            var retVal = new List<DaoExternalDocument>();
            // Called before any document is built. CreateDocument later reads GtuDictionary and
            // the TaxProceduresDicionary tables from DaoExternalDocument.
            DaoExternalDocument.LoadDictionaries();

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(fileName);


            var documentNode = xmlDoc.DocumentElement;
            if (documentNode.Name.ToUpper() != "MAGIK_EKSPORT") throw new Exception("Nieobsługiwany format pliku");

            //Stawki vat
            var DbLocal = new DaoDictionary();
            // Builds a TaxId-to-rate lookup from the database rows. A repeated ID makes
            // Dictionary.Add throw and stops the import.
            DataTable dt = DbLocal.GetTaxes(null);

            var taxRates = new Dictionary<int, decimal>();
            foreach (DataRow row in dt.Rows)
            {
                taxRates.Add(Convert.ToInt32(row["ID"]), Convert.ToDecimal(row["WARTOSC"]));

            }

            var docNodeFound = false;
            var customers = new Dictionary<string, XmlNode>();

            foreach (XmlNode child in documentNode.ChildNodes)
            {
                if (child.Name.ToUpper() == "KARTOTEKA_KONTRAHENTOW")
                {
                    foreach (XmlNode custChild in child.ChildNodes)
                    {
                        if (custChild.Name.ToUpper() == "KONTRAHENT")
                        {
                            // Customers without ID_KONTRAHENTA are skipped, and for a repeated id
                            // the first node wins.
                            var custId = GetNode(custChild, "ID_KONTRAHENTA");
                            if (!string.IsNullOrEmpty(custId))
                            {
                                if (!customers.ContainsKey(custId))
                                    customers.Add(custId, custChild);
                            }

                        }
                    }
                }
            }


            foreach (XmlNode child in documentNode.ChildNodes)
            {
                if (child.Name.ToUpper() == "DOKUMENTY")
                {
                    // The flag is set for any DOKUMENTY block, even one with no DOKUMENT children,
                    // so such a file yields an empty list.
                    docNodeFound = true;

                    //faktury
                    foreach (XmlNode fvChild in child.ChildNodes)
                    {
                        if (fvChild.Name.ToUpper() == "DOKUMENT")
                        {
                            DaoExternalDocument document = CreateDocument(fvChild, customers, taxRates);
                            // CreateDocument returns null for purchases, which are left out of the
                            // result.
                            if(document != null)
                                retVal.Add(document);
                        }
                    }
                }
            }

            if (!docNodeFound) throw new Exception("Oczekiwano węzła MAGIK_EKSPORT->DOKUMENTY");

            return retVal;
        }


        /// <summary>
        /// Reads a DOKUMENT node using the customers collected by LoadFromFile and the
        /// TaxId-to-rate table. It throws for a missing header, VAT node, currency, customer or tax
        /// code, and returns null for purchase documents.
        /// </summary>
        public static DaoExternalDocument CreateDocument(XmlNode node, Dictionary<string, XmlNode> customers, Dictionary<int, decimal> taxRates)
        {
            var retVal = new DaoExternalDocument();

            retVal.Positions = new List<DaoExternalTaxValues>();
            retVal.TaxValues = new List<DaoExternalTaxValues>();

            var headerNode = node.SelectSingleNode("NAGLOWEK_DOKUMENTU");
            if (headerNode == null) throw new Exception("Brak węzła NAGLOWEK_DOKUMENTU");

            // Only S in ZAKUP_SPRZEDAZ marks a sale. Any other value, including an empty one, is
            // treated as a purchase and returns null right away.
            retVal.DocumetnType = Convert.ToString(GetNode(headerNode, "ZAKUP_SPRZEDAZ")).Trim().ToUpper() == "S" ? (int)DocumetnType.Sale : (int)DocumetnType.Purchase;

            if (retVal.DocumetnType == (int)DocumetnType.Purchase) { return null; }


            // Dates arrive as integers and go through DaoSourceBase.FromClarionDate. A non-numeric
            // value makes Convert.ToInt32 throw.
            retVal.DocumentDate = DaoSourceBase.FromClarionDate(Convert.ToInt32(GetNode(headerNode, "DATY/DATA_WYSTAWIENIA")));
            retVal.DocumentNumber = Convert.ToString(GetNode(headerNode, "NUMER")).Trim();
            retVal.DocumentCode = Convert.ToString(GetNode(headerNode, "TYP_DOKUMENTU")).Trim();
            // Any OBLICZANIE_WG_CEN value other than BRUTTO selects the net method.
            retVal.CalculationMethod = Convert.ToString(GetNode(headerNode, "OBLICZANIE_WG_CEN")).Trim().ToUpper() == "BRUTTO" ? (int)DaoCalculationMethod.Gross : (int)DaoCalculationMethod.Net;
            retVal.CurrencyCode = Convert.ToString(GetNode(headerNode, "SYM_WAL")).Trim().ToUpper();

            if (!DaoExternalBaseDocument.IxvotiaCurrencyMap.ContainsKey(retVal.CurrencyCode)) throw new Exception("Brak definicji waluty o kodzie: " + retVal.CurrencyCode);

            retVal.CurrencyId = DaoExternalBaseDocument.IxvotiaCurrencyMap[retVal.CurrencyCode];
            retVal.CurrencyMultiple = 1;
            // The rate text is read with a comma in place of the dot, because Convert.ToDecimal
            // parses with the current culture.
            retVal.CurrencyRate = Convert.ToDecimal(GetNode(headerNode, "WARTOSCI_NAGLOWKA/KURS_WALUTY").Replace(".", ","));
            retVal.PaymentName = Convert.ToString(GetNode(headerNode, "FORMA_PLATNOSCI")).Trim();

            retVal.WarehouseNumber = Convert.ToString(GetNode(headerNode, "SYMBOL_MAGAZYNU")).Trim();

            var custId = Convert.ToString(GetNode(headerNode,"ID_KONTRAHENTA")).Trim();
            // The customer must have been collected in the first pass of LoadFromFile. An unknown
            // id stops the whole import.
            if (!customers.ContainsKey(custId)) throw new Exception("Brak definicji kontrahenta o id: " + custId);
            var custDt = customers[custId];

            retVal.CustomerFullName = Convert.ToString(GetNode(custDt, "NAZWA_PELNA")).Trim();
            retVal.CustomerShortName = Convert.ToString(GetNode(custDt, "NAZWA")).Trim();
            retVal.CustomerStreet = Convert.ToString(GetNode(custDt, "ULICA_LOKAL")).Trim();
            retVal.CustomerPlace = Convert.ToString(GetNode(custDt, "MIEJSCOWOSC")).Trim();
            retVal.CustomerZipcode = Convert.ToString(GetNode(custDt, "KOD_POCZTOWY")).Trim();
            // ODBIORCA 1 gives type O and anything else gives D. An O customer without NIP then
            // becomes K, while D is never changed.
            retVal.CustomerType = Convert.ToString(GetNode(custDt, "ODBIORCA")).Trim().ToUpper() == "1" ? "O" : "D";
            retVal.CustomerTaxid = Convert.ToString(GetNode(custDt, "NIP")).Trim();
            // The tax id country and the country code both come from SYMBOL_KRAJU_KONTRAHENTA.
            retVal.CustomerTaxidCountry = Convert.ToString(GetNode(custDt, "SYMBOL_KRAJU_KONTRAHENTA")).Trim();
            retVal.CustomerIsVatPayer = Convert.ToString(GetNode(custDt, "VAT_CZYNNY")).Trim().ToUpper() == "1";
            retVal.CustomerCountryCode = Convert.ToString(GetNode(custDt, "SYMBOL_KRAJU_KONTRAHENTA")).Trim();

            if (retVal.CustomerType == "O" && string.IsNullOrEmpty(retVal.CustomerTaxid)) retVal.CustomerType = "K";

            // An invoice issued for a receipt gets -PA appended to its code (for example, FV
            // becomes FV-PA) and a note added to its name.
            var factuaForCash = Convert.ToString(GetNode(headerNode, "FAKTURA_DO_PARAGONU")).Trim().ToUpper() == "1";
            if (factuaForCash) retVal.DocumentCode += "-PA";

            if (retVal.DocumetnType == (int)DocumetnType.Sale)
            {
                retVal.DocumentName = "Dokument sprzedaży" + (factuaForCash? " (faktura do paragonu)":"");
                retVal.BusinessTransactionDate = DaoSourceBase.FromClarionDate(Convert.ToInt32(GetNode(headerNode, "DATY/DATA_SPRZEDAZY")));
                retVal.PaymentDate = DaoSourceBase.FromClarionDate(Convert.ToInt32(GetNode(headerNode, "DATY/TERMIN_PLATNOSCI")));

            }
            else
            {
                retVal.DocumentName = "Dokument zakupu";
            }

            //GTUS
            var gtus = Convert.ToString(GetNode(headerNode, "RODZAJ_TRANSAKCJI_HANDLOWEJ")).Trim();
            // RODZAJ_TRANSAKCJI_HANDLOWEJ holds space-separated tokens. GTU_ tokens are matched
            // against the GTU dictionary and all others against the tax procedure table for sales
            // or purchases. Tokens found in neither are skipped.
            if (!string.IsNullOrEmpty(gtus))
            {
                var gtuDt = DaoExternalDocument.GtuDictionary;
                DataTable taxProceduresDt = null;

                if (retVal.DocumetnType == (int)DocumetnType.Sale)
                    taxProceduresDt = DaoExternalDocument.TaxProceduresDicionary_N;
                else
                    taxProceduresDt = DaoExternalDocument.TaxProceduresDicionary_O;


                retVal.Gtu = new List<DaoExterlnalGtu>();
                retVal.TaxProcedures = new List<DaoExternalTaxProcedure>();


                string[] allGtus = gtus.Split(' ');
                foreach (string str in allGtus)
                {
                    if (str.StartsWith("GTU_"))
                    {
                        // Position is the 1-based row of the match in the dictionary table, not
                        // the token's place in the text: a match in the third row gives Position
                        // 3.
                        var gtuPos = 0;
                        foreach (DataRow dtRow in gtuDt.Rows)
                        {

                            if (("GTU_"+Convert.ToString(dtRow["OZNACZENIE"])) == str)
                            {
                                var gtu = new DaoExterlnalGtu();
                                gtu.Id = Convert.ToInt32(dtRow["ID"]);
                                gtu.Code = Convert.ToString(dtRow["OZNACZENIE"]);
                                gtu.ShortDecription = Convert.ToString(dtRow["OPIS_SKROT"]);
                                gtu.Position = gtuPos + 1;
                                retVal.Gtu.Add(gtu);
                                break;
                            }
                            gtuPos++;
                        }
                    }
                    else
                    {
                        //procedury
                        var tpPos = 0;
                        // Procedure codes are compared with OZNACZENIE as they are, without a
                        // prefix, and Position is numbered the same way as for GTU.
                        foreach (DataRow dtRow in taxProceduresDt.Rows)
                        {

                            if (Convert.ToString(dtRow["OZNACZENIE"]) == str)
                            {
                                var tp = new DaoExternalTaxProcedure();
                                tp.Id = Convert.ToInt32(dtRow["ID"]);
                                tp.Code = Convert.ToString(dtRow["OZNACZENIE"]);
                                tp.ShortDecription = Convert.ToString(dtRow["OPIS_SKROT"]);
                                tp.Position = tpPos + 1;
                                retVal.TaxProcedures.Add(tp);
                                break;
                            }
                            tpPos++;
                        }
                    }
                }

            }


            // Each child of VAT becomes one tax entry, so an empty VAT node leaves the document
            // with no tax entries.
            var vatNode = node.SelectSingleNode("VAT");
            if (vatNode == null) throw new Exception("Brak węzła VAT");

            foreach (XmlNode child in vatNode.ChildNodes)
            {
                var taxValue = new DaoExternalTaxValues();

                var taxCode = Convert.ToString(GetNode(child, "KOD_VAT")).Trim().ToUpper();
                // An unknown KOD_VAT aborts the import. A known TaxId that is missing from the
                // database table makes the taxRates indexer throw.
                if (IxvotiaTaxRateMap.ContainsKey(taxCode))
                    taxValue.TaxId = IxvotiaTaxRateMap[taxCode];
                else throw new Exception("Brak definicji stawki VAT dla: "+ taxCode);

                taxValue.TaxRate = taxRates[taxValue.TaxId];
                taxValue.TaxRateName = taxCode;

                // PLN amounts always come from NETTO and VAT. For a PLN document the currency
                // amounts copy them; otherwise they come from NETTO_WALUTA and VAT_WALUTA.
                taxValue.AmountNettoPln = Convert.ToDecimal(GetNode(child, "NETTO").Replace(".", ","));
                taxValue.AmountVatPln = Convert.ToDecimal(GetNode(child, "VAT").Replace(".", ","));

                if (retVal.CurrencyCode == "PLN")
                {
                    taxValue.AmountNettoCurrency = taxValue.AmountNettoPln;
                    taxValue.AmountVatCurrency = taxValue.AmountVatPln;

                }
                else
                {
                    taxValue.AmountNettoCurrency = Convert.ToDecimal(GetNode(child, "NETTO_WALUTA").Replace(".", ","));
                    taxValue.AmountVatCurrency = Convert.ToDecimal(GetNode(child, "VAT_WALUTA").Replace(".", ","));
                }

                // Gross is the plain sum of net and VAT, without rounding, in both currencies.
                taxValue.AmountBruttoCurrency = taxValue.AmountNettoCurrency + taxValue.AmountVatCurrency;
                taxValue.AmountBruttoPln = taxValue.AmountNettoPln + taxValue.AmountVatPln;
                
                retVal.TaxValues.Add(taxValue);

                // Document totals accumulate over all VAT lines: 23% with net 100 and VAT 23 plus
                // 8% with net 50 and VAT 4 give net 150, VAT 27 and gross 177.
                retVal.AmountBruttoCurrency = retVal.AmountBruttoCurrency + taxValue.AmountBruttoCurrency;
                retVal.AmountBruttoPln = retVal.AmountBruttoPln + taxValue.AmountBruttoPln;
                retVal.AmountNettoCurrency = retVal.AmountNettoCurrency + taxValue.AmountNettoCurrency;
                retVal.AmountNettoPln = retVal.AmountNettoPln + taxValue.AmountNettoPln;
                retVal.AmountVatCurrency = retVal.AmountVatCurrency + taxValue.AmountVatCurrency;
                retVal.AmountVatPln = retVal.AmountVatPln + taxValue.AmountVatPln;
            }

            return retVal;
        }
    }
}
