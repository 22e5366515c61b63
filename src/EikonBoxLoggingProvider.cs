/*
 * Appends timestamped lines to a per-run text file in the folder given by the RDE_DATA_PATH_LOG
 * setting, and deletes that component's old files in the background. Retention comes from the
 * LogfileLifetime app setting and falls back to 14 days. _logPath is static, so each new instance
 * redirects every write, LogDirect included, to its own newest file.
 */
using System;
using System.IO;
using System.Threading;
using CyvaVio.Aphrodite.Foundation.Configuration;
using CyvaVio.Aphrodite.Foundation.Logging;

namespace CyvaVio.Toolkit.Utah.EikonBox
{
  internal class EikonBoxLoggingProvider : LoggingProviderBase
  {
    internal const string RDE_DATA_PATH_LOG = "RDE_DATA_PATH_LOG";

    private static string _logPath;

    private static readonly TimeSpan _lifetime;

    static EikonBoxLoggingProvider()
    {
      _lifetime = TimeSpan.FromDays(14);
      
      string logfileLifetime = ConfigManager.AppSettings["LogfileLifetime"];
      int days;
      // A missing or non-numeric value keeps 14 days, while a value of "30" gives 30 days.
      if (Int32.TryParse(logfileLifetime, out days))
      {
          _lifetime = TimeSpan.FromDays(days);
      }
    }

    internal EikonBoxLoggingProvider(string componentName)
    {
      string logFolder = EikonBoxProviders.GetSettingValue(RDE_DATA_PATH_LOG);
      
      //name the file with a time stamp
      string fileName = String.Format("{0}.{1}.txt", componentName, DateTime.Now.ToString("yyyyMMdd_HHmmss"));
      // The file name has the form "<component>.yyyyMMdd_HHmmss.txt", so each construction starts
      // a new file rather than appending to an earlier run's file.
      _logPath = Path.Combine(logFolder, fileName);
      
      //delete old log files
       CleanOldFiles(logFolder, componentName);
    }

    public override void Log(LoggingSeverity severity, string message, Exception exception)
    {
      message = String.Concat(message, Environment.NewLine, exception);
      Log(severity, message);
    }

    public override void Log(LoggingSeverity severity, string message)
    {
      try
      {
        // Each line reads "HH:mm:ss.fff: [Severity] message". Write failures are swallowed so that
        // logging never throws into the caller.
        File.AppendAllText(_logPath, String.Format("{0}[{1}] {2}{3}", TimeStamp, severity, message, Environment.NewLine));
      }
      catch
      {
      }
    }

    private static string TimeStamp
    {
      get { return String.Format("{0:HH}:{0:mm}:{0:ss}.{0:fff}: ", DateTime.Now); }
    }

    internal static void LogDirect(string message)
    {
      // Unlike Log, this adds no timestamp or newline and does not catch exceptions, so the caller
      // must handle any I/O failure.
      File.AppendAllText(_logPath, message);
    }

    private void CleanOldFiles(string folder, string componentName)
    {
      ThreadPool.QueueUserWorkItem(
        delegate
          {
            DateTime currentTime = DateTime.Now;
            try
            {
              var di = new DirectoryInfo(folder);
              // The "componentName*" pattern is a prefix match, so it also selects other
              // components' files whose names start with the same text. A file is deleted once its
              // age, measured from its creation time, exceeds _lifetime, and a failed delete is
              // skipped.
              foreach (var file in di.GetFiles(componentName + "*"))
              {
                TimeSpan fileLifetime = currentTime - file.CreationTime;
                if (fileLifetime > _lifetime)
                {
                  try
                  {
                    file.Delete();
                  }
                  catch
                  {
                  }
                }
              }
            }
            catch
            {
              return;
            }
          }
        );
    }
  }
}
