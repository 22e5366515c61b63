/*
 * Performs one-time, process-wide setup for hosting the adapter: it wires the settings source,
 * logging, the configuration file, an optional log window, the skin, the security session and an
 * unhandled-exception logger. Initialize guards this work with a lock and a flag, so any later
 * call returns without effect. The two overloads differ only in whether a host services provider
 * is passed. _Initialize calls EikonBoxProviders.Initialize first because the logging provider,
 * the fallback assembly path, the theme and the security provider all read settings through it.
 * SetTheme can be called again later, but it needs _skinManager, which only Initialize creates.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Interop;
using CyvaVio.Aphrodite.Foundation;
using CyvaVio.Aphrodite.Foundation.Application;
using CyvaVio.Aphrodite.Foundation.Configuration;
using CyvaVio.Aphrodite.Foundation.Logging;
using CyvaVio.Aphrodite.Foundation.Resources.Skins;
using CyvaVio.Aphrodite.Foundation.Security;
using CyvaVio.Aphrodite.Foundation.Cache;
using CyvaVio.Container.Integration;
using CyvaVio.Toolkit.Utah;

namespace CyvaVio.Toolkit.Utah.EikonBox
{
  internal static class EikonBoxInitialization
  {
    /// <summary>
    /// Created in Initialize and dereferenced by SetTheme, so calling SetTheme before Initialize
    /// throws.
    /// </summary>
    private static SkinManager _skinManager;

    private static readonly object _lock = new object();
    private static bool _isInitialized = false;
    /// <summary>
    /// Saved so that later SetTheme calls know whether any theme other than "pearl" may be applied.
    /// </summary>
    private static bool _supportsNova = false;
    
    public static void Initialize(IKobraHostServicesProvider servicesProvider, FrameworkElement adapter, bool supportsNova = false)
    {
      // exit fast, probably not necessary, but lets not do the double check harder than it needs to be.
      // Also there's a race condition where uninitialized processing thread could cause image retrieval failures
      // From different thread.  Adding the check here to make that impossible.
      if (_isInitialized)
        return;

      lock (_lock)
      {
        // A thread that waited on the lock while another thread finished the setup returns here
        // instead of repeating it.
        if (_isInitialized) // only initialize once.
          return;
        
        SkinManagerBase.UseControlResources = supportsNova;
        _supportsNova = supportsNova;

        _skinManager = new SkinManager(_supportsNova ? adapter : null);
        _Initialize(servicesProvider, adapter);

        // Set only after _Initialize returns, so if any step throws the flag stays false and the
        // next call runs the whole sequence again.
        _isInitialized = true;
      }
    }
    
    public static void Initialize(FrameworkElement adapter, bool supportsNova = false)
    {
      Initialize(null, adapter, supportsNova);
    }

    private static void _Initialize(IKobraHostServicesProvider servicesProvider, FrameworkElement adapter)
    {
      EikonBoxProviders.Initialize(servicesProvider);

      string strComponentName = adapter.GetType().Name;
      ApplicationContext.LoggingProvider = new EikonBoxLoggingProvider(strComponentName);

      // Location is empty for an assembly loaded from bytes, and in that case the path is rebuilt
      // from the host's program-parent setting.
      string adapterPath = typeof(FlexAdapter).Assembly.Location;
      if (String.IsNullOrEmpty(adapterPath))
      {
        adapterPath = EikonBoxProviders.GetSettingValue("BOOTSTRAP/PROGRAM_PATH_PARENT") + "\\Program\\Thomson.Reuters.Toolkit.Utah.dll";
      }

      //Force config path to AGIS
      ConfigManager.ConfigurationFile = adapterPath + ".config";
      
      ControlDefinitions.Instance.LoadFromApplicationConfig();

      //Whether to show Log window or not. Default is False. 
      string isLoggingActive = ConfigManager.AppSettings.Get("LogWindow");
      if (isLoggingActive == "True")
      {
        LogToolWindow logToolWindow = new LogToolWindow();
        WindowInteropHelper helper = new WindowInteropHelper(logToolWindow);
        helper.Owner = Process.GetCurrentProcess().MainWindowHandle;
        logToolWindow.Show();
      }

      SetTheme(null);
      SetSecurityProvider(adapter.Dispatcher);
      AttachDomainExceptionHandler();
    }

    private static void SetSecurityProvider(System.Windows.Threading.Dispatcher dispatcher)
    {
      if (ApplicationContext.SessionManager.SecurityProvider == null)
      {
        ApplicationContext.SessionManager.SecurityProvider = new EikonBoxSecurityProvider(dispatcher);
      }

      if(!ApplicationContext.SessionManager.IsLoggedIn)
      {
        // After login, the first token's UniqueId of the current identity keys the cache per user;
        // with EikonBoxLoginProvider that is the single AAA token it adds.
        ApplicationContext.SessionManager.Login(null, true);
        CacheManager.CachingUserId = ApplicationContext.SessionManager.CurrentUser.Identity.Tokens[0].UniqueId;
      }
    }

    private static void AttachDomainExceptionHandler()
    {
      AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
    }

    static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
      try
      {
        // Any failure while logging, such as _logPath not yet being set, is swallowed so that the
        // handler itself never throws.
        EikonBoxLoggingProvider.LogDirect(e.ExceptionObject.ToString());
      }
      catch { }
    }
    
    public static void SetTheme(string themeName = null)
    {
      if (!_supportsNova)
      {
        _skinManager.SetSkin("pearl");
        return;
      }

      if (String.IsNullOrEmpty(themeName))
      {
         themeName = EikonBoxProviders.GetSettingValue("RDE_USER_CURRENT_THEME").ToLower();
      }

      themeName = themeName.ToLower();

      // Only "charcoal" and "pearl" pass through, and any other value, including an empty setting,
      // becomes "pearl". For example, "Charcoal" is lowered to "charcoal" and kept, while "dark"
      // becomes "pearl".
      switch (themeName)
      {
          case "charcoal":
          case "pearl":
          break;
      
          default:
          themeName = "pearl";
          break;
      }
      _skinManager.SetSkin(themeName);
    }
  }
}
