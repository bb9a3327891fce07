/*
 * Root document model for an FA (3) invoice, with the header, address, party, contact and footer
 * shapes it uses. XmlSerializer reads and writes a Faktura element whose children follow property
 * order. Null references are left out, and Podmiot3 and the footer lists become repeated elements.
 * WariantFormularza is an sbyte and so is always written. Nothing in these classes validates
 * content: whatever the properties hold is what ends up in the XML.
 */
namespace ExternalAccountancy.Dao.FA3 {
    /// <summary>
    /// Root of an FA (3) invoice. Members are read and written in declaration order, which is the
    /// schema's element order.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/", IsNullable = false)]
    public partial class Faktura {
        /// <summary>
        /// The header comes first; a null Naglowek omits it entirely, and nothing here prevents
        /// that.
        /// </summary>
        public TNaglowek Naglowek { get; set; }
        
        public Podmiot1Type Podmiot1 { get; set; }
        
        public Podmiot2Type Podmiot2 { get; set; }
        
        /// <summary>
        /// Zero or more Podmiot3 elements sit directly under Faktura; null or an empty array writes
        /// none, and reading two Podmiot3 elements gives an array of length 2.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Podmiot3")]
        public Podmiot3Type[] Podmiot3 { get; set; }
        
        public PodmiotUpowaznionyType PodmiotUpowazniony { get; set; }
        
        /// <summary>
        /// Fa follows PodmiotUpowazniony and precedes Stopka; a null leaves it out.
        /// </summary>
        public FaType Fa { get; set; }
        
        public StopkaType Stopka { get; set; }
        
        /// <summary>
        /// Zalacznik is last, and it stays null when the element is absent on read.
        /// </summary>
        public ZalacznikType Zalacznik { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class TNaglowek {
        /// <summary>
        /// Written before WariantFormularza, following declaration order.
        /// </summary>
        public TNaglowekKodFormularza KodFormularza { get; set; }
        
        /// <summary>
        /// The schema allows only 3; a value type, so it is always written.
        /// </summary>
        public sbyte WariantFormularza { get; set; } = 3;
        
        /// <summary>
        /// DataWytworzeniaFa and SystemInfo follow in this order; both are references, so null
        /// leaves them out.
        /// </summary>
        public TDataCzas DataWytworzeniaFa { get; set; }
        
        public TZnakowy SystemInfo { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class TAdres {
        /// <summary>
        /// A plain string element, so a TrimmingXmlReader trims it on read.
        /// </summary>
        public string KodKraju { get; set; }
        
        /// <summary>
        /// AdresL1 and AdresL2 are separate elements, not a list, and a second line is written only
        /// when AdresL2 is non-null.
        /// </summary>
        public TZnakowy512 AdresL1 { get; set; }
        
        public TZnakowy512 AdresL2 { get; set; }
        
        /// <summary>
        /// GLN comes last and is optional like the other references.
        /// </summary>
        public TGLN GLN { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class TPodmiot1 {
        /// <summary>
        /// Required, so it has no Specified flag: a flag left false would drop it on write.
        /// </summary>
        public string NIP { get; set; }
        
        /// <summary>
        /// Nazwa follows NIP; null omits it.
        /// </summary>
        public TZnakowy512 Nazwa { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class TKluczWartosc {
        /// <summary>
        /// A named type rather than an anonymous one, so it maps to the TKluczWartosc schema type.
        /// NrWiersza, Klucz and Wartosc are written in that order, each only when non-null.
        /// </summary>
        public TNaturalny NrWiersza { get; set; }
        
        public TZnakowy Klucz { get; set; }
        
        public TZnakowy Wartosc { get; set; }
    }

    /// <summary>
    /// Contact data of Podmiot1, Podmiot2 and Podmiot3, which share this shape.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class PodmiotDaneKontaktowe {
        /// <summary>
        /// Email is a bare string, unlike Telefon, and gets no format check here.
        /// </summary>
        public string Email { get; set; }
        
        public TNumerTelefonu Telefon { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class PodmiotUpowaznionyDaneKontaktowe {
        /// <summary>
        /// Has the same layout as PodmiotDaneKontaktowe, but the element names carry the PU suffix,
        /// so the two classes cannot stand in for each other.
        /// </summary>
        public string EmailPU { get; set; }
        
        public TNumerTelefonu TelefonPU { get; set; }
    }

    /// <summary>
    /// String written as the IDNabywcy element text (Podmiot2, Podmiot3 and Podmiot2K).
    /// </summary>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class Podmiot2IDNabywcy {
        /// <summary>
        /// Value is the whole element content, and the element is emitted whenever the owning
        /// reference is non-null.
        /// </summary>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class StopkaType {
        /// <summary>
        /// Informacje elements come before Rejestry, one element per array item; null writes none.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Informacje")]
        public StopkaTypeInformacje[] Informacje { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("Rejestry")]
        public StopkaTypeRejestry[] Rejestry { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class StopkaTypeInformacje {
        /// <summary>
        /// A non-null Informacje with a null StopkaFaktury is written as an empty Informacje
        /// element.
        /// </summary>
        public string StopkaFaktury { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class StopkaTypeRejestry {
        /// <summary>
        /// PelnaNazwa, KRS, REGON and BDO are written in that order; KRS and REGON are bare
        /// strings, so no type in this code constrains their content.
        /// </summary>
        public TZnakowy PelnaNazwa { get; set; }
        
        public string KRS { get; set; }
        
        public string REGON { get; set; }
        
        public TZnakowy BDO { get; set; }
    }
}
