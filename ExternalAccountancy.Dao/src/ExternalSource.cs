/*
 * Works out which external document sources are enabled, keyed by source type with a display name.
 * GetAllowedSources decodes the registration extra data into a string and reads it one character
 * per position. A '1' at position i enables the name that Sources numbers i, and every
 * DocumentSources entry with that name is added. With no extra data, every defined source is
 * returned.
 */
using System.Collections.Generic;
using System.Linq;

namespace ExternalAccountancy.Dao;

/// <summary>
/// Zdefiniowane źródło danych dla operacji na dokumentach Sprzedaży, Zakupów z zewnętrznych systemów. np.Optimy
/// </summary>
public class ExternalSource
{
    public enum DocumentSourceType
    {
        OptimaSale,
        OptimaPurchase,
        JpkVat,
        JpkFa,
        Rayo,
        RayoCachReport,
        VariantWindowsSaleAndPurchase,
        /// <summary>Dokumenty Wf-MAGa (sprzedaż i zakup).</summary>
        WfMag,
        /// <summary>KSeF: import faktur.</summary>
        KSeFImport,
        /// <summary>KSeF: eksport faktur.</summary>
        KSeFExport,
        /// <summary>Import dokumentów DMS z JBR.</summary>
        JbrDms,
    }

    public static Dictionary<DocumentSourceType, string> AllowedDocumentSources { get; set; }

    /// <summary>
    /// Słownik dopuszczalnych źródeł danych dla operacji na dokumentach Sprzedaży, Zakupów z zewiętrznych systemów. np.Optimy
    /// </summary>
    public static Dictionary<DocumentSourceType, string> DocumentSources = new Dictionary<DocumentSourceType, string>
    {
         {DocumentSourceType.OptimaSale, "Optima" } ,
         {DocumentSourceType.OptimaPurchase, "Optima" } ,
         {DocumentSourceType.JpkVat, "JpkVat" } ,
         {DocumentSourceType.JpkFa, "JpkFa" } ,
         {DocumentSourceType.Rayo, "Rayo" } ,
         {DocumentSourceType.RayoCachReport, "RayoCachReport" } ,
         {DocumentSourceType.VariantWindowsSaleAndPurchase, "VariantWindowsSaleAndPurchase" } ,
         {DocumentSourceType.WfMag, "Wf-Mag" } ,
         {DocumentSourceType.KSeFImport, "KSeFImport" } ,
         {DocumentSourceType.KSeFExport, "KSeFExport" } ,
         {DocumentSourceType.JbrDms,     "JbrDms" } ,
    };



    /// <summary>
    /// Numbers each distinct display name, not each enum value, by its position in the decoded
    /// string, so one position can enable several source types.
    /// </summary>
    public static Dictionary<string, int> Sources = new Dictionary<string, int>
    {
         {"Optima", 0 } ,
         {"JpkVat", 1 } ,
         {"JpkFa", 2 } ,
         {"Rayo", 3 } ,
         {"RayoCachReport", 4 } ,
         {"VariantWindowsSaleAndPurchase", 5 } ,
         {"Wf-Mag", 6 } ,
         {"KSeFImport", 7 } ,
         {"KSeFExport", 8 } ,
         {"JbrDms", 9 } ,
    };


    public static Dictionary<DocumentSourceType, string> GetAllowedSources()
    {
        string strM;
        if (!string.IsNullOrEmpty(DaoRegistration.ExtraData))
        {
            strM = Bit12Encoder.Decode(DaoRegistration.ExtraData);
            Dictionary<DocumentSourceType, string> Exported = new();
            char[] chars = strM.ToCharArray();
            int i = 0;
            foreach (var bit in chars)
            {
                // Only the character '1' enables a position; any other character leaves it off,
                // and positions past 9 match no source.
                if (bit.ToString() == "1")
                {
                    if (Sources.ContainsValue(i))
                    {
                        string Key = Sources.FirstOrDefault(x => x.Value == i).Key;

                        // Example: a '1' at position 0 finds "Optima" and adds both OptimaSale and
                        // OptimaPurchase, because both carry that name.
                        foreach (var kvp in DocumentSources)
                        {
                            if (kvp.Value == Key)
                            {
                                Exported.Add(kvp.Key, Key);
                            }
                        }
                    }
                }
                // Advances for every character, enabled or not, so i always equals the character's
                // index in the decoded string.
                i++;
            }
            return Exported;
        }
        else
        {
            // Returns the shared static dictionary itself rather than a copy, so changes a caller
            // makes to it are seen everywhere.
            return DocumentSources;
        }
    }
}
