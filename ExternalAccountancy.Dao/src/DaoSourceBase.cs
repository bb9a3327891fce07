/*
 * Static helpers shared by the import sources. They build a namespace manager covering every
 * prefix in an XML document and cut strings to a length. They split a free-text address into zip
 * code, place, street, building and apartment on a DaoExternalDocument. They convert Clarion day
 * numbers to dates and fetch XPath nodes, throwing when nothing matches.
 */
using ExternalAccountancy.Dao;
using System;
using System.Xml;
using System.Xml.XPath;

namespace ExternalAccountancy.Dao
{
    public class DaoSourceBase
    {
        public static System.Collections.Generic.Dictionary<string, string> CountyCodes;

        /// <summary>
        /// Visits every element and registers the namespaces declared locally on it. An empty
        /// prefix is registered as "DEFAULT", so default-namespace nodes can be queried as
        /// DEFAULT:name.
        /// </summary>
        public static XmlNamespaceManager getAllNamespaces(XmlDocument xDoc)
        {
            XmlNamespaceManager manager = new XmlNamespaceManager(xDoc.NameTable);

            System.Collections.Generic.IDictionary<string, string> namespaces;
            XPathNavigator nav = xDoc.CreateNavigator();

            // Need to move the navigator to an element node because
            // namespace declarations are attached to element nodes.
            while (nav.MoveToFollowing(XPathNodeType.Element))
            {
                // GetNamespacesInScope() retrieves the namespaces
                // declared on the current element.
                namespaces =
                    nav.GetNamespacesInScope(XmlNamespaceScope.Local);
                foreach (System.Collections.Generic.KeyValuePair<string, string> item in namespaces)
                {
                    string namespacePrefix = item.Key;
                    if (string.IsNullOrEmpty(namespacePrefix))
                        namespacePrefix = "DEFAULT";
                    manager.AddNamespace(namespacePrefix, item.Value);
                }
            }

            return manager;
        }

        /// <summary>
        /// Null and empty input are returned as they are, and longer text is cut to len characters.
        /// For example, ("abcdef", 3) gives "abc". len must not be negative, because Substring
        /// throws then.
        /// </summary>
        public static string TrimStr(string input, int len)
        {
            if (input == null || input == "") return input;
            if (input.Length > len) return input.Substring(0, len);
            return input;
        }

        /// <summary>
        /// Splits on commas. In the first part, an optional leading zip code comes first, then
        /// place words, and from the first word containing a digit onward, the building number. The
        /// second part is the street unless it is "." or empty. For example, "12-345 Aaa Bbb, Ccc
        /// 7/3" gives zip "12-345", place "Aaa Bbb", street "Ccc", building "7" and apartment "3".
        /// </summary>
        public static void ParseAddress(DaoExternalDocument doc, string address)
        {
            string[] parts = address.Split(',');
            string placeStr = "";
            string buildingNoStr = "";
            string streetStr = "";

            if (parts.Length > 0)
            {
                string[] parts1 = parts[0].Split(' ');
                if (parts1.Length > 0)
                {
                    if (IsZipcode(parts1[0]))
                        doc.CustomerZipcode = parts1[0];

                    bool number = false;
                    // The start index skips the zip code token when there is one. Once a token
                    // with a digit is seen, every later token goes to the building number.
                    for (int i = IsZipcode(parts1[0]) ? 1 : 0; i < parts1.Length; i++)
                    {
                        if (IsLocalNumber(parts1[i]))
                            number = true;
                        if (!number)
                            placeStr = placeStr + parts1[i] + " ";

                        else
                            buildingNoStr = buildingNoStr + parts1[i] + " ";
                    }
                    placeStr = placeStr.Trim();
                    buildingNoStr = buildingNoStr.Trim();
                }
                if (parts.Length > 1 && parts[1].Trim() != "." && parts[1].Trim() != "")
                    streetStr = parts[1].Trim();
            }
            doc.CustomerPlace = placeStr;
            doc.CustomerBuildingNo = buildingNoStr;
            // A street part that is a single token containing a digit is taken as the building
            // number. In that case CustomerStreet keeps its previous value.
            if (!streetStr.Contains(" ") && IsLocalNumber(streetStr))
                doc.CustomerBuildingNo = streetStr;
            else
                doc.CustomerStreet = streetStr;

            if (!string.IsNullOrEmpty(doc.CustomerStreet))
            {
                // A trailing word containing a digit is moved from the street to the building
                // number. This replaces any number found in the first part.
                string[] a = doc.CustomerStreet.Split(' ');
                if (a.Length > 1)
                {
                    string n = a[a.Length - 1];
                    if (IsLocalNumber(n))
                    {
                        doc.CustomerBuildingNo = n.Trim();
                        Array.Resize(ref a, a.Length - 1);
                        doc.CustomerStreet = string.Join(" ", a);
                    }
                }
            }

            // A "/" splits the building number into building and apartment. Only the first two
            // pieces are used.
            if (doc.CustomerBuildingNo.Contains("/"))
            {
                string[] t = doc.CustomerBuildingNo.Split('/');
                if (t.Length > 0)
                {
                    doc.CustomerBuildingNo = t[0];
                    if (t.Length > 1)
                        doc.CustomerApartmentNo = t[1];
                }
            }
        }

        private static bool IsZipcode(string text)
        {
            // Dashes are removed, and the rest must be exactly five characters that int.TryParse
            // accepts. For example, "12-345" becomes "12345", which is accepted.
            var str = text.Replace("-", "");
            int num = 0;
            if (str.Length != 5)
                return false;

            if (int.TryParse(str, out num))
                return true;

            return false;
        }

        /// <summary>
        /// True when any character is a digit, so "7a" counts as a number and "II" does not.
        /// </summary>
        private static bool IsLocalNumber(string text)
        {
            string ss = text;
            for (int i = 0; i < ss.Length; i++)
            {
                char c = ss[i];
                if (char.IsDigit(c))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The value is a day count from the base date. 0 returns the base date itself, and each
        /// unit adds one day.
        /// </summary>
        public static DateTime FromClarionDate(int value)
        {
            DateTime date = new DateTime(1800, 12, 28,0,0,0);
            return date.AddDays(value);
        }


        /// <summary>
        /// Throws when the path matches nothing, naming the parent node and the path. Otherwise it
        /// returns InnerText, which joins the text of all descendants.
        /// </summary>
        public static string GetNode(XmlNode parentNode, string path)
        {
            XmlNode node = parentNode.SelectSingleNode(path);
            if (node == null)
                throw new Exception("Brak węzła " + parentNode.Name + "/" + path);

            return node.InnerText;
        }

        public static XmlNodeList GetNodes(XmlNode parentNode, string path)
        {
            XmlNodeList nodes = parentNode.SelectNodes(path);
			// Both a null result and an empty match list are treated as a missing node.
			if (nodes == null || nodes.Count == 0)
                throw new Exception("Brak węzła " + parentNode.Name + "/" + path);

            return nodes;
        }
    }
}
