/*
 * Holds the company's identity data (names, tax and registry numbers, address, contact details and
 * codes) as static strings shared by the whole application, and loads them from stored settings.
 * _Load creates a DaoGlobalSettings, fetches one settings table, then reads each value by its
 * ACC_COMPANY_ key with GetSettingItem and assigns it through the matching property. Code that
 * reads a property before _Load runs gets the empty-string default. After _Load it gets whatever
 * GetSettingItem returned, which this class passes on unchecked.
 */
using System.Collections.Generic;
using System.Data;

namespace ExternalAccountancy.Dao;

/// <summary>
/// Udostępnienie globalnych ustawień danych subiektu
/// </summary>
public class GlobalSettings
{
    /// <summary>
    /// Both start as null and nothing in this class fills them, so readers must not assume they are
    /// set.
    /// </summary>
    public static Dictionary<string, string> CountriesByName;
    public static Dictionary<int, string> CurrenciesById;

    #region Ustawienia danych firmy
    /// <summary>
    /// The company values are static and shared by the whole application. Each starts as an empty
    /// string, so reads before loading never return null. The setters store null as given, so this
    /// holds only until the first assignment.
    /// </summary>
    private static string companyShortName = "";
    /// <summary>
    /// Each property only reads or writes its static backing field, with no validation, trimming or
    /// change notification. A value assigned anywhere is therefore seen at once by every reader in
    /// the process, and _Load writes through these setters in the same way.
    /// </summary>
    public static string CompanyShortName
    {
        get { return companyShortName; }
        set { companyShortName = value; }
    }
    private static string companyFullName = "";
    public static string CompanyFullName
    {
        get { return companyFullName; }
        set { companyFullName = value; }
    }
    private static string companyTaxid = "";
    public static string CompanyTaxid
    {
        get { return companyTaxid; }
        set { companyTaxid = value; }
    }
    private static string companyRegon = "";
    public static string CompanyRegon
    {
        get { return companyRegon; }
        set { companyRegon = value; }
    }
    private static string companyPlace = "";
    public static string CompanyPlace
    {
        get { return companyPlace; }
        set { companyPlace = value; }
    }
    private static string companyZipcode = "";
    public static string CompanyZipcode
    {
        get { return companyZipcode; }
        set { companyZipcode = value; }
    }
    private static string companyPost = "";
    public static string CompanyPost
    {
        get { return companyPost; }
        set { companyPost = value; }
    }
    private static string companyStreet = "";
    public static string CompanyStreet
    {
        get { return companyStreet; }
        set { companyStreet = value; }
    }
    private static string companyBuildingNo = "";
    public static string CompanyBuildingNo
    {
        get { return companyBuildingNo; }
        set { companyBuildingNo = value; }
    }
    private static string companyApartmentNo = "";
    public static string CompanyApartmentNo
    {
        get { return companyApartmentNo; }
        set { companyApartmentNo = value; }
    }
    private static string companyPhone = "";
    public static string CompanyPhone
    {
        get { return companyPhone; }
        set { companyPhone = value; }
    }
    private static string companyFax = "";
    public static string CompanyFax
    {
        get { return companyFax; }
        set { companyFax = value; }
    }
    private static string companyEmail = "";
    public static string CompanyEmail
    {
        get { return companyEmail; }
        set { companyEmail = value; }
    }
    private static string companyWWW = "";
    public static string CompanyWWW
    {
        get { return companyWWW; }
        set { companyWWW = value; }
    }
    private static string companyGios = "";
    public static string CompanyGios
    {
        // Expression-bodied accessors behave exactly like the block-bodied ones above; the two
        // styles differ only in syntax.
        get => companyGios;
        set => companyGios = value;
    }
    private static string companyEori = "";
    public static string CompanyEori
    {
        get => companyEori;
        set => companyEori = value;
    }
    private static string companyCountryCode = "";
    public static string CompanyCountryCode
    {
        get => companyCountryCode;
        set => companyCountryCode = value;
    }
    /// <summary>
    /// This is stored separately from CompanyCountryCode, and setting one never changes the other.
    /// </summary>
    private static string companyTaxidCountryCode = "";
    public static string CompanyTaxidCountryCode
    {
        get => companyTaxidCountryCode;
        set => companyTaxidCountryCode = value;
    }
    private static string companyKrs = "";
    public static string CompanyKrs
    {
        get => companyKrs;
        set => companyKrs = value;
    }
    private static string companyGln = "";
    public static string CompanyGln
    {
        get => companyGln;
        set => companyGln = value;
    }
    #endregion
    /// <summary>
    /// Ustawienie danych globalnych 
    /// </summary>
    public static void _Load()
    {
        // A new DAO instance is created on every call, so _Load keeps no connection or object
        // between calls.
        DaoGlobalSettings daoGlobalSettings = new DaoGlobalSettings();
        // The table is fetched once and every lookup below reads from this same DataTable. All
        // twenty values therefore come from one read rather than from separate queries.
        DataTable dt = daoGlobalSettings.GetSettings(null);
        // Each key string must match the stored setting name exactly. What is assigned when a key
        // is absent depends on GetSettingItem, so the empty-string default set at declaration is
        // not guaranteed to survive this call.
        CompanyShortName = DaoGlobalSettings.GetSettingItem(dt, "ACC_COMPANY_SHORT_NAME");
        CompanyFullName = DaoGlobalSettings.GetSettingItem(dt, "ACC_COMPANY_FULL_NAME");
        CompanyTaxid = DaoGlobalSettings.GetSettingItem(dt, "ACC_COMPANY_TAXID");
        CompanyRegon = DaoGlobalSettings.GetSettingItem(dt, "ACC_COMPANY_REGON");
        CompanyPlace = DaoGlobalSettings.GetSettingItem(dt, "ACC_COMPANY_PLACE");
        CompanyZipcode = DaoGlobalSettings.GetSettingItem(dt, "ACC_COMPANY_ZIPCODE");
        CompanyPost = DaoGlobalSettings.GetSettingItem(dt, "ACC_COMPANY_POST");
        CompanyStreet = DaoGlobalSettings.GetSettingItem(dt, "ACC_COMPANY_STREET");
        CompanyBuildingNo = DaoGlobalSettings.GetSettingItem(dt, "ACC_COMPANY_BUILDING_NO");
        CompanyApartmentNo = DaoGlobalSettings.GetSettingItem(dt, "ACC_COMPANY_APARTMENT_NO");
        CompanyPhone = DaoGlobalSettings.GetSettingItem(dt, "ACC_COMPANY_PHONE");
        CompanyFax = DaoGlobalSettings.GetSettingItem(dt, "ACC_COMPANY_FAX");
        CompanyEmail = DaoGlobalSettings.GetSettingItem(dt, "ACC_COMPANY_EMAIL");
        CompanyWWW = DaoGlobalSettings.GetSettingItem(dt, "ACC_COMPANY_WWW");
        CompanyGios = DaoGlobalSettings.GetSettingItem(dt, "ACC_COMPANY_GIOS");
        CompanyEori = DaoGlobalSettings.GetSettingItem(dt, "ACC_COMPANY_EORI");
        // The country code and the tax-id country code are read from two different keys, so each
        // can hold a different value after loading.
        CompanyCountryCode = DaoGlobalSettings.GetSettingItem(dt, "ACC_COMPANY_COUNTRY_CODE");
        CompanyTaxidCountryCode = DaoGlobalSettings.GetSettingItem(dt, "ACC_COMPANY_TAXID_COUNTRY_CODE");
        CompanyKrs = DaoGlobalSettings.GetSettingItem(dt, "ACC_COMPANY_KRS");
        // This is the last of twenty assignments, one per property in the region above. Calling
        // _Load again overwrites all of them from a fresh table, and nothing is cleared
        // beforehand. If GetSettings or any GetSettingItem call throws, the properties assigned
        // before the failure keep their new values and the rest keep their old ones.
        CompanyGln = DaoGlobalSettings.GetSettingItem(dt, "ACC_COMPANY_GLN");
    }
}
