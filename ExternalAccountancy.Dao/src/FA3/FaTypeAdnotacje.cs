/*
 * Groups the Adnotacje block for XmlSerializer. P_16, P_17, P_18, P_18A and P_23 are plain ints
 * with no Specified partner, so they are always written, as 0 when never set. Zwolnienie,
 * NoweSrodkiTransportu and PMarzy are omitted when null.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace ExternalAccountancy.Dao.FA3
{
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public class FaTypeAdnotacje
    {
        public int P_16 { get; set; }

        public int P_17 { get; set; }

        public int P_18 { get; set; }

        public int P_18A { get; set; }

        public FaTypeAdnotacjeZwolnienie Zwolnienie { get; set; }

        public FaTypeAdnotacjeNoweSrodkiTransportu NoweSrodkiTransportu { get; set; }

        public int P_23 { get; set; }

        public FaTypeAdnotacjePMarzy PMarzy { get; set; }
    }
}
