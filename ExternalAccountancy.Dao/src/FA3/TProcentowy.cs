/*
 * Holds a decimal written as element text; no range is enforced, so values above 100 or below 0
 * are written as they are.
 */
using System.Xml.Serialization;

namespace ExternalAccountancy.Dao.FA3
{
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public class TProcentowy
    {
        [System.Xml.Serialization.XmlTextAttribute()]
        public decimal Value { get; set; }
    }
}
