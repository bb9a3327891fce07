/*
 * Loads a comma-separated cash report file in the IBM 852 code page into one cash report document
 * named after the file. The first record must have 8 fields and gives the document date; every
 * record becomes one item through CreateDocumentItem. A faulty first record aborts the load, while
 * errors in later records go into the caller's list and reading continues.
 */
using CsvHelper;
using System.Globalization;

namespace ExternalAccountancy.Dao;

public class DaoRayoCashReportSource
{
  public static DaoExternalCashReportDocument LoadFromFile(string fileName, ref List<string> errors)
  {
    DaoExternalCashReportDocument result = new DaoExternalCashReportDocument();
    result.DocumentNumber = Path.GetFileNameWithoutExtension(fileName);
    result.DocumentCode = "RKRAYO";
    result.Items = [];

    using var reader = new StreamReader(fileName, System.Text.Encoding.GetEncoding("ibm852"));
    bool toBreak = false;
    // Counts records read with blank lines skipped, not raw lines of the file.
    int line = 0;

    var csvReader = new CsvReader(reader);
    csvReader.Configuration.HasHeaderRecord = false;
    csvReader.Configuration.Delimiter = ",";
    string record = "";
    csvReader.Configuration.IgnoreBlankLines = true;
    while (csvReader.Read())
    {
      line++;

      try
      {
        var rec = csvReader.Context.Record;
        record = csvReader.Context.RawRecord;

        // Only a wrong field count on the first record sets toBreak, so the catch below rethrows
        // instead of collecting.
        if (line == 1 && !(rec.Length == 8))
        {
          toBreak = true;
          throw new Exception("Oczekiwano pliku z 8 kolumnami");
        }

        if (line == 1)
        {
          string format = "yyyy.MM.dd";
          result.DocumentDate = DateTime.ParseExact(rec[0], format, CultureInfo.InvariantCulture);
        }

        result.Items.Add(CreateDocumentItem(rec));
      }
      catch (Exception ex)
      {
        if (toBreak)
        {
          throw ex;
        }

        // Each message carries the record number and raw text, e.g. "Wiersz: 3, ..." followed by
        // that record.
        errors.Add($"Wiersz: {line}, {ex.Message}\r\n{record}");
      }
    }
    return result;
  }

  public static DaoExternalCashReportItem CreateDocumentItem(string[] record)
  {
    string format = "yyyy.MM.dd";
    DaoExternalCashReportItem result = new DaoExternalCashReportItem();
    result.Date = DateTime.ParseExact(record[0], format, CultureInfo.InvariantCulture);
    result.CashDocumentNumber = record[1];
    // "P" maps to "KP", "W" to "KW", and any other marker is kept as is.
    if (record[2] == "P") result.CashDocumentType = "KP";
    else if (record[2] == "W") result.CashDocumentType = "KW";
    else result.CashDocumentType = record[2];
    result.PaidDocumentNumber = record[3];
    result.Amount = Convert.ToDecimal(record[4].Replace(".", ","));
    result.CustomerCode = record[5];
    // Dashes and spaces are removed, so "123-456 78" becomes "12345678".
    result.CustomerIdentifierNumber = record[6].Replace("-", "").Replace(" ", "").Trim();
    result.CustomerType = "N";

    // An empty code or "0" gives type "W"; any other code takes the type from the eighth column.
    if (string.IsNullOrEmpty(result.CustomerCode) || result.CustomerCode == "0") result.CustomerType = "W";
    else
    {

      result.CustomerType = record[7];
    }

    return result;
  }


}
