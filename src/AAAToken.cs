using System;
using System.Linq;
using CyvaVio.Aphrodite.Foundation.Security;

namespace CyvaVio.Toolkit.Utah.EikonBox
{
  /// <summary>
  /// This class allows for dynamic renewal of AAA token
  /// </summary>
  public class AAATokenOOP : AphroditeToken
  {
    /// <summary>
    /// Constructs Nova Token from Eikon Box cookies
    /// </summary>
    /// <param name="uuid">Unique client ID read from cookies</param>
    /// <param name="sessionToken">Session token read from cookies</param>
    /// <param name="validFrom">Token validity start date</param>
    /// <param name="validTo">Token validity end date</param>
    public AAATokenOOP(string uuid, string sessionToken, DateTime validFrom, DateTime validTo)
      : base("AAA", sessionToken, uuid, validFrom, validTo)
    {
    }

    public override string SessionToken
    {
      get
      {
        // The token is fetched from the provider on every read, so renewals show up at once. The
        // session token passed to the constructor is never returned by this getter.
        return EikonBoxProviders.GetAuthenticationToken();
      }
      // Writes are discarded so that a stored value can never replace the live one returned by the
      // getter.
      protected set
      {
        // ignored by design: the token is read afresh each time.
      }
    }
  }
}
