/*
 * Turns each selected sales-document row into a serialized FA(3) invoice. Prepare loads the header
 * through DaoInvoice according to the row's type, and New fills in the header, seller and buyer. A
 * branch for each type then adds the lines (Line or OrderLine), the corrected-invoice data
 * (Corrected) and signed per-rate tax tuples (AddTaxes). Those tuples are grouped through
 * SumFields into the P_13/P_14 totals, summed into P_15 and passed to Annotations, and then the
 * invoice is serialized and hashed. The only shared state is the static read-only maps, and New
 * must set Fa.P_1 before SaleDate and the result tuple read it.
 */
using ExternalAccountancy.Dao.FA3;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace ExternalAccountancy.Dao;

/// <summary>
/// Builds the FA(3) invoices of the host's sales documents chosen for KSeF (rows of
/// DaoKSeFExport.GetInvoices) from DaoInvoice: FS as VAT, KS as KOR, FZL as ZAL or, for an advance
/// invoice's correction, KOR_ZAL. The seller is the company of GlobalSettings.
/// </summary>
public static class KSeFDocPreparation
{
    private const string Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/";

    /// <summary>
    /// The host's rate ids (R3_STAWKI_VAT, as DaoKSeFInvoiceSource.RaksTaxRateMap uses them). A
    /// document line's KSEF_ID_STAWKI, when set, names the FA(3) rate itself (TStawkaPodatku in the
    /// schema's order), for the rates one host rate can't tell apart (0 KR/WDT/EX, np I/II, oo).
    /// </summary>
    private static readonly Dictionary<int, TStawkaPodatku> Rates = new Dictionary<int, TStawkaPodatku>
    {
        { 12, TStawkaPodatku._23 }, { 1, TStawkaPodatku._22 }, { 13, TStawkaPodatku._8 }, { 14, TStawkaPodatku._7 }, { 15, TStawkaPodatku._5 },
        { 16, TStawkaPodatku._4 }, { 9, TStawkaPodatku._3 }, { 8, TStawkaPodatku._0KR }, { 6, TStawkaPodatku.Zw }, { 7, TStawkaPodatku.NpI }
    };

    /// <summary>
    /// The P_13_x / P_14_x sums of each rate; only 1-4 have a P_14 (VAT).
    /// </summary>
    private static readonly Dictionary<TStawkaPodatku, string> SumFields = new Dictionary<TStawkaPodatku, string>
    {
        { TStawkaPodatku._23, "1" }, { TStawkaPodatku._22, "1" }, { TStawkaPodatku._8, "2" }, { TStawkaPodatku._7, "2" }, { TStawkaPodatku._5, "3" },
        { TStawkaPodatku._4, "4" }, { TStawkaPodatku._3, "4" }, { TStawkaPodatku._0KR, "6_1" }, { TStawkaPodatku._0WDT, "6_2" }, { TStawkaPodatku._0EX, "6_3" },
        { TStawkaPodatku.Zw, "7" }, { TStawkaPodatku.NpI, "8" }, { TStawkaPodatku.NpII, "9" }, { TStawkaPodatku.Oo, "10" }
    };

