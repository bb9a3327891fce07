/*
 * Holds identification data for the Podmiot2 party. NIP is a string yet has a Specified flag, so a
 * non-empty NIP is left out unless NIPSpecified is true; KodUE and KodKraju behave the same way.
 * NrID has no flag and is written whenever it is non-null, while BrakID is a nullable int gated by
 * BrakIDSpecified.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace ExternalAccountancy.Dao.FA3
{
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public class TPodmiot2
    {
        public string NIP { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NIPSpecified { get; set; }

        public TKodyKrajowUE? KodUE { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool KodUESpecified { get; set; }

        public TNrVatUE NrVatUE { get; set; }

        public string KodKraju { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool KodKrajuSpecified { get; set; }

        public string NrID { get; set; }

        public int? BrakID { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BrakIDSpecified { get; set; }

        public TZnakowy512 Nazwa { get; set; }
    }
}
