/*
 * Models a header element whose text is a TKodFormularza value and which carries two XML
 * attributes. kodSystemowy and wersjaSchemy get fixed defaults on every new instance, so they are
 * written without being set. Reading replaces the defaults only when the attributes are present.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace ExternalAccountancy.Dao.FA3
{
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
    public class TNaglowekKodFormularza
    {
        [System.Xml.Serialization.XmlTextAttribute()]
        public TKodFormularza Value { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("kodSystemowy")]
        public string kodSystemowy { get; set; } = "FA (3)";

        [System.Xml.Serialization.XmlAttributeAttribute("wersjaSchemy")]
        public string wersjaSchemy { get; set; } = "1-0E";
    }
}
