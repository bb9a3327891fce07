/*
 * Holds the Zwolnienie block for XmlSerializer. P_19 and P_19N are nullable ints gated by their
 * Specified flags, while P_19A, P_19B and P_19C are text wrappers that are left out whenever they
 * are null.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace ExternalAccountancy.Dao.FA3
{
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
  public class FaTypeAdnotacjeZwolnienie
  {

    public int? P_19 { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool P_19Specified { get; set; }

    public TZnakowy P_19A { get; set; }

    public TZnakowy P_19B { get; set; }

    public TZnakowy P_19C { get; set; }

    public int? P_19N { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool P_19NSpecified { get; set; }
  }
}
