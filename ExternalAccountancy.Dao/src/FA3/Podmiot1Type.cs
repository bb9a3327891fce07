/*
 * Describes the Podmiot1 party for XmlSerializer. Reference-typed members appear only when
 * non-null, and DaneKontaktowe items are written as repeated sibling elements with no wrapper.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace ExternalAccountancy.Dao.FA3
{
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public class Podmiot1Type
    {
        /// <summary>
        /// The enum is nullable but reaches the XML only while PrefiksPodatnikaSpecified is true;
        /// StatusInfoPodatnika works the same way with its own flag.
        /// </summary>
        public TKodyKrajowUE? PrefiksPodatnika { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PrefiksPodatnikaSpecified { get; set; }

        public TZnakowy NrEORI { get; set; }

        public TPodmiot1 DaneIdentyfikacyjne { get; set; }

        public TAdres Adres { get; set; }

        public TAdres AdresKoresp { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("DaneKontaktowe")]
        public PodmiotDaneKontaktowe[] DaneKontaktowe { get; set; }

        public TStatusInfoPodatnika? StatusInfoPodatnika { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StatusInfoPodatnikaSpecified { get; set; }
    }
}
