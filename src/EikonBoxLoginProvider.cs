using System;
using System.Collections.Generic;
using System.Net;
using CyvaVio.Aphrodite.Foundation.Security;

namespace CyvaVio.Toolkit.Utah.EikonBox
{
  /// <summary>
  /// Eikon Box login provider
  /// </summary>
  public class EikonBoxLoginProvider : ILoginProvider
  {
    /// <summary>
    /// Event that is triggered by application when SessionManager demands authorization information
    /// </summary>
    public event EventHandler<AuthorizationEventArgs> DoAuthorization;

    /// <summary>
    /// Performs login operation
    /// </summary>
    /// <param name="window">Parent window</param>
    /// <param name="autoLogin">if true, assumes that cookies are present</param>
    /// <returns></returns>
    public LoginResult Login(System.Windows.Window window, bool autoLogin)
    {
      // Either value may be an empty string when the setting or cookie is missing; the token is
      // still built.
      string strCacheUUID = EikonBoxProviders.GetUUID();
      string strCacheAuthenticationToken = EikonBoxProviders.GetAuthenticationToken();

      // Valid from now until DateTime.MaxValue, so it never expires.
      AAATokenOOP aaaToken = new AAATokenOOP(strCacheUUID, strCacheAuthenticationToken, DateTime.Now, DateTime.MaxValue);

      AphroditeIdentity aphroditeIdentity = new AphroditeIdentity(null);
      aphroditeIdentity.AddToken(aaaToken);

      //Prepare roles gathering from anyone subscribed to the Do Authorization event
      List<string> listRoles = new List<string>();
      // Roles come only from subscribers filling security.Roles; with no subscribers the principal
      // has an empty role list.
      if (DoAuthorization != null)
      {
        AuthorizationEventArgs security = new AuthorizationEventArgs(aphroditeIdentity);
        DoAuthorization(this, security);

        if (security.Roles != null && security.Roles.Count > 0)
        {
          listRoles.AddRange(security.Roles);
        }
      }

      //Create principal object
      Principal = new AphroditePrincipal(aphroditeIdentity, listRoles);

      // Always reports success, whatever the token holds.
      return LoginResult.Succeed;
    }

    /// <summary>
    /// Session manager reads this property when attempting to get the current principal
    /// </summary>
    public IAphroditePrincipal Principal
    {
      get;
      // Replaced on every Login call.
      private set;
    }

    public IWebProxy Proxy
    {
      get;
      set;
    }
  }
}
