using System.Xml.Serialization;
using System.Collections.Generic;

namespace CyvaVio.Toolkit.Utah.EikonBox.Entities
{
  /// <summary>
  /// Navigation schema parent element. Contains a list of entities.
  /// </summary>
  [XmlRoot("Navigation", Namespace="http://www.reuters.com/ns/2005/06/21/ccf")]
  [XmlType(Namespace="http://www.reuters.com/ns/2005/06/21/ccf")]
  public class Navigation
  {
    /// <summary>
    /// Each item is written as its own Entities element with no wrapping container, and is read
    /// back by adding to this list.
    /// </summary>
    private readonly List<Entity> _entities = new List<Entity>();

    /// <summary>
    /// List of entities
    /// </summary>
    [XmlElement(ElementName="Entities", Type=typeof(Entity))]
    public List<Entity> Entities
    {
      get
      {
        return _entities;
      }
    }
  }
}
