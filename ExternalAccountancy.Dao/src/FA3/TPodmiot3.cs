/*
 * Holds identification data laid out like TPodmiot2, with an extra IDWew wrapper. NIP, KodUE,
 * KodKraju and BrakID are each written only while their Specified flag is true, even if the
 * property holds a value. NrID, NrVatUE, IDWew and Nazwa appear whenever they are non-null.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace ExternalAccountancy.Dao.FA3
{
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public class TPodmiot3
    {
        public string NIP { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NIPSpecified { get; set; }

        public TNIPIdWew IDWew { get; set; }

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
