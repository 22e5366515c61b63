using System.Xml.Serialization;

namespace CyvaVio.Toolkit.Utah.EikonBox.Entities
{
  /// <summary>
  /// Navigation schema Field. Contains a name, datasource and value.
  /// </summary>
  [XmlRoot(Namespace="http://www.reuters.com/ns/2005/06/21/ccf")]
  [XmlType(Namespace="http://www.reuters.com/ns/2005/06/21/ccf")]
  public class Field
  {
    /// <summary>
    /// Field name, e.g. ClosePrice
    /// </summary>
    [XmlAttribute(AttributeName="name")]
    public string Name { get; set; }
    /// <summary>
    /// Field datasource, e.g. N.PR_CL
    /// </summary>
    [XmlAttribute(AttributeName="datasource")]
    public string DataSource { get; set; }
    /// <summary>
    /// Field value, e.g. 25.80
    /// </summary>
    [XmlText]
    public string Value { get; set; }
  }
}
