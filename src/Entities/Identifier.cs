using System.Xml.Serialization;

namespace CyvaVio.Toolkit.Utah.EikonBox.Entities
{
  /// <summary>
  /// Navigation schema identifier. Namespace will be "unknown" or "AAA" for login card, "RIC" for company identifier, etc.
  /// </summary>
  [XmlRoot(Namespace="http://www.reuters.com/ns/2005/06/21/ccf")]
  [XmlType(Namespace="http://www.reuters.com/ns/2005/06/21/ccf")]
  public class Identifier
  {
    /// <summary>
    /// Namespace, e.g. unknown, RIC, PortfolioID
    /// </summary>
    [XmlAttribute(AttributeName="namespace")]
    public string Namespace { get; set; }

    /// <summary>
    /// Value will be token string for login card, will be Reuters Instrumental Code (RIC) for company entity, etc.
    /// </summary>
    [XmlText]
    public string Value { get; set; }
  }
}
