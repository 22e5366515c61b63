// Stand-in for the Aphrodite framework's Foundation assembly (application context, configuration,
// logging, skins, cache): only the members this library calls, written from its callers.
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics;
using System.Windows;
using CyvaVio.Aphrodite.Foundation.Logging;
using CyvaVio.Aphrodite.Foundation.Security;

namespace CyvaVio.Aphrodite.Foundation
{
    /// <summary>The control definitions of the Aphrodite controls known to the application.</summary>
    public class ControlDefinitions
    {
        public static ControlDefinitions Instance { get; } = new ControlDefinitions();

        /// <summary>Reads the definitions from the application configuration; the stand-in has none to read.</summary>
        public void LoadFromApplicationConfig()
        {
        }
    }
}

namespace CyvaVio.Aphrodite.Foundation.Application
{
    /// <summary>The process-wide context of an Aphrodite application.</summary>
    public static class ApplicationContext
    {
        public static LoggingProviderBase LoggingProvider { get; set; } = new TraceLoggingProvider();

        public static SessionManager SessionManager { get; } = new SessionManager();

        private class TraceLoggingProvider : LoggingProviderBase
        {
            public override void Log(LoggingSeverity severity, string message, Exception exception)
            {
                Log(severity, String.Concat(message, Environment.NewLine, exception));
            }

            public override void Log(LoggingSeverity severity, string message)
            {
                Trace.WriteLine(String.Format("[{0}] {1}", severity, message));
            }
        }
    }
}

namespace CyvaVio.Aphrodite.Foundation.Configuration
{
    /// <summary>Reads the application settings of the configuration file Aphrodite is pointed at.</summary>
    public static class ConfigManager
    {
        private static NameValueCollection _appSettings;

        public static string ConfigurationFile { get; set; }

        public static NameValueCollection AppSettings
        {
            get
            {
                if (_appSettings == null)
                {
                    if (String.IsNullOrEmpty(ConfigurationFile))
                    {
                        return ConfigurationManager.AppSettings;
                    }
                    var map = new ExeConfigurationFileMap { ExeConfigFilename = ConfigurationFile };
                    var config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
                    _appSettings = new NameValueCollection();
                    foreach (KeyValueConfigurationElement setting in config.AppSettings.Settings)
                    {
                        _appSettings[setting.Key] = setting.Value;
                    }
                }
                return _appSettings;
            }
        }
    }
}

namespace CyvaVio.Aphrodite.Foundation.Logging
{
    public enum LoggingSeverity
    {
        Info,
        Error
    }

    /// <summary>Base of the logging providers: formats the message and hands it to <see cref="Log(LoggingSeverity, string)"/>.</summary>
    public abstract class LoggingProviderBase
    {
        public abstract void Log(LoggingSeverity severity, string message, Exception exception);

        public abstract void Log(LoggingSeverity severity, string message);

        public void LogInfo(string format, params object[] args)
        {
            Log(LoggingSeverity.Info, String.Format(format, args));
        }

        public void LogError(string format, params object[] args)
        {
            Log(LoggingSeverity.Error, String.Format(format, args));
        }

        public void LogError(string format, Exception exception, params object[] args)
        {
            Log(LoggingSeverity.Error, String.Format(format, args), exception);
        }
    }

    /// <summary>The tool window that shows the log.</summary>
    public class LogToolWindow : Window
    {
        public LogToolWindow()
        {
            Title = "Log";
            Content = new LogViewer();
        }
    }

    /// <summary>The view of the log.</summary>
    public class LogViewer : System.Windows.Controls.Control
    {
    }
}

namespace CyvaVio.Aphrodite.Foundation.Resources.Skins
{
    /// <summary>Skins the application's controls; a renderer that is not rebuilt here.</summary>
    public class SkinManagerBase
    {
        public static bool UseControlResources { get; set; }
    }

    /// <summary>Sets the skin of an element, or of the application when the element is null.</summary>
    public class SkinManager : SkinManagerBase
    {
        public SkinManager(FrameworkElement element)
        {
        }

        /// <summary>The stand-in has no skins to load.</summary>
        public void SetSkin(string skinName)
        {
        }
    }
}

namespace CyvaVio.Aphrodite.Foundation.Cache
{
    public static class CacheManager
    {
        /// <summary>The user whose cached data is used.</summary>
        public static string CachingUserId { get; set; }
    }
}
