#pragma warning disable

namespace ExternalAccountancy.Dao.FA3
{
    /// <remarks/>
    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public enum TKodWaluty {
        
        /// <remarks/>
        AED,
        
        /// <remarks/>
        AFN,
        
        /// <remarks/>
        ALL,
        
        /// <remarks/>
        AMD,
        
        /// <remarks/>
        ANG,
        
        /// <remarks/>
        AOA,
        
        /// <remarks/>
        ARS,
        
        /// <remarks/>
        AUD,
        
        /// <remarks/>
        AWG,
        
        /// <remarks/>
        AZN,
        
        /// <remarks/>
        BAM,
        
        /// <remarks/>
        BBD,
        
        /// <remarks/>
        BDT,
        
        /// <remarks/>
        BGN,
        
        /// <remarks/>
        BHD,
        
        /// <remarks/>
        BIF,
        
        /// <remarks/>
        BMD,
        
        /// <remarks/>
        BND,
        
        /// <remarks/>
        BOB,
        
        /// <remarks/>
        BOV,
        
        /// <remarks/>
        BRL,
        
        /// <remarks/>
        BSD,
        
        /// <remarks/>
        BTN,
        
        /// <remarks/>
        BWP,
        
        /// <remarks/>
        BYN,
        
        /// <remarks/>
        BZD,
        
        /// <remarks/>
        CAD,
        
        /// <remarks/>
        CDF,
        
        /// <remarks/>
        CHE,
        
        /// <remarks/>
        CHF,
        
        /// <remarks/>
        CHW,
        
        /// <remarks/>
        CLF,
        
        /// <remarks/>
        CLP,
        
        /// <remarks/>
        CNY,
        
        /// <remarks/>
        COP,
        
        /// <remarks/>
        COU,
        
        /// <remarks/>
        CRC,
        
        /// <remarks/>
        CUC,
        
        /// <remarks/>
        CUP,
        
        /// <remarks/>
        CVE,
        
        /// <remarks/>
        CZK,
        
        /// <remarks/>
        DJF,
        
        /// <remarks/>
        DKK,
        
        /// <remarks/>
        DOP,
        
        /// <remarks/>
        DZD,
        
        /// <remarks/>
        EGP,
        
        /// <remarks/>
        ERN,
        
        /// <remarks/>
        ETB,
        
        /// <remarks/>
        EUR,
        
        /// <remarks/>
        FJD,
        
        /// <remarks/>
        FKP,
        
        /// <remarks/>
        GBP,
        
        /// <remarks/>
        GEL,
        
        /// <remarks/>
        GGP,
        
        /// <remarks/>
        GHS,
        
        /// <remarks/>
        GIP,
        
        /// <remarks/>
        GMD,
        
        /// <remarks/>
        GNF,
        
        /// <remarks/>
        GTQ,
        
        /// <remarks/>
        GYD,
        
        /// <remarks/>
        HKD,
        
        /// <remarks/>
        HNL,
        
        /// <remarks/>
        HRK,
        
        /// <remarks/>
        HTG,
        
        /// <remarks/>
        HUF,
        
        /// <remarks/>
        IDR,
        
        /// <remarks/>
        ILS,
        
        /// <remarks/>
        IMP,
        
        /// <remarks/>
        INR,
        
        /// <remarks/>
        IQD,
        
        /// <remarks/>
        IRR,
        
        /// <remarks/>
        ISK,
        
        /// <remarks/>
        JEP,
        
        /// <remarks/>
        JMD,
        
        /// <remarks/>
        JOD,
        
        /// <remarks/>
        JPY,
        
        /// <remarks/>
        KES,
        
        /// <remarks/>
        KGS,
        
        /// <remarks/>
        KHR,
        
        /// <remarks/>
        KMF,
        
        /// <remarks/>
        KPW,
        
        /// <remarks/>
        KRW,
        
        /// <remarks/>
        KWD,
        
        /// <remarks/>
        KYD,
        
        /// <remarks/>
        KZT,
        
        /// <remarks/>
        LAK,
        
        /// <remarks/>
        LBP,
        
        /// <remarks/>
        LKR,
        
        /// <remarks/>
        LRD,
        
        /// <remarks/>
        LSL,
        
        /// <remarks/>
        LYD,
        
        /// <remarks/>
        MAD,
        
        /// <remarks/>
        MDL,
        
        /// <remarks/>
        MGA,
        
        /// <remarks/>
        MKD,
        
        /// <remarks/>
        MMK,
        
        /// <remarks/>
        MNT,
        
        /// <remarks/>
        MOP,
        
        /// <remarks/>
        MRU,
        
        /// <remarks/>
        MUR,
        
        /// <remarks/>
        MVR,
        
        /// <remarks/>
        MWK,
        
        /// <remarks/>
        MXN,
        
        /// <remarks/>
        MXV,
        
        /// <remarks/>
        MYR,
        
        /// <remarks/>
        MZN,
        
        /// <remarks/>
        NAD,
        
        /// <remarks/>
        NGN,
        
        /// <remarks/>
        NIO,
        
        /// <remarks/>
        NOK,
        
        /// <remarks/>
        NPR,
        
        /// <remarks/>
        NZD,
        
        /// <remarks/>
        OMR,
        
        /// <remarks/>
        PAB,
        
        /// <remarks/>
        PEN,
        
        /// <remarks/>
        PGK,
        
        /// <remarks/>
        PHP,
        
        /// <remarks/>
        PKR,
        
        /// <remarks/>
        PLN,
        
        /// <remarks/>
        PYG,
        
        /// <remarks/>
        QAR,
        
        /// <remarks/>
        RON,
        
        /// <remarks/>
        RSD,
        
        /// <remarks/>
        RUB,
        
        /// <remarks/>
        RWF,
        
        /// <remarks/>
        SAR,
        
        /// <remarks/>
        SBD,
        
        /// <remarks/>
        SCR,
        
        /// <remarks/>
        SDG,
        
        /// <remarks/>
        SEK,
        
        /// <remarks/>
        SGD,
        
        /// <remarks/>
        SHP,
        
        /// <remarks/>
        SLL,
        
        /// <remarks/>
        SOS,
        
        /// <remarks/>
        SRD,
        
        /// <remarks/>
        SSP,
        
        /// <remarks/>
        STN,
        
        /// <remarks/>
        SVC,
        
        /// <remarks/>
        SYP,
        
        /// <remarks/>
        SZL,
        
        /// <remarks/>
        THB,
        
        /// <remarks/>
        TJS,
        
        /// <remarks/>
        TMT,
        
        /// <remarks/>
        TND,
        
        /// <remarks/>
        TOP,
        
        /// <remarks/>
        TRY,
        
        /// <remarks/>
        TTD,
        
        /// <remarks/>
        TWD,
        
        /// <remarks/>
        TZS,
        
        /// <remarks/>
        UAH,
        
        /// <remarks/>
        UGX,
        
        /// <remarks/>
        USD,
        
        /// <remarks/>
        USN,
        
        /// <remarks/>
        UYI,
        
        /// <remarks/>
        UYU,
        
        /// <remarks/>
        UYW,
        
        /// <remarks/>
        UZS,
        
        /// <remarks/>
        VES,
        
        /// <remarks/>
        VND,
        
        /// <remarks/>
        VUV,
        
        /// <remarks/>
        WST,
        
        /// <remarks/>
        XAF,
        
        /// <remarks/>
        XAG,
        
        /// <remarks/>
        XAU,
        
        /// <remarks/>
        XBA,
        
        /// <remarks/>
        XBB,
        
        /// <remarks/>
        XBC,
        
        /// <remarks/>
        XBD,
        
        /// <remarks/>
        XCD,
        
        /// <remarks/>
        XCG,
        
        /// <remarks/>
        XDR,
        
        /// <remarks/>
        XOF,
        
        /// <remarks/>
        XPD,
        
        /// <remarks/>
        XPF,
        
        /// <remarks/>
        XPT,
        
        /// <remarks/>
        XSU,
        
        /// <remarks/>
        XUA,
        
        /// <remarks/>
        XXX,
        
        /// <remarks/>
        YER,
        
        /// <remarks/>
        ZAR,
        
        /// <remarks/>
        ZMW,
        
        /// <remarks/>
        ZWL,
    }
    
