/*
 * Holds one accounting document taken from an external source (header, customer data, currency and
 * PLN amounts, per-rate tax values, positions, VAT procedures and GTU codes) and registers it in
 * the company's Firebird accounting database. Register opens a company connection and a single
 * write transaction. In that transaction it checks for an earlier registration, resolves or
 * creates the customer and its ledger sub-accounts, and derives the booking and operation dates
 * from the pattern. It then inserts the accounting document and writes either decrees
 * (StoreDecrees) or tax-book entries (StoreBookEntry), followed by VAT register entries
 * (StoreTaxRegister). Pattern options, book entries and registers are filtered by "NAME$value"
 * markers, which getDataFieldValueForMarker compares against the document's own values. The static
 * dictionary tables are shared by every instance and are filled by LoadDictionaries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using FirebirdSql.Data.FirebirdClient;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using static ExternalAccountancy.Dao.DaoCorrectionDocument;

namespace ExternalAccountancy.Dao
{
	/// <summary>
	/// Document model plus registration logic. Instances are filled by an importer, then Register
	/// is called once per document with the pattern set keyed by document code.
	/// </summary>
	public class DaoExternalDocument : DaoExternalBaseDocument
	{
		//pola uzywane w patternach
		public const string MARKER_GROUP_POSITIONS = "GRUPA_POZYCJI";
		/// <summary>
		/// Marker names are the part before "$" in pattern marker keys. For payment kind,
		/// PaymentName is upper-cased and spaces become underscores, so "przelew bankowy" is
		/// matched against the key "FORMA_PLATNOSCI$PRZELEW_BANKOWY".
		/// </summary>
		public const string MARKER_PAYMENT_KIND = "FORMA_PLATNOSCI";
		/// <summary>
		/// Compared against CurrencyCode upper-cased. A null currency yields an empty value, so
		/// only a key ending in "$" would match.
		/// </summary>
		public const string MARKER_CURRENCY = "WALUTA";
		/// <summary>
		/// Compared against CustomerType upper-cased. The registration code itself distinguishes
		/// "O", "D" and "K".
		/// </summary>
		public const string MARKER_CUSTOMER_TYPE = "RODZAJ_KLIENTA";
		/// <summary>
		/// Compared against WarehouseNumber. A comma-separated warehouse list matches when any
		/// element equals the marker value exactly.
		/// </summary>
		public const string MARKER_WAREHOUSE_NUMBER = "NUMER_MAGAZYNU";
		/// <summary>
		/// Resolved through GetGroupedTax. In StoreTaxRegister the resolved value also selects
		/// which tax values or positions feed the register.
		/// </summary>
		public const string MARKER_GROUP_TAXREG = "GRUPA_REJESTRU";
		/// <summary>
		/// Not compared like the others. Its value is parsed as a decimal percentage that scales
		/// the amounts, so "PROCENT_KWOTY$50" posts half of each amount.
		/// </summary>
		public const string MARKER_AMOUNT_PERCENT = "PROCENT_KWOTY";
		/// <summary>
		/// Compared against DocumentSubtype upper-cased.
		/// </summary>
		public const string MARKER_DOCUMENT_SUBTYPE = "PODTYP_DOKUMENTU";

		/// <summary>
		/// Kody ISO dla kodów unijnych nip kontrahentów
		/// </summary>
		public static Dictionary<string, string> CountriesByEuCode { get; set; }

		#region declarations
		/// <summary>
		/// Read by StoreTaxRegister: 0 gives register side "S", any other value gives "Z".
		/// </summary>
		private int documetnType;
		private int id;
		private DateTime documentDate;
		private string documentNumber;
		private string documentCode;
		private string documentName;
		private string documentDescription;
		private string paymentName;
		private string documentSubtype;
		private string customerType;
		/// <summary>
		/// Not used by Register, which works with the customer id it resolves itself.
		/// </summary>
		private int customerId;
		private string customerTaxid;
		private string customerBarcode;
		private string customerTaxidCountry;
		private string customerShortName;
		private string customerFullName;
		private string customerStreet;
		private string customerBuildingNo;
		private string customerApartmentNo;
		private string customerZipcode;
		private string customerPlace;
		private string customerCountry;
		private string customerCountryCode;
		/// <summary>
		/// Not read by the registration code.
		/// </summary>
		private bool customerIsVatPayer;
		private int currencyId;
		private decimal currencyMultiple;
		private decimal currencyRate;
		private string currencyCode;
		private int calculationMethod;
		private DateTime businessTransactionDate;
		private int paymentKindId;
		private DateTime paymentDate;
		private decimal amountNettoCurrency;
		private decimal amountVatCurrency;
		private decimal amountBruttoCurrency;
		private decimal amountNettoPln;
		private decimal amountVatPln;
		private decimal amountBruttoPln;
		/// <summary>
		/// Created empty by the constructor, so it is non-null unless a caller assigns null.
		/// </summary>
		private Dictionary<string, decimal> extraAmounts;
		private string delivererInvoiceNumber;
		private DateTime delievereInvoiceDate;
		private DateTime delivererInvoiceReceiptDate;
		private string warehouseNumber;
		private string warning;
		/// <summary>
		/// Per-rate totals. These are the fallback for GetGroupedTax and the default source of VAT
		/// register items.
		/// </summary>
		private List<DaoExternalTaxValues> taxValues;
		/// <summary>
		/// Individual positions. StoreTaxRegister regroups them by tax id only when a
		/// GRUPA_REJESTRU marker resolves to a group.
		/// </summary>
		private List<DaoExternalTaxValues> positions;
		/// <summary>
		/// Pre-grouped positions searched by GetGroupedPosition and iterated in full by "@"
		/// patterns. It must be non-null whenever a pattern uses grouping or "@".
		/// </summary>
		private List<DaoExternalTaxValues> groupedPositions;
		private List<DaoExternalTaxProcedure> taxProcedures;
		private List<DaoExterlnalGtu> gtu;
		/// <summary>
		/// Passed unchanged to InsertVatRegister. The default is -1 until the importer sets it.
		/// </summary>
		private int taxDocType = -1;
		private static DataTable taxProceduresDicionary_N;
		private static DataTable taxProceduresDicionary_O;
		private static DataTable gtuDictionary;
		private static DataTable taxRatesDictionary;
		/// <summary>
		/// -1 means the document did not come from a KSeF import. Any other value makes Register
		/// mark that KSeF header as registered.
		/// </summary>
		private int ksefDocId = -1;
		private string ksefInvocieNumer = null;
		/// <summary>
		/// Needed when a pattern takes a date from KSeF. If it is null, the date resolves to
		/// DateTime.MinValue and the step throws.
		/// </summary>
		private DateTime? ksefInvoiceDate = null;
		private string ksefCorrectedInvoiceNumer = null;
		/// <summary>
		/// Null or empty leaves the designation at -1. Otherwise it must be OFF, BFK or DI,
		/// case-insensitive.
		/// </summary>
		private string documentDesignation = null;

		/// <summary>
		/// Browsable(false) hides the property from property grids. DisplayName attributes give the
		/// Polish column captions.
		/// </summary>
		[Browsable(false)]
		public int DocumetnType { get => documetnType; set => documetnType = value; }
		[Browsable(false)]
		public int Id { get => id; set => id = value; }
		[DisplayName("Data wystawienia")]
		public DateTime DocumentDate { get => documentDate; set => documentDate = value; }
		[DisplayName("Nr dokumentu")]
		public string DocumentNumber { get => documentNumber; set => documentNumber = value; }
		[DisplayName("Kod dokumentu")]
		public string DocumentCode { get => documentCode; set => documentCode = value; }
		public string DocumentName { get => documentName; set => documentName = value; }
		[DisplayName("Opis")]
		public string DocumentDescription { get => documentDescription; set => documentDescription = value; }
		[DisplayName("Sposób zapłaty")]
		public string PaymentName { get => paymentName; set => paymentName = value; }
		[DisplayName("Podtyp")]
		public string DocumentSubtype { get => documentSubtype; set => documentSubtype = value; }
		[Browsable(false)]
		public string CustomerType
		{
			get => customerType;
			set => customerType = value;
		}
		[Browsable(false)]
		public int CustomerId { get => customerId; set => customerId = value; }
		[DisplayName("Nip kontrahenta")]
		public string CustomerTaxid
		{
			get
			{
				// "BRAK" in any case and with surrounding spaces means no tax id and yields null.
				// A value longer than two characters that starts with two letters loses that
				// prefix: "DE123456789" reads as "123456789".
				if (!string.IsNullOrEmpty(customerTaxid) && customerTaxid.Trim().ToUpper() == "BRAK")
				{
					return null;
				}
				else if (!string.IsNullOrEmpty(customerTaxid) &&
					customerTaxid.Length > 2 &&
					char.IsLetter(customerTaxid[0]) &&
					char.IsLetter(customerTaxid[1]))
					return customerTaxid.Substring(2, customerTaxid.Length - 2).ToUpper().Trim();
				else
					return customerTaxid;
			}
			// Normalises on write by removing spaces, dashes and every occurrence of "PL". For
			// example " PL 123-456-78-90 " is stored as "1234567890".
			set
			{
				if (value != null)
					customerTaxid = value.Trim().Replace(" ", "").Replace("-", "").Replace("PL", "");
				else
					customerTaxid = null;
			}
		}
		[DisplayName("Kod kontrahenta")]
		public string CustomerBarcode
		{
			get => customerBarcode;
			// Trimmed so that lookups by barcode are not affected by padding.
			set
			{
				if (value != null)
					customerBarcode = value.Trim();
				else
					customerBarcode = null;
			}
		}
		[DisplayName("Kod nip UE")]
		public string CustomerTaxidCountry
		{
			// An explicitly set country wins. Otherwise the first two letters of a letter-prefixed
			// stored tax id are used, so "de123" gives "DE".
			get
			{
				if (string.IsNullOrEmpty(customerTaxidCountry))
				{
					if (!string.IsNullOrEmpty(customerTaxid)
					&& customerTaxid.Length > 2
					&& char.IsLetter(customerTaxid[0])
					&& char.IsLetter(customerTaxid[1]))
					{
						// Without this check the placeholder "BRAK", which starts with two
						// letters, would report the country "BR".
						if (customerTaxid.Trim().ToUpper() == "BRAK")
						{
							return null;
						}
						else
							return customerTaxid.Substring(0, 2).ToUpper();

					}
					else
						return customerTaxidCountry;

				}
				else
					return customerTaxidCountry;

			}
			set => customerTaxidCountry = value;
		}
		[DisplayName("Nazwa skrócona kontrahenta")]
		public string CustomerShortName { get => customerShortName; set => customerShortName = value; }
		[DisplayName("Nazwa pełna kontrahenta")]
		public string CustomerFullName { get => customerFullName; set => customerFullName = value; }
		[Browsable(false)]
		public string CustomerStreet
		{
			get => customerStreet;
			set => customerStreet = value;
		}
		[Browsable(false)]
		public string CustomerBuildingNo
		{
			get => customerBuildingNo;
			set => customerBuildingNo = value;
		}
		[Browsable(false)]
		public string CustomerApartmentNo
		{
			get => customerApartmentNo;
			set => customerApartmentNo = value;
		}
		[Browsable(false)]
		public string CustomerZipcode
		{
			get => customerZipcode;
			set => customerZipcode = value;
		}
		[Browsable(false)]
		public string CustomerPlace
		{
			get => customerPlace;
			set => customerPlace = value;
		}
		[Browsable(false)]
		public string CustomerCountry
		{
			get => customerCountry;
			set => customerCountry = value;
		}
		[Browsable(false)]
		public string CustomerCountryCode
		{
			get
			{
				// Falls back to the tax-id country, so an EU tax id such as "FR…" also supplies
				// the customer country code when none was set.
				if (string.IsNullOrEmpty(customerCountryCode) && !string.IsNullOrEmpty(CustomerTaxidCountry))
					return CustomerTaxidCountry;
				else
					return customerCountryCode;
			}
			set => customerCountryCode = value;
		}
		[Browsable(false)]
		public bool CustomerIsVatPayer
		{
			get => customerIsVatPayer;
			set => customerIsVatPayer = value;
		}

		[Browsable(false)]
		public int CurrencyId
		{
			get => currencyId;
			set => currencyId = value;
		}
		[Browsable(false)]
		public decimal CurrencyMultiple
		{
			get => currencyMultiple;
			set => currencyMultiple = value;
		}
		[Browsable(false)]
		public decimal CurrencyRate
		{
			get => currencyRate;
			set => currencyRate = value;
		}
		/// <summary>
		/// Currency code written on decrees, book entries, settlements and new customers. It is
		/// also read by the WALUTA marker.
		/// </summary>
		[DisplayName("Wartość VAT PLN")]
		public string CurrencyCode { get => currencyCode; set => currencyCode = value; }
		[Browsable(false)]
		public int CalculationMethod
		{
			get => calculationMethod;
			set => calculationMethod = value;
		}
		[DisplayName("Data operacji gospodarczej")]
		public DateTime BusinessTransactionDate { get => businessTransactionDate; set => businessTransactionDate = value; }
		[Browsable(false)]
		public int PaymentKindId
		{
			get => paymentKindId;
			set => paymentKindId = value;
		}
		[DisplayName("Data płatności")]
		public DateTime PaymentDate { get => paymentDate; set => paymentDate = value; }
		[DisplayName("Wartość netto")]
		public decimal AmountNettoCurrency { get => amountNettoCurrency; set => amountNettoCurrency = value; }
		[DisplayName("Wartość VAT")]
		public decimal AmountVatCurrency { get => amountVatCurrency; set => amountVatCurrency = value; }
		[DisplayName("Wartość brutto")]
		public decimal AmountBruttoCurrency { get => amountBruttoCurrency; set => amountBruttoCurrency = value; }
		[DisplayName("Wartość netto PLN")]
		public decimal AmountNettoPln { get => amountNettoPln; set => amountNettoPln = value; }
		[DisplayName("Wartość VAT PLN")]
		public decimal AmountVatPln { get => amountVatPln; set => amountVatPln = value; }
		[DisplayName("Wartość brutto PLN")]
		public decimal AmountBruttoPln { get => amountBruttoPln; set => amountBruttoPln = value; }
		[Browsable(false)]
		public Dictionary<string, decimal> ExtraAmounts
		{
			get => extraAmounts; set => extraAmounts = value;
		}
		[Browsable(false)]
		public string DelivererInvoiceNumber
		{
			get => delivererInvoiceNumber;
			set => delivererInvoiceNumber = value;
		}
		[Browsable(false)]
		public DateTime DelievereInvoiceDate
		{
			get => delievereInvoiceDate;
			set => delievereInvoiceDate = value;
		}
		[Browsable(false)]
		public DateTime DelivererInvoiceReceiptDate
		{
			get => delivererInvoiceReceiptDate;
			set => delivererInvoiceReceiptDate = value;
		}
		[Browsable(false)]
		public string WarehouseNumber
		{
			get => warehouseNumber;
			set => warehouseNumber = value;
		}
		[DisplayName("Ostrzeżenie")]
		public string Warning
		{
			get => warning;
			set => warning = value;
		}
		[DisplayName("Wartości stawki")]
		public List<DaoExternalTaxValues> TaxValues
		{
			get => taxValues;
			set => taxValues = value;
		}
		[DisplayName("Pozycje")]
		public List<DaoExternalTaxValues> Positions
		{
			get => positions; set => positions = value;
		}

		[DisplayName("Zgrupowane pozycje")]
		public List<DaoExternalTaxValues> GroupedPositions
		{
			get => groupedPositions; set => groupedPositions = value;
		}
		[DisplayName("Procedury VAT")]
		public List<DaoExternalTaxProcedure> TaxProcedures
		{
			get => taxProcedures;
			set => taxProcedures = value;
		}
		[DisplayName("GTU")]
		public List<DaoExterlnalGtu> Gtu
		{
			get => gtu;
			set => gtu = value;
		}
		[Browsable(false)]
		public int TaxDocType
		{
			get => taxDocType;
			set => taxDocType = value;
		}
		[Browsable(false)]
		public static DataTable TaxProceduresDicionary_N
		{
			get => taxProceduresDicionary_N;
			set => taxProceduresDicionary_N = value;
		}
		[Browsable(false)]
		public static DataTable TaxProceduresDicionary_O
		{
			get => taxProceduresDicionary_O;
			set => taxProceduresDicionary_O = value;
		}
		[Browsable(false)]
		public static DataTable GtuDictionary
		{
			get => gtuDictionary;
			set => gtuDictionary = value;
		}
		[Browsable(false)]
		public static DataTable TaxRatesDictionary
		{
			get => taxRatesDictionary;
			set => taxRatesDictionary = value;
		}
		[Browsable(false)]
		public int KSeFDocId
		{
			get => ksefDocId;
			set => ksefDocId = value;
		}
		[Browsable(false)]
		public string KSeFInvoiceNumer
		{
			get => ksefInvocieNumer;
			set => ksefInvocieNumer = value;
		}
		[Browsable(false)]
		public DateTime? KSeFInvoiceDate { get => ksefInvoiceDate; set => ksefInvoiceDate = value; }
		[Browsable(false)]
		public string KSeFCorrectedInvoiceNumer { get => ksefCorrectedInvoiceNumer; set => ksefCorrectedInvoiceNumer = value; }

		[Browsable(false)]
		public string DocumentDesignation { get => documentDesignation; set => documentDesignation = value; }

		/// <summary>
		/// Returns the first grouped position whose Group equals the name or, for a comma-separated
		/// Group, contains it as an exact element. For example, "A,B" matches "B" but not " B".
		/// Returns null when nothing matches. groupedPositions must be non-null before calling.
		/// </summary>
		public DaoExternalTaxValues GetGroupedPosition(string group)
		{
			foreach (DaoExternalTaxValues taxPosition in groupedPositions)
			{
				// A comma means the position belongs to several groups at once, so each element is
				// compared separately.
				if (taxPosition.Group.Contains(","))
				{//wyodrebniamy poszczegolne grupy jeżeli jest ich wiecej
					string[] gr = taxPosition.Group.Split(',');
					if (gr.Contains(group))
						return taxPosition;
				}
				else
				{
					if (taxPosition.Group == group)
					{
						return taxPosition;
					}
				}
			}
			return null;
		}
		/// <summary>
		///  Pobiera wartość podatku do pola z szukanym markerem w nazwie grupy
		///  Najpierw sprawdza wartości z podziałem na pozycje
		///  Jeżeli brak wyników dla pozycji szuka po wartościach stawek
		///  Przykład markera: MK i MK_POW
		///  <param name="group">wzorzec dekretu, księgi ew. rejestru VAT</param>
		/// </summary>
		public DaoExternalTaxValues GetGroupedTax(string group)
		{
			// Tries grouped positions first, then falls back to an exact Group match in taxValues.
			// taxValues must be non-null whenever no grouped position is found.
			DaoExternalTaxValues taxValue = null;
			if (groupedPositions != null && groupedPositions.Count > 0)
			{
				taxValue = GetGroupedPosition(group);
			}
			if (taxValue == null)
			{
				//jeżeli nie ma pozycji to sprawdzamy wartości w stawkach
				foreach (DaoExternalTaxValues tax in taxValues)
				{
					// Only exact equality counts here; comma lists are not split for tax values.
					if (tax.Group == group) //dopasowanie dokładne
					{
						return tax;
					}
				}
			}
			return taxValue;
		}
		#endregion
		/// <summary>
		/// Only the extra-amounts dictionary is created. All lists stay null until assigned.
		/// </summary>
		public DaoExternalDocument()
		{
			extraAmounts = new Dictionary<string, decimal>();
		}
		/// <summary>
		/// Maps a document code to a VAT document type number. RO and VAT_RR share 0, and FP and MK
		/// share 2.
		/// </summary>
		public static readonly Dictionary<string, int> VatDocTypeMap = new Dictionary<string, int>
		{
			{ "RO",   0 },
			{ "WEW",  1 },
			{ "FP",   2 },
			{ "VAT_RR",     0 },
			{ "MK",     2 }

		};
		/// <summary>
		/// Call this before any code reads the static dictionary tables. Each call replaces all
		/// four tables. Procedures are loaded separately for the "N" and "O" kinds.
		/// </summary>
		public static void LoadDictionaries()
		{
			DaoDictionary daoDictionary = new DaoDictionary();
			TaxProceduresDicionary_N = daoDictionary.GetTaxProcedures(null, "N");
			TaxProceduresDicionary_O = daoDictionary.GetTaxProcedures(null, "O");
			GtuDictionary = daoDictionary.GetGtu(null);

			DaoDictionary daoDictionary2 = new DaoDictionary();
			TaxRatesDictionary = daoDictionary2.GetTaxes(null);

		}

		/// <summary>
		/// Registers this document as one unit of work and returns the outcome instead of throwing.
		/// An exception raised inside the transaction rolls it back and is stored in result.Error.
		/// A document already registered under the same number and customer short name is reported
		/// with AlreadyRegistered and its existing number and id, and nothing is inserted.
		/// </summary>
		public DaoExternalAccountDocumentRegisterResult Register(
		 AccountingMode accountingMode,
		 Dictionary<string, DaoAccountPatterns> patterns,
		bool customerAccountAsTaxid,
		string acccountPrefix,
		bool commonCustomerNumeration,
		string creator)
		{
			// Collects the outcome. SourceDocumentNumber is filled before any validation, so
			// failed results still identify the document.
			var result = new DaoExternalAccountDocumentRegisterResult();

			DaoAccount daoAccount = new DaoAccount();
			DaoCustomer daoCustomer = new DaoCustomer();
			DaoAccount daoAccount1 = new DaoAccount();
			DaoKSeFImport daoKsefImport = new DaoKSeFImport();
			// Write plus NoWait makes Firebird fail immediately on a lock conflict instead of
			// waiting. The failure then arrives here as an exception and is reported in the
			// result.
			FbTransactionOptions transactionOptions = new FbTransactionOptions
			{
				TransactionBehavior = FbTransactionBehavior.Write
							 | FbTransactionBehavior.NoWait
			};
			// All DAO calls below share daoAccount's connection and transaction through
			// daoAccount.SqlTran, including the customer and KSeF DAOs.
			daoAccount.Open("company|" + Common.Connection.CompanyName);
			daoAccount.BeginTransaction(transactionOptions);
			try
			{
				string accountDocumentNumber = "";
				int accountDocument_Id = -1;
				// Sets the creator as user context on the transaction before any write.
				DataRow dbRowUser = daoAccount.SetUserContext(daoAccount.SqlTran, creator);
				result.SourceDocumentNumber = this.DocumentNumber;
				if (String.IsNullOrEmpty(this.DocumentNumber))
					throw new Exception("Brak numeru dokumentu");

				// Duplicate detection uses document number plus customer short name. When a match
				// is found, both out values come from the existing document.
				if (daoAccount.DocumentRegistred(daoAccount.SqlTran, this.DocumentNumber,
					this.CustomerShortName,
					out accountDocumentNumber, out accountDocument_Id))
				{
					result.AlreadyRegistered = true;
					result.AccountDocumentNumber = accountDocumentNumber;
					result.AccountDocumentId = accountDocument_Id;
				}
				else
				{

					// Patterns are keyed by DocumentCode. A null code makes ContainsKey throw, and
					// that also ends up in result.Error.
					if (!patterns.ContainsKey(this.DocumentCode))
						throw new Exception("Brak definicji wzorca dla kodu dokumentu " + this.DocumentCode);

					DaoAccountPatterns accountPattern = patterns[this.DocumentCode];

					DataRow dbRowDaybook = daoAccount.GetDaybook(daoAccount.SqlTran, accountPattern.DaybookSymbol, 3);
					if (dbRowDaybook == null)
						throw new Exception("Brak definicji kodu dziennika " + accountPattern.DaybookSymbol);

					// The financial year is chosen by BusinessTransactionDate, not by the booking
					// date computed later. -1 means no year covers that date.
					int financialYearId = daoAccount.GetFinancialYearId(daoAccount.SqlTran, this.BusinessTransactionDate);
					if (financialYearId == -1)
						throw new Exception($"Brak definicji roku obrachunkowego dla daty {this.BusinessTransactionDate:yyyy-MM-dd}");

					//jęsli to nie zagraniaczny kh to walidujemy
					if (!string.IsNullOrEmpty(CustomerTaxid)
					&& (string.IsNullOrEmpty(CustomerTaxidCountry) || CustomerTaxidCountry.ToUpper() == "PL"))
					{
						if (!NIPValidate(CustomerTaxid))
							throw new Exception($"Nieprawidłowy NIP kontrahenta: {CustomerTaxid}");
					}
					// Parent ledger accounts for purchasers ("o") and suppliers ("d"). When either
					// is present, the pattern posts to customer sub-accounts and those must exist
					// or be created.
					string accountPatternCustomerAccount = accountPattern.getCustomerParentAccount("o");
					string accountPatternSupplierAccount = accountPattern.getCustomerParentAccount("d");
					bool customerAccountNumerationError = false;
					int customer_Id = -1;
					string customerPurchaserAccount = null;
					string customerDelivererAccount = null;

					bool patternUseCustomerAccount = (!string.IsNullOrEmpty(accountPatternCustomerAccount) || !string.IsNullOrEmpty(accountPatternSupplierAccount));

					// Type "K" and documents with neither tax id nor barcode skip customer
					// resolution, leaving customer_Id at -1 and both account numbers null.
					if (CustomerType != "K" && (!string.IsNullOrEmpty(CustomerTaxid) || !string.IsNullOrEmpty(CustomerBarcode)))
					{
						DataRow dbRowCustomer = null;

						// The tax id takes precedence over the barcode. Tax-id lookup also uses
						// the derived EU country code.
						if (!string.IsNullOrEmpty(CustomerTaxid))
							dbRowCustomer = daoCustomer.GetCustomerByTaxid(daoAccount.SqlTran, CustomerTaxid, CustomerTaxidCountry);
						else if (!string.IsNullOrEmpty(CustomerBarcode))
							dbRowCustomer = daoCustomer.GetCustomerByBarcode(daoAccount.SqlTran, CustomerBarcode);

						// Without parent accounts only the customer record is needed: it is
						// created with null parent accounts, and its stored account numbers are
						// read when it already exists.
						if (!patternUseCustomerAccount)
						{
							if (dbRowCustomer == null)
							{
								// kod użyty do wytworzenie konta umieszczamy w polu nip

								if (customerAccountAsTaxid && string.IsNullOrEmpty(CustomerTaxid))
									throw new Exception("Brak numeru NIP kontrahenta");
								// The returned id becomes customer_Id. The purchaser and deliverer
								// flags follow CustomerType "O" and "D".
								int id = daoCustomer.InsertCustomer(
									daoAccount.SqlTran,
									CustomerShortName,
								CustomerFullName,
								 CustomerTaxid,
								 "",
								 CurrencyCode,
								 CustomerCountryCode,
								CustomerTaxidCountry,
								-1,
								 CustomerBarcode,
								 -1,
								 -1,
								 acccountPrefix,
								 financialYearId,
								 null, null,
								 CustomerType == "O",
								 CustomerType == "D",
								 false, //NIE W MOTIWIE
								 customerAccountAsTaxid,
								 commonCustomerNumeration,
								 CustomerStreet,
								 CustomerApartmentNo,
								 CustomerBuildingNo,
								 CustomerZipcode,
								 CustomerPlace,
								 string.Empty,
								 CustomerCountry,
								 string.Empty,
								 string.Empty,
								 string.Empty,
								 creator);
								// Re-reads the new customer by the same key to confirm the insert.
								// A failed read aborts the registration.
								if (!string.IsNullOrEmpty(CustomerTaxid))
									dbRowCustomer = daoCustomer.GetCustomerByTaxid(daoAccount.SqlTran, CustomerTaxid, CustomerTaxidCountry);
								else if (!string.IsNullOrEmpty(CustomerBarcode))
									dbRowCustomer = daoCustomer.GetCustomerByBarcode(daoAccount.SqlTran, CustomerBarcode);
								if (dbRowCustomer == null)
									throw new Exception("Brak definicji kontrahenta o numerze nip " + CustomerTaxid);
								// Reported to the caller, for example "Firma, NIP: DE123456789".
								// The NIP part is omitted when there is no tax id.
								result.NewCustomer = $"{CustomerFullName}{(!string.IsNullOrEmpty(CustomerTaxid) ? ", NIP: " + CustomerTaxidCountry + CustomerTaxid : "")}";
								customer_Id = id;
							}
							else
							{
								// Existing customer: its stored account numbers are used as is,
								// and no sub-account check is made on this path.
								customer_Id = Convert.ToInt32(dbRowCustomer["ID"]);
								customerPurchaserAccount = Convert.ToString(dbRowCustomer["PURCHASER_ACCOUNT"]);
								customerDelivererAccount = Convert.ToString(dbRowCustomer["DELIVERER_ACCOUNT"]);
							}
						}
						else
						{
							// The parent account matching the customer's side must be defined,
							// otherwise the sub-account could not be built.
							if (string.IsNullOrEmpty(accountPatternCustomerAccount) && CustomerType == "O")
								throw new Exception("Nie udało się odczytać z wzorca numeru konta nadrzędnego odbiorcy dla kodu " + this.DocumentCode);
							if (string.IsNullOrEmpty(accountPatternSupplierAccount) && CustomerType == "D")
								throw new Exception("Nie udało się odczytać z wzorca numeru konta nadrzędnego dostawcy dla kodu " + this.DocumentCode);

							if (dbRowCustomer == null)
							{
								// kod użyty do wytworzenie konta umieszczamy w polu nip

								if (customerAccountAsTaxid && string.IsNullOrEmpty(CustomerTaxid))
									throw new Exception("Brak numeru NIP kontrahenta");
								// Same insert as above, but with both parent accounts so that the
								// customer's sub-accounts are created with the record.
								int id = daoCustomer.InsertCustomer(
									daoAccount.SqlTran,
									CustomerShortName,
									CustomerFullName,
								 CustomerTaxid,
								 "",
								 CurrencyCode,
								 CustomerCountryCode,
								CustomerTaxidCountry,
								-1,
								 CustomerBarcode,
								 -1,
								 -1,
								 acccountPrefix,
								 financialYearId,
								 accountPatternCustomerAccount,
								 accountPatternSupplierAccount,
								 CustomerType == "O",
								 CustomerType == "D",
								 false, //NIE W MOTIWIE
								 customerAccountAsTaxid,
								 commonCustomerNumeration,
								 CustomerStreet,
								 CustomerApartmentNo,
								 CustomerBuildingNo,
								 CustomerZipcode,
								 CustomerPlace,
								 string.Empty,
								 CustomerCountry,
								 string.Empty,
								 string.Empty,
								 string.Empty,
								 creator);

								if (!string.IsNullOrEmpty(CustomerTaxid))
									dbRowCustomer = daoCustomer.GetCustomerByTaxid(daoAccount.SqlTran, CustomerTaxid, CustomerTaxidCountry);
								else if (!string.IsNullOrEmpty(CustomerBarcode))
									dbRowCustomer = daoCustomer.GetCustomerByBarcode(daoAccount.SqlTran, CustomerBarcode);
								if (dbRowCustomer == null)
									throw new Exception("Brak definicji kontrahenta o numerze nip " + CustomerTaxid);

								customer_Id = id;
								// Account numbers are read back from the re-read row so that "#o"
								// and "#d" in decrees can be replaced.
								customerPurchaserAccount = Convert.ToString(dbRowCustomer["PURCHASER_ACCOUNT"]);
								customerDelivererAccount = Convert.ToString(dbRowCustomer["DELIVERER_ACCOUNT"]);
								result.NewCustomer = $"{CustomerFullName}{(!string.IsNullOrEmpty(CustomerTaxid) ? ", NIP: " + CustomerTaxidCountry + CustomerTaxid : "")}";
								customerAccountNumerationError = true;
							}
							else
							{
								// Existing customer with parent accounts: makes sure the
								// sub-account exists in this financial year and creates it if not.
								customer_Id = Convert.ToInt32(dbRowCustomer["ID"]);

								DataRow dbRowChartOfAccountOffice = null;
								DataRow dbRowChartOfAccountFinancial = null;
								string numberOffice = null;
								string numberFinancial = null;
								if (CustomerType == "O")
								{

									bool initPurchaserAccount = false;
									// The sub-account symbol is parent + "-" + stored number. For
									// example, parent "201" and PURCHASER_ACCOUNT "0015" are
									// looked up as "201-0015" in this year.
									if (dbRowCustomer["PURCHASER_ACCOUNT"] != DBNull.Value &&
									Convert.ToString(dbRowCustomer["PURCHASER_ACCOUNT"]) != "")
									{
										numberOffice = Convert.ToString(dbRowCustomer["PURCHASER_ACCOUNT"]);
										dbRowChartOfAccountOffice = daoAccount.GetAccountSchemaItemByYear(daoAccount.SqlTran, accountPatternCustomerAccount + "-" + Convert.ToString(dbRowCustomer["PURCHASER_ACCOUNT"]), financialYearId);
									}
									else
										initPurchaserAccount = true;

									Dictionary<string, Object> paramOut = null;
									// A missing sub-account in this year, or no stored number at
									// all, leads to creating one.
									if (dbRowChartOfAccountOffice == null)
									{

										// kod użyty do wytworzenie konta umieszczamy w polu nip

										if (customerAccountAsTaxid && string.IsNullOrEmpty(CustomerTaxid))
											throw new Exception("Brak numeru NIP kontrahenta");

										// When accounts are numbered by tax id, a digits-only id
										// of a foreign customer gets its country prefix. For
										// example, "123456789" with country "DE" becomes
										// "DE123456789"; domestic ids stay bare.
										if (customerAccountAsTaxid)
										{
											//vat UE format nipu dla kontrapartii krajowych
											var _taxId = CustomerTaxid
												.Replace("-", "")
												.Replace(" ", "")
												.Trim();
											if (_taxId.Length > 1 && !Char.IsLetter(_taxId[0]) && !String.IsNullOrEmpty(this.CustomerTaxidCountry)
												&& this.CustomerTaxidCountry.ToLower() != "pl")
												_taxId = CustomerTaxidCountry.ToUpper() + _taxId;
											numberOffice = _taxId;
										}
										// "P" marks the purchaser side. The returned AccountNo is
										// the number actually used, which may differ from the
										// proposed numberOffice.
										paramOut = daoCustomer.InsertCustomerAccountSchema(daoAccount.SqlTran,
											Convert.ToInt32(dbRowCustomer["ID"]),
											Convert.ToString(dbRowCustomer["SHORT_NAME"]),
											"P",
											numberOffice,
											acccountPrefix,
											accountPatternCustomerAccount,
											financialYearId,
											commonCustomerNumeration,
											CurrencyCode,
											creator);
										numberOffice = paramOut["AccountNo"].ToString();
										// The customer record is updated only when it had no
										// number before. An existing number whose account was
										// missing in this year keeps its value.
										if (initPurchaserAccount)
											daoCustomer.UpdateCustomerAccountNumber(daoAccount.SqlTran, Convert.ToInt32(dbRowCustomer["ID"]), "P", paramOut["AccountNo"].ToString());
									}
								}
								// Supplier side, mirroring the purchaser branch with "D" and the
								// supplier parent account.
								if (CustomerType == "D")
								{
									bool initDelivererAccount = false;
									if (dbRowCustomer["DELIVERER_ACCOUNT"] != DBNull.Value &&
									Convert.ToString(dbRowCustomer["DELIVERER_ACCOUNT"]) != "")
									{
										numberFinancial = Convert.ToString(dbRowCustomer["DELIVERER_ACCOUNT"]);
										dbRowChartOfAccountFinancial = daoAccount.GetAccountSchemaItemByYear(daoAccount.SqlTran, accountPatternSupplierAccount + "-" + Convert.ToString(dbRowCustomer["DELIVERER_ACCOUNT"]), financialYearId);
									}
									else
										initDelivererAccount = true;

									Dictionary<string, Object> paramOut = null;
									if (dbRowChartOfAccountFinancial == null)
									{
										// kod użyty do wytworzenie konta umieszczamy w polu nip

										if (customerAccountAsTaxid && string.IsNullOrEmpty(CustomerTaxid))
											throw new Exception("Brak numeru NIP kontrahenta");

										if (customerAccountAsTaxid)
										{
											//vat UE format nipu dla kontrapartii krajowych
											var _taxId = CustomerTaxid
												.Replace("-", "")
												.Replace(" ", "")
												.Trim();
											if (_taxId.Length > 1 && !Char.IsLetter(_taxId[0]) && !String.IsNullOrEmpty(this.CustomerTaxidCountry)
												&& this.CustomerTaxidCountry.ToLower() != "pl")
												_taxId = CustomerTaxidCountry.ToUpper() + _taxId;
											numberFinancial = _taxId;


										}
										paramOut = daoCustomer.InsertCustomerAccountSchema(daoAccount.SqlTran,
											Convert.ToInt32(dbRowCustomer["ID"]),
											Convert.ToString(dbRowCustomer["SHORT_NAME"]),
											"D",
											numberFinancial,
											acccountPrefix,
											accountPatternSupplierAccount,
											financialYearId,
											commonCustomerNumeration,
											CurrencyCode,
											creator);
										numberFinancial = paramOut["AccountNo"].ToString();
										if (initDelivererAccount)
											daoCustomer.UpdateCustomerAccountNumber(daoAccount.SqlTran, Convert.ToInt32(dbRowCustomer["ID"]), "D", paramOut["AccountNo"].ToString());
									}
								}
								// For type "O" the deliverer number stays null, and for "D" the
								// purchaser number does. A "#d" or "#o" on the other side is
								// filtered out in StoreDecrees.
								customerPurchaserAccount = numberOffice;
								customerDelivererAccount = numberFinancial;
							}
						}

					}

					// DateTime.MinValue doubles as "not resolved". A source with no case here, or
					// whose document date was never set, is rejected right after the switch.
					DateTime accountDate = DateTime.MinValue;

					switch (accountPattern.AccountDateSource)
					{
						case (int)ClassificationOperation.DelivererInvoiceReceiptDate:
							accountDate = this.DelivererInvoiceReceiptDate;
							break;
						case (int)ClassificationOperation.BusinessTransactionDate:
							accountDate = this.BusinessTransactionDate;
							break;
						case (int)ClassificationOperation.InvoiceDate:
							accountDate = this.DocumentDate;
							break;
						case (int)ClassificationOperation.PaymentDate:
							accountDate = this.PaymentDate;
							break;
						case (int)ClassificationOperation.DelivererInvoiceIssueDate:
							accountDate = this.DelievereInvoiceDate;
							break;
						case (int)ClassificationOperation.SaleCorrectionVatRateOther:
							accountDate = this.BusinessTransactionDate;
							break;
						case (int)ClassificationOperation.VatRR20:
							// VatRR20 books 30 days after the business transaction date, and
							// VatRR8 below books 7 days after it.
							accountDate = this.BusinessTransactionDate.AddDays(30);
							break;
						case (int)ClassificationOperation.MK:
							accountDate = this.DocumentDate;
							break;
						case (int)ClassificationOperation.VatRR8:
							accountDate = this.BusinessTransactionDate.AddDays(7);
							break;
						case (int)ClassificationOperation.MKV:
							// MKV books 14 days after the document date.
							accountDate = this.DocumentDate.AddDays(14);
							break;
						case (int)ClassificationOperation.KSeF:
							accountDate = (this.KSeFInvoiceDate.HasValue && this.KSeFInvoiceDate.HasValue) ? this.KSeFInvoiceDate.Value : DateTime.MinValue;
							break;
					}
					// Also rejects sources that are valid but have an unset date, for example
					// PaymentDate left at its default.
					if (accountDate == DateTime.MinValue)
						throw new Exception("Nieobsługiwane źródło daty księgowania dokumentu (" + accountPattern.AccountDateSource + ")");

					// Same source table as the booking date, evaluated against the pattern's own
					// operation-date setting.
					DateTime operationDate = DateTime.MinValue;
					switch (accountPattern.OperationDateSource)
					{
						case (int)ClassificationOperation.DelivererInvoiceReceiptDate:
							operationDate = this.DelivererInvoiceReceiptDate;
							break;
						case (int)ClassificationOperation.BusinessTransactionDate:
							operationDate = this.BusinessTransactionDate;
							break;
						case (int)ClassificationOperation.InvoiceDate:
							operationDate = this.DocumentDate;
							break;
						case (int)ClassificationOperation.PaymentDate:
							operationDate = this.PaymentDate;
							break;
						case (int)ClassificationOperation.DelivererInvoiceIssueDate:
							operationDate = this.DelievereInvoiceDate;
							break;
						case (int)ClassificationOperation.SaleCorrectionVatRateOther:
							operationDate = this.BusinessTransactionDate;
							break;
						case (int)ClassificationOperation.VatRR20:
							operationDate = this.BusinessTransactionDate.AddDays(30);
							break;
						case (int)ClassificationOperation.MK:
							operationDate = this.DocumentDate;
							break;
						case (int)ClassificationOperation.VatRR8:
							operationDate = this.BusinessTransactionDate.AddDays(7);
							break;
						case (int)ClassificationOperation.MKV:
							operationDate = this.DocumentDate.AddDays(14);
							break;
						case (int)ClassificationOperation.KSeF:
							operationDate = (this.KSeFInvoiceDate.HasValue && this.KSeFInvoiceDate.HasValue) ? this.KSeFInvoiceDate.Value : DateTime.MinValue;
							break;
					}
					if (operationDate == DateTime.MinValue)
						throw new Exception("Nieobsługiwane źródło daty operacji gospodarczej (" + accountPattern.OperationDateSource + ")");

					// -1 is passed when the document carries no designation.
					int accountDocumentDesignation=-1;
					if (!string.IsNullOrEmpty(this.documentDesignation))
					{
						switch(this.documentDesignation.Trim().ToUpper())
						{
							case "OFF":
								// The input text "OFF" maps to the enum member OF. BFK and DI map
								// by the same name.
								accountDocumentDesignation = (int)AccountDocumentDesignation.OF;
								break;
							case "BFK":
								accountDocumentDesignation = (int)AccountDocumentDesignation.BFK;
								break;
							case "DI":
								accountDocumentDesignation = (int)AccountDocumentDesignation.DI;
								break;
							default:
								throw new Exception($"Nieobsługiwane oznaczenie dowodu: {this.documentDesignation}");
						}
					}
					// Customer identity fields are written only when a customer was resolved or
					// the type is "K". Otherwise they are blank and the country is "PL"; an empty
					// country code also falls back to "PL". The out parameter receives the number
					// the database assigns.
					int accountDoc_Id = daoAccount.InsertAccountDocument(
						daoAccount.SqlTran,
								(int)this.GetDocumentKind(accountPattern.DocType),
								this.DocumentNumber,
								this.DocumentDate,
								accountPattern.DaybookSymbol,
								Convert.ToInt32(dbRowDaybook["ID"]),
								financialYearId,
								accountDate,
								"U", //ewidencja
								operationDate,
								customer_Id,
								customer_Id != -1 || CustomerType == "K" ? this.CustomerTaxid : "",
								customer_Id != -1 || CustomerType == "K" ? !String.IsNullOrEmpty(this.CustomerCountryCode) ? this.CustomerCountryCode : "PL" : "PL",
								customer_Id != -1 || CustomerType == "K" ? this.CustomerShortName : "",
								customer_Id != -1 || CustomerType == "K" ? this.CustomerFullName : "",
								customer_Id != -1 || CustomerType == "K" ? this.CustomerZipcode : "",
								customer_Id != -1 || CustomerType == "K" ? this.CustomerPlace : "",
								customer_Id != -1 || CustomerType == "K" ? this.CustomerStreet : "",
								customer_Id != -1 || CustomerType == "K" ? this.CustomerBuildingNo : "",
								customer_Id != -1 || CustomerType == "K" ? this.CustomerApartmentNo : "",
								customer_Id != -1 || CustomerType == "K" ? this.CustomerCountry : "",
								 accountingMode == AccountingMode.TradingBook,
								 accountingMode == AccountingMode.BookEntry,
								false,
								false,
								false,
								ksefInvocieNumer,
								ksefCorrectedInvoiceNumer,
								ksefInvoiceDate,
								accountDocumentDesignation,
								creator,
								out accountDocumentNumber
								);

					// Trading-book mode posts double-entry decrees with customer sub-accounts.
					// Every other mode posts tax-book columns instead.
					if (accountingMode == AccountingMode.TradingBook)
					{
						StoreDecrees(daoAccount, accountDoc_Id, accountDate, accountPattern, customer_Id, this.CustomerFullName, customerPurchaserAccount, customerDelivererAccount, financialYearId);
					}
					else
					{
						StoreBookEntry(daoAccount, accountDoc_Id, accountDate, accountPattern, customer_Id, financialYearId, creator);

					}
					(bool fillVatPurchasePeriod, bool fillVatSalePeriod) flags = StoreTaxRegister(daoAccount, accountDoc_Id, accountPattern, creator);
					// Each flag is set when at least one register of that kind ("N" purchase, "O"
					// sale) was written.
					daoAccount.UpdateAccountDocumentFlags(daoAccount.SqlTran, accountDoc_Id, flags.fillVatPurchasePeriod, flags.fillVatSalePeriod);
					//zmiana statusu dokumentu KSeF
					if (KSeFDocId != -1)
					{
						// Runs inside the same transaction, so a later failure also undoes the
						// KSeF status change.
						daoKsefImport.SetInvoiceHeaderStatusAsRegistered(daoAccount.SqlTran, KSeFDocId, accountDoc_Id, DateTime.Now, creator);
					}
					result.AlreadyRegistered = false;
					result.AccountDocumentId = accountDoc_Id;

				}
				// Commits in both branches. For an already registered document nothing has been
				// written, so the commit only closes the transaction.
				daoAccount.CommitTransaction();
				result.AccountDocumentNumber = accountDocumentNumber;
			}
			catch (Exception ex)
			{
				// Rolls back only when a transaction is still open. Every error is returned to the
				// caller through result.Error.
				if (daoAccount.SqlTran != null)
					daoAccount.RollbackTransaction();
				result.Error = ex;
			}
			finally
			{
				// The connection is closed on every path after a successful Open.
				daoAccount.Close();
			}
			return result;
		}
		/// <summary>
		/// True when any option's debit or credit account contains a purchaser ("#o") or supplier
		/// ("#d") placeholder.
		/// </summary>
		private bool PatternHasCustomerAccount(DaoAccountPatterns pattern)
		{
			foreach (DaoAccountPatternOption patternOption in pattern.Options)
			{
				if (patternOption.AccountWn.Contains("#o")
				|| patternOption.AccountWn.Contains("#d")
				|| patternOption.AccountMa.Contains("#o")
				|| patternOption.AccountMa.Contains("#d"))
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// True when any option has a debit account and GenerateSettlement 1. Credit-side
		/// settlements (value 2) are not counted here.
		/// </summary>
		private bool PatternRequireSettlement(DaoAccountPatterns pattern)
		{
			foreach (DaoAccountPatternOption patternOption in pattern.Options)
			{
				if (patternOption.AccountWn != "" && patternOption.GenerateSettlement == 1)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Returns the document's value for a marker field; the caller looks up "NAME$value" in the
		/// marker keys. Group markers return the requested value itself when the group exists, so
		/// they match, and an empty string otherwise. Unknown names, including PROCENT_KWOTY,
		/// return an empty string.
		/// </summary>
		private string getDataFieldValueForMarker(string dataField, string dataValue)
		{
			if (dataField == MARKER_PAYMENT_KIND && PaymentName != null)
			{
				// Spaces become underscores so that the value can be used as a marker key suffix.
				return Convert.ToString(PaymentName).ToUpper().Replace(" ", "_");
			}
			else if (dataField == MARKER_GROUP_POSITIONS)
			{
				var groupedPos = GetGroupedPosition(dataValue);
				if (groupedPos != null)
					return dataValue;

			}
			else if (dataField == MARKER_GROUP_TAXREG)
			{
				var groupedPos = GetGroupedTax(dataValue);
				if (groupedPos != null)
					return dataValue;
			}
			else if (dataField == MARKER_CURRENCY)
			{
				return Convert.ToString(CurrencyCode)?.ToUpper() ?? string.Empty;

			}
			else if (dataField == MARKER_CUSTOMER_TYPE)
			{
				return Convert.ToString(CustomerType)?.ToUpper() ?? string.Empty;
			}
			else if (dataField == MARKER_DOCUMENT_SUBTYPE)
			{
				return Convert.ToString(DocumentSubtype)?.ToUpper() ?? string.Empty;
			}
			else if (dataField == MARKER_WAREHOUSE_NUMBER)
			{
				// A comma list returns the marker value only if it is one of the listed
				// warehouses. A single warehouse is returned as is, and is compared against the
				// key by the caller.
				if (WarehouseNumber != null && WarehouseNumber.Contains(","))
				{
					string[] numbers = WarehouseNumber.Split(',');
					foreach (string number in numbers)
					{
						if (number == (dataValue))
							return dataValue;
					}
				}
				else
				{
					return WarehouseNumber;
				}
			}
			return string.Empty;
		}
		/// <summary>
		/// Writes one decree per applicable pattern option, or one per grouped position when the
		/// option uses "@". Filtering runs first, then customer requirements, amount selection,
		/// optional settlement, placeholder substitution in account symbols, and the insert.
		/// Placeholders: "#o" and "#d" for customer sub-accounts, "$" for the warehouse,
		/// "[Property:format]" for document values, "@" for position groups.
		/// </summary>
		internal void StoreDecrees(DaoAccount dao,
			int accountDocId,
			DateTime accountDate,
			DaoAccountPatterns pattern,
			int customerId,
			string customerName,
			string customerPurchaserAccount,
			string customerDelivererAccount,
			int financialYearId)
		{
			// Needed to flip settlement direction for sales corrections.
			AccountDocumentTypes documentType = this.GetDocumentKind(pattern.DocType);
			foreach (DaoAccountPatternOption patternOption in pattern.Options)
			{
				// Null or empty means whole-document amounts. "@" means all grouped positions. Any
				// other value names one group.
				string groupPositions = null; //gdy nie null to definiuje grupę pozycji z DaoAccountPatternOption.GroupedPositions
				// 100 means no scaling; a PROCENT_KWOTY marker may lower or raise it.
				decimal amount_percent = 100;
				#region FilterOptions
				// Options marked with contact type 1 are only for documents without a resolved
				// customer.
				if (patternOption.UseForContactType == 1 && customerId != -1) // konta do których sie nie odwołujemy
				{
					continue;
				}
				// Drops options that reference the other side's customer account, so a purchase
				// document never posts to a purchaser account and vice versa.
				if (CustomerType == "D" && ((patternOption.AccountWn.Contains("#o") || patternOption.AccountMa.Contains("#o")))) //konta odbiorcy w fakturze zakupu
				{
					continue;
				}
				if (CustomerType == "O" && ((patternOption.AccountWn.Contains("#d") || patternOption.AccountMa.Contains("#d")))) //konta dostawcy w fakturze sprzedaży
				{
					continue;
				}
				// A "K" document has no customer accounts, so options with any customer
				// placeholder are skipped.
				if (CustomerType == "K" && ((patternOption.AccountWn.Contains("#d") || patternOption.AccountMa.Contains("#d"))
					|| patternOption.AccountWn.Contains("#o") || patternOption.AccountMa.Contains("#o"))) //konta kntrahentów dla dokumentu bez kontrahenta
				{
					continue;
				}

				// A one-sided option that needs a warehouse is skipped silently when the document
				// has none. A two-sided one is an error, because skipping it would leave the other
				// side without its counterpart.
				if (string.IsNullOrEmpty(WarehouseNumber) && ((patternOption.AccountWn.Contains("$") && string.IsNullOrEmpty(patternOption.AccountMa))
				|| (patternOption.AccountMa.Contains("$") && string.IsNullOrEmpty(patternOption.AccountWn))))
				{
					continue;
				}
				if (string.IsNullOrEmpty(WarehouseNumber) && (patternOption.AccountWn.Contains("$") && !string.IsNullOrEmpty(patternOption.AccountMa)))
					throw new Exception("Wymagany numer magazynu dla konta: " + patternOption.AccountWn);
				if (string.IsNullOrEmpty(WarehouseNumber) && (patternOption.AccountMa.Contains("$") && !string.IsNullOrEmpty(patternOption.AccountWn)))
					throw new Exception("Wymagany numer magazynu dla konta: " + patternOption.AccountMa);

				// Any option with the ExcludeOnMatch rule and at least one marker is skipped
				// without evaluating the markers.
				if (patternOption.MarkersRule == (int)StoreRules.ExcludeOnMatch && patternOption.Markers.Count > 0)
				{
					continue;
				}
				// Rules numbered above ExcludeOnMatch are evaluated marker by marker.
				// ExcludeOnMiss starts as included and waits for a miss; the other rules start as
				// excluded and wait for a deciding marker.
				if (patternOption.MarkersRule > (int)StoreRules.ExcludeOnMatch && patternOption.Markers.Count > 0)
				{
					bool evalResult = (patternOption.MarkersRule == (int)StoreRules.ExcludeOnMiss) ? true : false;
					// The first pass only extracts the percentage, so it is known before the
					// evaluation loop can break out early.
					foreach (string marker in patternOption.Markers.Keys)
					{
						if (marker.Contains("$"))
						{
							string[] markerDef = marker.Split('$');
							if (marker.Split('$')[0] == MARKER_AMOUNT_PERCENT)
							{
								// The text after "$" goes through Convert.ToDecimal.
								// "PROCENT_KWOTY$50" sets 50, so amounts are halved later.
								amount_percent = Convert.ToDecimal((marker.Split('$')[1]));
								break; //wykrywamy wczesnie aby szybko obliczyc
							}
						}
					}
					//najpLepiej nie używać wszystkich i grypowania pozycji,
					//ponewaz sa przypadki w których nie wszystkie warunki są spełnione
					//tylko przykłąd markera z innej grupy warunku spełnia warunek w której to grupie go nie ma
					//to samo dotyczy wyszukiwania rejestru po markerach, bo nie wszystkie warunki wyszukiawnia spełnione tylko jednego markera
					foreach (string marker in patternOption.Markers.Keys)
					{
						if (marker.Contains("$"))
						{
							string[] markerDef = marker.Split('$');
							string markerFieldName = marker.Split('$')[0];
							string markerFieldValue = getDataFieldValueForMarker(markerFieldName, marker.Split('$')[1]);
							// For example, marker "WALUTA$EUR" with CurrencyCode "eur" builds
							// "WALUTA$EUR", which is a key, so ifval is true. A group marker whose
							// group exists always rebuilds its own key.
							bool ifval = patternOption.Markers.ContainsKey($"{markerFieldName}${markerFieldValue}");
							// Records the group this option posts for. An empty result (group not
							// found) later counts as no grouping.
							if (markerFieldName == MARKER_GROUP_POSITIONS)
								groupPositions = markerFieldValue;
							// A percentage marker decides inclusion only when it is the sole
							// marker; next to other markers it is ignored in evaluation.
							if (markerFieldName == MARKER_AMOUNT_PERCENT) //po obliczeniu wartości na górze bo nie można grupować z innymi markerami
							{
								if (patternOption.Markers.Count == 1)
									ifval = true;
								else
									continue;
							}
							// IncludeOnMatch includes on the first matching marker. ExcludeOnMiss
							// excludes on the first miss. IncludeOnMiss includes on the first
							// miss.
							if (patternOption.MarkersRule == (int)StoreRules.IncludeOnMatch && ifval)
							{
								evalResult = true;
								break;
							}
							else if (patternOption.MarkersRule == (int)StoreRules.ExcludeOnMiss && !ifval)
							{
								evalResult = false;
								break;
							}
							else if (patternOption.MarkersRule == (int)StoreRules.IncludeOnMiss && !ifval)
							{
								evalResult = true;
								break;
							}
						}
					}
					if (!evalResult)
					{
						continue;
					}
				}
				#endregion FilterOptions
				//obługa pozycji zgrupowanych po grupach
				List<DaoExternalTaxValues> groupedPos = null;
				bool twoSidedCustomerMarker = false;
				// "@" posts once per grouped position and takes account parts from the position's
				// group name. When both sides carry "@", each group name must hold two parts
				// separated by ":".
				if (patternOption.AccountWn.Contains("@") || patternOption.AccountMa.Contains("@"))
				{
					if (patternOption.AccountWn.Contains("@") && patternOption.AccountMa.Contains("@"))
					{
						twoSidedCustomerMarker = true;
					}
					// "@" and a GRUPA_POZYCJI marker both define the group source, so they cannot
					// be combined.
					if (!string.IsNullOrEmpty(groupPositions))
					{
						throw new Exception("Niedozwolne użycie symbolu @ w dekrecie z jednoczenym użyciem znacznika grupowania pozycji");
					}
					// With no grouped positions there is nothing to post, so the option is skipped
					// rather than failing.
					if (groupedPositions.Count == 0)
						continue;
					groupedPos = groupedPositions;
					groupPositions = "@"; //z pozycji odczytuje nazwę grupy
				}
				else
				{
					// A named group yields a one-element list. A group name that cannot be found
					// is an error instead of a silent skip.
					if (!string.IsNullOrEmpty(groupPositions))
					{
						var groupedPosition = GetGroupedPosition(groupPositions);
						if (groupedPosition == null)
							throw new Exception("Brak definicji pozycji dla grupy: " + groupPositions);
						groupedPos = new List<DaoExternalTaxValues> { GetGroupedPosition(groupPositions) };
					}
				}

				// Customer placeholders cannot be resolved without a customer. The message lists
				// the WN and/or MA account symbol involved.
				if ((patternOption.AccountWn.Contains("#o") || patternOption.AccountMa.Contains("#o")) && customerId == -1)
					throw new Exception($"Wymagany kontrahent dla konta {(!string.IsNullOrEmpty(patternOption.AccountWn) ? "WN: " + patternOption.AccountWn + ", " : "")}{(!string.IsNullOrEmpty(patternOption.AccountMa) ? "MA: " + patternOption.AccountMa + ", " : "")}".TrimEnd(new char[] { ' ', ',' }));
				if ((patternOption.AccountWn.Contains("#d") || patternOption.AccountMa.Contains("#d")) && customerId == -1)
					throw new Exception($"Wymagany kontrahent dla konta {(!string.IsNullOrEmpty(patternOption.AccountWn) ? "WN: " + patternOption.AccountWn + ", " : "")}{(!string.IsNullOrEmpty(patternOption.AccountMa) ? "MA: " + patternOption.AccountMa + ", " : "")}".TrimEnd(new char[] { ' ', ',' }));


				// The do-while always runs at least once, so ungrouped options post exactly one
				// decree and grouped ones post one per position.
				int repeater = groupedPos == null || groupedPos.Count == 0 ? 1 : groupedPos.Count;
				int cnt = 0;
				do
				{
					decimal amountPLN = 0.0m;
					decimal amountCRN = 0.0m;
					var descriptionDecree = DocumentDescription;
					if (!string.IsNullOrEmpty(groupPositions))
					{
						//kwoty z pozycji dla nazwy grupy
						{
							if (groupedPos == null)
							{
								if (groupPositions != "@")
									throw new Exception("Brak definicji pozycji dla grupy: " + groupPositions);
								throw new Exception($"Wymagane grupowanie pozycji dla dekretu {(patternOption.AccountWn.Contains("@") ? " WN: " + patternOption.AccountWn : " Ma: " + patternOption.AccountMa)}");
							}
							var taxPosition = groupedPos[cnt];
							switch (patternOption.AmountType)
							{
								case (int)PatternAmount.Netto:
								case (int)PatternAmount.NettoCustomerAttr:
								case (int)PatternAmount.NettoCustomerSourceDocumentAttr:
								case (int)PatternAmount.NettoPositionGroup:
									// Currency amounts are zeroed for documents in the home
									// currency (CurrencyId 0).
									amountCRN = (this.CurrencyId == 0) ? 0 : taxPosition.AmountNettoCurrency;
									amountPLN = taxPosition.AmountNettoPln;
									break;
								case (int)PatternAmount.VatTax:
								case (int)PatternAmount.VatCustomerAttr:
								case (int)PatternAmount.VatCustomerSourceDocumentAttr:
								case (int)PatternAmount.VatPositionGroup:
									amountCRN = (this.CurrencyId == 0) ? 0 : taxPosition.AmountVatCurrency;
									amountPLN = taxPosition.AmountVatPln;
									break;
								case (int)PatternAmount.Brutto:
								case (int)PatternAmount.BruttoCustomerAttr:
								case (int)PatternAmount.BruttoCustomerSourceDocumentAttr:
								case (int)PatternAmount.BruttoPositionGroup:
								case (int)PatternAmount.InvoiceRecalculated:
									amountCRN = (this.CurrencyId == 0) ? 0 : taxPosition.AmountBruttoCurrency;
									amountPLN = taxPosition.AmountBruttoPln;
									break;
							}
							// The position's group name becomes the %p description, minus a
							// trailing colon: "401:" gives "401".
							descriptionDecree = taxPosition.Group.TrimEnd(':');
						}

					}
					else
					{
						// Whole-document totals. The *PositionGroup amount types have no case here
						// and leave both amounts at zero.
						switch (patternOption.AmountType)
						{
							case (int)PatternAmount.Netto:
							case (int)PatternAmount.NettoCustomerAttr:
							case (int)PatternAmount.NettoCustomerSourceDocumentAttr:
								amountCRN = (this.CurrencyId == 0) ? 0 : this.AmountNettoCurrency;
								amountPLN = this.AmountNettoPln;
								break;
							case (int)PatternAmount.VatTax:
							case (int)PatternAmount.VatCustomerAttr:
							case (int)PatternAmount.VatCustomerSourceDocumentAttr:
								amountCRN = (this.CurrencyId == 0) ? 0 : this.AmountVatCurrency;
								amountPLN = this.AmountVatPln;
								break;
							case (int)PatternAmount.Brutto:
							case (int)PatternAmount.BruttoCustomerAttr:
							case (int)PatternAmount.BruttoCustomerSourceDocumentAttr:
							case (int)PatternAmount.InvoiceRecalculated:
								amountCRN = (this.CurrencyId == 0) ? 0 : this.AmountBruttoCurrency;
								amountPLN = this.AmountBruttoPln;
								break;
						}
					}
					//pomijanie zerowych dekretów, gdy bez użycia grup pozycji
					if ((patternOption.AmountType == (int)PatternAmount.Netto || patternOption.AmountType == (int)PatternAmount.NettoCustomerSourceDocumentAttr) && amountPLN == 0.0m)
					{
						// Any zero PLN amount produces no decree. The counter still advances so
						// the next grouped position is processed.
						cnt++;
						continue;
					}
					else if (amountPLN == 0.0m)
					{
						cnt++;
						continue;
					}
					else
					{
						if (amount_percent != 100)
						{
							// Rounded to two places away from zero. For example, 123.45 at 50 % is
							// 61.725 and rounds to 61.73.
							amountPLN = Math.Round(amountPLN * (amount_percent / 100), 2, MidpointRounding.AwayFromZero);
							amountCRN = Math.Round(amountCRN * (amount_percent / 100), 2, MidpointRounding.AwayFromZero);
						}
						int settlementId = -1;
						int settlementCustomerId = -1;
						// For "K" documents the customer name is prefixed, for example "Name,
						// DOC/1", and cut to 250 characters.
						string settlementDescription = this.DocumentNumber;
						if (CustomerType == "K" && !string.IsNullOrEmpty(customerName))
						{
							settlementDescription = $"{customerName}, {this.DocumentNumber}";
							if (settlementDescription.Length > 250)
								settlementDescription = settlementDescription.Substring(0, 250);
						}
						// For sales corrections the settlement kinds are swapped below, so "N"
						// becomes "Z" and vice versa.
						bool revertedDocument = documentType == AccountDocumentTypes.Korekta_sprzedazy;
						// GenerateSettlement 1 settles on the debit account. Its customer comes
						// from the document when the account is a customer placeholder, or from
						// the chart-of-accounts item's ID_POZ_KART otherwise.
						if (patternOption.AccountWn != "" && patternOption.GenerateSettlement == 1)
						{
							if (patternOption.AccountWn.Contains("#o") || patternOption.AccountWn.Contains("#d"))
							{
								if (customerId == -1)
									throw new Exception("Nie można zarejestrować rozrachunku bez kontrahenta");
								else
									settlementCustomerId = customerId;
							}
							else
							{
								DataRow dbRowChartOfAccount = dao.GetAccountSchemaItem(dao.SqlTran, patternOption.AccountWn, financialYearId);

								if (dbRowChartOfAccount != null && dbRowChartOfAccount["ID_POZ_KART"] != DBNull.Value)
									settlementCustomerId = Convert.ToInt32(dbRowChartOfAccount["ID_POZ_KART"]);
								else
								{
									throw new Exception($"Nie można zarejestrować rozrachunku, do konta {patternOption.AccountWn} nie przypisano kontrahenta");
								}
							}
							// The debit side normally records "N" and a correction records "Z".
							// The settled amount is always the document's gross amount (see
							// StoreSettlements).
							settlementId = StoreSettlements(dao, accountDocId, patternOption,
								revertedDocument ? "Z" : "N",
								settlementCustomerId,
								settlementDescription);
						}
						else if (patternOption.AccountMa != "" && patternOption.GenerateSettlement == 2)
						{
							// GenerateSettlement 2 settles on the credit account with the same
							// customer resolution rules as the debit side.
							if (patternOption.AccountMa.Contains("#o") || patternOption.AccountMa.Contains("#d"))
							{
								if (customerId == -1)
									throw new Exception("Nie można zarejestrować rozrachunku bez kontrahenta");
								else
									settlementCustomerId = customerId;
							}
							else
							{
								DataRow dbRowChartOfAccount = dao.GetAccountSchemaItem(dao.SqlTran, patternOption.AccountMa, financialYearId);
								if (dbRowChartOfAccount != null && dbRowChartOfAccount["ID_POZ_KART"] != DBNull.Value)
									settlementCustomerId = Convert.ToInt32(dbRowChartOfAccount["ID_POZ_KART"]);
								else
								{
									throw new Exception($"Nie można zarejestrować rozrachunku, do konta {patternOption.AccountMa} nie przypisano kontrahenta");
								}
							}
							// The credit side normally records "Z" and a correction records "N".
							settlementId = StoreSettlements(dao, accountDocId, patternOption,
								revertedDocument ? "N" : "Z",
								settlementCustomerId,
								settlementDescription);
						}
						// Substitution order: customer accounts, then warehouse, then bracketed
						// property values, then the "@" group name.
						string accountWn = patternOption.AccountWn;
						string accountMa = patternOption.AccountMa;
						if (customerId != -1)
						{
							// For example, "201-#o" with purchaser number "0015" becomes
							// "201-0015". A null number removes the placeholder, because
							// string.Replace treats null as empty.
							accountWn = accountWn.Replace("#o", customerPurchaserAccount).Replace("#d", customerDelivererAccount);
							accountMa = accountMa.Replace("#o", customerPurchaserAccount).Replace("#d", customerDelivererAccount);
						}
						if (!string.IsNullOrEmpty(WarehouseNumber))
						{
							// Every "$" is replaced by the full WarehouseNumber text.
							accountWn = accountWn.Replace("$", WarehouseNumber);
							accountMa = accountMa.Replace("$", WarehouseNumber);
						}
						if (accountWn.Contains("["))
						{
							// Only the first bracketed expression is expanded; see
							// ReplaceCustomValue.
							accountWn = ReplaceCustomValue(accountWn);
						}
						if (accountMa.Contains("["))
						{
							accountMa = ReplaceCustomValue(accountMa);
						}
						if (groupPositions == "@")
						{
							// The group name may carry "$~" metadata and a ":" split for two-sided
							// accounts.
							var groupName = groupedPos[cnt].Group;
							//jeżeli nazwa grupy dla pozycji szukamy parametrów ręcznych nazwy konta
							if (groupName.Contains("$~"))
							{
								// For example, "401$~x|Opis" gives description "Opis",
								// "401$~A|B|C" gives "C (A)", and "401$~Text" gives "Text". In
								// every case the account part is "401".
								string[] groupDef = groupName.Split('$');
								string[] cntDef = groupDef[1].TrimStart(new char[] { '~' }).Split('|');
								if (cntDef.Length == 2)
								{//opis
									descriptionDecree = cntDef[1];
								}
								else if (cntDef.Length == 3)
								{//opis i informacje do analityki nad synetyką
									descriptionDecree = $"{cntDef[2]} ({cntDef[0]})";
								}
								else
								{
									descriptionDecree = groupDef[1].TrimStart(new char[] { '~' });
								}
								groupName = groupDef[0];
							}
							// dwa konta z uzupełnienliem na obu kontach
							if (groupName.Contains(":"))
							{
								// "401:202" puts 401 in place of "@" on the debit side and 202 on
								// the credit side. More than one colon is rejected.
								var groupNameParts = groupName.Split(':');
								if (groupNameParts.Length > 2)
									throw new Exception("Niedozwolone użycie separatora \":\".");
								accountWn = accountWn.Replace("@", groupNameParts[0]);
								accountMa = accountMa.Replace("@", groupNameParts[1]);
							}
							else
							{
								// Both sides marked "@" but no colon would leave the debit and
								// credit accounts identical, which is rejected.
								if (twoSidedCustomerMarker)
									throw new Exception("Niedozwolne użycie symbolu @ po obu stronach dekretu");
								accountWn = accountWn.Replace("@", groupName);
								accountMa = accountMa.Replace("@", groupName);
							}

						}
						// %d, %t and %n all expand to the document number, %c to the customer
						// short name, and %p to the decree description.
						string descr = patternOption.OperationDescription.Replace("%d", this.DocumentNumber).Replace("%t", this.DocumentNumber).Replace("%n", this.DocumentNumber)
							.Replace("%c", this.CustomerShortName).Replace("%p", descriptionDecree);
						// The settlement id, or -1, links the decree to the settlement just
						// written.
						dao.InsertDecree(dao.SqlTran, accountDocId, this.CurrencyCode, accountWn, accountMa,
							amountPLN, amountCRN, descr, financialYearId, settlementId);
						cnt++;
					}
				}
				while (cnt < repeater);

			}
		}
		/// <summary>
		/// Expands the first "[Name]" or "[Name:format]" in an account symbol with the value of
		/// this document's public property Name. For example, "[WarehouseNumber]" inserts the
		/// warehouse text. The property lookup is case-sensitive, and an unknown name throws.
		/// </summary>
		private string ReplaceCustomValue(string account)
		{
			Match m = Regex.Match(account, @"\[(.*?)\]");
			if (m.Success)
			{
				string value = m.Groups[1].Value;
				string outputValue = string.Empty;
				string[] parts = value.Split(':');
				var prop = GetType().GetProperty(parts[0]);
				if (prop != null)
				{
					object propertyValue = prop?.GetValue(this);
					// A format after ":" goes through FormatValue; without one the value is
					// converted with Convert.ToString.
					account = account.Replace($"[{value}]", parts.Length > 1 ? FormatValue(propertyValue, parts[1]) : Convert.ToString(propertyValue));
				}
				else
				{
					throw new Exception("Brak definicji właściwości dokumentu: " + parts[0]);
				}
			}
			return account;
		}
		/// <summary>
		/// Applies the format only to DateTime, decimal, double and int values. Null becomes an
		/// empty string, and other types ignore the format.
		/// </summary>
		private string FormatValue(object value, string format)
		{
			return value switch
			{
				DateTime date => date.ToString(format),
				decimal dec => dec.ToString(format),
				double dbl => dbl.ToString(format),
				int i => i.ToString(format),
				null => string.Empty,
				_ => value.ToString() ?? string.Empty
			};
		}

		/// <summary>
		/// Writes one settlement for a decree option. The amount is always the absolute gross PLN
		/// amount of the whole document, with the absolute gross currency amount unless CurrencyId
		/// is 0. Operation and payment dates come from the option's date sources.
		/// </summary>
		private int StoreSettlements(DaoAccount dao, int accountDocId,
	DaoAccountPatternOption option,
	string settleType,
	int customerId,
	string description)
		{
			DateTime settleOperationDate = DateTime.MinValue;
			switch (option.SettleOperationDate)
			{
				case (int)ClassificationOperation.DelivererInvoiceReceiptDate:
					settleOperationDate = this.DelivererInvoiceReceiptDate;
					break;
				case (int)ClassificationOperation.BusinessTransactionDate:
					settleOperationDate = this.BusinessTransactionDate;
					break;
				case (int)ClassificationOperation.InvoiceDate:
					settleOperationDate = this.DocumentDate;
					break;
				case (int)ClassificationOperation.PaymentDate:
					settleOperationDate = this.PaymentDate;
					break;
				case (int)ClassificationOperation.DelivererInvoiceIssueDate:
					settleOperationDate = this.DelievereInvoiceDate;
					break;
				case (int)ClassificationOperation.SaleCorrectionVatRateOther:
					settleOperationDate = this.BusinessTransactionDate;
					break;
				case (int)ClassificationOperation.VatRR20:
					settleOperationDate = this.BusinessTransactionDate.AddDays(30);
					break;
				case (int)ClassificationOperation.MK:
					settleOperationDate = this.DocumentDate;
					break;
				case (int)ClassificationOperation.VatRR8:
					settleOperationDate = this.BusinessTransactionDate.AddDays(7);
					break;
				case (int)ClassificationOperation.MKV:
					settleOperationDate = this.DocumentDate.AddDays(14);
					break;
				case (int)ClassificationOperation.OPVBO:
					settleOperationDate = this.BusinessTransactionDate;
					break;
				case (int)ClassificationOperation.MonthLastDay:
					// The last day of the month or quarter of the business transaction date.
					settleOperationDate = GetLastDayOfMonth(BusinessTransactionDate);
					break;
				case (int)ClassificationOperation.QuarterLastDay:
					settleOperationDate = GetLastDayOfQuarter(BusinessTransactionDate);
					break;
				case (int)ClassificationOperation.KSeF:
					settleOperationDate = (this.KSeFInvoiceDate.HasValue && this.KSeFInvoiceDate.HasValue) ? this.KSeFInvoiceDate.Value : DateTime.MinValue;
					break;
			}
			// An unset payment date falls back to the document date. No other source has a
			// fallback.
			if (option.SettleOperationDate == (int)ClassificationOperation.PaymentDate && settleOperationDate == DateTime.MinValue)
				settleOperationDate = this.DocumentDate; //jezeli nie ma płatności w naglówku to dajemy w tym dniu
			if (settleOperationDate == DateTime.MinValue)
				throw new Exception("Nieobsługiwane źródło daty operacji (" + option.SettleOperationDate + ")");

			DateTime settlePaymentDate = DateTime.MinValue;
			switch (option.SettlePaymentDate)
			{
				case (int)ClassificationOperation.DelivererInvoiceReceiptDate:
					settlePaymentDate = this.DelivererInvoiceReceiptDate;
					break;
				case (int)ClassificationOperation.BusinessTransactionDate:
					settlePaymentDate = this.BusinessTransactionDate;
					break;
				case (int)ClassificationOperation.InvoiceDate:
					settlePaymentDate = this.DocumentDate;
					break;
				case (int)ClassificationOperation.PaymentDate:
					settlePaymentDate = this.PaymentDate;
					break;
				case (int)ClassificationOperation.DelivererInvoiceIssueDate:
					settlePaymentDate = this.DelievereInvoiceDate;
					break;
				case (int)ClassificationOperation.SaleCorrectionVatRateOther:
					settlePaymentDate = this.BusinessTransactionDate;
					break;
				case (int)ClassificationOperation.VatRR20:
					settlePaymentDate = this.BusinessTransactionDate.AddDays(30);
					break;
				case (int)ClassificationOperation.MK:
					settlePaymentDate = this.DocumentDate;
					break;
				case (int)ClassificationOperation.VatRR8:
					settlePaymentDate = this.BusinessTransactionDate.AddDays(7);
					break;
				case (int)ClassificationOperation.MKV:
					settlePaymentDate = this.DocumentDate.AddDays(14);
					break;
				case (int)ClassificationOperation.OPVBO:
					settlePaymentDate = this.BusinessTransactionDate;
					break;
				case (int)ClassificationOperation.MonthLastDay:
					settlePaymentDate = GetLastDayOfMonth(BusinessTransactionDate);
					break;
				case (int)ClassificationOperation.QuarterLastDay:
					settlePaymentDate = GetLastDayOfQuarter(BusinessTransactionDate);
					break;
				case (int)ClassificationOperation.KSeF:
					settlePaymentDate = (this.KSeFInvoiceDate.HasValue && this.KSeFInvoiceDate.HasValue) ? this.KSeFInvoiceDate.Value : DateTime.MinValue;
					break;
			}
			if (option.SettlePaymentDate == (int)ClassificationOperation.PaymentDate && settlePaymentDate == DateTime.MinValue)
				settlePaymentDate = this.DocumentDate; //jezeli nie ma płatności w naglówku to dajemy w tym dniu
			if (settlePaymentDate == DateTime.MinValue)
				throw new Exception("Nieobsługiwane źródło daty płatności (" + option.SettlePaymentDate + ")");
			return dao.InsertSettlement(dao.SqlTran, accountDocId,
				settleOperationDate, //termin 
				settleType, //nalezność-zobowiazanie
				customerId,//kontrahent
				this.currencyCode,//waluta rozliczenia
				Math.Abs(Convert.ToDecimal(AmountBruttoPln)),
				CurrencyId == 0 ? 0 : Math.Abs(Convert.ToDecimal(AmountBruttoCurrency)),
				settlePaymentDate, //daty płatności rozliczenia na podtawie zasad
				description);//opis
		}

		/// <summary>
		/// Writes one settlement for a tax-book entry. The amount follows the entry's
		/// SettleAmountType, taken from the document or the current grouped position; an unknown
		/// type settles 0. Unlike the decree overload, an unset PaymentDate is not replaced and is
		/// rejected.
		/// </summary>
		private int StoreSettlements(DaoAccount dao, int accountDocId,
		DaoAccountPatternBookEntry be, 
		decimal amountNetto, decimal amountNettoCurr,
		decimal amountVat, decimal amountVatCurr,
		decimal amountBrutto, decimal amountBruttoCurr,

		int customerId,
		string description)
		{
			decimal amount;
			decimal amountCurr;
			amount = 0.0m;
			amountCurr = 0.0m;
			switch (be.SettleAmountType)
			{
				case (int)BookEntryAmount.Netto:
					amount = amountNetto;
					amountCurr = amountNettoCurr;
					break;
				case (int)BookEntryAmount.Vat:
					amount = amountVat;
					amountCurr = amountVatCurr;
					break;
				case (int)BookEntryAmount.Brutto:
					amount = amountBrutto;
					amountCurr = amountBruttoCurr;
					break;
				case (int)BookEntryAmount.NettoCustomerAttr:
					amount = amountNetto;
					amountCurr = amountNettoCurr;
					break;
				case (int)BookEntryAmount.VatCustomerAttr:
					amount = amountVat;
					amountCurr = amountVatCurr;
					break;
				case (int)BookEntryAmount.BruttoCustomerAttr:
					amount = amountBrutto;
					amountCurr = amountBruttoCurr;
					break;
				default:
					break;
			}
			DateTime settleOperationDate = DateTime.MinValue;
			switch (be.SettleOperationDate)
			{
				case (int)ClassificationOperation.DelivererInvoiceReceiptDate:
					settleOperationDate = this.DelivererInvoiceReceiptDate;
					break;
				case (int)ClassificationOperation.BusinessTransactionDate:
					settleOperationDate = this.BusinessTransactionDate;
					break;
				case (int)ClassificationOperation.InvoiceDate:
					settleOperationDate = this.DocumentDate;
					break;
				case (int)ClassificationOperation.PaymentDate:
					settleOperationDate = this.PaymentDate;
					break;
				case (int)ClassificationOperation.DelivererInvoiceIssueDate:
					settleOperationDate = this.DelievereInvoiceDate;
					break;
				case (int)ClassificationOperation.SaleCorrectionVatRateOther:
					settleOperationDate = this.BusinessTransactionDate;
					break;
				case (int)ClassificationOperation.VatRR20:
					settleOperationDate = this.BusinessTransactionDate.AddDays(30);
					break;
				case (int)ClassificationOperation.MK:
					settleOperationDate = this.DocumentDate;
					break;
				case (int)ClassificationOperation.VatRR8:
					settleOperationDate = this.BusinessTransactionDate.AddDays(7);
					break;
				case (int)ClassificationOperation.MKV:
					settleOperationDate = this.DocumentDate.AddDays(14);
					break;
				case (int)ClassificationOperation.OPVBO:
					settleOperationDate = this.BusinessTransactionDate;
					break;
				case (int)ClassificationOperation.MonthLastDay:
					settleOperationDate = GetLastDayOfMonth(BusinessTransactionDate);
					break;
				case (int)ClassificationOperation.QuarterLastDay:
					settleOperationDate = GetLastDayOfQuarter(BusinessTransactionDate);
					break;
				case (int)ClassificationOperation.KSeF:
					settleOperationDate = (this.KSeFInvoiceDate.HasValue && this.KSeFInvoiceDate.HasValue) ? this.KSeFInvoiceDate.Value : DateTime.MinValue;
					break;
			}
			if (settleOperationDate == DateTime.MinValue)
				throw new Exception("Nieobsługiwane źródło daty operacji (" + be.SettleOperationDate + ")");

			DateTime settlePaymentDate = DateTime.MinValue;
			switch (be.SettlePaymentDate)
			{
				case (int)ClassificationOperation.DelivererInvoiceReceiptDate:
					settlePaymentDate = this.DelivererInvoiceReceiptDate;
					break;
				case (int)ClassificationOperation.BusinessTransactionDate:
					settlePaymentDate = this.BusinessTransactionDate;
					break;
				case (int)ClassificationOperation.InvoiceDate:
					settlePaymentDate = this.DocumentDate;
					break;
				case (int)ClassificationOperation.PaymentDate:
					settlePaymentDate = this.PaymentDate;
					break;
				case (int)ClassificationOperation.DelivererInvoiceIssueDate:
					settlePaymentDate = this.DelievereInvoiceDate;
					break;
				case (int)ClassificationOperation.SaleCorrectionVatRateOther:
					settlePaymentDate = this.BusinessTransactionDate;
					break;
				case (int)ClassificationOperation.VatRR20:
					settlePaymentDate = this.BusinessTransactionDate.AddDays(30);
					break;
				case (int)ClassificationOperation.MK:
					settlePaymentDate = this.DocumentDate;
					break;
				case (int)ClassificationOperation.VatRR8:
					settlePaymentDate = this.BusinessTransactionDate.AddDays(7);
					break;
				case (int)ClassificationOperation.MKV:
					settlePaymentDate = this.DocumentDate.AddDays(14);
					break;
				case (int)ClassificationOperation.OPVBO:
					settlePaymentDate = this.BusinessTransactionDate;
					break;
				case (int)ClassificationOperation.MonthLastDay:
					settlePaymentDate = GetLastDayOfMonth(BusinessTransactionDate);
					break;
				case (int)ClassificationOperation.QuarterLastDay:
					settlePaymentDate = GetLastDayOfQuarter(BusinessTransactionDate);
					break;
				case (int)ClassificationOperation.KSeF:
					settlePaymentDate = (this.KSeFInvoiceDate.HasValue && this.KSeFInvoiceDate.HasValue) ? this.KSeFInvoiceDate.Value : DateTime.MinValue;
					break;
			}
			if (settlePaymentDate == DateTime.MinValue)
				throw new Exception("Nieobsługiwane źródło daty płatności (" + be.SettlePaymentDate + ")");
			// A trade-attribute entry without a resolved customer is settled against customer id
			// 1.
			if (be.UseForContactType == (int)BookEntryCustomerAttribute.Trade && customerId == -1)
				customerId = 1; //przepisujemy domyslny kod kontrahenta z handlowego
			// GenerateSettlement 1 records "N" and any other value records "Z". Corrections are
			// not flipped here.
			return dao.InsertSettlement(dao.SqlTran, accountDocId,
				settleOperationDate, //termin 
				be.GenerateSettlement == 1 ? "N" : "Z", //nalezność-zobowiazanie
				customerId,//kontrahent
				this.currencyCode,//waluta rozliczenia
				Math.Abs(amount),
				CurrencyId == 0 ? 0 : Math.Abs(amountCurr),
				settlePaymentDate, //daty płatności rozliczenia na podtawie zasad
				description);//opis
		}
		/// <summary>
		/// Writes one VAT register header per pattern register that passes marker filtering, then
		/// its rate items, procedures and GTU codes. Returns whether any purchase ("N") or sale
		/// ("O") register was written.
		/// </summary>
		private (bool fillVatPurchasePeriod, bool fillVatSalePeriod) StoreTaxRegister(
			DaoAccount dao,
			int accountDocId,
			DaoAccountPatterns patterns,
			string creator)
		{
			bool fillVatPurchasePeriod = false;
			bool fillVatSalePeriod = false;
			foreach (DaoAccountPatternRegister patternRegister in patterns.Registers)
			{
				#region FilterOptions
				// Set when a GRUPA_REJESTRU marker is evaluated. It restricts which tax values
				// feed this register.
				string markerGroupedTax = null;
				//pomijanie rejestrów w zależności od danych w dokumencie i ustawień
				if (patternRegister.MarkersRule == (int)StoreRules.ExcludeOnMatch && patternRegister.Markers.Count > 0)
				{
					// As in StoreDecrees, any register with the ExcludeOnMatch rule and markers is
					// skipped outright.
					continue;
				}
				if (patternRegister.MarkersRule > (int)StoreRules.ExcludeOnMatch && patternRegister.Markers.Count > 0)
				{
					bool evalResult = (patternRegister.MarkersRule == (int)StoreRules.ExcludeOnMiss) ? true : false;
					//najpLepiej nie używać wszystkich i grypowania pozycji,
					//ponewaz sa przypadki w których nie wszystkie warunki są spełnione
					//tylko przykłąd markera z innej grupy warunku spełnia warunek w której to grupie go nie ma
					//to samo dotyczy wyszukiwania rejestru po markerach, bo nie wszystkie warunki wyszukiawnia spełnione tylko jednego markera
					foreach (string marker in patternRegister.Markers.Keys)
					{
						if (marker.Contains("$"))
						{
							string[] markerDef = marker.Split('$');
							string markerFieldName = marker.Split('$')[0];
							string markerFieldValue = getDataFieldValueForMarker(markerFieldName, marker.Split('$')[1]);
							bool ifval = patternRegister.Markers.ContainsKey($"{markerFieldName}${markerFieldValue}");
							// The value is the group name when the group exists, and empty
							// otherwise; empty later means no restriction.
							if (markerFieldName == MARKER_GROUP_TAXREG)
								markerGroupedTax = markerFieldValue;
							if (patternRegister.MarkersRule == (int)StoreRules.IncludeOnMatch && ifval)
							{
								evalResult = true;
								break;
							}
							else if (patternRegister.MarkersRule == (int)StoreRules.ExcludeOnMiss && !ifval)
							{
								evalResult = false;
								break;
							}
							else if (patternRegister.MarkersRule == (int)StoreRules.IncludeOnMiss && !ifval)
							{
								evalResult = true;
								break;
							}
						}
					}
					if (!evalResult)
					{
						continue;
					}
				}
				#endregion FilterOptions

				//rejestr vat
				int vatRegister_Id = dao.GetRegisterVatNameId(dao.SqlTran, patternRegister.VatRegister);
				// This switch also accepts OPVBO and the month or quarter end, which the
				// booking-date switch in Register does not.
				DateTime vatOperationDate = DateTime.MinValue;
				switch (patternRegister.VatDateSource)
				{
					case (int)ClassificationOperation.DelivererInvoiceReceiptDate:
						vatOperationDate = this.DelivererInvoiceReceiptDate;
						break;
					case (int)ClassificationOperation.BusinessTransactionDate:
						vatOperationDate = this.BusinessTransactionDate;
						break;
					case (int)ClassificationOperation.InvoiceDate:
						vatOperationDate = this.DocumentDate;
						break;
					case (int)ClassificationOperation.PaymentDate:
						vatOperationDate = this.PaymentDate;
						break;
					case (int)ClassificationOperation.DelivererInvoiceIssueDate:
						vatOperationDate = this.DelievereInvoiceDate;
						break;
					case (int)ClassificationOperation.SaleCorrectionVatRateOther:
						vatOperationDate = this.BusinessTransactionDate;
						break;
					case (int)ClassificationOperation.VatRR20:
						vatOperationDate = this.BusinessTransactionDate.AddDays(30);
						break;
					case (int)ClassificationOperation.MK:
						vatOperationDate = this.DocumentDate;
						break;
					case (int)ClassificationOperation.VatRR8:
						vatOperationDate = this.BusinessTransactionDate.AddDays(7);
						break;
					case (int)ClassificationOperation.MKV:
						vatOperationDate = this.DocumentDate.AddDays(14);
						break;
					case (int)ClassificationOperation.OPVBO:
						vatOperationDate = this.BusinessTransactionDate;
						break;
					case (int)ClassificationOperation.MonthLastDay:
						vatOperationDate = GetLastDayOfMonth(BusinessTransactionDate);
						break;
					case (int)ClassificationOperation.QuarterLastDay:
						vatOperationDate = GetLastDayOfQuarter(BusinessTransactionDate);
						break;
					case (int)ClassificationOperation.KSeF:
						vatOperationDate = (this.KSeFInvoiceDate.HasValue && this.KSeFInvoiceDate.HasValue) ? this.KSeFInvoiceDate.Value : DateTime.MinValue;
						break;
				}
				if (vatOperationDate == DateTime.MinValue)
					throw new Exception("Nieobsługiwane źródło daty rejsetru VAT (" + patternRegister.VatDateSource + ")");

				// The header records sale ("S") for DocumetnType 0 and purchase ("Z") for anything
				// else, with an empty document number.
				int vatEvidence_Id = dao.InsertVatRegister(dao.SqlTran, accountDocId, patternRegister.VatRegisterType,
					patternRegister.VatRegister,
					patternRegister.AmountType,
					-1,
					false,
					0,
					vatRegister_Id,
					"", //numer dokumentu określany w procesie zapisu typu odwrotnego obciązenia
					this.DocumetnType == 0 ? "S" : "Z",
					vatOperationDate,
					taxDocType,
					false,
					creator);

				// Without a group restriction the register gets every per-rate tax value.
				List<DaoExternalTaxValues> taxValue = TaxValues;
				// A resolved group plus available positions rebuilds the rate lines from positions
				// in that group, summed per tax id. For example, two positions at the same tax id
				// with net 100 and 50 give one item of 150. Only PLN amounts are summed.
				if (!string.IsNullOrEmpty(markerGroupedTax) && Positions != null && Positions.Count > 0)
				{
					//grupowanie po stawkach
					Dictionary<int, DaoExternalTaxValues> dicTaxValues = new Dictionary<int, DaoExternalTaxValues>();
					foreach (DaoExternalTaxValues taxPosition in Positions)
					{
						List<string> groupNames = new List<string>();
						string[] gr = taxPosition.Group.Split(',');
						foreach (string grp in gr)
						{
							// Any "$" suffix in a position's group is ignored when matching, so
							// "401$~Opis" counts as group "401".
							string[] def = grp.Split("$");
							groupNames.Add(def[0]);
						}
						if (!groupNames.Contains(markerGroupedTax))
						{
							continue;
						}
						else
						{
							if (dicTaxValues.ContainsKey(taxPosition.TaxId))
							{
								dicTaxValues[taxPosition.TaxId].AmountNettoPln += taxPosition.AmountNettoPln;
								dicTaxValues[taxPosition.TaxId].AmountVatPln += taxPosition.AmountVatPln;
								dicTaxValues[taxPosition.TaxId].AmountBruttoPln += taxPosition.AmountBruttoPln;
							}
							else
							{
								var taxData = new DaoExternalTaxValues();
								taxData.TaxId = taxPosition.TaxId;
								taxData.TaxRate = taxPosition.TaxRate;
								// The group name of the first position for each tax id is kept.
								taxData.Group = taxPosition.Group;
								taxData.AmountNettoPln = taxPosition.AmountNettoPln;
								taxData.AmountVatPln = taxPosition.AmountVatPln;
								taxData.AmountBruttoPln = taxPosition.AmountBruttoPln;
								dicTaxValues.Add(taxPosition.TaxId, taxData);
							}
						}
					}
					// Cleared because the regrouped list already holds only that group, so the
					// filter below must not apply again.
					markerGroupedTax = null;
					taxValue = dicTaxValues.Values.ToList();
				}

				foreach (DaoExternalTaxValues taxPosition in taxValue)
				{
					// When tax values are used directly, only exact Group matches are written.
					if (!string.IsNullOrEmpty(markerGroupedTax) && taxPosition.Group != markerGroupedTax)
					{
						continue;
					}
					dao.InsertVatRegisterItem(dao.SqlTran, vatEvidence_Id,
						taxPosition.TaxId,
						taxPosition.TaxRate,
						taxPosition.AmountNettoPln,
						taxPosition.AmountVatPln,
						taxPosition.AmountBruttoPln,
						false,
						0,
						"B",//wybór tylko podatkow związanych z bazą podatkową
						creator);
				}
				// Every register written for this document receives all VAT procedures and GTU
				// codes.
				if (taxProcedures != null)
				{
					foreach (DaoExternalTaxProcedure taxProcedure in TaxProcedures)
					{
						dao.InsertVatRegisterTaxProcedure(dao.SqlTran, vatEvidence_Id, taxProcedure.Id, taxProcedure.Position);
					}
				}
				if (Gtu != null)
				{
					foreach (DaoExterlnalGtu gtu in Gtu)
					{
						dao.InsertVatRegisterGtu(dao.SqlTran, vatEvidence_Id, gtu.Id, gtu.Position);
					}
				}
				// Once a flag is set it stays set for the remaining registers.
				if (!fillVatSalePeriod)
					fillVatSalePeriod = patternRegister.VatRegisterType == "O";
				if (!fillVatPurchasePeriod)
					fillVatPurchasePeriod = patternRegister.VatRegisterType == "N";
			}
			return (fillVatPurchasePeriod, fillVatSalePeriod);
		}
		/// <summary>
		/// Tax-book counterpart of StoreDecrees. It writes one book entry per applicable pattern
		/// entry, or one per grouped position when the entry description contains "@", with
		/// optional settlement. Amounts go to be.ColumnNumber plus an optional attribute amount.
		/// </summary>
		public void StoreBookEntry(DaoAccount dao,
			int accountDocId,
			DateTime accountDate,
			DaoAccountPatterns pattern,
			int customerId,
			int financialYearId,
			string _operator)
		{
			AccountDocumentTypes documentType = this.GetDocumentKind(pattern.DocType);
			#region StoreBookEntry
			foreach (DaoAccountPatternBookEntry be in pattern.BookEntries)
			{
				string groupPositions = null; //gdy nie null to definiuje grupę pozycji z DaoAccountPatternOption.GroupedPositions

				decimal amount_percent = 100;
				#region FilterOptions
				// Customer-attribute entries need a resolved customer, and trade-attribute entries
				// apply only when there is none.
				if (be.UseForContactType == (int)BookEntryCustomerAttribute.Customer && customerId == -1) // konta do których sie nie odwołujemy
				{
					continue;
				}
				if (be.UseForContactType == (int)BookEntryCustomerAttribute.Trade && customerId != -1) // konta do których sie nie odwołujemy
				{
					continue;
				}
				#endregion FilterOptions


				//grupowanie pozycji 
				if (be.MarkersRule == (int)StoreRules.ExcludeOnMatch && be.Markers.Count > 0)
				{
					// As in StoreDecrees, an entry with the ExcludeOnMatch rule and markers is
					// skipped outright.
					continue;
				}
				if (be.MarkersRule > (int)StoreRules.ExcludeOnMatch && be.Markers.Count > 0)
				{
					bool evalResult = (be.MarkersRule == (int)StoreRules.ExcludeOnMiss) ? true : false;
					foreach (string marker in be.Markers.Keys)
					{
						if (marker.Contains("$"))
						{
							string[] markerDef = marker.Split('$');
							if (marker.Split('$')[0] == MARKER_AMOUNT_PERCENT)
							{
								// For example, "PROCENT_KWOTY$25" makes the posted amounts a
								// quarter of the source amounts.
								amount_percent = Convert.ToDecimal((marker.Split('$')[1]));
								break; //wykrywamy wczesnie aby szybko obliczyc
							}
						}
					}
					//najpLepiej nie używać wszystkich i grypowania pozycji,
					//ponewaz sa przypadki w których nie wszystkie warunki są spełnione
					//tylko przykłąd markera z innej grupy warunku spełnia warunek w której to grupie go nie ma
					//to samo dotyczy wyszukiwania rejestru po markerach, bo nie wszystkie warunki wyszukiawnia spełnione tylko jednego markera
					foreach (string marker in be.Markers.Keys)
					{
						if (marker.Contains("$"))
						{
							string[] markerDef = marker.Split('$');
							string markerFieldName = marker.Split('$')[0];
							string markerFieldValue = getDataFieldValueForMarker(markerFieldName, marker.Split('$')[1]);
							// The same match rules as StoreDecrees; a GRUPA_POZYCJI marker also
							// selects the position group.
							bool ifval = be.Markers.ContainsKey($"{markerFieldName}${markerFieldValue}");
							if (markerFieldName == MARKER_GROUP_POSITIONS)
								groupPositions = markerFieldValue;
							if (markerFieldName == MARKER_AMOUNT_PERCENT) //po obliczeniu wartości na górze bo nie można grupować z innymi markerami
							{
								if (be.Markers.Count == 1)
									ifval = true;
								else
									continue;
							}
							if (be.MarkersRule == (int)StoreRules.IncludeOnMatch && ifval)
							{
								evalResult = true;
								break;
							}
							else if (be.MarkersRule == (int)StoreRules.ExcludeOnMiss && !ifval)
							{
								evalResult = false;
								break;
							}
							else if (be.MarkersRule == (int)StoreRules.IncludeOnMiss && !ifval)
							{
								evalResult = true;
								break;
							}
						}
					}
					if (!evalResult)
					{
						continue;
					}
				}
				//obługa pozycji zgrupowanych po grupach
				List<DaoExternalTaxValues> groupedPos = null;
				// For book entries the "@" placeholder sits in the pattern description, not in
				// account symbols.
				if (be.PatternDescription.Contains("@"))
				{
					if (!string.IsNullOrEmpty(groupPositions))
					{
						throw new Exception("Niedozwolne użycie symbolu @ w księdze podatkowej z jednoczenym użyciem znacznika grupowania pozycji");
					}
					// groupedPositions must be non-null here. An empty list skips the entry.
					if (groupedPositions.Count == 0)
						continue;
					groupedPos = groupedPositions;
					groupPositions = "@"; //z pozycji odczytuje nazwę grupy
				}
				else
				{
					if (!string.IsNullOrEmpty(groupPositions))
					{
						var groupedPosition = GetGroupedPosition(groupPositions);
						if (groupedPosition == null)
							throw new Exception("Brak definicji pozycji dla grupy: " + groupPositions);
						groupedPos = new List<DaoExternalTaxValues> { GetGroupedPosition(groupPositions) };
					}
				}

				// Runs at least once. With "@" it runs once per grouped position.
				int repeater = groupedPos == null || groupedPos.Count == 0 ? 1 : groupedPos.Count;
				int cnt = 0;
				do
				{
					decimal amountM_att = 0;
					decimal amountM_att_CRN = 0;

					decimal amountPLN = 0.0m;
					decimal amountCRN = 0.0m;

					var descriptionDecree = DocumentDescription;
					// The document totals feed the settlement; for a grouped position they are
					// replaced below by that position's amounts.
					decimal documentAmountNetPLN = this.AmountNettoPln;
					decimal documentAmountVatPLN = this.AmountVatPln;
					decimal documentAmountBruPLN = this.AmountBruttoPln;
					decimal documentAmountNetCRN = this.AmountNettoCurrency;
					decimal documentAmountVatCRN = this.AmountVatCurrency;
					decimal documentAmountBruCRN = this.AmountBruttoCurrency;
					if (!string.IsNullOrEmpty(groupPositions))
					{
						{
							if (groupedPos == null)
							{
								if (groupPositions != "@")
									throw new Exception("Brak definicji pozycji dla grupy: " + groupPositions);
								throw new Exception($"Wymagane grupowanie pozycji dla księgi podatkowej");
							}
							var taxPosition = groupedPos[cnt];
							documentAmountNetPLN = taxPosition.AmountNettoPln;
							documentAmountVatPLN = taxPosition.AmountVatPln;
							documentAmountBruPLN = taxPosition.AmountBruttoPln;
							documentAmountNetCRN = taxPosition.AmountNettoCurrency;
							documentAmountVatCRN = taxPosition.AmountVatCurrency;
							documentAmountBruCRN = taxPosition.AmountBruttoCurrency;
							switch (be.AmountType)
							{
								case (int)BookEntryAmount.Netto:
									amountPLN = taxPosition.AmountNettoPln;
									amountCRN = taxPosition.AmountNettoCurrency;
									break;
								case (int)BookEntryAmount.Vat:
									amountPLN = taxPosition.AmountVatPln;
									amountCRN = taxPosition.AmountVatCurrency;
									break;
								case (int)BookEntryAmount.Brutto:
									amountPLN = taxPosition.AmountBruttoPln;
									amountCRN = taxPosition.AmountBruttoCurrency;
									break;
								case (int)BookEntryAmount.NettoCustomerAttr:
									amountPLN = taxPosition.AmountNettoPln;
									amountCRN = taxPosition.AmountNettoCurrency;
									break;
								case (int)BookEntryAmount.VatCustomerAttr:
									amountPLN = taxPosition.AmountVatPln;
									amountCRN = taxPosition.AmountVatCurrency;
									break;
								case (int)BookEntryAmount.BruttoCustomerAttr:
									amountPLN = taxPosition.AmountBruttoPln;
									amountCRN = taxPosition.AmountBruttoCurrency;
									break;
								default:
									throw new Exception("Nieobsługiwany typ kwoty: " + be.AmountType);
							}
							// ForCustomerDebit moves the amount into the attribute column and
							// zeroes the main one, so 100 becomes main 0 and attribute 100.
							// ForCustomerDebitAndBoth posts it in both: 100 and 100.
							switch (be.AdditionalAmountType)
							{
								case (int)BookEntryAdditionalAmount.None:
									amountM_att = 0;
									break;
								case (int)BookEntryAdditionalAmount.ForCustomerDebit:
									amountM_att = amountPLN;
									amountPLN = 0;
									amountM_att_CRN = amountCRN;
									amountCRN = 0;
									break;
								case (int)BookEntryAdditionalAmount.ForCustomerDebitAndBoth:
									amountM_att = amountPLN;
									amountM_att_CRN = amountCRN;
									break;
							}
							descriptionDecree = taxPosition.Group.TrimEnd(':');
						}

					}
					else
					{
						// An unknown amount type is an error here, while StoreDecrees leaves such
						// amounts at zero.
						switch (be.AmountType)
						{
							case (int)BookEntryAmount.Netto:
								amountPLN = AmountNettoPln;
								amountCRN = AmountNettoCurrency;
								break;
							case (int)BookEntryAmount.Vat:
								amountPLN = AmountVatPln;
								amountCRN = AmountVatCurrency;
								break;
							case (int)BookEntryAmount.Brutto:
								amountPLN = AmountBruttoPln;
								amountCRN = AmountBruttoCurrency;
								break;
							case (int)BookEntryAmount.NettoCustomerAttr:
								amountPLN = AmountNettoPln;
								amountCRN = AmountNettoCurrency;
								break;
							case (int)BookEntryAmount.VatCustomerAttr:
								amountPLN = AmountVatPln;
								amountCRN = AmountVatCurrency;
								break;
							case (int)BookEntryAmount.BruttoCustomerAttr:
								amountPLN = AmountBruttoPln;
								amountCRN = AmountBruttoCurrency;
								break;
							default:
								throw new Exception("Nieobsługiwany typ kwoty: " + be.AmountType);

						}
						switch (be.AdditionalAmountType)
						{
							case (int)BookEntryAdditionalAmount.None:
								amountM_att = 0;
								break;
							case (int)BookEntryAdditionalAmount.ForCustomerDebit:
								amountM_att = amountPLN;
								amountPLN = 0;
								amountM_att_CRN = amountCRN;
								amountCRN = 0;
								break;
							case (int)BookEntryAdditionalAmount.ForCustomerDebitAndBoth:
								amountM_att = amountPLN;
								amountM_att_CRN = amountCRN;
								break;
						}
					}
					// Scales only the main amounts; the attribute amounts keep the unscaled value.
					// Zero amounts are still posted.
					if (amount_percent != 100)
					{
						amountPLN = Math.Round(amountPLN * (amount_percent / 100), 2, MidpointRounding.AwayFromZero);
						amountCRN = Math.Round(amountCRN * (amount_percent / 100), 2, MidpointRounding.AwayFromZero);
					}
					// Here the group metadata only changes the %p description. Account symbols are
					// not involved.
					if (groupPositions == "@")
					{
						var groupName = groupedPos[cnt].Group;
						//jeżeli nazwa grupy dla pozycji szukamy parametrów ręcznych nazwy konta
						if (groupName.Contains("$~"))
						{
							string[] groupDef = groupName.Split('$');
							string[] cntDef = groupDef[1].TrimStart(new char[] { '~' }).Split('|');
							if (cntDef.Length == 2)
							{//opis
								descriptionDecree = cntDef[1];
							}
							else if (cntDef.Length == 3)
							{//opis i informacje do analityki nad synetyką
								descriptionDecree = $"{cntDef[2]} ({cntDef[0]})";
							}
							else
							{
								descriptionDecree = groupDef[1].TrimStart(new char[] { '~' });
							}
						}
					}
					// The same placeholders as in decrees: %d, %t and %n give the document number,
					// %c the customer short name, and %p the description.
					string descr = be.OperationDescription;

					descr = descr.Replace("%d", this.DocumentNumber);
					descr = descr.Replace("%t", this.DocumentNumber);
					descr = descr.Replace("%n", this.DocumentNumber);
					descr = descr.Replace("%c", this.CustomerShortName);
					descr = descr.Replace("%p", descriptionDecree);

					int settlementId = -1;

					// The settlement uses the unscaled document or position amounts and the
					// expanded entry description.
					if (be.GenerateSettlement != (int)BookEntryRatringType.Null)
					{
						settlementId = StoreSettlements(dao, accountDocId, be, 
							documentAmountNetPLN, 
							documentAmountNetCRN, 
							documentAmountVatPLN, 
							documentAmountVatCRN, 
							documentAmountBruPLN, 
							documentAmountBruCRN, 
							customerId, descr);
					}

					// The currency code is passed for both the main and the attribute amount. Each
					// attribute amount is 0 unless an additional amount type was set.
					dao.insertBookEntry(accountDocId, financialYearId, be.ColumnNumber, amountPLN, amountM_att,
										this.CurrencyCode, amountCRN, -1, this.CurrencyCode, amountM_att_CRN,
										-1, descr, be.Comments, settlementId, _operator);
					cnt++;
				}
				while (cnt < repeater);
			}
			#endregion StoreBookEntry
		}
	}
}
