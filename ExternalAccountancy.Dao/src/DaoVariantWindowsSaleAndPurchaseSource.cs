/*
 * Reads an XML file whose root element must be ROOT and turns each child element whose name starts
 * with item_ (in any case) into a document through the inherited CreateDocument, in file order. A
 * wrong root element, or no item_ child at all, raises an exception.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;

namespace ExternalAccountancy.Dao
{
    public class DaoVariantWindowsSaleAndPurchaseSource : DaoVariantWindowsSourceBase
    {

        public static List<DaoExternalDocument> LoadFromFile(string fileName)
        {
            var retVal = new List<DaoExternalDocument>();
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(fileName);

            var documentNode = xmlDoc.DocumentElement;
            if (documentNode.Name.ToUpper() != "ROOT") throw new Exception("Nieobsługiwany format pliku");
            var docNodeFound = false;

            foreach (XmlNode child in documentNode.ChildNodes)
            {
                if (child.Name.ToLower().StartsWith("item_"))
                {
                    // Other child elements are ignored. The flag only records that at least one
                    // item_ element was seen. Nothing is caught, so a failure in any single item
                    // aborts the whole load.
                    docNodeFound = true;   
                    //faktury
                    DaoExternalDocument document = CreateDocument(child);
                    retVal.Add(document);
                }
              
            }

            if (!docNodeFound) throw new Exception("Oczekiwano węzła item_?");

            return retVal;
        }


        


    }
}
