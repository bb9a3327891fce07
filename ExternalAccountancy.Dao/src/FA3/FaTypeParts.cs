/*
 * Plain property bags that XmlSerializer maps to anonymous child elements, all in one target
 * namespace. None of the classes holds logic. Properties become child elements in declaration
 * order. A reference left null is left out on write, and it stays null when its element is absent
 * on read. For a value-type property, a bool marked XmlIgnore with the Specified suffix decides
 * whether the value is written. Arrays marked XmlElement become runs of repeated elements with no
 * wrapper, and a property marked XmlText becomes the element's own text.
 */
namespace ExternalAccountancy.Dao.FA3 {
    /// <summary>
    /// The period alternative to FaType.P_6; nothing stops both being set.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class FaTypeOkresFa {
        /// <summary>
        /// P_6_Od and P_6_Do are written in this order, and each is left out when null, so a period
        /// with only one end set produces a single child element.
        /// </summary>
        public TDataT P_6_Od { get; set; }
        
        /// <summary>
        /// Nothing here compares P_6_Do with P_6_Od, so the two dates are written exactly as given.
        /// </summary>
        public TDataT P_6_Do { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class FaTypePodmiot1K {
        /// <summary>
        /// This nullable enum is paired with PrefiksPodatnikaSpecified: the element is written only
        /// while that flag is true, and on read the serializer sets the flag when the element is
        /// present. TKodyKrajowUE has no XmlEnum names, so the member name is the text: DE with the
        /// flag true gives &lt;PrefiksPodatnika&gt;DE&lt;/PrefiksPodatnika&gt;.
        /// </summary>
        public System.Nullable<TKodyKrajowUE> PrefiksPodatnika { get; set; }
        
        /// <summary>
        /// XmlIgnore keeps the flag itself out of the XML, and assigning PrefiksPodatnika without
        /// also setting this to true drops the prefix on write.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PrefiksPodatnikaSpecified { get; set; }
        
        /// <summary>
        /// Written after the prefix and before Adres; a null here omits the element, and nothing in
        /// the class rejects that.
        /// </summary>
        public TPodmiot1 DaneIdentyfikacyjne { get; set; }
        
        public TAdres Adres { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class FaTypePodmiot2K {
        /// <summary>
        /// Order on write is DaneIdentyfikacyjne, Adres, then IDNabywcy, and each null reference is
        /// skipped on its own.
        /// </summary>
        public TPodmiot2 DaneIdentyfikacyjne { get; set; }
        
        public TAdres Adres { get; set; }
        
        /// <summary>
        /// A null IDNabywcy omits the element, while a non-null instance whose Value is null is
        /// still written, as an element with no text.
        /// </summary>
        public Podmiot2IDNabywcy IDNabywcy { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class FaTypeZaliczkaCzesciowa {
        /// <summary>
        /// All three children are references, so there are no Specified flags, and null alone means
        /// absent.
        /// </summary>
        public TDataT P_6Z { get; set; }
        
        public TKwotowy P_15Z { get; set; }
        
        public TIlosci KursWalutyZW { get; set; }
    }

    /// <summary>
    /// NrKSeFZN with NrFaZaliczkowej, or NrKSeFFaZaliczkowej alone, are the schema's alternatives;
    /// the serializer writes whatever is set.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class FaTypeFakturaZaliczkowa {
        /// <summary>
        /// With the Specified pattern, assigning NrKSeFZN = 1 alone writes nothing;
        /// NrKSeFZNSpecified must also be true.
        /// </summary>
        public System.Nullable<int> NrKSeFZN { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NrKSeFZNSpecified { get; set; }
        
        public TZnakowy NrFaZaliczkowej { get; set; }
        
        /// <summary>
        /// Has no flag and is written whenever non-null, after NrFaZaliczkowej.
        /// </summary>
        public TNumerKSeF NrKSeFFaZaliczkowej { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class FaTypeRozliczenieObciazenia {
        /// <summary>
        /// Has the same shape as FaTypeRozliczenieOdliczenia but is a separate serializer type, so
        /// one cannot be assigned where the other is expected.
        /// </summary>
        public TKwotowy Kwota { get; set; }
        
        public TZnakowy Powod { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class FaTypeRozliczenieOdliczenia {
        /// <summary>
        /// Kwota precedes Powod on write; either is left out when null.
        /// </summary>
        public TKwotowy Kwota { get; set; }
        
        public TZnakowy Powod { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class FaTypePlatnoscTerminPlatnosci {
        /// <summary>
        /// Termin and TerminOpis are independent: either, both or neither may be set, and each is
        /// written only when non-null.
        /// </summary>
        public TData Termin { get; set; }
        
        public FaTypePlatnoscTerminPlatnosciTerminOpis TerminOpis { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class FaTypePlatnoscTerminPlatnosciTerminOpis {
        /// <summary>
        /// A plain int with no Specified flag is always written, so a TerminOpis built without
        /// setting it writes &lt;Ilosc&gt;0&lt;/Ilosc&gt;.
        /// </summary>
        public int Ilosc { get; set; }
        
        public TZnakowy50 Jednostka { get; set; }
        
        /// <summary>
        /// Written last, after Jednostka; a null value omits it.
        /// </summary>
        public TZnakowy ZdarzeniePoczatkowe { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class FaTypePlatnoscSkonto {
        /// <summary>
        /// Both values stay as TZnakowy, so nothing here parses or checks them; each is written
        /// only when non-null.
        /// </summary>
        public TZnakowy WarunkiSkonta { get; set; }
        
        public TZnakowy WysokoscSkonta { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class FaTypePlatnoscLinkDoPlatnosci {
        /// <summary>
        /// XmlText makes Value the text of the enclosing element rather than a child element, and
        /// this class applies no length or format check.
        /// </summary>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class FaTypePlatnoscIPKSeF {
        /// <summary>
        /// Same pattern as FaTypePlatnoscLinkDoPlatnosci: the string is the element content and is
        /// read back as is.
        /// </summary>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class FaTypeWarunkiTransakcjiUmowy {
        /// <summary>
        /// Each of the two children is optional and is written only when non-null.
        /// </summary>
        public TDataU DataUmowy { get; set; }
        
        public TZnakowy NrUmowy { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class FaTypeWarunkiTransakcjiZamowienia {
        /// <summary>
        /// DataZamowienia precedes NrZamowienia; each is left out when null.
        /// </summary>
        public TDataU DataZamowienia { get; set; }
        
        public TZnakowy NrZamowienia { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class FaTypeWarunkiTransakcjiTransportPrzewoznik {
        /// <summary>
        /// The party data uses TPodmiot2, and the address element is named AdresPrzewoznika after
        /// the property, not Adres.
        /// </summary>
        public TPodmiot2 DaneIdentyfikacyjne { get; set; }
        
        public TAdres AdresPrzewoznika { get; set; }
    }

    /// <summary>
    /// Order lines repeat as ZamowienieWiersz elements with no wrapper.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class FaTypeZamowienie {
        /// <summary>
        /// WartoscZamowienia is written first, then every line.
        /// </summary>
        public TKwotowy WartoscZamowienia { get; set; }
        
        /// <summary>
        /// A null array writes no ZamowienieWiersz elements. On read, consecutive ZamowienieWiersz
        /// elements are collected in document order, so three lines give a three-element array.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("ZamowienieWiersz")]
        public FaTypeZamowienieZamowienieWiersz[] ZamowienieWiersz { get; set; }
    }
}
