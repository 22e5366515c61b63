using System.Collections.Generic;

namespace CyvaVio.Toolkit.Utah.EikonBox.Entities
{
  /// <summary>
  /// List of Navigation schema identifiers. Login token is an identifier as well (namespace = "AAA").
  /// </summary>
  public class IdentifierNamespace
  {
    /// <summary>
    /// Unknown identifier
    /// </summary>
    public const string Unknown = "unknown";
    /// <summary>
    /// RIC Code
    /// </summary>
    public const string RIC = "RIC";
    /// <summary>
    /// Portfolio ID
    /// </summary>
    public const string PortfolioId = "PortfolioId";
  }
}
