/*
 * Describes the Podmiot3 party for XmlSerializer, with the same identification, address and
 * contact layout as the other party types plus role and share data. Null references and arrays
 * produce no element.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace ExternalAccountancy.Dao.FA3
{
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public class Podmiot3Type
    {
        public Podmiot2IDNabywcy IDNabywcy { get; set; }

        public TZnakowy NrEORI { get; set; }

        public TPodmiot3 DaneIdentyfikacyjne { get; set; }

        public TAdres Adres { get; set; }

        public TAdres AdresKoresp { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("DaneKontaktowe")]
        public PodmiotDaneKontaktowe[] DaneKontaktowe { get; set; }

        /// <summary>
        /// Rola and RolaInna are each written only when their Specified flag is set; Udzial holds a
        /// decimal that is written as element text.
        /// </summary>
        public TRolaPodmiotu3? Rola { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RolaSpecified { get; set; }

        public int? RolaInna { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RolaInnaSpecified { get; set; }

        public TZnakowy OpisRoli { get; set; }

        public TProcentowy Udzial { get; set; }

        public TZnakowy NrKlienta { get; set; }
    }
}
