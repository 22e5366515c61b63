namespace CyvaVio.Toolkit.Utah.EikonBox.Entities
{
  /// <summary>
  /// Entity types for Navigation schema
  /// </summary>
  public class EntityType
  {
    /// <summary>
    /// Company entity used in DataGrid screen
    /// </summary>
    public const string COMP = "COMP";
    /// <summary>
    /// Portfolio entity
    /// </summary>
    public const string PORT = "PORT";
  }
}
