/*
 * Model of the Zalacznik part as XmlSerializer sees it: BlokDanych entries with MetaDane pairs,
 * Tekst made of Akapit items, and Tabela parts with TNaglowek columns, Wiersz cells and Suma
 * cells. Every array maps to a run of repeated elements, kept in document order. Each Kol carries
 * its Typ attribute from ZalacznikTypeBlokDanychTabelaTNaglowekKolTyp. Header, row and sum cells
 * all use TZnakowy2, and nothing here checks that a row has as many cells as the header has
 * columns.
 */
namespace ExternalAccountancy.Dao.FA3 {
    /// <summary>
    /// Attachment: repeated BlokDanych elements with no wrapper.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class ZalacznikType {
        /// <summary>
        /// Null or empty writes no BlokDanych, and reading three BlokDanych elements gives an array
        /// of three, in order.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("BlokDanych")]
        public ZalacznikTypeBlokDanych[] BlokDanych { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class ZalacznikTypeBlokDanychMetaDane {
        /// <summary>
        /// ZKlucz is written before ZWartosc; either may be null and is then left out.
        /// </summary>
        public TZnakowy ZKlucz { get; set; }
        
        public TZnakowy ZWartosc { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class ZalacznikTypeBlokDanychTekst {
        /// <summary>
        /// Each paragraph is its own Akapit element, so two paragraphs give two sibling Akapit
        /// elements inside Tekst.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Akapit")]
        public TZnakowy512[] Akapit { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class ZalacznikTypeBlokDanychTabelaTMetaDane {
        /// <summary>
        /// Same shape as ZalacznikTypeBlokDanychMetaDane but with T-prefixed element names, kept as
        /// a distinct type.
        /// </summary>
        public TZnakowy TKlucz { get; set; }
        
        public TZnakowy TWartosc { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class ZalacznikTypeBlokDanychTabelaTNaglowek {
        /// <summary>
        /// One Kol element per column, in array order; null writes none.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Kol")]
        public ZalacznikTypeBlokDanychTabelaTNaglowekKol[] Kol { get; set; }
    }

    /// <summary>
    /// NKom extends TZnakowy2 with no attributes, so TZnakowy2 reads and writes it as is. Typ is a
    /// required attribute and always written.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class ZalacznikTypeBlokDanychTabelaTNaglowekKol {
        public TZnakowy2 NKom { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute("Typ")]
        public ZalacznikTypeBlokDanychTabelaTNaglowekKolTyp Typ { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class ZalacznikTypeBlokDanychTabelaWiersz {
        /// <summary>
        /// WKom cells repeat inside one Wiersz, so a row with four cells writes four WKom elements,
        /// whatever the header's column count.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("WKom")]
        public TZnakowy2[] WKom { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class ZalacznikTypeBlokDanychTabelaSuma {
        /// <summary>
        /// SKom follows the same pattern; a non-null Suma with a null array is written as an empty
        /// Suma element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("SKom")]
        public TZnakowy2[] SKom { get; set; }
    }
}
