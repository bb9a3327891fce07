/*
 * Downloads invoices from KSeF into the company database while a small progress window is shown.
 * When the form is shown, the Shown handler reads the date-window and subject-type settings,
 * decodes the current user's certificate, initialises and authorises the shared KSeFTool, then
 * writes every downloaded invoice inside one writable transaction. It counts each invoice in a
 * public counter. GetDocKindId assigns each invoice a document kind from the rule sets loaded from
 * the database. Abort cancels the token source created before authorisation; any exception rolls
 * back and sets DialogResult to Abort, while success commits, stores the next start date and sets
 * OK.
 */
using ExternalAccountancy.DaoCore;
using ExternalAccountancy.KSeF_;
using FirebirdSql.Data.FirebirdClient;
using KSeF.Client.Core.Models.Authorization;
using KSeF.Client.Core.Models.Invoices;
using ExternalAccountancy.Utils;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ExternalAccountancy.Forms
{
	public partial class KSeFImportInvoicesForm : Form
	{
		/// <summary>
		/// Assigned just before authorisation, and the Abort button is enabled only after that, so
		/// the click handler can dereference it.
		/// </summary>
		private CancellationTokenSource? CTS;
		/// <summary>
		/// Imported counts invoices stored with header, subjects and XML; Skipped counts KSeF
		/// numbers already present; Invalid counts invoices whose full header insert threw.
		/// </summary>
		public int Imported = 0;
		public int Skipped = 0;
		public int Invalid = 0;

		public KSeFImportInvoicesForm()
		{
			InitializeComponent();
		}
	
		/// <summary>
		/// An async void handler: every exception from the awaited calls is caught below, and
		/// finally closes the DAO on both paths.
		/// </summary>
		private async void KSeFImportInvoicesForm_Shown(object sender, EventArgs e)
		{
			var daoKSeF = new ExternalAccountancy.Dao.DaoKSeFImport();
			var daoUser = new ExternalAccountancy.Dao.DaoUser();
			var daoSett = new ExternalAccountancy.Dao.DaoGlobalSettings();
			FbTransaction? trans = null;
			try
			{
				string ksefUrl = ConfigurationManager.AppSettings["AppSettings.KSeFUrl"].TrimEnd('/');
				string ksefQrUrl = ConfigurationManager.AppSettings["AppSettings.KSeFQrUrl"].TrimEnd('/');
				bool subject1 = false;
				bool subject2 = false;
				// toDate is taken before the download and saved later as the next start date, so
				// the next run overlaps this one; the overlap is absorbed by the already-imported
				// check. The default start is three months back, shifted forward by 12 hours.
				DateTime toDate = DateTime.UtcNow;
				DateTime fromDate = toDate.AddMonths(-3).AddHours(12);
				// A missing or empty setting leaves the flag false; any other value must parse
				// with Convert.ToBoolean or the whole import fails.
				string? tmp = daoSett.GetSettingItemDb(null, "ACC_KSEF_SUBJECT_TYPE_1");
				if (tmp != null && tmp != "")
					subject1 = Convert.ToBoolean(tmp);
				tmp = daoSett.GetSettingItemDb(null, "ACC_KSEF_SUBJECT_TYPE_2");
				if (tmp != null && tmp != "")
					subject2 = Convert.ToBoolean(tmp);
				tmp = daoSett.GetSettingItemDb(null, "ACC_KSEF_FROM_DATE");
				if (tmp != null && tmp != "")
				{
					// The stored date is read as UTC. A positive offset moves it earlier, e.g.
					// offset 2 turns 10:00 into 08:00; zero or negative offsets are ignored.
					fromDate = DateTime.Parse(tmp, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
					tmp = daoSett.GetSettingItemDb(null, "ACC_KSEF_FROM_DATE_OFFSET");
					if (tmp != null && tmp != "")
					{
						if (Convert.ToInt32(tmp) > 0)
						{
							fromDate = fromDate.AddHours(Convert.ToInt32(tmp) * (-1));
						}
					}
				}
				lbMessage.Text = "Inicjalizacja połączenia z KSeF...";
				// certyfikat
				DataRow dr = daoUser.GetUserKSeFCertDetails(null, LogUser.Id);
				byte[] certData;
				byte[] keyData;
				string pswd;
				string taxid;
				// Both certificate and key must be present; the tax id used for authorisation is
				// the company's, not the user's.
				if (!(dr["CERTYFIKAT"] == DBNull.Value || dr["KLUCZ"] == DBNull.Value))
				{
					(certData, keyData, pswd) = SymmetricEncryptor.DecodeCert(dr, true);
					taxid = ExternalAccountancy.Dao.GlobalSettings.CompanyTaxid;
				}
				else
					throw new Exception("Bieżący użytkownik nie posiada certyfikatu KSeF!");
				KSeFTool ksef;
				// One KSeFTool instance is kept on Program and reused; Initialize runs on every
				// import with the current credentials.
				if (Program.ksefTool == null)
				{
					Program.ksefTool = new KSeFTool();
					ksef = Program.ksefTool;
				}
				else
					ksef = Program.ksefTool;
				ksef.Initialize(ksefUrl, ksefQrUrl, certData, keyData, pswd, taxid, AuthenticationTokenContextIdentifierType.Nip);
				lbMessage.Text = "Autoryzacja w systemie KSeF...";
				// Created before Authorize so Abort can cancel both authorisation and download.
				CTS = new CancellationTokenSource();
				btnAbort.Enabled = true;
				btnAbort.Update();
				await ksef.Authorize(CTS.Token);
				daoKSeF.Open("company|" + ExternalAccountancy.Dao.Common.Connection.CompanyName);
				// One transaction covers all invoices, so an exception anywhere in the loop undoes
				// this run's inserts and the start date is not advanced.
				trans = daoKSeF.BeginWritableTransaction();
				lbMessage.Text = "Pobieranie faktur z KSeF...";
				List<InvoiceSubjectType> subjectTypes = new List<InvoiceSubjectType>();
				if (subject1) subjectTypes.Add(InvoiceSubjectType.Subject1);
				if (subject2) subjectTypes.Add(InvoiceSubjectType.Subject2);
				Dictionary<int, DaoKSeFInvoiceKindRules> docKinds = daoKSeF.GetInvoiceKinds(trans);
				// The upper bound is eight hours past the current time, not toDate.
				var invoices = await ksef.GetInvoices(fromDate, DateTime.UtcNow.AddHours(8), subjectTypes, CTS.Token);
				lbMessage.Text = "Zapisywanie faktur z KSeF...";
				foreach (var invoice in invoices)
				{
					// Checked inside the same transaction, so repeated downloads of one KSeF
					// number are skipped rather than duplicated.
					if (daoKSeF.IsInvoiceImported(trans, invoice.summary.KsefNumber))
					{
						Skipped++;
					}
					else
					{
						int id = -1;
						try
						{
							int docKindId = -1;
							bool isReadyToRegister = false;
							docKindId = GetDocKindId(docKinds,
								invoice.summary.Seller.Nip,
								invoice.summary.Buyer.Identifier != null ? invoice.summary.Buyer.Identifier.Value : null,
								invoice.summary.Currency,
								invoice.summary.InvoiceType.ToString(),
								invoice.summary.Buyer.Identifier?.Type.ToString() ?? "",
								out isReadyToRegister);
							id = daoKSeF.InsertInvoiceHeader(trans,
								invoice.summary.IssueDate.DateTime,
								invoice.summary.PermanentStorageDate.DateTime,
								invoice.summary.InvoicingDate.DateTime,
								invoice.summary.AcquisitionDate.DateTime,
								invoice.summary.KsefNumber,
								invoice.summary.InvoiceNumber,
								invoice.summary.Seller.Nip,
								invoice.summary.Seller.Name,
								invoice.summary.Buyer.Identifier?.Type.ToString(),
								invoice.summary.Buyer.Identifier?.Value,
								invoice.summary.Buyer.Name,
								invoice.summary.NetAmount,
								invoice.summary.GrossAmount,
								invoice.summary.VatAmount,
								invoice.summary.Currency,
								invoice.summary.InvoicingMode.ToString(),
								invoice.summary.InvoiceType.ToString(),
								invoice.summary.FormCode.SystemCode,
								invoice.summary.FormCode.SchemaVersion,
								invoice.summary.FormCode.Value,
								invoice.summary.IsSelfInvoicing,
								invoice.summary.HasAttachment,
								invoice.summary.InvoiceHash,
								isReadyToRegister ? 1 : 0,
								DateTime.Now,
								LogUser.Name,
								docKindId);
						}
						catch (Exception _ex)
						{
							// When the full insert throws, a minimal header with kind -1 and the
							// XML is stored, then each field is written separately so a bad value
							// only records an error for that field. Without a KSeF number nothing
							// is saved.
							Invalid++;
							if (!string.IsNullOrEmpty(invoice.summary.KsefNumber))
							{
								id = daoKSeF.InsertInvoiceHeader(trans,
									invoice.summary.KsefNumber,
									-1,
									DateTime.Now,
									LogUser.Name);
								daoKSeF.InsertInvoiceData(trans, id, Encoding.UTF8.GetBytes(invoice.xmlData));
								Dictionary<string, object?> fields = new Dictionary<string, object?>()
								{
									{ "ISSUEDATE", invoice.summary.IssueDate.DateTime },
									{ "PERMANENTSTORAGEDATE", invoice.summary.PermanentStorageDate.DateTime },
									{ "INVOICINGDATE", invoice.summary.InvoicingDate.DateTime },
									{ "ACQUISITIONDATE", invoice.summary.AcquisitionDate.DateTime },
									{ "INVOICENUMBER", invoice.summary.InvoiceNumber },
									{ "SELLER_NIP", invoice.summary.Seller.Nip },
									{ "SELLER_NAME", invoice.summary.Seller.Name },
									{ "BUYER_IDENTIFIER_TYPE", invoice.summary.Buyer.Identifier?.Type.ToString() },
									{ "BUYER_IDENTIFIER_VALUE", invoice.summary.Buyer.Identifier?.Value },
									{ "BUYER_NAME", invoice.summary.Buyer.Name },
									{ "NETAMOUNT", invoice.summary.NetAmount },
									{ "GROSSAMOUNT", invoice.summary.GrossAmount },
									{ "VATAMOUNT", invoice.summary.VatAmount },
									{ "CURRENCY", invoice.summary.Currency },
									{ "INVOICINGMODE", invoice.summary.InvoicingMode.ToString() },
									{ "INVOICETYPE", invoice.summary.InvoiceType.ToString() },
									{ "FORMCODE_SYSTEMCODE", invoice.summary.FormCode.SystemCode },
									{ "FORMCODE_SCHEMAVERSION", invoice.summary.FormCode.SchemaVersion },
									{ "FORMCODE_VALUE", invoice.summary.FormCode.Value },
									{ "ISSELFINVOICING", invoice.summary.IsSelfInvoicing },
									{ "HASATTACHMENT", invoice.summary.HasAttachment },
									{ "INVOICEHASH", invoice.summary.InvoiceHash }
								};
								foreach (var f in fields.Keys)
								{
									try
									{
										daoKSeF.UpdateInvoiceHeaderField(trans, id, f, fields[f]);
									}
									catch (Exception __ex)
									{
										daoKSeF.AppendInvoiceHeaderError(trans, id, f, __ex.Message);
									}
								}
							}
							// Skips third-party subjects and the Imported count for invalid
							// invoices.
							continue;
						}
						// These inserts are outside the inner try, so an exception here reaches
						// the outer catch and rolls back the whole run.
						foreach (var sub in invoice.summary.ThirdSubjects)
						{
							daoKSeF.InsertInvoiceHeaderSubject(trans, id,
								sub.Identifier.Type.ToString(),
								sub.Identifier.Value,
								sub.Name,
								sub.Role);
						}
						daoKSeF.InsertInvoiceData(trans, id, Encoding.UTF8.GetBytes(invoice.xmlData));
						Imported++;
					}
				}
				trans.Commit();
				// Cleared so a failure after commit does not try to roll back a committed
				// transaction.
				trans = null;
				// zapisanie stanu
				daoSett.InsertOrUpdateSettingItem("ACC_KSEF_FROM_DATE", toDate.ToString("O"));
				lbMessage.Text = "Kończenie importu...";
				await Task.Delay(500);
				DialogResult = DialogResult.OK;
			}
			catch (Exception ex)
			{
				if (trans != null)
				{
					trans.Rollback();
				}
				if (ex is OperationCanceledException)
				{
					MessageBox.Show("Przerwano operację pobierania faktur!", "Informacja", MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
				else if (ex is KseFGetDataRangeException)
				{
					MessageBox.Show(ex.Message + "\r\n\r\nSpóbuj odczekać kilka minut przed ponownym zapytaniem do systemu KSeF.", "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
				{
					ErrorReportForm.Show(ex, "");
				}
				DialogResult = DialogResult.Abort;
			}
			finally
			{
				daoKSeF.Close();
			}
		}

		/// <summary>
		/// Evaluates every kind's rule set. With RulesMode 0 a kind matches when any rule matches,
		/// stopping at the first one; otherwise every rule must match. For matched rules, bins
		/// records which criteria lists were non-empty, in the order tax ids, currencies, types, id
		/// types. When several kinds match, the highest binary value wins, so a tax-id restriction
		/// outranks all the others: "1000" (8) beats "0111" (7). One match returns that kind, and
		/// no match returns -1.
		/// </summary>
		public static int GetDocKindId(Dictionary<int, ExternalAccountancy.DaoCore.DaoKSeFInvoiceKindRules> docKinds, string sellerTaxid, string? buyerTaxid,
			string currency, string invoiceType, string identifierType, out bool isReadyToRegister)
		{
			Dictionary<int, string> found = new Dictionary<int, string>();
			Dictionary<int, bool> readyFound = new Dictionary<int, bool>();
			// True means a sale: the seller tax id equals the company's once dashes and spaces are
			// removed.
			bool kind = sellerTaxid.Trim().Replace("-", "").Replace(" ", "") == ExternalAccountancy.Dao.GlobalSettings.CompanyTaxid.Trim().Replace("-", "").Replace(" ", "");
			int docKindId = -1;
			isReadyToRegister = false;
			foreach (int id in docKinds.Keys)
			{
				ExternalAccountancy.DaoCore.DaoKSeFInvoiceKindRules rules = docKinds[id];
				// Mode 0 assumes no match until a rule matches; other modes assume a match until a
				// rule fails. An empty rule list therefore matches only outside mode 0.
				var match = (rules.RulesMode != 0);
				string bins = "0000";
				// Reset for each kind; the value returned is read back from readyFound for the
				// chosen kind.
				isReadyToRegister = false;
				foreach (ExternalAccountancy.DaoCore.DaoKSeFInvoiceKindRule rule in rules.Rules)
				{
					// kind = true - to jest sprzedaż
					bool isKind = (kind && rule.Kind == "Sprzedaż") || (!kind && rule.Kind == "Zakupy");
					bool isTaxid = false;
					if (rule.Taxids != null && rule.Taxids.Count > 0)
					{
						// Tax ids are compared against the counterparty: the seller for purchases
						// and the buyer for sales. A sale without a buyer identifier fails any
						// rule that lists tax ids.
						if (!kind)
						{
							isTaxid = rule.Taxids.Contains(sellerTaxid.Trim().Replace("-", "").Replace(" ", ""));
						}
						else
						{
							if (buyerTaxid != null)
							{
								isTaxid = rule.Taxids.Contains(buyerTaxid.Trim().Replace("-", "").Replace(" ", ""));
							}
						}
					}
					else isTaxid = true;
					bool isCurrency = false;
					if (rule.Currencies != null && rule.Currencies.Count > 0)
					{
						// Currency and type are upper-cased only on the invoice side, so rule
						// lists must hold upper-case values; id types are compared
						// case-insensitively.
						isCurrency = rule.Currencies.Contains(currency.ToUpper());
					}
					else isCurrency = true;
					bool isType = false;
					if (rule.Types != null && rule.Types.Count > 0)
					{
						isType = rule.Types.Contains(invoiceType.ToUpper());
					}
					else isType = true;
					bool isIdType = false;
					if (rule.IdTypes != null && rule.IdTypes.Count > 0)
					{
						isIdType = rule.IdTypes.Find(x => x.ToUpper() == identifierType.ToUpper()) != null;
					}
					else isIdType = true;
					bool ruleMatch = isKind && isTaxid && isCurrency && isType && isIdType;
					if (ruleMatch)
					{
						string str = String.Format("{0}{1}{2}{3}", 
							(rule.Taxids != null && rule.Taxids.Count > 0) ? "1" : "0",
							(rule.Currencies != null && rule.Currencies.Count > 0) ? "1" : "0",
							(rule.Types != null && rule.Types.Count > 0) ? "1" : "0",
							(rule.IdTypes != null && rule.IdTypes.Count > 0) ? "1" : "0");
						// OR-merges criteria flags across matched rules, e.g. "1000" then "0100"
						// gives "1100".
						bins = String.Format("{0}{1}{2}{3}", 
							(str[0] == '1' || bins[0] == '1') ? '1' : '0',
							(str[1] == '1' || bins[1] == '1') ? '1' : '0',
							(str[2] == '1' || bins[2] == '1') ? '1' : '0',
							(str[3] == '1' || bins[3] == '1') ? '1' : '0');
						if (rule.MarkInvoiceAsReadyToRegister)
							isReadyToRegister = true;
					}
					if (rules.RulesMode == 0)
					{
						// rules matching
						if (ruleMatch)
						{
							match = true;
							break;
						}
					}
					else
					{
						// full matching
						if (!ruleMatch)
						{
							match = false;
							break;
						}
					}
				}

				if (match)
				{
					docKindId = id;
					found.Add(id, bins);
					readyFound.Add(id, isReadyToRegister);
				}
			}
			if (found.Count > 1)
			{
				docKindId = found.MaxBy(pair => Convert.ToInt32(pair.Value, 2)).Key;
			}
			// False when no kind matched, because -1 is never a key in readyFound.
			isReadyToRegister = readyFound.TryGetValue(docKindId, out bool ready) && ready;
			return docKindId;
		}

		private void KSeFImportInvoicesForm_Load(object sender, EventArgs e)
		{

		}

		private void btnAbort_Click(object sender, EventArgs e)
		{
			// Cancellation that surfaces as OperationCanceledException is reported as an
			// interrupted download and rolled back. Disabling the button prevents repeated
			// cancels.
			CTS!.Cancel();
			btnAbort.Enabled = false;
		}
	}
}