    /// <summary>
    /// Keyed by ID_FAKTURY: the XML, its issue date (P_1) and the Base64 SHA-256 of its UTF-8 text,
    /// status 1 (waiting) and no links yet (the callers add them). testMode puts a placeholder
    /// buyer's name and address in place of the real ones (the KSeF test service is public).
    /// </summary>
    public static Dictionary<string, (int status, string xmlDoc, DateTime dateIssue, string hashSHA256Base64, string? qrUrl1, string? qrUrl2)> Prepare(List<DataRow> rows, bool testMode)
    {
        // One DaoInvoice and one DaoDictionary serve every row of the call.
        var dao = new DaoInvoice();
        var dictionary = new DaoDictionary();
        Dictionary<int, string> currencies = dictionary.GetCurrenices(null).Rows.Cast<DataRow>().ToDictionary(r => Convert.ToInt32(r["ID"]), r => Convert.ToString(r["KOD"]));
        // Keyed by the upper-cased country name so the buyer's country text matches regardless of
        // case; ToDictionary throws if two names collide after upper-casing.
        Dictionary<string, string> countries = dictionary.GetCountries(null).Rows.Cast<DataRow>().ToDictionary(r => Convert.ToString(r["NAME"]).ToUpper(), r => Convert.ToString(r["EU_CODE"]));
        // Built once and reused for every row.
        var serializer = new XmlSerializer(typeof(Faktura));
        var namespaces = new XmlSerializerNamespaces();
        namespaces.Add("", Namespace);

        // Keyed by ID_FAKTURY; Add throws ArgumentException if two rows carry the same ID_FAKTURY.
        var result = new Dictionary<string, (int, string, DateTime, string, string?, string?)>();
        foreach (DataRow row in rows)
        {
            int id = Convert.ToInt32(row["ID_DOK"]);
            // Anything other than FS or KS takes the advance-invoice path, both for the header
            // here and for the branch below.
            string type = Convert.ToString(row["TYP"]).Trim();
            // A missing document stops the whole batch with an exception naming its NUMER, so no
            // partial result is returned.
            DataRow h = type == "FS" ? dao.GetInvoiceHeader(null, id) : type == "KS" ? dao.GetInvoiceCorrectionHeader(null, id) : dao.GetPrepaymentInvoiceHeader(null, id);
            if (h == null)
                throw new Exception("Nie znaleziono dokumentu " + row["NUMER"]);
            // A header without a currency id is treated as PLN.
            string currency = h["ID_WALUTY"] == DBNull.Value ? "PLN" : currencies[Convert.ToInt32(h["ID_WALUTY"])];
            Faktura invoice = New(h, currency, countries, testMode);
            FaType fa = invoice.Fa;
            // One signed tuple per VAT row; the totals and annotations below are built from this
            // list alone, not from the invoice lines.
            var taxes = new List<(TStawkaPodatku rate, decimal net, decimal vat, decimal gross)>();

            if (type == "FS")
            {
                DataTable items = dao.GetInvoiceItems(null, id);
                fa.RodzajFaktury = TRodzajFaktury.VAT;
                // Must run after New, because it compares the sale date with P_1.
                SaleDate(fa, h);
                // Numbers of the releases linked to the invoice, one WZ entry each.
                fa.WZ = dao.GetInvoiceReleases(null, id).Rows.Cast<DataRow>().Select(r => new TZnakowy { Value = Convert.ToString(r["NUMER"]) }).ToArray();
                // Gross(h) decides once per document whether the lines carry net or gross prices.
                fa.FaWiersz = items.Rows.Cast<DataRow>().Select(it => Line(it, "", currency, Gross(h), false)).ToArray();
                // The empty suffix makes rates resolve from the plain ID_STAWKI and KSEF_ID_STAWKI
                // columns.
                AddTaxes(taxes, dao.GetInvoiceTaxValues(null, id, false), items, "", 1);
            }
            else if (type == "KS")
            {
                DataTable items = dao.GetInvoiceCorrectionItems(null, id);
                fa.RodzajFaktury = TRodzajFaktury.KOR;
                Corrected(fa, h);
                // Each correction item yields up to two lines, the state before from the _PRZED
                // columns and the state after from _PO; a null alternate quantity drops that side,
                // so an item that exists on only one side gives a single line.
                fa.FaWiersz = items.Rows.Cast<DataRow>().SelectMany(it => new[]
                {
                    it["ILOSC_ALT_PRZED"] == DBNull.Value ? null : Line(it, "_PRZED", currency, Gross(h), true),
                    it["ILOSC_ALT_PO"] == DBNull.Value ? null : Line(it, "_PO", currency, Gross(h), false)
                }).Where(l => l != null).ToArray();
                // Values after the correction go in with +1 and values before it with -1, so every
                // total is the difference; net 100 before and 80 after gives a P_13 of -20.
                AddTaxes(taxes, dao.GetInvoiceCorrectionTaxValues(null, id, false), items, "_PO", 1);
                AddTaxes(taxes, dao.GetInvoiceCorrectionTaxValues(null, id, true), items, "_PRZED", -1);
            }
            else
            {
                DataTable items = dao.GetPrepaymentInvoiceItems(null, id);
                // A stock document type of KZL marks the correction of an advance invoice, which
                // switches the kind, adds the corrected-invoice data and doubles the order lines.
                bool correction = Convert.ToString(h["TYP_DOK_MAGAZYNOWEGO"]) == "KZL";
                fa.RodzajFaktury = correction ? TRodzajFaktury.KOR_ZAL : TRodzajFaktury.ZAL;
                SaleDate(fa, h);
                if (correction)
                    Corrected(fa, h);
                // The order value is the BRUTTO sum of the tax rows fetched with the flag set to
                // true; a correction lists every item twice, first before and then after.
                fa.Zamowienie = new FaTypeZamowienie
                {
                    WartoscZamowienia = new TKwotowy { Value = dao.GetPrepaymentInvoiceTaxValues(null, id, true).Rows.Cast<DataRow>().Sum(r => Convert.ToDecimal(r["BRUTTO"])) },
                    ZamowienieWiersz = items.Rows.Cast<DataRow>().SelectMany(it => correction ? new[] { OrderLine(it, "_PRZED", true), OrderLine(it, "_PO", false) } : new[] { OrderLine(it, "_PO", false) }).ToArray()
                };
                if (correction)
                {
                    // Same before/after signing as a KS correction, using the advance-invoice
                    // correction tax rows.
                    AddTaxes(taxes, dao.GetPrepaymentInvoiceCorrectionTaxValues(null, id, false), items, "_PO", 1);
                    AddTaxes(taxes, dao.GetPrepaymentInvoiceCorrectionTaxValues(null, id, true), items, "_PRZED", -1);
                }
                else
                    AddTaxes(taxes, dao.GetPrepaymentInvoiceTaxValues(null, id, false), items, "_PO", 1);
            }

            // Grouped by field suffix, so rates that share a field add together: a 23% row and a
            // 22% row both land in P_13_1. A rate missing from SumFields throws
            // KeyNotFoundException.
            foreach (var sum in taxes.GroupBy(t => SumFields[t.rate]))
            {
                // The property name is built from the key, for example "6_1" gives P_13_6_1; a key
                // with no matching FaType property makes GetProperty return null, and SetValue
                // then throws.
                typeof(FaType).GetProperty("P_13_" + sum.Key).SetValue(fa, new TKwotowy { Value = sum.Sum(t => t.net) });
                if (sum.Key.Length == 1)
                    typeof(FaType).GetProperty("P_14_" + sum.Key).SetValue(fa, new TKwotowy { Value = sum.Sum(t => t.vat) });
            }
            // P_15 is the signed sum of all gross amounts, so for corrections it is the gross
            // difference.
            fa.P_15 = new TKwotowy { Value = taxes.Sum(t => t.gross) };
            // Receives every rate present, duplicates included; Annotations only tests for
            // membership.
            fa.Adnotacje = Annotations(h, taxes.Select(t => t.rate).ToList());

            // The text taken from this writer is both what is stored and what is hashed, so the
            // hash matches the stored XML exactly.
            using var writer = new StringWriterUtf8();
            serializer.Serialize(writer, invoice, namespaces);
            string xml = writer.ToString();
            // The issue date comes from P_1, which New set from DATA_WYSTAWIENIA.
            result.Add(Convert.ToString(row["ID_FAKTURY"]), (1, xml, fa.P_1.Value, DaoKSeFExport.ComputeSha256Hash(xml), null, null));
        }
        return result;
    }

