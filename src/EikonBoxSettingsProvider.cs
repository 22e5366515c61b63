/*
 * Resolves configuration file paths, setting values and service URLs for the security layer. Every
 * value read goes through the given WPF Dispatcher, so EikonBoxProviders runs on that dispatcher's
 * thread. The local and program base folders are read once at construction and reused by every
 * path search.
 */
using System;
using System.IO;
using System.Windows.Threading;
using CyvaVio.Aphrodite.Foundation.Security;

namespace CyvaVio.Toolkit.Utah.EikonBox
{
  public class EikonBoxSettingsProvider : ISettingsProvider
  {
    private string _lacPath;
    private string _eikonPath;
    private Dispatcher _dispatcher;

    public EikonBoxSettingsProvider(Dispatcher dispatcher)
    {
      _dispatcher = dispatcher;
      _lacPath = GetConfigurationSetting("RDE_DATA_PATH_LAC");
      _eikonPath = GetConfigurationSetting("BOOTSTRAP/PROGRAM_PATH_PARENT");
    }

    public string GetConfigurationFilePath(string fileName)
    {
      // The search order is the local Config folder, then Program and Config under the program
      // parent, and finally the bare name relative to the current directory. The first existing
      // path wins, and null is returned if none exists. For example, a file present in both the
      // local Config folder and Program resolves to the local copy.
      string[] searchPath = new String[]{ _lacPath + "\\Config\\" + fileName,
                                          _eikonPath + "\\Program\\" + fileName,
                                          _eikonPath + "\\Config\\" + fileName,
                                          fileName };
      foreach (string path in searchPath)
      {
        if (File.Exists(path))
        {
          return path;
        }
      }
      return null;
    }

    public string GetConfigurationSetting(string settingName)
    {
      Func<string, string> d = (sname) =>
      {
        return EikonBoxProviders.GetSettingValue(sname);
      };

      // Invoke blocks until the delegate has run on the dispatcher thread. Calling it from another
      // thread while that thread is itself blocked waiting on the caller would never return.
      return (string)_dispatcher.Invoke(d, settingName);
    }

    public string GetServiceUrl(string serviceName)
    {
      Func<string, string> d = (sname) =>
      {
        return EikonBoxProviders.GetServiceUrl(sname);
      };

      return (string)_dispatcher.Invoke(d, serviceName);
    }
  }
}