    /// <remarks/>
    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public enum TKodyKrajowUE {
        
        /// <remarks/>
        AT,
        
        /// <remarks/>
        BE,
        
        /// <remarks/>
        BG,
        
        /// <remarks/>
        CY,
        
        /// <remarks/>
        CZ,
        
        /// <remarks/>
        DK,
        
        /// <remarks/>
        EE,
        
        /// <remarks/>
        FI,
        
        /// <remarks/>
        FR,
        
        /// <remarks/>
        DE,
        
        /// <remarks/>
        EL,
        
        /// <remarks/>
        HR,
        
        /// <remarks/>
        HU,
        
        /// <remarks/>
        IE,
        
        /// <remarks/>
        IT,
        
        /// <remarks/>
        LV,
        
        /// <remarks/>
        LT,
        
        /// <remarks/>
        LU,
        
        /// <remarks/>
        MT,
        
        /// <remarks/>
        NL,
        
        /// <remarks/>
        PL,
        
        /// <remarks/>
        PT,
        
        /// <remarks/>
        RO,
        
        /// <remarks/>
        SK,
        
        /// <remarks/>
        SI,
        
        /// <remarks/>
        ES,
        
        /// <remarks/>
        SE,
        
        /// <remarks/>
        XI,
    }
    
    /// <remarks/>
    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public enum TLadunek {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1")]
        Banka = 1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("2")]
        Beczka = 2,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("3")]
        Butla = 3,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("4")]
        Karton = 4,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("5")]
        Kanister = 5,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("6")]
        Klatka = 6,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("7")]
        Kontener = 7,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("8")]
        KoszKoszyk = 8,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("9")]
        Lubianka = 9,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("10")]
        OpakowanieZbiorcze = 10,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("11")]
        Paczka = 11,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("12")]
        Pakiet = 12,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("13")]
        Paleta = 13,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("14")]
        Pojemnik = 14,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("15")]
        PojemnikMasowyStaly = 15,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("16")]
        PojemnikMasowyPlynny = 16,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("17")]
        Pudelko = 17,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("18")]
        Puszka = 18,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("19")]
        Skrzynia = 19,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("20")]
        Worek = 20,
    }
    
    /// <remarks/>
    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public enum TOznaczenieProcedury {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("WSTO_EE")]
        WSTO_EE,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("IED")]
        IED,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("TT_D")]
        TT_D,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("I_42")]
        I_42,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("I_63")]
        I_63,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("B_SPV")]
        B_SPV,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("B_SPV_DOSTAWA")]
        B_SPV_DOSTAWA,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("B_MPV_PROWIZJA")]
        B_MPV_PROWIZJA,
    }
    
    /// <remarks/>
    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public enum TOznaczenieProceduryZ {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("WSTO_EE")]
        WSTO_EE,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("IED")]
        IED,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("TT_D")]
        TT_D,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("B_SPV")]
        B_SPV,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("B_SPV_DOSTAWA")]
        B_SPV_DOSTAWA,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("B_MPV_PROWIZJA")]
        B_MPV_PROWIZJA,
    }
    
    /// <remarks/>
    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public enum TRachunekWlasnyBanku {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1")]
        Typ1 = 1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("2")]
        Typ2 = 2,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("3")]
        Typ3 = 3,
    }
    
    /// <remarks/>
    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public enum TRodzajFaktury {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("VAT")]
        VAT,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("KOR")]
        KOR,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("ZAL")]
        ZAL,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("ROZ")]
        ROZ,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("UPR")]
        UPR,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("KOR_ZAL")]
        KOR_ZAL,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("KOR_ROZ")]
        KOR_ROZ,
    }
    
    /// <remarks/>
    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public enum TRodzajTransportu {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1")]
        Morski = 1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("2")]
        Kolejowy = 2,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("3")]
        Drogowy = 3,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("4")]
        Lotniczy = 4,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("5")]
        PrzesylkaPocztowa = 5,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("7")]
        InstalacjePrzesylowe = 7,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("8")]
        ZeglugaSrodladowa = 8,
    }
    
    /// <remarks/>
    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public enum TRolaPodmiotu3 {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1")]
        Faktor = 1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("2")]
        Odbiorca = 2,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("3")]
        PodmiotPierwotny = 3,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("4")]
        DodatkowyNabywca = 4,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("5")]
        WystawcaFaktury = 5,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("6")]
        DokonujacyPlatnosci = 6,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("7")]
        JSTWystawca = 7,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("8")]
        JSTOdbiorca = 8,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("9")]
        GVWystawca = 9,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("10")]
        GVOdbiorca = 10,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("11")]
        Pracownik = 11,
    }
    
    /// <remarks/>
    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public enum TRolaPodmiotuUpowaznionego {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1")]
        OrganEgzekucyjny = 1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("2")]
        Komornik = 2,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("3")]
        PrzedstawicielPodatkowy = 3,
    }
    
    /// <remarks/>
    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public enum TStatusInfoPodatnika {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1")]
        Likwidacja = 1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("2")]
        Restrukturyzacja = 2,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("3")]
        Upadlosc = 3,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("4")]
        PrzedsiebiorstwoWSpadku = 4,
    }
    
    /// <remarks/>
    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public enum TStawkaPodatku {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("23")]
        _23,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("22")]
        _22,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("8")]
        _8,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("7")]
        _7,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("5")]
        _5,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("4")]
        _4,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("3")]
        _3,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("0 KR")]
        _0KR,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("0 WDT")]
        _0WDT,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("0 EX")]
        _0EX,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("zw")]
        Zw,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("oo")]
        Oo,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("np I")]
        NpI,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("np II")]
        NpII,
    }
    
    /// <remarks/>
    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public enum TTypKorekty {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1")]
        DataPierwotna = 1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("2")]
        DataKorekty = 2,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("3")]
        Inna = 3,
    }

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
