/*
 * Wraps an unsigned int as element text; since uint cannot hold negatives, reading text such as -1
 * fails instead of giving a value.
 */
using System.Xml.Serialization;

namespace ExternalAccountancy.Dao.FA3
{
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public class TNaturalny
    {
        [System.Xml.Serialization.XmlTextAttribute()]
        public uint Value { get; set; }
    }
}
