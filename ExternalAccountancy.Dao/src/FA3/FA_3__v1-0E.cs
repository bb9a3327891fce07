/*
 * Plain data classes that XmlSerializer maps to anonymous element types in one XML namespace, so a
 * document can be read into an object tree and written back out. None of them holds logic; data
 * moves only through the serializer. The serializer reads each public property as a child element.
 * It writes array properties as repeated sibling elements, and it checks each XmlIgnore'd
 * ...Specified flag to decide whether the matching optional value is written. Classes refer to one
 * another by property type, such as payment to partial payments, transaction terms to transport,
 * and data block to table, and that is what builds the nesting.
 */
namespace ExternalAccountancy.Dao.FA3 {
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class FaTypeAdnotacjeNoweSrodkiTransportuNowySrodekTransportu {
        /// <summary>
        /// The class declares no Specified flags, so the serializer writes or skips each of these
        /// elements based only on the property's own value and type. Nothing here checks that the
        /// P_22B... properties are filled together or stay consistent with each other.
        /// </summary>
        public TDataT P_22A { get; set; }
        
        /// <summary>
        /// No XmlElement or Order attribute is given anywhere in the class, so element names match
        /// the property names and the serializer's member order decides element order.
        /// </summary>
        public TNaturalny P_NrWierszaNST { get; set; }
        
        public TZnakowy P_22BMK { get; set; }
        
        public TZnakowy P_22BMD { get; set; }
        
        public TZnakowy P_22BK { get; set; }
        
        public TZnakowy P_22BNR { get; set; }
        
        public TZnakowy P_22BRP { get; set; }
        
        public TZnakowy P_22B { get; set; }
        
        public TZnakowy P_22B1 { get; set; }
        
        public TZnakowy P_22B2 { get; set; }
        
        public TZnakowy P_22B3 { get; set; }
        
        public TZnakowy P_22B4 { get; set; }
        
        public TZnakowy P_22BT { get; set; }
        
        public TZnakowy P_22C { get; set; }
        
        public TZnakowy P_22C1 { get; set; }
        
        public TZnakowy P_22D { get; set; }
        
        public TZnakowy P_22D1 { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class FaTypeAdnotacjePMarzy {
        /// <summary>
        /// Each Nullable&lt;int&gt; is paired with a bool ...Specified flag that XmlSerializer uses
        /// to decide whether the element is written. On reading, the serializer sets the flag to
        /// true when the element is present. So setting P_PMarzy = 1 while P_PMarzySpecified stays
        /// false writes no P_PMarzy element at all.
        /// </summary>
        public System.Nullable<int> P_PMarzy { get; set; }
        
        /// <summary>
        /// XmlIgnore keeps the flag itself out of the XML. Only its name suffix links it to
        /// P_PMarzy, so renaming either property breaks the pairing.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool P_PMarzySpecified { get; set; }
        
        public System.Nullable<int> P_PMarzy_2 { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool P_PMarzy_2Specified { get; set; }
        
        public System.Nullable<int> P_PMarzy_3_1 { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool P_PMarzy_3_1Specified { get; set; }
        
        public System.Nullable<int> P_PMarzy_3_2 { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool P_PMarzy_3_2Specified { get; set; }
        
        public System.Nullable<int> P_PMarzy_3_3 { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool P_PMarzy_3_3Specified { get; set; }
        
        /// <summary>
        /// The six flagged values are independent, and nothing in the class stops several of them
        /// being specified at once.
        /// </summary>
        public System.Nullable<int> P_PMarzyN { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool P_PMarzyNSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class FaTypeDaneFaKorygowanej {
        /// <summary>
        /// Only the plain reference-shaped values (date, number, KSeF number) lack flags. The two
        /// integer markers below each need their own flag.
        /// </summary>
        public TDataT DataWystFaKorygowanej { get; set; }
        
        public TZnakowy NrFaKorygowanej { get; set; }
        
        /// <summary>
        /// NrKSeF and NrKSeFN are written or skipped independently of each other and of
        /// NrKSeFFaKorygowanej. Which combination appears in the output depends entirely on which
        /// flags the caller sets.
        /// </summary>
        public System.Nullable<int> NrKSeF { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NrKSeFSpecified { get; set; }
        
        public TNumerKSeF NrKSeFFaKorygowanej { get; set; }
        
        public System.Nullable<int> NrKSeFN { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NrKSeFNSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class FaTypeFaWiersz {
        /// <summary>
        /// Holds one row. NrWierszaFa carries the row's number, and nothing in this class assigns
        /// or checks that number.
        /// </summary>
        public TNaturalny NrWierszaFa { get; set; }
        
        public TZnakowy50 UU_ID { get; set; }
        
        public TDataT P_6A { get; set; }
        
        public TZnakowy512 P_7 { get; set; }
        
        public TZnakowy50 Indeks { get; set; }
        
        public TZnakowy20 GTIN { get; set; }
        
        public TZnakowy50 PKWiU { get; set; }
        
        public TZnakowy50 CN { get; set; }
        
        public TZnakowy50 PKOB { get; set; }
        
        public TZnakowy P_8A { get; set; }
        
        public TIlosci P_8B { get; set; }
        
        public TKwotowy2 P_9A { get; set; }
        
        public TKwotowy2 P_9B { get; set; }
        
        public TKwotowy2 P_10 { get; set; }
        
        public TKwotowy P_11 { get; set; }
        
        public TKwotowy P_11A { get; set; }
        
        public TKwotowy P_11Vat { get; set; }
        
        /// <summary>
        /// When P_12Specified is true, P_12 is written as the XML name of its TStawkaPodatku enum
        /// member. When the flag is false, the element is omitted even if P_12 has a value.
        /// </summary>
        public System.Nullable<TStawkaPodatku> P_12 { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool P_12Specified { get; set; }
        
        /// <summary>
        /// P_12_XII is not flagged and is written or omitted on its own, regardless of whether P_12
        /// is specified.
        /// </summary>
        public TProcentowy P_12_XII { get; set; }
        
        public System.Nullable<int> P_12_Zal_15 { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool P_12_Zal_15Specified { get; set; }
        
        public TKwotowy KwotaAkcyzy { get; set; }
        
        /// <summary>
        /// GTU and Procedura follow the same value-plus-flag rule as P_12. Reading a document that
        /// lacks these elements leaves both the value and the flag at their defaults.
        /// </summary>
        public System.Nullable<TGTU> GTU { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GTUSpecified { get; set; }
        
        public System.Nullable<TOznaczenieProcedury> Procedura { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ProceduraSpecified { get; set; }
        
        public TIlosci KursWaluty { get; set; }
        
        /// <summary>
        /// StanPrzed is another flagged integer. Copying a row without copying StanPrzedSpecified
        /// drops this element when the copy is written.
        /// </summary>
        public System.Nullable<int> StanPrzed { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StanPrzedSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class FaTypeRozliczenie {
        /// <summary>
        /// XmlElement on an array makes each item its own Obciazenia element directly under the
        /// parent, with no wrapping element. A null array writes nothing, and reading collects
        /// every repeated Obciazenia element into the array.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Obciazenia")]
        public FaTypeRozliczenieObciazenia[] Obciazenia { get; set; }
        
        /// <summary>
        /// SumaObciazen is stored as given and is never computed from Obciazenia. A caller that
        /// edits the array must keep this total in step itself.
        /// </summary>
        public TKwotowy SumaObciazen { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("Odliczenia")]
        public FaTypeRozliczenieOdliczenia[] Odliczenia { get; set; }
        
        /// <summary>
        /// Likewise, SumaOdliczen, DoZaplaty and DoRozliczenia are plain stored values. No code
        /// here derives them from the charges and deductions.
        /// </summary>
        public TKwotowy SumaOdliczen { get; set; }
        
        public TKwotowy DoZaplaty { get; set; }
        
        public TKwotowy DoRozliczenia { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class FaTypePlatnosc {
        /// <summary>
        /// Zaplacono, ZnacznikZaplatyCzesciowej, FormaPlatnosci and PlatnoscInna each need their
        /// Specified flag set to true to reach the XML.
        /// </summary>
        public System.Nullable<int> Zaplacono { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ZaplaconoSpecified { get; set; }
        
        public TData DataZaplaty { get; set; }
        
        public System.Nullable<int> ZnacznikZaplatyCzesciowej { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ZnacznikZaplatyCzesciowejSpecified { get; set; }
        
        /// <summary>
        /// Each ZaplataCzesciowa item becomes a repeated ZaplataCzesciowa element.
        /// ZnacznikZaplatyCzesciowej is not tied to the array's length, so the two must be kept
        /// consistent by the caller.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("ZaplataCzesciowa")]
        public FaTypePlatnoscZaplataCzesciowa[] ZaplataCzesciowa { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("TerminPlatnosci")]
        public FaTypePlatnoscTerminPlatnosci[] TerminPlatnosci { get; set; }
        
        /// <summary>
        /// FormaPlatnosci is a nullable enum with a flag, and it sits beside PlatnoscInna and
        /// OpisPlatnosci. The class does not enforce which of these three describe the payment.
        /// </summary>
        public System.Nullable<TFormaPlatnosci> FormaPlatnosci { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FormaPlatnosciSpecified { get; set; }
        
        public System.Nullable<int> PlatnoscInna { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PlatnoscInnaSpecified { get; set; }
        
        public TZnakowy OpisPlatnosci { get; set; }
        
        /// <summary>
        /// RachunekBankowy and RachunekBankowyFaktora both use TRachunekBankowy but serialize under
        /// different element names, so the array's property decides the element name, not the item
        /// type.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("RachunekBankowy")]
        public TRachunekBankowy[] RachunekBankowy { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("RachunekBankowyFaktora")]
        public TRachunekBankowy[] RachunekBankowyFaktora { get; set; }
        
        /// <summary>
        /// Skonto, LinkDoPlatnosci and IPKSeF are nested objects that are written only when
        /// non-null.
        /// </summary>
        public FaTypePlatnoscSkonto Skonto { get; set; }
        
        public FaTypePlatnoscLinkDoPlatnosci LinkDoPlatnosci { get; set; }
        
        public FaTypePlatnoscIPKSeF IPKSeF { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class FaTypePlatnoscZaplataCzesciowa {
        /// <summary>
        /// Repeats the payment form fields of FaTypePlatnosc for one partial payment, with its own
        /// FormaPlatnosciSpecified and PlatnoscInnaSpecified flags. These are independent of the
        /// parent's flags.
        /// </summary>
        public TKwotowy KwotaZaplatyCzesciowej { get; set; }
        
        public TData DataZaplatyCzesciowej { get; set; }
        
        public System.Nullable<TFormaPlatnosci> FormaPlatnosci { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FormaPlatnosciSpecified { get; set; }
        
        public System.Nullable<int> PlatnoscInna { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PlatnoscInnaSpecified { get; set; }
        
        public TZnakowy OpisPlatnosci { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class FaTypeWarunkiTransakcji {
        /// <summary>
        /// Umowy, Zamowienia, NrPartiiTowaru and Transport are each written as flat runs of
        /// repeated elements under this element. An empty array writes no elements, the same as
        /// null.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Umowy")]
        public FaTypeWarunkiTransakcjiUmowy[] Umowy { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("Zamowienia")]
        public FaTypeWarunkiTransakcjiZamowienia[] Zamowienia { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("NrPartiiTowaru")]
        public TZnakowy[] NrPartiiTowaru { get; set; }
        
        public TZnakowy WarunkiDostawy { get; set; }
        
        public TIlosci KursUmowny { get; set; }
        
        /// <summary>
        /// WalutaUmowna is written only when WalutaUmownaSpecified is true. KursUmowny has no flag
        /// and is written whenever it holds a value, so the two are not kept in step.
        /// </summary>
        public System.Nullable<TKodWaluty> WalutaUmowna { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WalutaUmownaSpecified { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("Transport")]
        public FaTypeWarunkiTransakcjiTransport[] Transport { get; set; }
        
        public System.Nullable<int> PodmiotPosredniczacy { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PodmiotPosredniczacySpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class FaTypeWarunkiTransakcjiTransport {
        /// <summary>
        /// RodzajTransportu and TransportInny carry separate flags, and the same is true of
        /// OpisLadunku and LadunekInny. Each of the four is written only when its own flag is true.
        /// </summary>
        public System.Nullable<TRodzajTransportu> RodzajTransportu { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RodzajTransportuSpecified { get; set; }
        
        public System.Nullable<int> TransportInny { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TransportInnySpecified { get; set; }
        
        public TZnakowy50 OpisInnegoTransportu { get; set; }
        
        public FaTypeWarunkiTransakcjiTransportPrzewoznik Przewoznik { get; set; }
        
        public TZnakowy NrZleceniaTransportu { get; set; }
        
        public System.Nullable<TLadunek> OpisLadunku { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OpisLadunkuSpecified { get; set; }
        
        public System.Nullable<int> LadunekInny { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LadunekInnySpecified { get; set; }
        
        public TZnakowy50 OpisInnegoLadunku { get; set; }
        
        public TZnakowy JednostkaOpakowania { get; set; }
        
        /// <summary>
        /// The start and end date-times are stored separately, and nothing here checks their order.
        /// </summary>
        public TDataCzas DataGodzRozpTransportu { get; set; }
        
        public TDataCzas DataGodzZakTransportu { get; set; }
        
        public TAdres WysylkaZ { get; set; }
        
        /// <summary>
        /// WysylkaPrzez repeats TAdres elements between WysylkaZ and WysylkaDo. Array order is kept
        /// on writing and reading, so stops stay in the order given.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("WysylkaPrzez")]
        public TAdres[] WysylkaPrzez { get; set; }
        
        public TAdres WysylkaDo { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class FaTypeZamowienieZamowienieWiersz {
        /// <summary>
        /// Mirrors the invoice row fields with a Z suffix on each name, including its own flagged
        /// P_12Z, GTUZ, ProceduraZ, P_12Z_Zal_15 and StanPrzedZ. ProceduraZ uses
        /// TOznaczenieProceduryZ rather than the row's procedure type.
        /// </summary>
        public TNaturalny NrWierszaZam { get; set; }
        
        public TZnakowy50 UU_IDZ { get; set; }
        
        public TZnakowy512 P_7Z { get; set; }
        
        public TZnakowy50 IndeksZ { get; set; }
        
        public TZnakowy20 GTINZ { get; set; }
        
        public TZnakowy50 PKWiUZ { get; set; }
        
        public TZnakowy50 CNZ { get; set; }
        
        public TZnakowy50 PKOBZ { get; set; }
        
        public TZnakowy P_8AZ { get; set; }
        
        public TIlosci P_8BZ { get; set; }
        
        public TKwotowy2 P_9AZ { get; set; }
        
        public TKwotowy P_11NettoZ { get; set; }
        
        public TKwotowy P_11VatZ { get; set; }
        
        /// <summary>
        /// As with the row class, P_12Z is written only when P_12ZSpecified is true, and each flag
        /// must be set alongside its value.
        /// </summary>
        public System.Nullable<TStawkaPodatku> P_12Z { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool P_12ZSpecified { get; set; }
        
        public TProcentowy P_12Z_XII { get; set; }
        
        public System.Nullable<int> P_12Z_Zal_15 { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool P_12Z_Zal_15Specified { get; set; }
        
        public System.Nullable<TGTU> GTUZ { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GTUZSpecified { get; set; }
        
        public System.Nullable<TOznaczenieProceduryZ> ProceduraZ { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ProceduraZSpecified { get; set; }
        
        public TKwotowy KwotaAkcyzyZ { get; set; }
        
        public System.Nullable<int> StanPrzedZ { get; set; }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StanPrzedZSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class ZalacznikTypeBlokDanych {
        /// <summary>
        /// One block of attached data, with an optional header, repeated MetaDane elements, a
        /// single Tekst and repeated Tabela elements.
        /// </summary>
        public TZnakowy512 ZNaglowek { get; set; }
        
        /// <summary>
        /// MetaDane items are written in array order as sibling MetaDane elements. A null array
        /// leaves the block with no metadata.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("MetaDane")]
        public ZalacznikTypeBlokDanychMetaDane[] MetaDane { get; set; }
        
        public ZalacznikTypeBlokDanychTekst Tekst { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("Tabela")]
        public ZalacznikTypeBlokDanychTabela[] Tabela { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public partial class ZalacznikTypeBlokDanychTabela {
        /// <summary>
        /// Describes one table: its TMetaDane items, a description, the header, repeated Wiersz
        /// rows and an optional Suma.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("TMetaDane")]
        public ZalacznikTypeBlokDanychTabelaTMetaDane[] TMetaDane { get; set; }
        
        public TZnakowy512 Opis { get; set; }
        
        public ZalacznikTypeBlokDanychTabelaTNaglowek TNaglowek { get; set; }
        
        /// <summary>
        /// Rows are kept as an ordered array of Wiersz elements. Suma is stored as given and is not
        /// computed from these rows.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Wiersz")]
        public ZalacznikTypeBlokDanychTabelaWiersz[] Wiersz { get; set; }
        
        public ZalacznikTypeBlokDanychTabelaSuma Suma { get; set; }
    }
}
