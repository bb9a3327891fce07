/*
 * Describes the PodmiotUpowazniony party with the same identification and address layout as
 * Podmiot1Type. RolaPU is a non-nullable enum without a Specified flag, so it is always written,
 * as the enum's zero value if never assigned.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace ExternalAccountancy.Dao.FA3
{
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public class PodmiotUpowaznionyType
    {
        public TZnakowy NrEORI { get; set; }

        public TPodmiot1 DaneIdentyfikacyjne { get; set; }

        public TAdres Adres { get; set; }

        public TAdres AdresKoresp { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("DaneKontaktowe")]
        public PodmiotUpowaznionyDaneKontaktowe[] DaneKontaktowe { get; set; }
        public TRolaPodmiotuUpowaznionego RolaPU { get; set; }
    }
}
