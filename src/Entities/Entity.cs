using System.Collections.Generic;
using System.Xml.Serialization;

namespace CyvaVio.Toolkit.Utah.EikonBox.Entities
{
  /// <summary>
  /// Navigation schema Entity. Contains an identifier, a list of fields and nested entities.
  /// </summary>
  [XmlRoot(Namespace = "http://www.reuters.com/ns/2005/06/21/ccf")]
  [XmlType(Namespace = "http://www.reuters.com/ns/2005/06/21/ccf")]
  public class Entity
  {
    private readonly List<Identifier> _identifiers = new List<Identifier>();
    /// <summary>
    /// XmlSerializer fills this get-only list by adding to it, so it must exist before
    /// deserializing; Field elements are appended in document order.
    /// </summary>
    private readonly List<Field> _fields = new List<Field>();
    /// <summary>
    /// Each nested Entity element is added here directly, with no wrapper element, and may itself
    /// hold entities to any depth.
    /// </summary>
    private readonly List<Entity> _entities = new List<Entity>();

    /// <summary>
    /// Entity type, e.g. COMP, PORT...
    /// </summary>
    [XmlAttribute(AttributeName = "type")]
    public string Type { get; set; }

    /// <summary>
    /// Entity data source, e.g. TR.FD.COMP
    /// </summary>
    [XmlAttribute(AttributeName = "datasource")]
    public string DataSource { get; set; }

    /// <summary>
    /// Entity identifier
    /// </summary>
    [XmlElement(ElementName = "Identifier", Type = typeof(Identifier))]
    public Identifier Identifier { get; set; }

    /// <summary>
    /// List of fields.
    /// </summary>
    [XmlElement(ElementName = "Field", Type = typeof(Field))]
    public List<Field> Fields
    {
      get
      {
        return _fields;
      }
    }

    /// <summary>
    /// List of nested entities
    /// </summary>
    [XmlElement(ElementName = "Entity", Type = typeof(Entity))]
    public List<Entity> Entities
    {
      get
      {
        return _entities;
      }
    }
  }
}
