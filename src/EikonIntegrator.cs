/*
 * Gives shared-services code access to configuration, the document-store service URL, the UUID and
 * the authentication token through an explicit IEikonIntegrator implementation. Most members go
 * through the current security provider's settings provider, so they need SetSecurityProvider to
 * have run first. The token goes straight to EikonBoxProviders.
 */
using CyvaVio.Aphrodite.Foundation.Application;
using CyvaVio.SharedServices.Common.Interfaces;

namespace CyvaVio.Toolkit.Utah.EikonBox
{
    public class EikonIntegrator : IEikonIntegrator
    {
        string IEikonIntegrator.ConfigPath
        {
            // Appends a fixed relative file path to the program-parent folder setting.
            get { return ApplicationContext.SessionManager.SecurityProvider.SettingsProvider.GetConfigurationSetting("BOOTSTRAP/PROGRAM_PATH_PARENT") + @"\Bin\TR.SharedServices.StorageProvider.DAPS.dll.config"; }
        }

        string IEikonIntegrator.GetAuthenticationToken()
        {
            return EikonBoxProviders.GetAuthenticationToken(); 
        }

        string IEikonIntegrator.GetServiceUrl()
        {
            return ApplicationContext.SessionManager.SecurityProvider.SettingsProvider.GetServiceUrl("COMMON.WEBSERVICES.URL.ROUTINGSERVICE_DOCUMENTSTORE");
        }

        string IEikonIntegrator.GetSettingValue(string settingName)
        {
            return ApplicationContext.SessionManager.SecurityProvider.SettingsProvider.GetConfigurationSetting(settingName);
        }

        string IEikonIntegrator.GetUUID()
        {
            // Unlike EikonBoxProviders.GetUUID, this reads the setting on every call without
            // caching it.
            return ApplicationContext.SessionManager.SecurityProvider.SettingsProvider.GetConfigurationSetting("USERDETAILS/UUID");
        }
    }
}
