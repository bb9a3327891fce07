#pragma warning disable

namespace ExternalAccountancy.Dao.FA3
{
    /// <remarks/>
    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public enum TKodFormularza {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("FA")]
        FA,
    }
    
    /// <remarks/>
    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public enum TFormaPlatnosci {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1")]
        Gotowka = 1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("2")]
        Karta = 2,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("3")]
        Bon = 3,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("4")]
        Czek = 4,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("5")]
        Kredyt = 5,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("6")]
        Przelew = 6,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("7")]
        Mobilna = 7,
    }
    
    /// <remarks/>
    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public enum TGTU {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("GTU_01")]
        GTU_01,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("GTU_02")]
        GTU_02,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("GTU_03")]
        GTU_03,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("GTU_04")]
        GTU_04,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("GTU_05")]
        GTU_05,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("GTU_06")]
        GTU_06,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("GTU_07")]
        GTU_07,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("GTU_08")]
        GTU_08,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("GTU_09")]
        GTU_09,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("GTU_10")]
        GTU_10,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("GTU_11")]
        GTU_11,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("GTU_12")]
        GTU_12,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("GTU_13")]
        GTU_13,
    }
    
    /// <remarks/>
    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public enum ZalacznikTypeBlokDanychTabelaTNaglowekKolTyp {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("date")]
        date,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("datetime")]
        datetime,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("dec")]
        dec,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("int")]
        @int,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("time")]
        time,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("txt")]
        txt,
    }
}

#pragma warning restore
