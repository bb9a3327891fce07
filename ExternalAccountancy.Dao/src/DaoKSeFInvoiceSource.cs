/*
 * Converts stored invoice records into DaoExternalDocument objects. For each DataTable row, the
 * XML in the DANE column is deserialized into the Faktura model, and the XML in the REGULY column
 * into DaoKSeFInvoiceKindRules. From these the code builds the counterparty, the dates, the
 * currency, the VAT procedures and GTU codes, and the amounts per tax rate. Depending on the
 * rules, amounts come either from the invoice lines or from the header totals. Line-based amounts
 * can also be split into item groups with percentage shares. CreateDocuments is the public entry
 * point and must run first, because it loads the static DaoExternalDocument dictionaries before
 * any row is converted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using ExternalAccountancy.Dao.FA3;
using ExternalAccountancy.DaoCore;

namespace ExternalAccountancy.Dao
{
    /// <summary>
    /// Stateless converter: every member is static, and the only shared state is the read-only rate
    /// map and the DaoExternalDocument dictionaries it reads.
    /// </summary>
    public class DaoKSeFInvoiceSource
    {
        /// <summary>
        /// Maps the name of a TStawkaPodatku value (the enum's ToString) to an Id and a percentage
        /// rate. The line-based CreateTaxValues uses it to price each group of lines, and throws
        /// for any rate name missing here. Several names share one Id, for example the three
        /// zero-rate variants all use 8 and Oo/NpI/NpII all use 7, so they carry the same Id but
        /// are still grouped separately, because grouping is by name.
        /// </summary>
        public static readonly Dictionary<string, (int Id, decimal Rate)> RaksTaxRateMap = new Dictionary<string, (int Id, decimal Rate)>
        {
            { "_23", (12, 23m) },
            { "_22", (1, 22m) },

            { "_8", (13, 8m) },
            { "_7", (14, 7m) },
            { "_5", (15, 5m) },
            { "_4", (16, 4m) },
            { "_3", (9, 3m) },

            { "_0KR", (8, 0m) },
            { "_0EX", (8, 0m) },
            { "_0WDT", (8, 0m) },

            { "Oo", (7, 0m) },
            { "Zw", (6, 0m) },
            { "NpI", (7, 0m) },
            { "NpII", (7, 0m) }
        };

        /// <summary>
        /// Result of ParseAddress; FlatNumber is null when the second address line has no "/number"
        /// suffix, while the other parts are empty strings when not found.
        /// </summary>
        private record AddressDetails(string City, string PostalCode, string Street, string HouseNumber, string FlatNumber);

        /// <summary>
        /// Converts every row independently. A row that throws anywhere in CreateDocument is left
        /// out of the first list and reported in the second, so one malformed invoice does not stop
        /// the batch. Error entries pair the row's ID with the text "KSEFNUMBER: message".
        /// </summary>
        public static (List<DaoExternalDocument>, List<(int ksefId, string message)>) CreateDocuments(DataTable dtSource,  string taxid)
        {           
            // Runs once before the loop, because CreateDocument reads DaoExternalDocument's static
            // tables (tax procedures, GTU, countries) for every row.
            DaoExternalDocument.LoadDictionaries();

            List<DaoExternalDocument> items = new List<DaoExternalDocument>();
            List<(int ksefId, string message)> errors = new List<(int ksefId, string message)>();

            foreach (DataRow dr in dtSource.Rows)
            {
                // The try covers the whole conversion, including lazy LINQ evaluation inside
                // CreateTaxValues, so dictionary, parse and lookup failures all end up in the
                // error list.
                try
                {
                    var doc = CreateDocument(dr, taxid);
                    items.Add(doc);

                }catch(Exception ex)
                {
                    errors.Add((Convert.ToInt32(dr["ID"]), $"{dr["KSEFNUMBER"]}: {ex.Message}"));
                }
            }          


            return (items, errors);
        }


        /// <summary>
        /// Builds one document from one row, reading the columns ID, DANE, REGULY, RODZAJ_DOK, KOD,
        /// OPIS and KSEFNUMBER. The steps run in a fixed order. First the rules and the invoice are
        /// deserialized and the lookup dictionaries built. Then the counterparty and dates are
        /// filled, then VAT procedures and GTU codes are collected from the lines, then corrections
        /// and charges are folded into the line list. Last, the tax totals are computed and summed
        /// into the document amounts. Any missing definition throws with a descriptive message.
        /// </summary>
        private static DaoExternalDocument CreateDocument(DataRow dr, string taxid)
        {
            DaoExternalDocument res = new DaoExternalDocument();

            DaoKSeFImport dao = new DaoKSeFImport();
            // Row-number to group-name overrides for this invoice, keyed by the invoice line
            // number NrWierszaFa. The line-based CreateTaxValues uses an entry here instead of
            // rule matching.
            Dictionary<int, string> groups = dao.GetInvoiceItemGroups(null, Convert.ToInt32(dr["ID"]));


            // Both blobs are decoded as UTF-8 text before XML deserialization; a DBNull in either
            // column makes the cast throw and the row is reported as an error.
            string xml = Encoding.UTF8.GetString((byte[])dr["DANE"]);
            string rules = Encoding.UTF8.GetString((byte[])dr["REGULY"]);

            // RODZAJ_DOK "S" selects the order path, and every later branch depends on it. The
            // order path takes the counterparty from Podmiot2 with dictionary _N, customer type
            // "O" and document type 0. Any other value takes Podmiot1 with dictionary _O, type "D"
            // and document type 1, and also sets the receipt date.
            bool isOrder = Convert.ToString(dr["RODZAJ_DOK"]) == "S";

            DaoKSeFInvoiceKindRules _rules = null;


            XmlSerializer serializerRules = new XmlSerializer(typeof(DaoKSeFInvoiceKindRules));


            // Rules are deserialized before the invoice because _rules.AmountSource later decides
            // which amount path is taken.
            using (StringReader reader = new StringReader(rules))
            {
                _rules = (DaoKSeFInvoiceKindRules)serializerRules.Deserialize(reader);
            }


            XmlSerializer serializer = new XmlSerializer(typeof(Faktura));
            // The invoice XML is read through TrimmingXmlReader rather than directly; everything
            // that uses faktura stays inside this using block.
            using (var reader = new TrimmingXmlReader(new StringReader(xml)))
            {
                var faktura = (Faktura)serializer.Deserialize(reader);
                res.TaxProcedures = new List<DaoExternalTaxProcedure>();
                res.Gtu = new List<DaoExterlnalGtu>();

                Dictionary<string, DataRow> taxDict = new Dictionary<string, DataRow>();
                DataTable dtRef = null;

                // Order documents and other documents use different VAT procedure reference
                // tables, so the same procedure code can resolve to a different ID.
                if (isOrder)
                {
                    dtRef = DaoExternalDocument.TaxProceduresDicionary_N;
                }
                else
                {
                    dtRef = DaoExternalDocument.TaxProceduresDicionary_O;
                }

                foreach(DataRow refDr in dtRef.Rows)
                {
                    // The keys are rebuilt for every document; Dictionary.Add throws on a repeated
                    // OZNACZENIE, which would make every row fail.
                    taxDict.Add(Convert.ToString(refDr["OZNACZENIE"]), refDr);
                }


                Dictionary<string, DataRow> gtuDict = new Dictionary<string, DataRow>();

                foreach(DataRow refDr in DaoExternalDocument.GtuDictionary.Rows)
                {
                    // The dictionary stores "01".."13"; FA(3) names the codes "GTU_01".."GTU_13".
                    gtuDict.Add("GTU_" + Convert.ToString(refDr["OZNACZENIE"]), refDr);
                }

                res.DocumentCode = Convert.ToString(dr["KOD"]);
                res.CustomerType = isOrder ? "O" : "D";
                // A counterparty flagged with BrakID = 1 (no identifier) switches the type to "K"
                // on both paths. The flag is read from Podmiot2 even on the non-order path.
                if (faktura.Podmiot2.DaneIdentyfikacyjne.BrakID.HasValue && faktura.Podmiot2.DaneIdentyfikacyjne.BrakID.GetValueOrDefault()==1)
                {
                    res.CustomerType = "K";
                }


                res.DocumetnType = isOrder ? (short)0 : (short)1;
                res.DocumentName = Convert.ToString(dr["OPIS"]);
                res.DocumentDate = faktura.Fa.P_1.Value;
                // The transaction date falls back to the issue date P_1 when P_6 is absent from
                // the XML.
                if (faktura.Fa.P_6Specified)
                    res.BusinessTransactionDate = faktura.Fa.P_6.Value;
                else
                    res.BusinessTransactionDate = faktura.Fa.P_1.Value;
                // Only the first payment term is used; DateTime.MinValue marks "no due date" when
                // there are no terms or the first has no date.
                if (faktura.Fa.Platnosc != null && faktura.Fa.Platnosc.TerminPlatnosci != null && faktura.Fa.Platnosc.TerminPlatnosci.Length > 0 && faktura.Fa.Platnosc.TerminPlatnosci.First().Termin != null)
                    res.PaymentDate = faktura.Fa.Platnosc.TerminPlatnosci.First().Termin.Value;
                else
                    res.PaymentDate = DateTime.MinValue;
                res.DocumentNumber = faktura.Fa.P_2.Value;
                res.CurrencyCode = faktura.Fa.KodWaluty.ToString();
                // The currency must exist in RaksCurrencyMap; an unknown code throws, so the row
                // is reported instead of imported.
                if (DaoExternalBaseDocument.RaksCurrencyMap.ContainsKey(res.CurrencyCode))
                {
                    res.CurrencyId = DaoExternalBaseDocument.RaksCurrencyMap[res.CurrencyCode];
                }
                else
                {
                    throw new Exception("Brak definicji waluty: " + res.CurrencyCode);
                }

                

                // Order path: the customer is Podmiot2. A missing address or address line is
                // passed as an empty string, so ParseAddress always receives non-null text.
                if (isOrder) {

                    AddressDetails addr = ParseAddress(
                                                                            faktura.Podmiot2.Adres != null && faktura.Podmiot2.Adres.AdresL1 != null ? faktura.Podmiot2.Adres.AdresL1.Value : string.Empty,
                                                                            faktura.Podmiot2.Adres != null && faktura.Podmiot2.Adres.AdresL2 != null ? faktura.Podmiot2.Adres.AdresL2.Value : string.Empty);

								    // Names are cut to fit the target lengths: a 60-character name
								    // gives a 50-character short name and the full 60-character
								    // full name; over 200 characters the full name is cut too.
								    res.CustomerShortName = faktura.Podmiot2.DaneIdentyfikacyjne.Nazwa.Value.Length > 50 ? faktura.Podmiot2.DaneIdentyfikacyjne.Nazwa.Value.Substring(0, 50) : faktura.Podmiot2.DaneIdentyfikacyjne.Nazwa.Value;
								    res.CustomerFullName = faktura.Podmiot2.DaneIdentyfikacyjne.Nazwa.Value.Length > 200 ? faktura.Podmiot2.DaneIdentyfikacyjne.Nazwa.Value.Substring(0, 200) : faktura.Podmiot2.DaneIdentyfikacyjne.Nazwa.Value;

								    // The tax ID is chosen in priority order. A Polish NIP comes
								    // first, with country KodKraju or "PL". Next is an EU VAT
								    // number with its KodUE country. Last is NrID. When none is
								    // present, CustomerTaxid and CustomerTaxidCountry are not set.
								    if (faktura.Podmiot2.DaneIdentyfikacyjne.NIPSpecified)
								    {
									    res.CustomerTaxidCountry = faktura.Podmiot2.DaneIdentyfikacyjne.KodKraju ?? "PL";
									    res.CustomerTaxid = faktura.Podmiot2.DaneIdentyfikacyjne.NIP;
								    }
                                    else if(faktura.Podmiot2.DaneIdentyfikacyjne.NrVatUE != null && faktura.Podmiot2.DaneIdentyfikacyjne.KodUESpecified)
                                    {
                                        res.CustomerTaxidCountry = faktura.Podmiot2.DaneIdentyfikacyjne.KodUE.ToString();
                                        res.CustomerTaxid = faktura.Podmiot2.DaneIdentyfikacyjne.NrVatUE.Value;
                                    }
                                    else if(!string.IsNullOrEmpty(faktura.Podmiot2.DaneIdentyfikacyjne.NrID))
                                    {
                                        // An NrID such as "DE123456789" starts with two letters
                                        // and a digit, so it is split into country "DE" and number
                                        // "123456789"; other NrIDs are kept whole with the address
                                        // country.
                                        if (IsEuTaxid(faktura.Podmiot2.DaneIdentyfikacyjne.NrID))
                                        {
                                            res.CustomerTaxidCountry = faktura.Podmiot2.DaneIdentyfikacyjne.NrID.Substring(0, 2);
                                            res.CustomerTaxid = faktura.Podmiot2.DaneIdentyfikacyjne.NrID.Substring(2);
                                        }
                                        else
                                        {
                                            res.CustomerTaxidCountry = faktura.Podmiot2.Adres != null ? faktura.Podmiot2.Adres.KodKraju : "";
                                            res.CustomerTaxid = faktura.Podmiot2.DaneIdentyfikacyjne.NrID;
                                        }
                                    }

                                  

									// The address country wins over the tax-ID country; without an
									// address the tax-ID country is used for both the code and the
									// lookup below.
									res.CustomerCountryCode = faktura.Podmiot2.Adres != null ? faktura.Podmiot2.Adres.KodKraju : res.CustomerTaxidCountry;

									res.CustomerStreet = addr.Street;
									res.CustomerBuildingNo = addr.HouseNumber;
									res.CustomerApartmentNo = addr.FlatNumber;
									res.CustomerPlace = addr.City;
									res.CustomerZipcode = addr.PostalCode;


									string countryCode = faktura.Podmiot2.Adres != null ? faktura.Podmiot2.Adres.KodKraju : res.CustomerTaxidCountry;

                                    // CustomerCountry stays unset when the code is not in
                                    // CountriesByEuCode.
                                    if (DaoExternalDocument.CountriesByEuCode.ContainsKey(countryCode)) {
                                        res.CustomerCountry = DaoExternalDocument.CountriesByEuCode[countryCode];
								    }
                } else { 

                                    // Non-order path: the counterparty is the seller Podmiot1,
                                    // parsed the same way as Podmiot2 above.
                                    AddressDetails addr = ParseAddress(
                                                                            faktura.Podmiot1.Adres != null && faktura.Podmiot1.Adres.AdresL1 != null ? faktura.Podmiot1.Adres.AdresL1.Value : string.Empty,
                                                                            faktura.Podmiot1.Adres != null && faktura.Podmiot1.Adres.AdresL2 != null ? faktura.Podmiot1.Adres.AdresL2.Value : string.Empty);

                                    res.CustomerShortName = faktura.Podmiot1.DaneIdentyfikacyjne.Nazwa.Value.Length > 50 ? faktura.Podmiot1.DaneIdentyfikacyjne.Nazwa.Value.Substring(0, 50) : faktura.Podmiot1.DaneIdentyfikacyjne.Nazwa.Value;
								    res.CustomerFullName = faktura.Podmiot1.DaneIdentyfikacyjne.Nazwa.Value.Length > 200 ? faktura.Podmiot1.DaneIdentyfikacyjne.Nazwa.Value.Substring(0, 200) : faktura.Podmiot1.DaneIdentyfikacyjne.Nazwa.Value;

									// The seller is always recorded with country "PL" and its NIP;
									// no EU or other identifier is considered here.
									res.CustomerTaxidCountry = "PL";
									res.CustomerTaxid = faktura.Podmiot1.DaneIdentyfikacyjne.NIP;
                                    
									res.CustomerCountryCode = faktura.Podmiot1.Adres != null ? faktura.Podmiot1.Adres.KodKraju : res.CustomerTaxidCountry;
									res.CustomerStreet = addr.Street;
									res.CustomerBuildingNo = addr.HouseNumber;
									res.CustomerApartmentNo = addr.FlatNumber;
									res.CustomerPlace = addr.City;
									res.CustomerZipcode = addr.PostalCode;

									string countryCode = faktura.Podmiot1.Adres != null ? faktura.Podmiot1.Adres.KodKraju : res.CustomerTaxidCountry;

									if (DaoExternalDocument.CountriesByEuCode.ContainsKey(countryCode))
									{
										res.CustomerCountry = DaoExternalDocument.CountriesByEuCode[countryCode];
									}
								}

                // PaymentName holds the enum name of the payment form and stays unset when there
                // is no Platnosc or no form.
                if (faktura.Fa.Platnosc != null && faktura.Fa.Platnosc.FormaPlatnosci.HasValue)
                    res.PaymentName = faktura.Fa.Platnosc.FormaPlatnosci.Value.ToString();

                res.KSeFDocId = Convert.ToInt32(dr["ID"]);
                res.KSeFInvoiceNumer = Convert.ToString(dr["KSEFNUMBER"]);
                // The invoice number is expected to have four '-' separated parts, the second
                // being an 8-character yyyyMMdd date. Any other shape leaves KSeFInvoiceDate
                // unset.
                string[] numberFrags = res.KSeFInvoiceNumer.Split('-');

                if (numberFrags.Length == 4 && numberFrags[1].Length==8)
                {
                    // Non-digit characters make Convert.ToInt32 throw, and an impossible month or
                    // day makes the DateTime constructor throw; either fails the whole row.
                    res.KSeFInvoiceDate = new DateTime(Convert.ToInt32(numberFrags[1].Substring(0, 4)), Convert.ToInt32(numberFrags[1].Substring(4, 2)), Convert.ToInt32(numberFrags[1].Substring(6, 2)));
                }

                if (!isOrder)
                {
                    // For non-order documents the receipt date is the date taken from the invoice
                    // number, or DateTime.MinValue when it could not be read.
                    res.DelivererInvoiceReceiptDate = res.KSeFInvoiceDate ?? DateTime.MinValue;
                }

                // Only the first corrected invoice is recorded, even when DaneFaKorygowanej lists
                // several.
                if (faktura.Fa.DaneFaKorygowanej != null && faktura.Fa.DaneFaKorygowanej.Length > 0)
                    res.KSeFCorrectedInvoiceNumer = faktura.Fa.DaneFaKorygowanej.First().NrFaKorygowanej.Value;

                // A new list over the same line objects. Adding charge rows or swapping in
                // correction rows later changes this list only, while edits to line fields also
                // show through faktura.Fa.FaWiersz.
                List<FaTypeFaWiersz> rows = faktura.Fa.FaWiersz != null ? faktura.Fa.FaWiersz.ToList() : null; 

                

                if (_rules.AmountSource == 0) // z elementu Fa->FaWiersz
                {
                    // Invoices that carry only order lines (Zamowienie) are priced from those
                    // lines, converted to invoice lines and written back to faktura.Fa.FaWiersz.
                    if(faktura.Fa.FaWiersz == null && faktura.Fa.Zamowienie != null && faktura.Fa.Zamowienie.ZamowienieWiersz != null)
                    {
                        faktura.Fa.FaWiersz = OrderRowsToInvoiceRows(faktura.Fa.Zamowienie.ZamowienieWiersz);
                        rows = faktura.Fa.FaWiersz.ToList();
                    }
                    
                    if (faktura.Fa.FaWiersz != null)
                    {

                        // Positions of procedures and GTU codes are numbered from 1 in the order
                        // their code is first met across the lines.
                        int procOrder = 1;
                        int gtuOrder = 1;



                        foreach (FaTypeFaWiersz row in faktura.Fa.FaWiersz)
                        {
                            // A line without a rate whose description contains "kaucja"
                            // (case-insensitive) is given NpII, which RaksTaxRateMap prices at 0%.
                            if(!row.P_12.HasValue && row.P_7.Value != null && row.P_7.Value.ToLower().Contains("kaucja"))
                            {
                                row.P_12Specified = true;
                                row.P_12 = TStawkaPodatku.NpII;
                            }
                            // Every line must carry a rate by now; one missing rate rejects the
                            // whole invoice.
                            if (!(row.P_12Specified && row.P_12.HasValue))
                            {
                                throw new Exception("Brak definicji stawki VAT w FaWiersz->P_12");
                            }


                            // Lines are read from faktura.Fa.FaWiersz, so on corrections both the
                            // before and after lines contribute codes.
                            if (row.ProceduraSpecified && row.Procedura.HasValue)
                            {
                                if (taxDict.ContainsKey(row.Procedura.Value.ToString()))
                                {
                                    DataRow _dr = taxDict[row.Procedura.Value.ToString()];
                                    // Each procedure code is added once per document, however many
                                    // lines carry it.
                                    if (!res.TaxProcedures.Exists(a => a.Code == Convert.ToString(_dr["OZNACZENIE"]))){
                                        DaoExternalTaxProcedure proc = new DaoExternalTaxProcedure();
                                        proc.Id = Convert.ToInt32(_dr["ID"]);
                                        proc.Code = Convert.ToString(_dr["OZNACZENIE"]);
                                        proc.ShortDecription = Convert.ToString(_dr["OPIS_SKROT"]);
                                        proc.Position = procOrder++;
                                        res.TaxProcedures.Add(proc);
                                    }
                                }
                                else
                                    throw new Exception("Brak definicji Procedury VAT: " + row.Procedura.Value.ToString());
                            }

                            // GTU values are looked up by enum name, e.g. GTU_05 finds the
                            // dictionary row with OZNACZENIE "05" and records Code "05".
                            if (row.GTUSpecified && row.GTU.HasValue)
                            {
                                if (gtuDict.ContainsKey(row.GTU.Value.ToString()))
                                {
                                    DataRow _dr = gtuDict[row.GTU.Value.ToString()];
                                    if (!res.Gtu.Exists(a => a.Code == Convert.ToString(_dr["OZNACZENIE"])))
                                    {
                                        DaoExterlnalGtu gtu = new DaoExterlnalGtu();
                                        gtu.Id = Convert.ToInt32(_dr["ID"]);
                                        gtu.Code = Convert.ToString(_dr["OZNACZENIE"]);
                                        gtu.ShortDecription = Convert.ToString(_dr["OPIS_SKROT"]);
                                        gtu.Position = gtuOrder++;
                                        res.Gtu.Add(gtu);
                                    }
                                }
                                else
                                    throw new Exception("Brak definicji GTU: " + row.GTU.Value.ToString());
                            }
                        }
                        List<DaoExternalTaxValues> taxValues;
                        List<DaoExternalTaxValues> positions;
                        decimal currencyRate = 1;

                        // Corrective invoices may list each line twice: the state before
                        // (StanPrzed = 1) and after. These pairs are reduced to one line holding
                        // the difference, so the totals reflect only the change.
                        if (faktura.Fa.RodzajFaktury == TRodzajFaktury.KOR || faktura.Fa.RodzajFaktury == TRodzajFaktury.KOR_ZAL || faktura.Fa.RodzajFaktury == TRodzajFaktury.KOR_ROZ)
                        {
                            // Sorting by line number, with StanPrzed descending, puts a before
                            // line ahead of an after line that shares its number.
                            FaTypeFaWiersz[] korRows = rows.OrderBy(w => w.NrWierszaFa.Value).ThenByDescending(w => w.StanPrzed).ToArray();
                            List<FaTypeFaWiersz> proc_rows = new List<FaTypeFaWiersz>();

                            int _ups = 0;
                            int _pos = 1;
                            bool updInTypeA = true;
                            // Counts the before lines and checks whether the whole first half of
                            // the sorted list is before lines. That is layout A, all before lines
                            // then all after lines, as opposed to interleaved before/after pairs.
                            foreach (FaTypeFaWiersz row in korRows)
                            {
                                if (row.StanPrzed.GetValueOrDefault() == 1) _ups++;
                                if (_pos <= (korRows.Length / 2))//Corrections are before document
                                {
                                    if (row.StanPrzed.GetValueOrDefault()!=1) updInTypeA = false;
                                }
                                
                                _pos++;
                            }

                            // With no before lines the list is used as it is, i.e. the lines
                            // already hold the amounts to book.
                            if (_ups > 0)
                            {
                                // The before lines must be exactly half of all lines (integer
                                // division): 6 lines with 2 before lines throws.
                                if (_ups != (korRows.Length / 2))
                                    throw new Exception("Niesymetryczna ilość pozycji ze znacznikiem StanPrzed=1"); //Partial corrections are not supported yet

                                // Interleaved default: i = 0, 2, 4 … pairs line i with line i+1,
                                // e.g. [1b,1a,2b,2a] gives (0,1) and (2,3). For layout A with more
                                // than two lines, i = 0 … n/2−1 pairs line i with line i+n/2, e.g.
                                // four lines give (0,2) and (1,3).
                                int _iterPos = 1, _iterStep =2, _iterDiff = 1;
                                if (updInTypeA && korRows.Length>2)
                                {
                                    _iterPos = 2;
                                    _iterStep = 1;
                                    _iterDiff = korRows.Length / 2;
                                }

                                for(int i=0; i< (korRows.Length/ _iterPos); i += _iterStep)
                                {
                                    FaTypeFaWiersz before = korRows[i];
                                    FaTypeFaWiersz after = korRows[i + _iterDiff];
                                    // Quantity, net value and gross value of the after line are
                                    // replaced by after minus before where both exist. Unit prices
                                    // stay as they are, so a line priced only by P_9A with
                                    // quantity 10 before and 8 after is later valued at price ×
                                    // (−2).
                                    if(before.P_8B != null && after.P_8B != null)
                                        after.P_8B = new TIlosci() { Value = after.P_8B.Value - before.P_8B.Value };
                                    if (before.P_11 != null && after.P_11 != null)
                                        after.P_11 = new TKwotowy() { Value = after.P_11.Value - before.P_11.Value };
                                    if (before.P_11A != null && after.P_11A != null)
                                        after.P_11A = new TKwotowy() { Value = after.P_11A.Value - before.P_11A.Value };
                                    // Only the after lines, now holding differences, are kept and
                                    // replace the line list.
                                    proc_rows.Add(after);
                                }

                                rows = proc_rows;
                            }
                            else //no corrections
                            {
                                
                            }
                        }

                        // Charges from Rozliczenie/Obciazenia become extra lines so they are taxed
                        // and grouped like ordinary lines.
                        if (faktura.Fa.Rozliczenie != null && faktura.Fa.Rozliczenie.Obciazenia!=null)
                        {
                            var o_rows = rows.OrderBy(w => w.NrWierszaFa.Value);
                            // New charge lines are numbered after the highest existing line
                            // number, so they never collide with the group overrides keyed by line
                            // number.
                            uint ordMax = o_rows.Last().NrWierszaFa.Value;
                            // The net/gross decision for the charges is taken from the first line
                            // of the list, using the same rule as the line pricing in
                            // CreateTaxValues.
                            FaTypeFaWiersz last = rows.First();

                            bool returnsNetto = last.P_9A != null;
                            if (!returnsNetto && last.P_9B == null && last.P_11 != null && (last.P_11Vat != null || last.P_11A == null))
                            {
                                returnsNetto = true;
                            }


                            decimal calc_xrate = 1;
                            if (last.KursWaluty != null)
                            {
                                if (last.KursWaluty.Value > 10000 && last.KursWaluty.Value < 100000)
                                {
                                    calc_xrate = last.KursWaluty.Value / 10000;
                                }
                                else
                                {
                                    calc_xrate = last.KursWaluty.Value;
                                }
                            }

                            foreach (FaTypeRozliczenieObciazenia obc in faktura.Fa.Rozliczenie.Obciazenia)
                            {
                                
                                
                                FaTypeFaWiersz obcRow = new FaTypeFaWiersz();
                                // Each charge gets the first line's exchange rate. It is placed on
                                // the same side (net or gross) as that line, both as the unit
                                // price and as the line value, so the amount is taken as-is.
                                obcRow.NrWierszaFa = new TNaturalny() { Value = ++ordMax };
                                obcRow.KursWaluty = last.KursWaluty;
                                obcRow.P_7 = new TZnakowy512() { Value = obc.Powod.Value + " (obciążenie)" };
                                obcRow.P_12 = TStawkaPodatku.Zw;//Zakaładam obciążenia zwolnione z VAT
                                if (returnsNetto)
                                {
                                    obcRow.P_11 = new TKwotowy() { Value = obc.Kwota.Value };
                                    obcRow.P_9A = new TKwotowy2() { Value = obc.Kwota.Value };
                                }
                                else
                                {
                                    obcRow.P_11A = new TKwotowy() { Value = obc.Kwota.Value };
                                    obcRow.P_9B = new TKwotowy2() { Value = obc.Kwota.Value };
                                }

                                // The charge line carries P_12 Zw, so it joins the Zw tax group;
                                // P_12Specified is not needed because pricing reads only P_12.
                                rows.Add(obcRow);

                            }

                        }
                        // Converts the final line list into per-rate totals and, when grouping
                        // rules exist, per-line positions; the rate returned is the one recorded
                        // from the last line processed.
                        CreateTaxValues(rows, res.CurrencyCode, _rules, groups, out taxValues, out positions, out currencyRate);

                        res.CurrencyRate = currencyRate;
                        res.Positions = positions;
                        res.TaxValues = taxValues;

                        // Grouped positions are built only when rules exist; otherwise
                        // GroupedPositions is left as it was.
                        if (_rules.ItemGroupingRules.Count > 0)
                        {
                            res.GroupedPositions = PrepareGroupedPositions(res);
                        }

                        // Document totals are the sums of the per-rate totals, in both currency
                        // and PLN.
                        foreach (DaoExternalTaxValues t in res.TaxValues)
                        {
                            res.AmountBruttoCurrency += t.AmountBruttoCurrency;
                            res.AmountBruttoPln += t.AmountBruttoPln;


                            res.AmountNettoCurrency += t.AmountNettoCurrency;
                            res.AmountNettoPln += t.AmountNettoPln;

                            res.AmountVatCurrency += t.AmountVatCurrency;
                            res.AmountVatPln += t.AmountVatPln;
                        }


                    }
                    else
                    {
                        throw new Exception("Brak pozycji w Fa->FaWiersz");
                    }
                } else //AmountSource != 0
                {
                    // Header path: amounts come from the P_13_x/P_14_x totals instead of lines, so
                    // Positions and GroupedPositions are set to empty lists.
                    res.TaxValues = CreateTaxValues(faktura, out decimal currencyRate);
                    res.CurrencyRate = currencyRate;
                    res.Positions = new List<DaoExternalTaxValues>();
                    res.GroupedPositions = new List<DaoExternalTaxValues>();
                    foreach (DaoExternalTaxValues t in res.TaxValues)
                    {
                        res.AmountBruttoCurrency += t.AmountBruttoCurrency;
                        res.AmountBruttoPln += t.AmountBruttoPln;

                        res.AmountNettoCurrency += t.AmountNettoCurrency;
                        res.AmountNettoPln += t.AmountNettoPln;

                        res.AmountVatCurrency += t.AmountVatCurrency;
                        res.AmountVatPln += t.AmountVatPln;
                    }
                }
            }
            
            return res;
        }

        /// <summary>
        /// Builds per-rate totals from the invoice header fields. Each present P_13_x bucket
        /// becomes one entry in group "PODSTAWOWE", with the Id that RaksTaxRateMap uses for the
        /// same rate. All charges are added as one Zw entry in group "OBCIAZENIA". Afterwards every
        /// entry's gross and PLN amounts are derived with a single exchange rate.
        /// </summary>
        protected static List<DaoExternalTaxValues> CreateTaxValues(Faktura invoice, out decimal currencyRate)
        {
            List<DaoExternalTaxValues> res = new List<DaoExternalTaxValues>();

            // The 23% bucket: net from P_13_1 and VAT from P_14_1, with zero VAT when P_14_1 is
            // absent.
            if(invoice.Fa.P_13_1 != null)
            {
                DaoExternalTaxValues tv = new DaoExternalTaxValues();
                tv.TaxId = 12;
                tv.TaxRateName = "23%";
                tv.TaxRate = 23;
                tv.Group = "PODSTAWOWE";
                tv.AmountNettoCurrency = invoice.Fa.P_13_1.Value;

                if (invoice.Fa.P_14_1 != null)
                    tv.AmountVatCurrency = invoice.Fa.P_14_1.Value;
                else
                    tv.AmountVatCurrency = 0m;

                res.Add(tv);
            }

            if(invoice.Fa.P_13_2 != null)
            {
                DaoExternalTaxValues tv = new DaoExternalTaxValues();
				tv.TaxId = 13;
				tv.TaxRateName = "8%";
				tv.TaxRate = 8;
				tv.Group = "PODSTAWOWE";
				tv.AmountNettoCurrency = invoice.Fa.P_13_2.Value;

				if (invoice.Fa.P_14_2 != null)
					tv.AmountVatCurrency = invoice.Fa.P_14_2.Value;
				else
					tv.AmountVatCurrency = 0m;

				if (invoice.Fa.P_14_2W != null)
					tv.AmountNettoPln = invoice.Fa.P_14_2W.Value;


				res.Add(tv);
            }

            if (invoice.Fa.P_13_3 != null)
            {
                DaoExternalTaxValues tv = new DaoExternalTaxValues();
				tv.TaxId = 15;
				tv.TaxRateName = "5%";
				tv.TaxRate = 5;
				tv.Group = "PODSTAWOWE";
				tv.AmountNettoCurrency = invoice.Fa.P_13_3.Value;

				if (invoice.Fa.P_14_3 != null)
					tv.AmountVatCurrency = invoice.Fa.P_14_3.Value;
				else
					tv.AmountVatCurrency = 0m;
				res.Add(tv);
            }

            if (invoice.Fa.P_13_4 != null)
            {
                DaoExternalTaxValues tv = new DaoExternalTaxValues();
				tv.TaxId = 16;
				tv.TaxRateName = "4%";
				tv.TaxRate = 4;
				tv.Group = "PODSTAWOWE";
				tv.AmountNettoCurrency = invoice.Fa.P_13_4.Value;

				if (invoice.Fa.P_14_4 != null)
					tv.AmountVatCurrency = invoice.Fa.P_14_4.Value;
				else
					tv.AmountVatCurrency = 0m;
				res.Add(tv);
            }

            // The three zero-rate net fields are summed into one 0% entry; an absent field counts
            // as 0.
            if(invoice.Fa.P_13_6_1 != null || invoice.Fa.P_13_6_2 != null || invoice.Fa.P_13_6_3 != null)
            {
                DaoExternalTaxValues tv = new DaoExternalTaxValues();
				tv.TaxId = 8;
				tv.TaxRateName = "0%";
				tv.TaxRate = 0;
				tv.Group = "PODSTAWOWE";
				tv.AmountNettoCurrency += invoice.Fa.P_13_6_1 != null ? invoice.Fa.P_13_6_1.Value : 0m;
				tv.AmountNettoCurrency += invoice.Fa.P_13_6_2 != null ? invoice.Fa.P_13_6_2.Value : 0m;
				tv.AmountNettoCurrency += invoice.Fa.P_13_6_3 != null ? invoice.Fa.P_13_6_3.Value : 0m;
				res.Add(tv);
            }

            if(invoice.Fa.P_13_7 != null)
            {
                DaoExternalTaxValues tv = new DaoExternalTaxValues();
				tv.TaxId = 6;
				tv.TaxRateName = "ZW";
				tv.TaxRate = 0;
				tv.Group = "PODSTAWOWE";
				tv.AmountNettoCurrency = invoice.Fa.P_13_7.Value;
				res.Add(tv);
            }

            // The three not-taxable net fields are summed into one "NP" entry with Id 7.
            if(invoice.Fa.P_13_10 != null || invoice.Fa.P_13_9 != null || invoice.Fa.P_13_8 != null)
            {
                DaoExternalTaxValues tv = new DaoExternalTaxValues();
				tv.TaxId = 7;
				tv.TaxRateName = "NP";
				tv.TaxRate = 0;
				tv.Group = "PODSTAWOWE";
				tv.AmountNettoCurrency += invoice.Fa.P_13_10 != null ? invoice.Fa.P_13_10.Value : 0m;
				tv.AmountNettoCurrency += invoice.Fa.P_13_9 != null ? invoice.Fa.P_13_9.Value : 0m;
				tv.AmountNettoCurrency += invoice.Fa.P_13_8 != null ? invoice.Fa.P_13_8.Value : 0m;
				res.Add(tv);
            }

            // Charges are reported separately from the header buckets, even though the header
            // already holds a ZW bucket with the same Id 6.
            if(invoice.Fa.Rozliczenie != null && invoice.Fa.Rozliczenie.Obciazenia != null)
            {
                foreach (FaTypeRozliczenieObciazenia obc in invoice.Fa.Rozliczenie.Obciazenia)
                {
                    // Finds the charge entry created by an earlier iteration, so all charges
                    // accumulate into a single entry.
                    DaoExternalTaxValues tv = res.Find(tv => tv.TaxId == 6 /* Zw */ && tv.Group == "OBCIAZENIA");
                    if (tv == null)
                    {
                        tv = new DaoExternalTaxValues();
                        tv.TaxId = 6; //Childish way of creating tax value for obciążenia. Istetad of ZW there should be dictionary track which tax value is on which invoice rows, so obciążenia should be refertnced to the same tax value as row that is it part of.
                        tv.TaxRateName = "ZW";
                        tv.TaxRate = 0;
                        tv.Group = "OBCIAZENIA";
                        tv.AmountNettoCurrency = obc.Kwota.Value;
                        res.Add(tv);
                    }
                    else
                    {
                        tv.AmountNettoCurrency += obc.Kwota.Value;
                    }
                }
            }

            // PLN invoices keep a rate of 1. Otherwise the first line's KursWaluty is used, then
            // KursWalutyZ, then KursWalutyZK.
            currencyRate = 1;
            if(invoice.Fa.KodWaluty != TKodWaluty.PLN)
            {
                if(invoice.Fa.FaWiersz != null)
                {
                    if (invoice.Fa.FaWiersz.First().KursWaluty != null)
                    {
                        currencyRate = invoice.Fa.FaWiersz.First().KursWaluty.Value;
                    }
                }

                // A rate still equal to 1 counts as "not found", so an actual rate of exactly 1 on
                // the first line also falls through to the header fields.
                if(currencyRate == 1)
                {
                    if(invoice.Fa.KursWalutyZ != null)
                    {
                        currencyRate = invoice.Fa.KursWalutyZ.Value;
                    }else if(invoice.Fa.KursWalutyZK != null)
                    {
                        currencyRate = invoice.Fa.KursWalutyZK.Value;
                    }
                }

                // Values strictly between 10000 and 100000 are divided by 10000, e.g. 43215
                // becomes 4.3215.
                if (currencyRate > 10000 && currencyRate < 100000)
                {
                    currencyRate = currencyRate / 10000;
                }
            }

            // Gross is net plus VAT in currency. PLN values are rounded to 2 places away from
            // zero: net 100.00 and VAT 23.00 at 4.3215 give 432.15 and 99.39 (99.3945), so gross
            // PLN is 531.54.
            decimal calc_sum = 0;
            foreach (DaoExternalTaxValues tv  in res)
            {
                tv.AmountBruttoCurrency = tv.AmountNettoCurrency + tv.AmountVatCurrency;
                tv.AmountNettoPln = Math.Round((tv.AmountNettoCurrency * currencyRate), 2, MidpointRounding.AwayFromZero);
                tv.AmountVatPln = Math.Round((tv.AmountVatCurrency * currencyRate), 2, MidpointRounding.AwayFromZero);
                tv.AmountBruttoPln = tv.AmountNettoPln + tv.AmountVatPln;
                calc_sum += tv.AmountBruttoCurrency;
            }
            return res;
        }

        /// <summary>
        /// Maps order lines (Zamowienie) onto invoice lines so the line pricing can handle them;
        /// the line number, before-state flag, index, ID, description, quantity, unit, net unit
        /// price and rate are copied.
        /// </summary>
        public static FaTypeFaWiersz[] OrderRowsToInvoiceRows(FaTypeZamowienieZamowienieWiersz[] orderRows)
        {
            List<FaTypeFaWiersz> res = new List<FaTypeFaWiersz>();

            foreach(FaTypeZamowienieZamowienieWiersz orderRow in orderRows)
            {
                FaTypeFaWiersz row = new FaTypeFaWiersz();

                row.NrWierszaFa = new TNaturalny() {Value = orderRow.NrWierszaZam.Value };

                // StanPrzedZ is carried over so correction pairing also works on order-based
                // corrective invoices.
                if (orderRow.StanPrzedZ.HasValue)
                {
                    row.StanPrzed = orderRow.StanPrzedZ;
                    row.StanPrzedSpecified = orderRow.StanPrzedZSpecified;
                }

                if(orderRow.IndeksZ != null)
                    row.Indeks = new TZnakowy50() {Value = orderRow.IndeksZ.Value };

                if (orderRow.UU_IDZ != null)
                    row.UU_ID = new TZnakowy50() { Value = orderRow.UU_IDZ.Value };

                if (orderRow.P_7Z != null)
                    row.P_7 = new TZnakowy512() { Value = orderRow.P_7Z.Value };

                if (orderRow.P_8BZ != null)
                    row.P_8B = new TIlosci() {Value = orderRow.P_8BZ.Value };

                if (orderRow.P_8AZ != null)
                    row.P_8A = new TZnakowy() { Value = orderRow.P_8AZ.Value };

                if (orderRow.P_9AZ != null)
                    row.P_9A = new TKwotowy2() { Value = orderRow.P_9AZ.Value };

                if (orderRow.P_12Z.HasValue)
                {
                    row.P_12Specified = true;
                    row.P_12 = orderRow.P_12Z;
                }

                // P_11 and P_11Vat are always set (0 when absent) and P_9B/P_11A never are. So
                // CreateTaxValues always prices these lines as net, and a line without a net value
                // contributes 0.
                if (orderRow.P_11NettoZ != null)
                    row.P_11 = new TKwotowy() { Value = orderRow.P_11NettoZ.Value };
                else
                    row.P_11 = new TKwotowy() { Value = 0 };

                if (orderRow.P_11VatZ != null)
                    row.P_11Vat = new TKwotowy() { Value = orderRow.P_11VatZ.Value };
                else
                    row.P_11Vat = new TKwotowy() { Value = 0 };


                res.Add(row);

            }

            return res.ToArray();
		}


        /// <summary>
        /// Groups the lines by rate name and prices each group. Per line, it chooses net or gross,
        /// derives the other amounts and converts them to PLN. When grouping rules exist, it also
        /// emits a position per line. It then recomputes each group total from the summed net or
        /// gross. The returned rate is the last line's normalized KursWaluty.
        /// </summary>
        protected static void CreateTaxValues(IEnumerable<FaTypeFaWiersz> items, string currencyCode, DaoKSeFInvoiceKindRules rules, Dictionary<int, string> groups, out List<DaoExternalTaxValues> taxValues, out List<DaoExternalTaxValues> positions, out decimal currencyRate)
        {
            decimal _currencyRate = 1;

            List<DaoExternalTaxValues> _positions = new List<DaoExternalTaxValues>();

            // GroupBy keeps groups in order of first appearance, and the lambda runs only when
            // ToList enumerates it, so the exceptions below surface from that call.
            taxValues = items.GroupBy(p => p.P_12.Value.ToString()).Select(group =>
            {
                int taxIdUsed = -1;
               decimal taxRateUsed = 0;
               string taxRateNameUsed = null;

                FaTypeFaWiersz firstRow = group.First();
                bool returnsNetto = true;

                // The stored rate name is the enum name (e.g. "_23"), unlike the "23%" style names
                // of the header path.
                if (RaksTaxRateMap.ContainsKey(firstRow.P_12.Value.ToString()))
                {
                    taxIdUsed = RaksTaxRateMap[firstRow.P_12.Value.ToString()].Id;
                    taxRateUsed = RaksTaxRateMap[firstRow.P_12.Value.ToString()].Rate;
                    taxRateNameUsed = firstRow.P_12.Value.ToString();
                }
                else
                    throw new Exception("Brak definicji stawki VAT dla: " + firstRow.P_12.Value.ToString());

                decimal amountNetto = 0m;
                decimal amountVat = 0m;
                decimal amountBrutto = 0m;

                decimal amountNettoPln = 0m;
                decimal amountVatPln = 0m;
                decimal amountBruttoPln = 0m;

                decimal taxRate = taxRateUsed;

                foreach (FaTypeFaWiersz item in group)
                {
                    decimal itmNet, itmVat, itmGross;

                    decimal amountNettoPLN, amountVatPLN, amountGrossPLN;

                    // The per-line rate is normalized like the header rate (e.g. 43215 becomes
                    // 4.3215); a missing KursWaluty means 1.
                    decimal itemCurrencyRate;
                    if (item.KursWaluty != null)
                    {
                        if (item.KursWaluty.Value > 10000 && item.KursWaluty.Value < 100000)
                        {
                            itemCurrencyRate = item.KursWaluty.Value / 10000;
                        }
                        else
                        {
                            itemCurrencyRate = item.KursWaluty.Value;
                        }
                    }
                    else
                        itemCurrencyRate = 1;

                    // Overwritten for every line, so after all groups it holds the rate of the
                    // last line of the last group, and the group totals below use that value.
                    _currencyRate = itemCurrencyRate;

                    // A row counts as net when it has a net unit price, or when it has a net line
                    // value with no gross unit price and either a VAT line value or no gross line
                    // value. Otherwise it counts as gross.
                    // Because this is reassigned per row, the last row decides how the group total
                    // is recomputed below.
                    returnsNetto = item.P_9A != null;
                    if (!returnsNetto && item.P_9B == null && item.P_11 != null && (item.P_11Vat != null || item.P_11A == null))
                    {
                        returnsNetto = true;
                    }

                    // Net line: net comes from P_11, or else from unit price × quantity rounded to
                    // 2 places. VAT is the rounded net × rate, e.g. net 100.00 at 23 gives VAT
                    // 23.00 and gross 123.00.
                    if (returnsNetto)
                    {
                        if (item.P_11 == null)
                            itmNet = Math.Round((item.P_9A.Value * item.P_8B.Value), 2, MidpointRounding.AwayFromZero);
                        else
                            itmNet = item.P_11.Value;

                        itmVat = Math.Round((itmNet * taxRate) / 100, 2, MidpointRounding.AwayFromZero);
                        itmGross = itmNet + itmVat;
                    }
                    else
					{
                        // Gross line: gross comes from P_11A or price × quantity, and net is gross
                        // divided by (1 + rate/100). For example, 123.00 at 8% gives net 113.89
                        // (113.888…) and VAT 9.11.
                        if (item.P_11A == null)
                            itmGross = Math.Round((item.P_9B.Value * item.P_8B.Value), 2, MidpointRounding.AwayFromZero);
                        else
                            itmGross = item.P_11A.Value;

                        itmNet = Math.Round((itmGross)/(1+taxRate/100), 2, MidpointRounding.AwayFromZero);
                        itmVat = itmGross - itmNet;
                    }

                    amountNetto += itmNet;
                    amountVat += itmVat;
                    amountBrutto += itmGross;



                    // Non-PLN amounts are converted with this line's own rate and rounded per
                    // line; PLN amounts are used as they are.
                    amountNettoPLN = currencyCode != "PLN" ? Math.Round(itmNet * itemCurrencyRate, 2, MidpointRounding.AwayFromZero) : itmNet;
                    amountVatPLN = currencyCode != "PLN" ? Math.Round(itmVat * itemCurrencyRate, 2, MidpointRounding.AwayFromZero) : itmVat;
                    amountGrossPLN = amountNettoPLN + amountVatPLN;

                    amountNettoPln += amountNettoPLN;
                    amountVatPln += amountVatPLN;
                    amountBruttoPln += amountGrossPLN;

                    //Positions - if grouping rules are in place, positions for each tax group are created as grouping does not follow tax groups in general

                    if (rules.ItemGroupingRules.Count > 0)
                    {
                        //String used for comparision to group rules depdending on selected mode: indeks, P_7, none
                        string itemCompStr = string.Empty;
                        // The text matched against the rules is P_7 in mode 2 or Indeks in mode 1;
                        // any other mode leaves it empty.
                        if (rules.ItemGroupingRulesMode == 2) //P_7
                        {
                            if (item.P_7.Value == null) throw new Exception("Brak danych w polu Fa->FaWiersz->P_7");
                            itemCompStr = item.P_7.Value;
                        }else if(rules.ItemGroupingRulesMode == 1) //Indeks
                        {
                            if (item.Indeks.Value == null) throw new Exception("Brak danych w polu Fa->FaWiersz->Indeks");
                            itemCompStr = item.Indeks.Value;
                        }

                        //Default group, returned when no other rule matches
                        string defaultGroup = rules.DefaultItemGroup;
                        // A stored group for this line number takes priority over both rule
                        // matching and the mode.
                        if (groups.ContainsKey((int)item.NrWierszaFa.Value))
                        {
                            defaultGroup = groups[(int)item.NrWierszaFa.Value];
                        }
                        else
                        {
                            // Every rule whose pattern matches contributes its group, joined by
                            // commas. When none matches, DefaultItemGroup stays; in mode 0 the
                            // line gets no group and so no position.
                            if (rules.ItemGroupingRulesMode > 0)
                            {
                                StringBuilder sbGroup = new StringBuilder();
                                foreach (DaoKSeFInvoiceItemGroupRule grule in rules.ItemGroupingRules)
                                {
                                    if (IsMatch(itemCompStr, grule.Expression))
                                    {
                                        sbGroup.Append(grule.Group + ",");
                                    }
                                }
                                if (sbGroup.Length > 0) defaultGroup = sbGroup.ToString().TrimEnd(',');
                            }
                            else
                            {
                                defaultGroup = "";
                            }
                        }

                        // Lines with an empty group produce no position, so group totals can be
                        // smaller than the rate totals.
                        if (!String.IsNullOrEmpty(defaultGroup))
                        {

                            string[] tmpStrings = defaultGroup.Split(',');

                            defaultGroup = "";

                            foreach (string tmpString in tmpStrings)
                            {
                                string tmpfmt = "";
                                if (tmpString.Contains("$~"))
                                {
                                    if (tmpString.EndsWith("$~")) { 
                                        // '$', '~', '|' and ',' in the description become spaces
                                        // so the text cannot disturb the splitting in
                                        // PrepareGroupedPositions.
                                        tmpfmt = tmpString + item.NrWierszaFa.Value.ToString() + "|" + item.P_7.Value.Replace("$", " ").Replace("~", " ").Replace("|", " ").Replace(",", " ");
                                    }else if (tmpString.EndsWith("%"))
                                    {
                                        tmpfmt = tmpString + "|" + item.NrWierszaFa.Value.ToString() + "|" + item.P_7.Value.Replace("$", " ").Replace("~", " ").Replace("|", " ").Replace(",", " ");
                                    }
                                }
                                else
                                {
                                    tmpfmt = tmpString;
                                }

                                defaultGroup = defaultGroup + tmpfmt + ",";
                            }

                            // The position keeps the per-line rounded amounts, not the recomputed
                            // group totals below.
                            DaoExternalTaxValues posTaxValue = new DaoExternalTaxValues();
                            posTaxValue.Group = defaultGroup.TrimEnd(',');
                            posTaxValue.TaxRate = taxRateUsed;
                            posTaxValue.TaxId = taxIdUsed;
                            posTaxValue.TaxRateName = taxRateNameUsed;
                            posTaxValue.AmountBruttoCurrency = itmGross;
                            posTaxValue.AmountVatCurrency = itmVat;
                            posTaxValue.AmountNettoCurrency = itmNet;
                            posTaxValue.AmountBruttoPln = amountGrossPLN;
                            posTaxValue.AmountVatPln = amountVatPLN;
                            posTaxValue.AmountNettoPln = amountNettoPLN;
                            _positions.Add(posTaxValue);
                        }
                    }
                }

                // The last line's net/gross decision picks how the group is recomputed. The group
                // VAT is rounded once on the summed net. For example, three net lines of 0.10 at
                // 23% give 0.02 VAT each (0.06 in total), but the group VAT is 0.07 (0.069).
                if (returnsNetto)
                {
                    amountVat = Math.Round(amountNetto * taxRate / 100, 2, MidpointRounding.AwayFromZero);
                    amountBrutto = amountNetto + amountVat;

                    //Rounding
                    amountVatPln = Math.Round(amountVat * _currencyRate, 2, MidpointRounding.AwayFromZero);
                    amountNettoPln = Math.Round(amountNetto * _currencyRate, 2, MidpointRounding.AwayFromZero);
                    amountBruttoPln = amountNettoPln + amountVatPln;
                }
                else
                {
                    // Gross groups derive net from the summed gross; in PLN, gross and VAT are
                    // rounded and net is their difference, so the three PLN amounts add up
                    // exactly.
                    amountNetto = Math.Round(amountBrutto / (1 + taxRate / 100), 2, MidpointRounding.AwayFromZero);
                    amountVat = amountBrutto - amountNetto;

                    //Rounding
                    amountVatPln = Math.Round(amountVat * _currencyRate, 2, MidpointRounding.AwayFromZero);
                    amountBruttoPln = Math.Round(amountBrutto * _currencyRate, 2, MidpointRounding.AwayFromZero);
                    amountNettoPln = amountBruttoPln - amountVatPln;
                }

                DaoExternalTaxValues taxValue = new DaoExternalTaxValues();
                taxValue.TaxRate = taxRateUsed;
                taxValue.TaxId = taxIdUsed;
                taxValue.TaxRateName = taxRateNameUsed;
                taxValue.AmountNettoCurrency = amountNetto;
                taxValue.AmountVatCurrency = amountVat;
                taxValue.AmountBruttoCurrency = amountBrutto;
                taxValue.AmountNettoPln = amountNettoPln;
                taxValue.AmountVatPln = amountVatPln;
                taxValue.AmountBruttoPln = amountBruttoPln;

                return taxValue;

            }).OrderBy(s => s.TaxRateName).ToList();

            // The out values are assigned after ToList has run the grouping lambda, so positions
            // and the rate are complete.
            positions = _positions;
            currencyRate = _currencyRate;
        }

        /// <summary>
        /// Sums the per-line positions into one entry per group key. A position may name several
        /// comma-separated groups, each with an optional percentage share, and each share is
        /// rounded to 2 places before being added. Entries are cloned from the first position that
        /// reaches a key, so its tax fields are kept even when later positions have other rates.
        /// </summary>
        protected static List<DaoExternalTaxValues> PrepareGroupedPositions(DaoExternalDocument document)
        {
            List<DaoExternalTaxValues> res = new List<DaoExternalTaxValues>();

            if (document.Positions != null)
            {

                Dictionary<string, DaoExternalTaxValues> dict = new Dictionary<string, DaoExternalTaxValues>();

                // A null document.Positions gives an empty list.
                foreach (DaoExternalTaxValues tV in document.Positions)
                {
                    if (!string.IsNullOrEmpty(tV.Group))
                    {

                        string[] groups = tV.Group.Split(',');

                        foreach (string group in groups)
                        {
                            string grpKey = group;
                            decimal grpFactor = 100;

                            // "A$30%" gives key "A" with factor 30, "A" alone gives key "A" with
                            // factor 100, and parts with "$~" keep their whole text as the key.
                            string[] grpParts = group.Split("$");
                            if(grpParts.Length > 1)
                            {
                                // "$~" parts are keyed per line because their text includes the
                                // line number and description, so each line stays a separate
                                // entry.
                                if (grpParts[1].StartsWith("~"))
                                {

                                    string[] split_parts = grpParts[1].Split('|');
                                    // For "X$~50%|3|text" the first '|' piece "~50%" yields factor
                                    // 50; for "X$~3|text" the piece "~3" has no '%' and the factor
                                    // stays 100.
                                    if(split_parts[0].EndsWith('%'))
                                    {
                                        grpFactor = Convert.ToDecimal(split_parts[0].Trim('%','~'));
                                    }
                                    else
                                    {
                                        grpFactor = 100;
                                    }

                                    grpKey = group;
                                }
                                else
                                {
                                    // Plain share: "A$30%" on a position with net 100.00 adds
                                    // 30.00 under key "A".
                                    grpKey = grpParts[0];
                                    grpFactor = Convert.ToDecimal(grpParts[1].TrimEnd('%'));
                                }
                            }

                            // The first position for a key is cloned and scaled; later ones only
                            // add their scaled amounts, each rounded separately.
                            if (!dict.ContainsKey(grpKey))
                            {
                                DaoExternalTaxValues _val = tV.Clone();
                                _val.AmountBruttoCurrency = Math.Round(tV.AmountBruttoCurrency * (grpFactor / 100), 2, MidpointRounding.AwayFromZero);
                                _val.AmountBruttoPln = Math.Round(tV.AmountBruttoPln * (grpFactor / 100), 2, MidpointRounding.AwayFromZero);
                                _val.AmountNettoCurrency = Math.Round(tV.AmountNettoCurrency * (grpFactor / 100), 2, MidpointRounding.AwayFromZero);
                                _val.AmountNettoPln = Math.Round(tV.AmountNettoPln * (grpFactor / 100), 2, MidpointRounding.AwayFromZero);
                                _val.AmountVatCurrency = Math.Round(tV.AmountVatCurrency * (grpFactor / 100), 2, MidpointRounding.AwayFromZero);
                                _val.AmountVatPln = Math.Round(tV.AmountVatPln * (grpFactor / 100), 2, MidpointRounding.AwayFromZero);
                                _val.Group = grpKey;
                                dict.Add(grpKey, _val);
                            }
                            else
                            {
                                dict[grpKey].AmountBruttoCurrency += Math.Round(tV.AmountBruttoCurrency * (grpFactor / 100), 2, MidpointRounding.AwayFromZero);
                                dict[grpKey].AmountBruttoPln += Math.Round(tV.AmountBruttoPln * (grpFactor / 100), 2, MidpointRounding.AwayFromZero);
                                dict[grpKey].AmountNettoCurrency += Math.Round(tV.AmountNettoCurrency * (grpFactor / 100), 2, MidpointRounding.AwayFromZero);
                                dict[grpKey].AmountNettoPln += Math.Round(tV.AmountNettoPln * (grpFactor / 100), 2, MidpointRounding.AwayFromZero);
                                dict[grpKey].AmountVatCurrency += Math.Round(tV.AmountVatCurrency * (grpFactor / 100), 2, MidpointRounding.AwayFromZero);
                                dict[grpKey].AmountVatPln += Math.Round(tV.AmountVatPln * (grpFactor / 100), 2, MidpointRounding.AwayFromZero);
                            }

                        }
                    }
                }

                // One entry per distinct group key.
                res = dict.Values.ToList();
            }
            return res;
        }

        /// <summary>
        /// Splits two free-text address lines into parts. The postal code is found in either line,
        /// the city is the first line without it, and street, house and flat come from the second
        /// line. Parts that cannot be found are returned as empty strings, and the flat as null.
        /// </summary>
        private static AddressDetails ParseAddress(string address1, string address2)
        {
            string region = string.Empty;

            string all = address1 + " " + address2;
            // The first match of two digits, a hyphen and three digits in either line is taken as
            // the postal code.
            Match regionMatch = Regex.Match(all, @"\d{2}-\d{3}");
            region = regionMatch.Success ? regionMatch.Value : string.Empty;

            // The code is removed from the first line only when it was found there; otherwise the
            // whole first line is the city.
            string place = (regionMatch.Success && address1.Contains(region)) ? address1.Replace(region, "").Trim() : address1.Trim();

            // The second line must end in a number with at most one letter, optionally followed by
            // "/digits". A line ending in "12A/3" gives house "12A" and flat "3". Without a match,
            // street and house are empty.
            string streetPattern = @"^(?<street>.+?)\s+(?<house>\d+[a-zA-Z]?)(?:\/(?<flat>\d+))?$";
            Match match = Regex.Match(address2, streetPattern);

            string street = match.Groups["street"].Value.Trim();
            string house = match.Groups["house"].Value;
            string flat = match.Groups["flat"].Success ? match.Groups["flat"].Value : null;

			return new AddressDetails(
				City: place,
				PostalCode: region,
				Street: street,
				HouseNumber: house,
				FlatNumber: flat
			);
		}

        /// <summary>
        /// SQL LIKE-style match used for item grouping rules. The whole input must match the
        /// pattern, case-insensitively. With pattern "abc%", "ABCdef" matches but "xabc" does not.
        /// A null input or pattern never matches.
        /// </summary>
        public static bool IsMatch(string input, string pattern)
        {
            if (input == null || pattern == null)
                return false;

            // Escape dla znaków specjalnych Regulara
            StringBuilder regexPattern = new StringBuilder();
            regexPattern.Append("^"); // dopasowanie od początku

            // Every character other than '%' and '?' is escaped, so '.', '*' and similar
            // characters are matched literally.
            foreach (char c in pattern)
            {
                switch (c)
                {
                    case '%':
                        regexPattern.Append(".*"); // dowolna liczba znaków
                        break;
                    case '?':
                        regexPattern.Append("."); // dokładnie jeden znak
                        break;
                    default:
                        regexPattern.Append(Regex.Escape(c.ToString()));
                        break;
                }
            }

            regexPattern.Append("$"); // dopasowanie do końca

            // Singleline lets '%' also span line breaks inside the input.
            return Regex.IsMatch(input, regexPattern.ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        /// <summary>
        /// Tells whether a value starts with a two-letter country prefix followed by a digit, e.g.
        /// "DE123" but not "123" or "D1"; used to split NrID into a country and a number.
        /// </summary>
        private static bool IsEuTaxid(string value)
        {
            if (string.IsNullOrEmpty(value) || value.Length < 3)
            {
                return false;
            }

   
            // char.IsLetter accepts any Unicode letter, not only A–Z.
            return char.IsLetter(value[0]) && char.IsLetter(value[1]) && char.IsDigit(value[2]);
        }


    }
}
