using System;
using System.Text;
using System.Net;
using CyvaVio.Aphrodite.Foundation.Application;
using CyvaVio.Container.Integration;
using CyvaVio.Toolkit.Utah.Security;

namespace CyvaVio.Toolkit.Utah.EikonBox
{
  internal static class EikonBoxProviders
  {
    /// <summary>
    /// When this is null, both GetSettingValue and FixCPURL take their directly created fallback
    /// objects.
    /// </summary>
    private static IKobraHostServicesProvider _servicesProvider;
    private static string _ssoCookieUrl;
    private static string _uuid;
    internal static void Initialize()
    {

    }

    internal static void Initialize(IKobraHostServicesProvider servicesProvider)
    {
      _servicesProvider = servicesProvider;
    }

    public static string GetSettingValue(string settingName)
    {
      try
      {
        if (_servicesProvider != null)
        {
          var providerManager = _servicesProvider.QueryService("IKobraHostProviderManager") as IKobraHostProviderManager;
          var propProvider = providerManager.FindPropertyProvider("Configuration");

          return FixCPURL(propProvider.GetPropertyValue(settingName));
        }

        //Temporary fix until 5.0 can be standardized.
        KobraProviderManager.IKobraProviderManager providerManager2 = new KobraProviderManager.KobraProviderManagerClass();
        KobraProviderManager.IKobraPropertyProvider propProvider2 = providerManager2.FindPropertyProvider("Configuration");

        return FixCPURL(propProvider2.GetPropertyValue(settingName));
      }
      catch (Exception ex)
      {
        ApplicationContext.LoggingProvider.LogError("GetSettingValue('{0}')", ex, settingName);
      }
      return String.Empty;
    }

    /// <summary>
    /// Gets unique user ID from configuration service
    /// </summary>
    /// <returns></returns>
    public static string GetUUID()
    {
      //Need to cache this because at startup it can be requested before it is populated
      if (_uuid == null)
      {
        _uuid = GetSettingValue("USERDETAILS/UUID");
      }
      return _uuid;
    }

    public static string GetAuthenticationToken()
    {
        string ssoCookieUrl = SSOCookieUrl;
        if (String.IsNullOrEmpty(ssoCookieUrl))
        {
          return String.Empty;
        }
        // Returns an empty string when the URL setting is empty, when no cookies exist for the
        // URL, or when the named cookie is absent. A found value is URL-unescaped.
        return GetCookieForUri("iplanetdirectorypro", new Uri(ssoCookieUrl));
    }

    /// <summary>
    /// Alternate method for getting URLs from Config Service
    /// </summary>
    public static string GetServiceUrl(string serviceName)
    {
      // Only this exact name is resolved as a fixed cpurl address, without looking up a setting.
      if (serviceName == "webqa.cp.")
      {
          return FixCPURL("cpurl://webqa.cp.");
      }

      return EikonBoxProviders.GetSettingValue(serviceName);
    }

    private static string SSOCookieUrl
    {
      get
      {
        //Need to cache this because it is requested every time SSO token is used
        if (String.IsNullOrEmpty(_ssoCookieUrl))
        {
          // Unlike _uuid, an empty result is not kept, so the lookup repeats on each access until
          // a non-empty value arrives.
          _ssoCookieUrl = GetSettingValue("RDE_SSO_COOKIE_URL");
        }
        return _ssoCookieUrl;
      }
    }

    private static string FixCPURL(string value)
    {
      string result = value;

      // The prefix check is case-sensitive. Any other value, including null or empty, is returned
      // unchanged.
      if (!String.IsNullOrEmpty(value) && value.StartsWith("cpurl://"))
      {
        if (_servicesProvider != null)
        {
          var servicesProvider = _servicesProvider.QueryService("IKobraHostCPProtocol") as IKobraHostCPProtocol;
          result = servicesProvider.GetPlatformIndependentUrl(value);
        }
        else
        {
          CommonPlatformProtocol.ICommonPlatformProtocol servicesProvider = new CommonPlatformProtocol.CCommonPlatformProtocolClass();
          result = servicesProvider.GetPlatformIndependentUrl(value);
        }
      }

      return result;
    }

    private static CookieContainer GetUriCookieContainer(Uri uri)
    {
        CookieContainer cookies = null;
        int datasize = 256;
        StringBuilder cookieData = new StringBuilder(datasize);

        // The first attempt uses a 256-character buffer. If it fails, datasize is taken as the
        // required size for one more attempt, and a negative size gives up with null.
        if (!AAAHelper.InternetGetCookie(uri.ToString(), null, cookieData, ref datasize))
        {
            if (datasize < 0)
                return null;

            // Allocate stringbuilder large enough to hold the cookie
            cookieData = new StringBuilder(datasize);
            if (!AAAHelper.InternetGetCookie(uri.ToString(), null, cookieData, ref datasize))
                return null;
        }

        if (cookieData.Length > 0)
        {
            cookies = new CookieContainer();
            // The retrieved string separates cookies with semicolons, while SetCookies splits its
            // input on commas, so the separators are swapped before parsing.
            cookies.SetCookies(uri, cookieData.ToString().Replace(';', ','));
        }

        return cookies;
    }

    private static string GetCookieForUri(string cookieName, Uri uri)
    {
        CookieContainer container = GetUriCookieContainer(uri);
        // A null container means the store had no cookie data for this URL.
        if ((container == null) || (container.Count == 0))
        {
          return String.Empty;
        }

        CookieCollection cookies = container.GetCookies(uri);
        Cookie cookie = cookies[cookieName];
        string cookieValue = cookie != null ? cookie.Value : String.Empty;

        return Uri.UnescapeDataString(cookieValue);
    }
  }
}
