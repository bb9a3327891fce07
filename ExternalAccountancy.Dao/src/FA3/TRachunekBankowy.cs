/*
 * Groups account data for XmlSerializer. NrRB, SWIFT, NazwaBanku and OpisRachunku are text
 * wrappers omitted when null, while RachunekWlasnyBanku is a nullable enum written only when
 * RachunekWlasnyBankuSpecified is true.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace ExternalAccountancy.Dao.FA3
{
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public class TRachunekBankowy
    {
        public TNrRB NrRB { get; set; }

        public SWIFT_Type SWIFT { get; set; }

        public TRachunekWlasnyBanku? RachunekWlasnyBanku { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RachunekWlasnyBankuSpecified { get; set; }

        public TZnakowy NazwaBanku { get; set; }

        public TZnakowy OpisRachunku { get; set; }
    }
}
