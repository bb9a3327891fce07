/*
 * Wraps one int that XmlSerializer writes as element text, so Value = 1 under Podmiot2Type.GV
 * gives a GV element containing 1; non-numeric text fails to read.
 */
using System.Xml.Serialization;

namespace ExternalAccountancy.Dao.FA3
{
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public class Podmiot2GV
    {
        [System.Xml.Serialization.XmlTextAttribute()]
        public int Value { get; set; }
    }
}
