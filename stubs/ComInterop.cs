// Stand-in for the Eikon desktop's two COM interop libraries, KobraProviderManager (the host's settings)
// and CommonPlatformProtocol (cpurl:// addresses), as this library calls them.
using System;
using CyvaVio.Container.Integration;

namespace KobraProviderManager
{
    public interface IKobraPropertyProvider
    {
        string GetPropertyValue(string propertyName);
    }

    public interface IKobraProviderManager
    {
        IKobraPropertyProvider FindPropertyProvider(string providerName);
    }

    public class KobraProviderManagerClass : IKobraProviderManager
    {
        public IKobraPropertyProvider FindPropertyProvider(string providerName)
        {
            return providerName == "Configuration" ? new ConfigurationPropertyProvider() : null;
        }
    }

    /// <summary>The "Configuration" provider: a setting is the environment variable of its name, an unset one empty.</summary>
    public class ConfigurationPropertyProvider : IKobraPropertyProvider, IKobraHostPropertyProvider
    {
        public string GetPropertyValue(string propertyName)
        {
            return Environment.GetEnvironmentVariable(propertyName) ?? String.Empty;
        }
    }
}

namespace CommonPlatformProtocol
{
    public interface ICommonPlatformProtocol
    {
        string GetPlatformIndependentUrl(string url);
    }

    /// <summary>Maps cpurl:// onto the base address in the environment variable CPURL_BASE (default http://localhost/).</summary>
    public class CCommonPlatformProtocolClass : ICommonPlatformProtocol, IKobraHostCPProtocol
    {
        private const string Scheme = "cpurl://";

        public string GetPlatformIndependentUrl(string url)
        {
            if (!url.StartsWith(Scheme))
            {
                return url;
            }
            string baseUrl = Environment.GetEnvironmentVariable("CPURL_BASE") ?? "http://localhost/";
            return baseUrl.TrimEnd('/') + "/" + url.Substring(Scheme.Length);
        }
    }
}
