/*
 * Holds a decimal written as element text with invariant formatting, so 2.5 appears with a dot
 * whatever the current culture.
 */
using System.Xml.Serialization;

namespace ExternalAccountancy.Dao.FA3
{
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public class TIlosci
    {
        [System.Xml.Serialization.XmlTextAttribute()]
        public decimal Value { get; set; }
    }
}
