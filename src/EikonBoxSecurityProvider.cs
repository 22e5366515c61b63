/*
 * Supplies the session manager with the AAA login provider, the "AAA" key and a settings provider
 * bound to the UI dispatcher. Each read of LoginProvider returns a new EikonBoxLoginProvider,
 * whose Principal stays unset until its own Login runs.
 */
using System;
using System.Windows.Threading;
using CyvaVio.Aphrodite.Foundation.Security;

namespace CyvaVio.Toolkit.Utah.EikonBox
{
  /// <summary>
  /// Eikon Box security provider. 
  /// </summary>
  public class EikonBoxSecurityProvider : ISecurityProvider
  {
    private ISettingsProvider _ebSettingsProvider;

    internal EikonBoxSecurityProvider(Dispatcher dispatcher)
    {
      // Built once per security provider. Its constructor reads two settings synchronously through
      // the dispatcher.
      _ebSettingsProvider = new EikonBoxSettingsProvider(dispatcher);
    }

    /// <summary>
    /// Returns new login provider
    /// </summary>
    public ILoginProvider LoginProvider
    {
      get { return new EikonBoxLoginProvider(); }
    }

    public void Logout()
    {
      throw new NotImplementedException();
    }

    /// <summary>
    /// Returns "AAA" string
    /// </summary>
    public string ProviderKey
    {
      get { return "AAA"; }
    }

    /// <summary>
    /// Returns settings provider
    /// </summary>
    public ISettingsProvider SettingsProvider
    {
      get { return _ebSettingsProvider; }
    }

    event EventHandler<TokenRenewedEventArgs> ISecurityProvider.TokenRenewed
    {
      // Subscriptions are discarded, so handlers added through the interface are never called by
      // this class.
      add { }
      remove { }
    }

    event EventHandler<TokenInvalidEventArgs> ISecurityProvider.TokenInvalid
    {
      add { }
      remove { }
    }
  }
}
