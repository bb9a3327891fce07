/*
 * Describes the Podmiot2 party for XmlSerializer. Every member is a reference type, so each
 * element appears only when its property is non-null, and DaneKontaktowe items become repeated
 * sibling elements. JST and GV carry a bare int as element text.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace ExternalAccountancy.Dao.FA3
{
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public class Podmiot2Type
    {
        public TZnakowy NrEORI { get; set; }

        public TPodmiot2 DaneIdentyfikacyjne { get; set; }

        public TAdres Adres { get; set; }

        public TAdres AdresKoresp { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("DaneKontaktowe")]
        public PodmiotDaneKontaktowe[] DaneKontaktowe { get; set; }

        public TZnakowy NrKlienta { get; set; }

        public Podmiot2IDNabywcy IDNabywcy { get; set; }

        public Podmiot2JST JST { get; set; }

        public Podmiot2GV GV { get; set; }
    }
}
