/*
 * Reads a comma-separated export in the IBM852 code page, where each line of exactly 103 fields
 * becomes one DaoExternalDocument. LoadFromFile runs the read loop and hands each record to
 * CreateDocument. CreateDocument fills header fields from fixed column positions and resolves the
 * VAT procedure and GTU flag strings against tables held on DaoExternalDocument. It then calls
 * CreateTaxValues to turn the tax groups into Positions and document totals. PrepareTaxValues and
 * PrepareGroupedPositions summarise Positions, so they must run after CreateTaxValues. A bad first
 * line aborts the whole load, while later bad lines are reported and skipped.
 */
using ExternalAccountancy.Dao;
using ExternalAccountancy.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace ExternalAccountancy.Dao
{
    public class DaoRayoSource
    {

        /// <summary>
        /// Maps the key "parsed rate|raw rate text" built in CreateTaxValues to a TaxId. Both the
        /// two-decimal and whole-number spellings are listed because decimal.ToString keeps the
        /// scale of the parsed text. Under a comma-decimal culture, raw "8.00" gives the key
        /// "8,00|8.00" and raw "8" gives "8|8", and both resolve to 13.
        /// </summary>
        protected static readonly Dictionary<string, int> RaksTaxRateMap = new()
        {
            { "23,00|23.00", 12 },
            { "23|23", 12 },
            { "8,00|8.00", 13 },
            { "8|8", 13 },
            { "7,00|7.00", 14 },
            { "7|7", 14 },
            { "5,00|5.00", 15 },
            { "5|5", 15 },
            { "4,00|4.00", 16 },
            { "4|4", 16 },
            { "0,00|0.00", 7 },
            { "0|0", 7 },
            { "0,00|", 7 },
            { "0|", 7 },
        };


        /// <summary>
        /// Wczytuje dokumenty z pliku rayo
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="errors">IN/OUT</param>
        /// <returns></returns>
        public static List<DaoExternalDocument> LoadFromFile(string fileName, ref List<string> errors)
        {
            // Holds only the documents that produced at least one tax position. Rejected lines are
            // reported through errors instead.
            List<DaoExternalDocument> result = new List<DaoExternalDocument>();

            // Called before any record is parsed, because CreateDocument reads VatDocTypeMap, the
            // two procedure tables and GtuDictionary from DaoExternalDocument.
            DaoExternalDocument.LoadDictionaries();

            using (StreamReader reader = new StreamReader(fileName, Encoding.GetEncoding("IBM852")))
            {
                // Becomes true only when the first row has the wrong field count. The catch block
                // then rethrows, so a file in the wrong layout fails as a whole instead of
                // producing one error per line.
                bool firstRecord = false;
                int rows = 0;
                CsvHelper.CsvReader csv = new CsvHelper.CsvReader(reader);
                csv.Configuration.HasHeaderRecord = false;
                csv.Configuration.Delimiter = ",";
                // Declared outside the try block so the catch block can quote the raw text of the
                // line that failed.
                string raw = "";
                csv.Configuration.IgnoreBlankLines = true;
                while (csv.Read())
                {

                    // Counts records actually read, with blank lines skipped. This is the row
                    // number shown in error messages.
                    rows++;

                    try
                    {
                        string[] record = csv.Context.Record;
                        raw = csv.Context.RawRecord;
                        // The first row gets its own check so that a wrong layout is told apart
                        // from a single damaged line further down.
                        if ((rows == 1) && (record.Length != 103))
                        {
                            firstRecord = true;
                            throw new Exception("Oczekiwano pliku z 132 kolumnami");
                        }
                        if (record.Length != 103)
                            throw new Exception("Nieprawidłowa ilość kolumn");
                        DaoExternalDocument doc = CreateDocument(record);
                        // A record whose tax groups are all empty or zero yields no positions. It
                        // is dropped without any error.
                        if (doc.Positions.Count > 0)
                            result.Add(doc);
                    }

                    catch (Exception e)
                    {
                        if (firstRecord)
                        {
                            throw e;
                        }
                        // The caller must pass a non-null list. Each entry holds the row number,
                        // the exception message and, on a new line, the raw record.
                        errors.Add(string.Format("Wiersz: {0}, {1}\r\n{2}", rows, e.Message, raw));
                    }
                }

            }
            return result;
        }

        /// <summary>
        /// Builds one document from a 103-field record. The last three fields are, from the end,
        /// the tax document type symbol, the procedure flags and the GTU flags. Date parsing,
        /// unknown symbols and missing dictionary rows all throw, which LoadFromFile turns into a
        /// per-row error.
        /// </summary>
        public static DaoExternalDocument CreateDocument(string[] record)
        {
            string FORMAT_DATE = "yy/MM/dd";
            DaoExternalDocument external = new DaoExternalDocument();
            external.Positions = new List<DaoExternalTaxValues>();
            external.TaxValues = new List<DaoExternalTaxValues>();
            external.TaxProcedures = new List<DaoExternalTaxProcedure>();
            external.Gtu = new List<DaoExterlnalGtu>();

            // Field 9 decides the direction: "0" gives customer type "O", the name and code
            // "SPRZEDAŻ" and DocumetnType 0. Any other value, including an empty one, gives "D",
            // "ZAKUPY" and 1.
            external.CustomerType = record[9] == "0" ? "O" : "D";

            // Currency is always PLN at rate 1, so CreateTaxValues takes its currency amounts as
            // PLN amounts.
            external.CurrencyCode = "PLN";
            external.CurrencyRate = 1;
            external.CurrencyMultiple = 1;

            external.DocumentName = record[9] == "0" ? "SPRZEDAŻ" : "ZAKUPY";
            external.DocumentCode = record[9] == "0" ? "SPRZEDAŻ" : "ZAKUPY";
            external.DocumetnType = record[9] == "0" ? 0 : 1;

            // ParseExact with the invariant culture requires exactly two-digit year, month and day
            // separated by '/'. Field 38 below uses '.' instead, and any other shape throws.
            external.DocumentDate= DateTime.ParseExact(record[3], FORMAT_DATE, System.Globalization.CultureInfo.InvariantCulture);

            external.BusinessTransactionDate = DateTime.ParseExact(record[2], FORMAT_DATE, System.Globalization.CultureInfo.InvariantCulture);
            external.PaymentDate = DateTime.ParseExact(record[38], "yy.MM.dd", System.Globalization.CultureInfo.InvariantCulture); 


            external.DocumentNumber = record[5];

            external.CustomerShortName = record[13];
            external.CustomerFullName = record[13];
            // Field 14 is appended directly to field 13 with no separator. The short name keeps
            // only field 13.
            if(!string.IsNullOrEmpty(record[14]))
            external.CustomerFullName += record[14];
            external.CustomerBarcode = record[12];
            external.CustomerTaxidCountry = "PL";
            external.CustomerTaxid = record[18];
            external.CustomerCountryCode = "PL";

            external.CustomerStreet = record[15];
            external.CustomerBuildingNo = "";
            external.CustomerApartmentNo = "";
            external.CustomerPlace = record[17];
            external.CustomerZipcode = record[16];
            external.PaymentName = record[37];

            // An empty last field leaves TaxDocType unset. A non-empty symbol must be present in
            // VatDocTypeMap, or the whole record is rejected.
            if (!string.IsNullOrEmpty(record[record.Length - 1]))
            {
                if (DaoExternalDocument.VatDocTypeMap.ContainsKey(record[record.Length - 1]))
                    external.TaxDocType = DaoExternalDocument.VatDocTypeMap[record[record.Length - 1]];
                else
                    throw new Exception("Brak definicji typu dowodu o symbolu: " + record[record.Length - 1]);
            }

            // Each character position is a flag, and only '1' counts. For example, "0101" adds
            // table rows 1 and 3 with Position values 2 and 4. Sales documents use
            // TaxProceduresDicionary_N and purchases use TaxProceduresDicionary_O.
            string flagi = record[record.Length - 2];
            if (!string.IsNullOrEmpty(flagi))
            {
                for (int i = 0; i < flagi.Length; i++)
                {
                    if (flagi[i] == '1')
                    {
                        System.Data.DataTable tableProc = null;
                        if (external.DocumetnType == 0)
                            tableProc = DaoExternalDocument.TaxProceduresDicionary_N;
                        else
                            tableProc = DaoExternalDocument.TaxProceduresDicionary_O;

                        // A set flag beyond the last table row rejects the record. The message
                        // gives the one-based flag index.
                        if (tableProc.Rows.Count - 1 < i)
                            throw new Exception("Brak definicji Procedury VAT o indeksie: "+(i+1).ToString());

                        System.Data.DataRow row = tableProc.Rows[i];


                        DaoExternalTaxProcedure proc = new DaoExternalTaxProcedure();
                        proc.Id = Convert.ToInt32(row["ID"]);
                        proc.Code = Convert.ToString(row["OZNACZENIE"]);
                        proc.ShortDecription = Convert.ToString(row["OPIS_SKROT"]);
                        proc.Position = i + 1;
                        external.TaxProcedures.Add(proc);
                    }
                }
            }

            // Uses the same flag scheme as above, but always reads GtuDictionary whatever the
            // document type.
            string flagiGtu = record[record.Length - 3];
            if (!string.IsNullOrEmpty(flagiGtu))
            {
                for (int i = 0; i < flagiGtu.Length; i++)
                {
                    if (flagiGtu[i] == '1')
                    {
                        System.Data.DataTable tableProc = DaoExternalDocument.GtuDictionary;
                        if (tableProc.Rows.Count - 1 < i)
                            throw new Exception("Brak definicji GTU o indeksie: " + (i+1).ToString());

                        System.Data.DataRow row = tableProc.Rows[i];
                        DaoExterlnalGtu proc = new DaoExterlnalGtu();
                        proc.Id = Convert.ToInt32(row["ID"]);
                        proc.Code = Convert.ToString(row["OZNACZENIE"]);
                        proc.ShortDecription = Convert.ToString(row["OPIS_SKROT"]);
                        proc.Position = i + 1;
                        external.Gtu.Add(proc);
                    }

                }
            }


            //sumy
            CreateTaxValues(record, ref external);

            // Both summaries are built from the Positions that CreateTaxValues has just filled.
            // This call replaces the empty TaxValues list created at the start.
            external.TaxValues = PrepareTaxValues(external);
            external.GroupedPositions = PrepareGroupedPositions(external);

            return external;
        }

        /// <summary>
        /// Walks groups of four fields starting at index 61 and stopping before the last three
        /// fields. Only the first three fields of a group are read: rate text, net and VAT. With
        /// 103 fields the groups start at 61, 65, …, 97, which gives ten groups. A group is skipped
        /// when its rate is empty or its net text is exactly "0.00".
        /// </summary>
        static protected void CreateTaxValues(string[] record, ref DaoExternalDocument doc)
        {
            int index = 61;
            while (index < (record.Length-3))
            {
                if (string.IsNullOrEmpty(record[index]))
                {
                    index += 4;
                    continue;
                }
                if (record[index + 1] == "0.00")
                {
                    index += 4;
                    continue;
                }

                DaoExternalTaxValues position = new DaoExternalTaxValues();

                // The '.' is swapped for ',' because Convert.ToDecimal parses with the current
                // culture. Parsing therefore expects a comma decimal separator: "23.00" becomes
                // "23,00" and then 23.00m.
                position.TaxRate = Convert.ToDecimal(record[index].Replace(".", ","));
                position.TaxRateName = record[index];

                position.AmountNettoCurrency = Convert.ToDecimal(record[index + 1].Replace(".", ","));
                position.AmountVatCurrency = Convert.ToDecimal(record[index + 2].Replace(".", ","));

                // For example, raw "23.00" gives the key "23,00|23.00" under a comma-decimal
                // culture, which maps to 12. A rate spelled any other way rejects the record.
                string key = string.Format("{0}|{1}", position.TaxRate.ToString(),position.TaxRateName);
                if(RaksTaxRateMap.ContainsKey(key))
                    position.TaxId = RaksTaxRateMap[key];
                else
                    throw new Exception("Brak definicji stawki VAT dla: "+key);

                // Gross is net plus VAT, for example 100.00 + 23.00 = 123.00.
                position.AmountBruttoCurrency = position.AmountNettoCurrency + position.AmountVatCurrency;


                // With CurrencyId 0 the PLN amounts copy the currency amounts. Otherwise net and
                // VAT are converted and rounded separately, and gross PLN is summed from the
                // rounded parts so that net plus VAT equals gross exactly. For example, net 10.01
                // at rate 4.5 gives 45.045, which Math.Round's default to-even rounding makes
                // 45.04.
                if (doc.CurrencyId == 0)
                {
                    position.AmountNettoPln = position.AmountNettoCurrency;
                    position.AmountVatPln = position.AmountVatCurrency;
                    position.AmountBruttoPln = position.AmountBruttoCurrency;
                }
                else
                {
                    position.AmountNettoPln = Math.Round(position.AmountNettoCurrency * doc.CurrencyRate * doc.CurrencyMultiple, 2);
                    position.AmountVatPln = Math.Round(position.AmountVatCurrency * doc.CurrencyRate * doc.CurrencyMultiple, 2);
                    position.AmountBruttoPln = position.AmountNettoPln + position.AmountVatPln;
                }


                doc.Positions.Add(position);


                // The document totals accumulate across all kept groups, starting from the values
                // the new document already holds.
                doc.AmountBruttoCurrency += position.AmountBruttoCurrency;
                doc.AmountBruttoPln += position.AmountBruttoPln;

                doc.AmountNettoCurrency += position.AmountNettoCurrency;
                doc.AmountNettoPln += position.AmountNettoPln;

                doc.AmountVatCurrency += position.AmountVatCurrency;
                doc.AmountVatPln += position.AmountVatPln;

                
                index += 4;
            }


        }


        /// <summary>
        /// Sumowanie wartosci po stawce VAT
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        protected static List<DaoExternalTaxValues> PrepareTaxValues(DaoExternalDocument document)
        {
            // Merges Positions by TaxId. The first position for an id is stored via Clone, and
            // later positions with that id are added into the stored object. For example, two
            // positions at 23% with net/VAT of 100/23 and 50/11.50 become one entry of 150/34.50.
            // A null Positions list yields an empty list.
            List<DaoExternalTaxValues> taxValues = new List<DaoExternalTaxValues>();
            if (document.Positions != null)
            {
                Dictionary<int, DaoExternalTaxValues> dictionary = new Dictionary<int, DaoExternalTaxValues>();
                foreach (var posiiton in document.Positions)
                {
                    if (!dictionary.ContainsKey(posiiton.TaxId))
                    {
                        dictionary.Add(posiiton.TaxId, posiiton.Clone());
                    }
                    else
                    {
                        dictionary[posiiton.TaxId].AmountBruttoCurrency += posiiton.AmountBruttoCurrency;
                        dictionary[posiiton.TaxId].AmountBruttoPln += posiiton.AmountBruttoPln;
                        dictionary[posiiton.TaxId].AmountNettoCurrency += posiiton.AmountNettoCurrency;
                        dictionary[posiiton.TaxId].AmountNettoPln += posiiton.AmountNettoPln;
                        dictionary[posiiton.TaxId].AmountVatCurrency += posiiton.AmountVatCurrency;
                        dictionary[posiiton.TaxId].AmountVatPln += posiiton.AmountVatPln;
                    }
                }

                taxValues = dictionary.Values.ToList();
            }
            return taxValues;
        }



        /// <summary>
        /// Merges Positions by their Group text in the same way as PrepareTaxValues. Positions with
        /// a null or empty Group are left out entirely.
        /// </summary>
        protected static List<DaoExternalTaxValues> PrepareGroupedPositions(DaoExternalDocument document)
        {
            List<DaoExternalTaxValues> taxValues = new List<DaoExternalTaxValues>();
            if (document.Positions != null)
            {
                Dictionary<string, DaoExternalTaxValues> dictionary = new Dictionary<string, DaoExternalTaxValues>();
                foreach (var posiiton in document.Positions)
                {
                    if (!string.IsNullOrEmpty(posiiton.Group))
                    {
                        if (!dictionary.ContainsKey(posiiton.Group))
                        {
                            dictionary.Add(posiiton.Group, posiiton.Clone());
                        }
                        else
                        {
                            dictionary[posiiton.Group].AmountBruttoCurrency += posiiton.AmountBruttoCurrency;
                            dictionary[posiiton.Group].AmountBruttoPln += posiiton.AmountBruttoPln;
                            dictionary[posiiton.Group].AmountNettoCurrency += posiiton.AmountNettoCurrency;
                            dictionary[posiiton.Group].AmountNettoPln += posiiton.AmountNettoPln;
                            dictionary[posiiton.Group].AmountVatCurrency += posiiton.AmountVatCurrency;
                            dictionary[posiiton.Group].AmountVatPln += posiiton.AmountVatPln;
                        }
                    }
                }

                taxValues = dictionary.Values.ToList();
            }

            return taxValues;
        }

    }
}
