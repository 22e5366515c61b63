// Stand-in for the Utah toolkit's own assembly (Toolkit.Utah.dll), which this repository does not hold:
// only the members this library calls, written from its callers.
using System;
using System.Text;
using System.Windows;

namespace CyvaVio.Toolkit.Utah
{
    /// <summary>The toolkit's adapter; this library only needs the assembly it lives in.</summary>
    public class FlexAdapter
    {
    }

    /// <summary>The application object of a tool hosted by Eikon: it stays up while the host runs.</summary>
    public class EikonApplication : Application
    {
        public EikonApplication()
        {
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
        }
    }
}

namespace CyvaVio.Toolkit.Utah.Security
{
    public static class AAAHelper
    {
        /// <summary>The sign-in cookie store: answers the cookie header held in the environment variable
        /// EIKON_COOKIES, on WinINet's terms (http and https addresses only; a buffer too small gives false
        /// and the size needed).</summary>
        public static bool InternetGetCookie(string url, string cookieName, StringBuilder cookieData, ref int size)
        {
            string cookies = Environment.GetEnvironmentVariable("EIKON_COOKIES");
            string scheme = new Uri(url).Scheme;
            if (String.IsNullOrEmpty(cookies) || (scheme != Uri.UriSchemeHttp && scheme != Uri.UriSchemeHttps))
            {
                return false;
            }
            if (size < cookies.Length + 1)
            {
                size = cookies.Length + 1;
                return false;
            }
            cookieData.Clear().Append(cookies);
            size = cookies.Length;
            return true;
        }
    }
}
