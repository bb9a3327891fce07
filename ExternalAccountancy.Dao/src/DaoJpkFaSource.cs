/*
 * Reads an XML invoice file and turns each invoice element found directly under the root into a
 * sale document object. LoadFromFile loads the whole file, works out the root's namespace prefix
 * and hands each matching child to CreateSaleDocument. CreateSaleDocument fills the header,
 * customer and tax fields from that invoice's child elements. Amounts are parsed in en-US number
 * format and totalled per VAT rate into TaxValues and the document totals. Nothing catches
 * exceptions, so a parse failure in any invoice propagates out of LoadFromFile and no partial list
 * is returned.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace ExternalAccountancy.Dao
{
	public class DaoJpkFaSource : DaoSourceBase
	{
		/// <summary>
		/// Returns one document per invoice element, in file order, or an empty list if the root
		/// has no such children; paymentTerm is passed unchanged to every invoice.
		/// </summary>
		public static List<DaoExternalDocument> LoadFromFile(string fileName, int paymentTerm)
		{
			List<DaoExternalDocument> result = new List<DaoExternalDocument>();

			// Plik w tej wersji ma nazwy tagów rozpoczynające się od przedrostka namespace,
			//	dodatkowa zmienna to przedrostek tagów nadrzędnych.
			XmlDocument xDoc = new XmlDocument();
			xDoc.Load(fileName);
			string jpkPrefix = xDoc.DocumentElement.Prefix;
			// Example: a root named "tns:JPK" gives "tns:", so the match below looks for
			// "tns:Faktura"; an unprefixed root gives an empty prefix and the match is plain
			// "Faktura".
			if (!String.IsNullOrEmpty(jpkPrefix)) jpkPrefix += ":";

			// Only direct children of the root are examined, so invoice elements nested deeper are
			// not picked up.
			foreach (XmlNode node in xDoc.DocumentElement.ChildNodes)
			{
				// Both sides are lowercased, so the match ignores letter case in the tag name.
				if (node.Name.ToLower() == (jpkPrefix + "Faktura").ToLower())
				{
					DaoExternalDocument document = CreateSaleDocument(node, xDoc, paymentTerm);
					result.Add(document);
				}
			}
			return result;
		}

		/// <summary>
		/// Builds one document from an invoice node, starting from fixed defaults that stay in
		/// place whenever the matching element is absent.
		/// </summary>
		public static DaoExternalDocument CreateSaleDocument(XmlNode node, XmlDocument xDoc, int paymentTerm)
		{
			DaoExternalDocument document = new DaoExternalDocument();
			document.Positions = new List<DaoExternalTaxValues>();
			document.TaxValues = new List<DaoExternalTaxValues>();
			document.GroupedPositions = new List<DaoExternalTaxValues>();
			document.DocumetnType = 0;
			document.DocumentCode = "SPRZEDAŻ";
			document.DocumentName = "Faktura sprzedaży";
			document.CustomerType = "O";
			document.CustomerCountry = "Polska";
			document.CurrencyCode = "PLN";
			document.CurrencyRate = 1;
			document.CurrencyMultiple = 1;
			document.CurrencyId = 0;
			XmlNode node2;
			// The local-name() lookups match a child whatever namespace prefix the file uses.
			node2 = node.SelectSingleNode("*[local-name()='RodzajFaktury']");
			if (node2 != null) document.DocumentCode = node2.InnerXml;
			node2 = node.SelectSingleNode("*[local-name()='P_1']");
			// Convert.ToDateTime parses with the current culture. If P_1 is absent, DocumentDate
			// keeps whatever value the new object had, and that value then also feeds
			// BusinessTransactionDate and PaymentDate.
			if (node2 != null) document.DocumentDate = Convert.ToDateTime(node2.InnerXml);
			node2 = node.SelectSingleNode("*[local-name()='P_2A']");
			if (node2 != null) document.DocumentNumber = node2.InnerXml; // Generalnie bierzemy aktualny numer księgi i jest on generowany przez system zewnętrzny
			node2 = node.SelectSingleNode("*[local-name()='P_6']");
			// This must come after the P_1 read, because the fallback copies DocumentDate.
			if (node2 != null) document.BusinessTransactionDate = Convert.ToDateTime(node2.InnerXml); else document.BusinessTransactionDate = document.DocumentDate;
			// Example: a paymentTerm of 14 gives a due date 14 days after DocumentDate, while zero
			// or a negative term gives the document date itself.
			if (paymentTerm > 0)
			{
				document.PaymentDate = document.DocumentDate.AddDays(paymentTerm);
			}
			else
			{
				document.PaymentDate = document.DocumentDate;
			}
			node2 = node.SelectSingleNode("*[local-name()='P_5B']");
			if (node2 != null) document.CustomerTaxid = node2.InnerXml;
			// A customer with a tax id stays type "O", and a missing or empty tax id switches the
			// type to "K".
			if (String.IsNullOrEmpty(document.CustomerTaxid)) document.CustomerType = "K";
			node2 = node.SelectSingleNode("*[local-name()='P_3A']");
			if (node2 != null)
			{
				document.CustomerFullName = node2.InnerXml; // Pole z plików xml nie jest rozbijane na pola Nazwa i Nazwisko
				document.CustomerShortName = document.CustomerFullName;
			}
			node2 = node.SelectSingleNode("*[local-name()='P_3B']");
			// The whole address text is handed to ParseAddress as a single string.
			if (node2 != null) ParseAddress(document, node2.InnerXml);

			// Suma netto i VAT dla stawki 23
			decimal netto = 0;
			decimal vat = 0;
			node2 = node.SelectSingleNode("*[local-name()='P_13_1']");
			// With en-US parsing, a dot is the decimal separator regardless of the machine
			// culture, e.g. "1234.56". Text that does not parse throws and aborts the whole
			// import.
			if (node2 != null) netto = Convert.ToDecimal(node2.InnerXml, new System.Globalization.CultureInfo("en-US"));
			node2 = node.SelectSingleNode("*[local-name()='P_14_1']");
			if (node2 != null) vat = Convert.ToDecimal(node2.InnerXml, new System.Globalization.CultureInfo("en-US"));
			// A rate entry is created only when both net and VAT are non-zero, so net without VAT
			// in this pair is dropped without error. Example: netto 100.00 and vat 23.00 give
			// brutto 123.00, and all three amounts are added to the document totals. Currency
			// amounts mirror the PLN ones because the currency is fixed to PLN at rate 1.
			if (netto != 0 && vat != 0)
			{
				DaoExternalTaxValues pos = new DaoExternalTaxValues();
				pos.TaxId = 12;
				pos.TaxRate = 23;
				pos.AmountNettoPln = netto;
				pos.AmountVatPln = vat;
				pos.AmountBruttoPln = netto + vat;
				pos.AmountVatCurrency = pos.AmountVatPln;
				pos.AmountNettoCurrency = pos.AmountNettoPln;
				pos.AmountBruttoCurrency = pos.AmountBruttoPln;
				document.AmountVatPln = document.AmountVatPln + pos.AmountVatPln;
				document.AmountNettoPln = document.AmountNettoPln + pos.AmountNettoPln;
				document.AmountBruttoPln = document.AmountBruttoPln + pos.AmountBruttoPln;

				document.TaxValues.Add(pos);
			}

			// Suma netto i VAT dla stawki 8
			netto = 0; vat = 0;
			node2 = node.SelectSingleNode("*[local-name()='P_13_2']");
			if (node2 != null) netto = Convert.ToDecimal(node2.InnerXml, new System.Globalization.CultureInfo("en-US"));
			node2 = node.SelectSingleNode("*[local-name()='P_14_2']");
			if (node2 != null) vat = Convert.ToDecimal(node2.InnerXml, new System.Globalization.CultureInfo("en-US"));
			// This block follows the same pattern as the 23 block, with its own TaxId and rate.
			if (netto != 0 && vat != 0)
			{
				DaoExternalTaxValues pos = new DaoExternalTaxValues();
				pos.TaxId = 13;
				pos.TaxRate = 8;
				pos.AmountNettoPln = netto;
				pos.AmountVatPln = vat;
				pos.AmountBruttoPln = netto + vat;
				pos.AmountVatCurrency = pos.AmountVatPln;
				pos.AmountNettoCurrency = pos.AmountNettoPln;
				pos.AmountBruttoCurrency = pos.AmountBruttoPln;
				document.AmountVatPln = document.AmountVatPln + pos.AmountVatPln;
				document.AmountNettoPln = document.AmountNettoPln + pos.AmountNettoPln;
				document.AmountBruttoPln = document.AmountBruttoPln + pos.AmountBruttoPln;

				document.TaxValues.Add(pos);
			}

			// Suma netto i VAT dla stawki 5
			netto = 0; vat = 0;
			node2 = node.SelectSingleNode("*[local-name()='P_13_3']");
			if (node2 != null) netto = Convert.ToDecimal(node2.InnerXml, new System.Globalization.CultureInfo("en-US"));
			node2 = node.SelectSingleNode("*[local-name()='P_14_3']");
			if (node2 != null) vat = Convert.ToDecimal(node2.InnerXml, new System.Globalization.CultureInfo("en-US"));
			// This block follows the same pattern as the 23 block, with its own TaxId and rate.
			if (netto != 0 && vat != 0)
			{
				DaoExternalTaxValues pos = new DaoExternalTaxValues();
				pos.TaxId = 15;
				pos.TaxRate = 5;
				pos.AmountNettoPln = netto;
				pos.AmountVatPln = vat;
				pos.AmountBruttoPln = netto + vat;
				pos.AmountVatCurrency = pos.AmountVatPln;
				pos.AmountNettoCurrency = pos.AmountNettoPln;
				pos.AmountBruttoCurrency = pos.AmountBruttoPln;
				document.AmountVatPln = document.AmountVatPln + pos.AmountVatPln;
				document.AmountNettoPln = document.AmountNettoPln + pos.AmountNettoPln;
				document.AmountBruttoPln = document.AmountBruttoPln + pos.AmountBruttoPln;

				document.TaxValues.Add(pos);
			}

			// Suma netto i VAT dla stawki 4
			netto = 0; vat = 0;
			node2 = node.SelectSingleNode("*[local-name()='P_13_4']");
			if (node2 != null) netto = Convert.ToDecimal(node2.InnerXml, new System.Globalization.CultureInfo("en-US"));
			node2 = node.SelectSingleNode("*[local-name()='P_14_4']");
			if (node2 != null) vat = Convert.ToDecimal(node2.InnerXml, new System.Globalization.CultureInfo("en-US"));
			// This block follows the same pattern as the 23 block, with its own TaxId and rate.
			if (netto != 0 && vat != 0)
			{
				DaoExternalTaxValues pos = new DaoExternalTaxValues();
				pos.TaxId = 16;
				pos.TaxRate = 4;
				pos.AmountNettoPln = netto;
				pos.AmountVatPln = vat;
				pos.AmountBruttoPln = netto + vat;
				pos.AmountVatCurrency = pos.AmountVatPln;
				pos.AmountNettoCurrency = pos.AmountNettoPln;
				pos.AmountBruttoCurrency = pos.AmountBruttoPln;
				document.AmountVatPln = document.AmountVatPln + pos.AmountVatPln;
				document.AmountNettoPln = document.AmountNettoPln + pos.AmountNettoPln;
				document.AmountBruttoPln = document.AmountBruttoPln + pos.AmountBruttoPln;

				document.TaxValues.Add(pos);
			}

			// Suma netto i VAT dla stawki 0 KR
			netto = 0; vat = 0;
			node2 = node.SelectSingleNode("*[local-name()='P_13_5']");
			if (node2 != null) netto = Convert.ToDecimal(node2.InnerXml, new System.Globalization.CultureInfo("en-US"));
			node2 = node.SelectSingleNode("*[local-name()='P_14_5']");
			if (node2 != null) vat = Convert.ToDecimal(node2.InnerXml, new System.Globalization.CultureInfo("en-US"));
			// This rate has no mapping, so any non-zero net or VAT amount here aborts the import
			// with an exception.
			if (netto != 0 || vat != 0)
			{
				throw new Exception("Nieobsługiwane pole JPK/P_13_5");
			}

			// Suma netto i VAT dla stawki 0 WDT
			netto = 0; vat = 0;
			node2 = node.SelectSingleNode("*[local-name()='P_13_6']");
			if (node2 != null) netto = Convert.ToDecimal(node2.InnerXml, new System.Globalization.CultureInfo("en-US"));
			// Only net is read for this zero-rate section, and vat stays 0 from the reset above,
			// so brutto equals netto. Example: a netto of 500.00 adds 500.00 to the net and gross
			// totals and nothing to VAT.
			if (netto != 0)
			{
				DaoExternalTaxValues pos = new DaoExternalTaxValues();
				pos.TaxId = 8;
				pos.TaxRate = 0;
				pos.AmountNettoPln = netto;
				pos.AmountVatPln = vat;
				pos.AmountBruttoPln = netto + vat;
				pos.AmountVatCurrency = pos.AmountVatPln;
				pos.AmountNettoCurrency = pos.AmountNettoPln;
				pos.AmountBruttoCurrency = pos.AmountBruttoPln;
				document.AmountVatPln = document.AmountVatPln + pos.AmountVatPln;
				document.AmountNettoPln = document.AmountNettoPln + pos.AmountNettoPln;
				document.AmountBruttoPln = document.AmountBruttoPln + pos.AmountBruttoPln;

				document.TaxValues.Add(pos);
			}

			// Suma netto i VAT dla stawki 0 Eksport
			netto = 0; vat = 0;
			node2 = node.SelectSingleNode("*[local-name()='P_13_7']");
			if (node2 != null) netto = Convert.ToDecimal(node2.InnerXml, new System.Globalization.CultureInfo("en-US"));
			// This block is handled exactly like the previous section, under a different TaxId.
			if (netto != 0)
			{
				DaoExternalTaxValues pos = new DaoExternalTaxValues();
				pos.TaxId = 6;
				pos.TaxRate = 0;
				pos.AmountNettoPln = netto;
				pos.AmountVatPln = vat;
				pos.AmountBruttoPln = netto + vat;
				pos.AmountVatCurrency = pos.AmountVatPln;
				pos.AmountNettoCurrency = pos.AmountNettoPln;
				pos.AmountBruttoCurrency = pos.AmountBruttoPln;
				document.AmountVatPln = document.AmountVatPln + pos.AmountVatPln;
				document.AmountNettoPln = document.AmountNettoPln + pos.AmountNettoPln;
				document.AmountBruttoPln = document.AmountBruttoPln + pos.AmountBruttoPln;

				document.TaxValues.Add(pos);
			}

			// Positions and GroupedPositions are returned empty, because only TaxValues and the
			// totals are filled here.
			return document;
		}
	}
}