    /// <summary>
    /// The header, the seller, the buyer (the payer, PLATNIKA) and the document's number, date and
    /// currency.
    /// </summary>
    private static Faktura New(DataRow h, string currency, Dictionary<string, string> countries, bool testMode)
    {
        // Truncated to whole seconds below by subtracting the tick remainder, so 12:00:05.678
        // becomes 12:00:05.
        DateTime now = DateTime.UtcNow;
        string country = Convert.ToString(h["PANSTWO_PLATNIKA"]).Trim();
        // The name is looked up first, then a two-letter value is taken as a code, and anything
        // else falls back to PL; for example "de" not found by name becomes "DE", and an empty
        // value becomes PL.
        country = countries.TryGetValue(country.ToUpper(), out string code) ? code : country.Length == 2 ? country.ToUpper() : "PL";
        var buyer = new TPodmiot2 { Nazwa = new TZnakowy512 { Value = testMode ? "Nabywca testowy" : Convert.ToString(h["NAZWA_PELNA_PLATNIKA"]).Trim() } };
        // Keeps only letters and digits, so "123-456-78-90" becomes "1234567890".
        string nip = Regex.Replace(Convert.ToString(h["NIP_PLATNIKA"]), "[^0-9A-Za-z]", "");
        string prefix = Convert.ToString(h["NIP_KOD_KRAJU_PLATNIKA"]).Trim().ToUpper();
        // Identification is chosen in order: no number gives BrakID; an empty or PL prefix gives
        // NIP; a prefix that is a TKodyKrajowUE name gives KodUE and NrVatUE; any other prefix
        // gives KodKraju and NrID.
        if (nip == "")
            (buyer.BrakID, buyer.BrakIDSpecified) = (1, true);
        else if (prefix == "" || prefix == "PL")
            (buyer.NIP, buyer.NIPSpecified) = (nip, true);
        else if (Enum.TryParse(prefix, out TKodyKrajowUE eu))
            (buyer.KodUE, buyer.KodUESpecified, buyer.NrVatUE) = (eu, true, new TNrVatUE { Value = nip });
        else
            (buyer.KodKraju, buyer.KodKrajuSpecified, buyer.NrID) = (prefix, true, nip);

        // The seller's NIP comes from GlobalSettings with dashes and spaces removed, and the
        // test-mode buyer address replaces the real one entirely.
        return new Faktura
        {
            Naglowek = new TNaglowek
            {
                KodFormularza = new TNaglowekKodFormularza { Value = TKodFormularza.FA },
                DataWytworzeniaFa = new TDataCzas { Value = new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerSecond, DateTimeKind.Utc) },
                SystemInfo = new TZnakowy { Value = "ExternalAccountancy" }
            },
            Podmiot1 = new Podmiot1Type
            {
                DaneIdentyfikacyjne = new TPodmiot1 { NIP = GlobalSettings.CompanyTaxid.Trim().Replace("-", "").Replace(" ", ""), Nazwa = new TZnakowy512 { Value = GlobalSettings.CompanyFullName } },
                Adres = Address(GlobalSettings.CompanyCountryCode, GlobalSettings.CompanyZipcode, GlobalSettings.CompanyPlace, GlobalSettings.CompanyStreet, GlobalSettings.CompanyBuildingNo, GlobalSettings.CompanyApartmentNo)
            },
            Podmiot2 = new Podmiot2Type
            {
                DaneIdentyfikacyjne = buyer,
                Adres = testMode ? Address("PL", "00-001", "Warszawa", "Testowa", "1", "")
                    : Address(country, Convert.ToString(h["KOD_PLATNIKA"]), Convert.ToString(h["MIEJSCOWOSC_PLATNIKA"]), Convert.ToString(h["ULICA_PLATNIKA"]),
                        Convert.ToString(h["NRDOMU_PLATNIKA"]), Convert.ToString(h["NRLOKALU_PLATNIKA"])),
                JST = new Podmiot2JST { Value = 2 },
                GV = new Podmiot2GV { Value = 2 }
            },
            Fa = new FaType
            {
                KodWaluty = (TKodWaluty)Enum.Parse(typeof(TKodWaluty), currency),
                P_1 = new TDataT { Value = Convert.ToDateTime(h["DATA_WYSTAWIENIA"]).Date },
                P_2 = new TZnakowy { Value = Convert.ToString(h["NUMER"]) }
            }
        };
    }

    /// <summary>
    /// AdresL1 "ZIP City", AdresL2 "Street No/Apt", as DaoKSeFInvoiceSource reads them.
    /// </summary>
    private static TAdres Address(string country, string zip, string city, string street, string house, string flat)
    {
        // Street, number and flat join as "Street 5/3", or "Street 5" with no flat; when all three
        // are empty the result is "", and AdresL2 is then omitted.
        string line2 = (street.Trim() + " " + house.Trim() + (string.IsNullOrWhiteSpace(flat) ? "" : "/" + flat.Trim())).Trim();
        // An empty country defaults to PL, and the ZIP and city are trimmed and joined with a
        // space.
        return new TAdres
        {
            KodKraju = string.IsNullOrWhiteSpace(country) ? "PL" : country.Trim(),
            AdresL1 = new TZnakowy512 { Value = (zip.Trim() + " " + city.Trim()).Trim() },
            AdresL2 = line2 == "" ? null : new TZnakowy512 { Value = line2 }
        };
    }

    /// <summary>
    /// Writes P_6 only when it differs from the issue date.
    /// </summary>
    private static void SaleDate(FaType fa, DataRow h)
    {
        // A null sale date, or one equal to P_1, leaves P_6 unset.
        if (h["DATA_SPRZEDAZY"] != DBNull.Value && Convert.ToDateTime(h["DATA_SPRZEDAZY"]).Date != fa.P_1.Value)
            (fa.P_6, fa.P_6Specified) = (new TDataT { Value = Convert.ToDateTime(h["DATA_SPRZEDAZY"]).Date }, true);
    }

    /// <summary>
    /// The corrected invoice: NUMER_FAKTURY of DATA_FAKTURY, with its KSeF number when it has one.
    /// </summary>
    private static void Corrected(FaType fa, DataRow h)
    {
        // Convert.ToString of DBNull gives "", so a null KSeF number counts as absent.
        string ksefNo = Convert.ToString(h["NR_KSEF_FAKTURY_KORYGOWANEJ"]);
        fa.PrzyczynaKorekty = Text<TZnakowy>(h["POWOD_KOREKTY"]);
        fa.DaneFaKorygowanej = new[]
        {
            new FaTypeDaneFaKorygowanej
            {
                // Exactly one of NrKSeF (with NrKSeFFaKorygowanej) and NrKSeFN is specified,
                // depending on whether the corrected invoice has a KSeF number.
                DataWystFaKorygowanej = new TDataT { Value = Convert.ToDateTime(h["DATA_FAKTURY"]).Date },
                NrFaKorygowanej = new TZnakowy { Value = Convert.ToString(h["NUMER_FAKTURY"]) },
                NrKSeF = ksefNo == "" ? null : 1, NrKSeFSpecified = ksefNo != "",
                NrKSeFFaKorygowanej = ksefNo == "" ? null : new TNumerKSeF { Value = ksefNo },
                NrKSeFN = ksefNo == "" ? 1 : null, NrKSeFNSpecified = ksefNo == ""
            }
        };
    }

    /// <summary>
    /// SPOSOB_LICZENIA 1: prices are gross (P_9B, P_11A), otherwise net (P_9A, P_11).
    /// </summary>
    private static bool Gross(DataRow h) => h["SPOSOB_LICZENIA"] != DBNull.Value && Convert.ToInt32(h["SPOSOB_LICZENIA"]) == 1;

    /// <summary>
    /// An invoice line from a document line's columns with the suffix ("" for FS, "_PRZED" or
    /// "_PO" for KS).
    /// </summary>
    private static FaTypeFaWiersz Line(DataRow it, string sfx, string currency, bool gross, bool before)
    {
        // The suffix selects the before or after columns, and the value is price times quantity
        // rounded half away from zero: 3 × 1.005 = 3.015 gives 3.02.
        decimal quantity = Convert.ToDecimal(it["ILOSC_ALT" + sfx]);
        decimal price = Convert.ToDecimal(it[(gross ? "CENA_SP_WAL_BRUTTO_ALT" : "CENA_SP_WAL_NETTO_ALT") + sfx]);
        var value = new TKwotowy { Value = Math.Round(price * quantity, 2, MidpointRounding.AwayFromZero) };
        // Only one of each pair P_9A/P_9B and P_11/P_11A is set, following gross; KursWaluty is
        // omitted for PLN or when the rate column is null.
        var line = new FaTypeFaWiersz
        {
            NrWierszaFa = new TNaturalny { Value = Convert.ToUInt32(it["LP"]) },
            UU_ID = Text<TZnakowy50>(it["GUID"]),
            P_7 = new TZnakowy512 { Value = Convert.ToString(it["NAZWA_ALTERNATYWNA"]) },
            Indeks = Text<TZnakowy50>(it["SKROT_ALTERNATYWNY"]),
            GTIN = Text<TZnakowy20>(it["GTIN"]),
            PKWiU = Text<TZnakowy50>(it["PKWIU"]),
            CN = Text<TZnakowy50>(it["KOD_CN"]),
            P_8A = Text<TZnakowy>(it["JEDNOSTKA"]),
            P_8B = new TIlosci { Value = quantity },
            P_9A = gross ? null : new TKwotowy2 { Value = price },
            P_9B = gross ? new TKwotowy2 { Value = price } : null,
            P_11 = gross ? null : value,
            P_11A = gross ? value : null,
            P_12 = Rate(it, sfx), P_12Specified = true,
            KursWaluty = currency == "PLN" || it["KURS" + sfx] == DBNull.Value ? null : new TIlosci { Value = Convert.ToDecimal(it["KURS" + sfx]) },
            StanPrzed = before ? 1 : null, StanPrzedSpecified = before
        };
        // A GTU value such as "05" becomes GTU_05; Enum.Parse throws if the result is not a TGTU
        // name.
        if (Convert.ToString(it["GTU"]) != "")
            (line.GTU, line.GTUSpecified) = ((TGTU)Enum.Parse(typeof(TGTU), "GTU_" + Convert.ToString(it["GTU"]).Trim()), true);
        // A procedure code that is not a TOznaczenieProcedury name leaves Procedura unset instead
        // of failing.
        if (Enum.TryParse(Convert.ToString(it["PROCEDURA_VAT"]).Trim(), out TOznaczenieProcedury procedure))
            (line.Procedura, line.ProceduraSpecified) = (procedure, true);
        return line;
    }

    /// <summary>
    /// An ordered line of an advance invoice (GM_FZLPOZ), as it stands after (_PO) or before
    /// (_PRZED) a correction.
    /// </summary>
    private static FaTypeZamowienieZamowienieWiersz OrderLine(DataRow it, string sfx, bool before)
    {
        // Order lines always use net prices; VAT is net × STAWKA / 100 rounded to cents, so net
        // 10.05 at 23 gives 2.3115, which becomes 2.31.
        decimal net = Math.Round(Convert.ToDecimal(it["CENA_SP_WAL_NETTO_ALT" + sfx]) * Convert.ToDecimal(it["ILOSC_ALT" + sfx]), 2, MidpointRounding.AwayFromZero);
        var line = new FaTypeZamowienieZamowienieWiersz
        {
            NrWierszaZam = new TNaturalny { Value = Convert.ToUInt32(it["LP"]) },
            UU_IDZ = Text<TZnakowy50>(it["GUID"]),
            P_7Z = new TZnakowy512 { Value = Convert.ToString(it["NAZWA_ALTERNATYWNA"]) },
            IndeksZ = Text<TZnakowy50>(it["SKROT_ALTERNATYWNY"]),
            GTINZ = Text<TZnakowy20>(it["GTIN"]),
            PKWiUZ = Text<TZnakowy50>(it["PKWIU"]),
            CNZ = Text<TZnakowy50>(it["KOD_CN"]),
            P_8AZ = Text<TZnakowy>(it["JEDNOSTKA"]),
            P_8BZ = new TIlosci { Value = Convert.ToDecimal(it["ILOSC_ALT" + sfx]) },
            P_9AZ = new TKwotowy2 { Value = Convert.ToDecimal(it["CENA_SP_WAL_NETTO_ALT" + sfx]) },
            P_11NettoZ = new TKwotowy { Value = net },
            P_11VatZ = new TKwotowy { Value = Math.Round(net * Convert.ToDecimal(it["STAWKA" + sfx]) / 100, 2, MidpointRounding.AwayFromZero) },
            P_12Z = Rate(it, sfx), P_12ZSpecified = true,
            StanPrzedZ = before ? 1 : null, StanPrzedZSpecified = before
        };
        // Same GTU handling as invoice lines; order lines carry no Procedura.
        if (Convert.ToString(it["GTU"]) != "")
            (line.GTUZ, line.GTUZSpecified) = ((TGTU)Enum.Parse(typeof(TGTU), "GTU_" + Convert.ToString(it["GTU"]).Trim()), true);
        return line;
    }

    private static TStawkaPodatku Rate(DataRow it, string sfx)
    {
        // KSEF_ID_STAWKI is cast straight to the enum, so its stored number must equal the
        // TStawkaPodatku underlying value; without it the host id goes through Rates, which throws
        // for unmapped ids.
        object ksefRate = it["KSEF_ID_STAWKI" + sfx];
        return ksefRate != DBNull.Value ? (TStawkaPodatku)Convert.ToInt32(ksefRate) : Rates[Convert.ToInt32(it["ID_STAWKI" + sfx])];
    }

    /// <summary>
    /// The VAT rows (GM_SPRZEDAZ_VAT) with the sign given; a rate takes its FA(3) rate from the
    /// document's lines of the same host rate.
    /// </summary>
    private static void AddTaxes(List<(TStawkaPodatku, decimal, decimal, decimal)> taxes, DataTable rows, DataTable items, string sfx, int sign)
    {
        foreach (DataRow r in rows.Rows)
        {
            // Takes the first item with the same host rate id under the suffix, compared as
            // strings, so items with the same host rate but different KSEF_ID_STAWKI all take that
            // first item's rate.
            DataRow? line = items.Rows.Cast<DataRow>().FirstOrDefault(it => Convert.ToString(it["ID_STAWKI" + sfx]) == Convert.ToString(r["ID_STAWKI"]));
            // With no matching item the host rate maps through Rates alone; the sign multiplies
            // net, VAT and gross alike.
            taxes.Add((line != null ? Rate(line, sfx) : Rates[Convert.ToInt32(r["ID_STAWKI"])],
                sign * Convert.ToDecimal(r["NETTO"]), sign * Convert.ToDecimal(r["VAT"]), sign * Convert.ToDecimal(r["BRUTTO"])));
        }
    }

    /// <summary>
    /// P_16 cash method, P_18 reverse charge (a line at "oo"), P_18A split payment, the exemption's
    /// basis (PODSTAWA_ZWOL_VAT_RODZAJ 1-3: P_19A-C with its description) when a line is exempt;
    /// no self-billing, new means of transport, simplified procedure or margin.
    /// </summary>
    private static FaTypeAdnotacje Annotations(DataRow h, List<TStawkaPodatku> rates)
    {
        var exemption = new FaTypeAdnotacjeZwolnienie();
        // A null basis counts as 0, which is outside 1-3 and therefore gives P_19N.
        int basis = h["PODSTAWA_ZWOL_VAT_RODZAJ"] == DBNull.Value ? 0 : Convert.ToInt32(h["PODSTAWA_ZWOL_VAT_RODZAJ"]);
        // P_19 needs both an exempt rate and a basis of 1-3; basis 2 puts the description in P_19B
        // and leaves P_19A and P_19C null.
        if (rates.Contains(TStawkaPodatku.Zw) && basis >= 1 && basis <= 3)
        {
            var text = new TZnakowy { Value = Convert.ToString(h["PODSTAWA_ZWOL_VAT_OPIS"]) };
            (exemption.P_19, exemption.P_19Specified) = (1, true);
            (exemption.P_19A, exemption.P_19B, exemption.P_19C) = (basis == 1 ? text : null, basis == 2 ? text : null, basis == 3 ? text : null);
        }
        else
            (exemption.P_19N, exemption.P_19NSpecified) = (1, true);
        // The CZY_METODA_KASOWA column is checked first, so a header table without it gives P_16 =
        // 2 instead of an exception.
        return new FaTypeAdnotacje
        {
            P_16 = h.Table.Columns.Contains("CZY_METODA_KASOWA") && Convert.ToString(h["CZY_METODA_KASOWA"]) == "1" ? 1 : 2,
            P_17 = 2,
            P_18 = rates.Contains(TStawkaPodatku.Oo) ? 1 : 2,
            P_18A = Convert.ToString(h["MECHANIZM_PODZIELONEJ_PLATNOSCI"]) == "1" ? 1 : 2,
            Zwolnienie = exemption,
            NoweSrodkiTransportu = new FaTypeAdnotacjeNoweSrodkiTransportu { P_22N = 1, P_22NSpecified = true },
            P_23 = 2,
            PMarzy = new FaTypeAdnotacjePMarzy { P_PMarzyN = 1, P_PMarzyNSpecified = true }
        };
    }

    /// <summary>
    /// A text element of an FA(3) text type, or null (no element) for an empty value.
    /// </summary>
    private static T? Text<T>(object value) where T : class, new()
    {
        // DBNull and null convert to "", so both give no element.
        string text = Convert.ToString(value).Trim();
        if (text == "")
            return null;
        var element = new T();
        // T must have a settable string property named Value, or this reflection call fails at run
        // time.
        typeof(T).GetProperty("Value").SetValue(element, text);
        return element;
    }
}
