using System.Globalization;
using System.Xml;

namespace ExternalAccountancy.Dao;

/// <summary>
/// Base of the imported documents and their tax lines: the currency maps and the XML attribute
/// readers. It has no instance properties, because both subclasses are bound to grids.
/// </summary>
public class DaoExternalBaseDocument
{
    /// <summary>
    /// Currency code to RakSQL currency id, filled from the currency dictionary before an import.
    /// </summary>
    public static Dictionary<string, int> RaksCurrencyMap { get; set; }

    /// <summary>
    /// Wf-Mag and Variant files give ISO currency codes, so they map through the same dictionary.
    /// </summary>
    public static Dictionary<string, int> IxvotiaCurrencyMap => RaksCurrencyMap;

    /// <summary>
    /// A missing or empty attribute gives 0.
    /// </summary>
    protected static int GetAttibuteAsInt(XmlNode node, string name)
    {
        string value = node.Attributes?.GetNamedItem(name)?.Value;
        return string.IsNullOrEmpty(value) ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// XML numbers use a dot whatever the culture. A missing or empty attribute gives 0.
    /// </summary>
    protected static decimal GetAttibuteAsDecimal(XmlNode node, string name)
    {
        string value = node.Attributes?.GetNamedItem(name)?.Value;
        return string.IsNullOrEmpty(value) ? 0m : Convert.ToDecimal(value, CultureInfo.InvariantCulture);
    }
}
