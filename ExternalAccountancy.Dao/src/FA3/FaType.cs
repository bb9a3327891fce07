/*
 * Holds the data XmlSerializer maps to and from this type's element. Single values sit in wrapper
 * classes such as TKwotowy or TZnakowy, nested blocks are other FaType-prefixed classes, and
 * repeated blocks are arrays. A null reference or array produces no element. Each nullable
 * value-typed property is written only while its paired Specified flag is true. XmlSerializer
 * follows the declared member order when writing, so moving a property changes the element
 * sequence.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace ExternalAccountancy.Dao.FA3
{
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public class FaType
    {
        public TKodWaluty KodWaluty { get; set; }

        public TDataT P_1 { get; set; }

        public TZnakowy P_1M { get; set; }

        public TZnakowy P_2 { get; set; }

        /// <summary>
        /// XmlElement on the array writes each item as its own WZ element directly under this one,
        /// with no wrapper: three items give three sibling WZ elements, and a null or empty array
        /// gives none.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("WZ")]
        public TZnakowy[] WZ { get; set; }

        public TDataT P_6 { get; set; }

        /// <summary>
        /// XmlSerializer sets this when it reads P_6, and writes P_6 only while it is true.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool P_6Specified { get; set; }

        public FaTypeOkresFa OkresFa { get; set; }

        /// <summary>
        /// Each P_13 and P_14 amount becomes one element holding its decimal as text; a null
        /// wrapper drops that element instead of writing zero.
        /// </summary>
        public TKwotowy P_13_1 { get; set; }

        public TKwotowy P_14_1 { get; set; }

        public TKwotowy P_14_1W { get; set; }

        public TKwotowy P_13_2 { get; set; }

        public TKwotowy P_14_2 { get; set; }

        public TKwotowy P_14_2W { get; set; }

        public TKwotowy P_13_3 { get; set; }

        public TKwotowy P_14_3 { get; set; }

        public TKwotowy P_14_3W { get; set; }

        public TKwotowy P_13_4 { get; set; }

        public TKwotowy P_14_4 { get; set; }

        public TKwotowy P_14_4W { get; set; }

        public TKwotowy P_13_5 { get; set; }

        public TKwotowy P_14_5 { get; set; }

        public TKwotowy P_13_6_1 { get; set; }

        public TKwotowy P_13_6_2 { get; set; }

        public TKwotowy P_13_6_3 { get; set; }

        public TKwotowy P_13_7 { get; set; }

        public TKwotowy P_13_8 { get; set; }

        public TKwotowy P_13_9 { get; set; }

        public TKwotowy P_13_10 { get; set; }

        public TKwotowy P_13_11 { get; set; }

        public TKwotowy P_15 { get; set; }

        public TIlosci KursWalutyZ { get; set; }

        public FaTypeAdnotacje Adnotacje { get; set; }

        public TRodzajFaktury RodzajFaktury { get; set; }

        public TZnakowy PrzyczynaKorekty { get; set; }

        /// <summary>
        /// TypKorekty reaches the XML only when TypKorektySpecified is also true; after reading,
        /// the flag is true only if the element was present.
        /// </summary>
        public TTypKorekty? TypKorekty { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TypKorektySpecified { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("DaneFaKorygowanej")]
        public FaTypeDaneFaKorygowanej[] DaneFaKorygowanej { get; set; }

        public TZnakowy OkresFaKorygowanej { get; set; }

        public TZnakowy NrFaKorygowany { get; set; }

        public FaTypePodmiot1K Podmiot1K { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("Podmiot2K")]
        public FaTypePodmiot2K[] Podmiot2K { get; set; }

        public TKwotowy P_15ZK { get; set; }

        public TIlosci KursWalutyZK { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("ZaliczkaCzesciowa")]
        public FaTypeZaliczkaCzesciowa[] ZaliczkaCzesciowa { get; set; }

        /// <summary>
        /// FP, TP and ZwrotAkcyzy follow the same pattern, so setting FP = 1 without FPSpecified =
        /// true leaves FP out of the output.
        /// </summary>
        public int? FP { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FPSpecified { get; set; }

        public int? TP { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TPSpecified { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("DodatkowyOpis")]
        public TKluczWartosc[] DodatkowyOpis { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("FakturaZaliczkowa")]
        public FaTypeFakturaZaliczkowa[] FakturaZaliczkowa { get; set; }

        public int? ZwrotAkcyzy { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ZwrotAkcyzySpecified { get; set; }

        /// <summary>
        /// FaWiersz items are flattened like WZ, and the array order is the order in which the
        /// FaWiersz elements are written.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("FaWiersz")]
        public FaTypeFaWiersz[] FaWiersz { get; set; }

        public FaTypeRozliczenie Rozliczenie { get; set; }

        public FaTypePlatnosc Platnosc { get; set; }

        public FaTypeWarunkiTransakcji WarunkiTransakcji { get; set; }

        public FaTypeZamowienie Zamowienie { get; set; }
    }
}
