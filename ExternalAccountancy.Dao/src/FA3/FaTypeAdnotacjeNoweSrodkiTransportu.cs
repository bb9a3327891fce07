/*
 * Holds the NoweSrodkiTransportu block. P_22, P_42_5 and P_22N are optional ints, each emitted
 * only while its Specified partner is true; setting a value alone is not enough.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace ExternalAccountancy.Dao.FA3
{
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://crd.gov.pl/wzor/2025/06/25/13775/")]
  public class FaTypeAdnotacjeNoweSrodkiTransportu
  {

    public int? P_22 { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool P_22Specified { get; set; }

    public int? P_42_5 { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool P_42_5Specified { get; set; }

    /// <summary>
    /// Each NowySrodekTransportu entry is written as a separate sibling element with no wrapper, in
    /// array order; a null array writes none.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute("NowySrodekTransportu")]
    public FaTypeAdnotacjeNoweSrodkiTransportuNowySrodekTransportu[] NowySrodekTransportu { get; set; }

    public int? P_22N { get; set; }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool P_22NSpecified { get; set; }
  }
}
