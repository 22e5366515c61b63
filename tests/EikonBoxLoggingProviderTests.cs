/*
 * Tests the file log provider, creating its internal type through a non-public constructor that
 * takes the component name. Each test gets a fresh temporary folder, and RDE_DATA_PATH_LOG is
 * pointed at it before construction. One test checks the name and line format of a logged entry.
 * The other checks that creating the provider deletes only this component's files older than the
 * lifetime.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using CyvaVio.Aphrodite.Foundation.Logging;
using Xunit;

namespace CyvaVio.Toolkit.Utah.EikonBox.Tests
{
    /// <summary>
    /// The file log that EikonBoxInitialization sets up; its type is internal, so it is created by reflection.
    /// </summary>
    public class EikonBoxLoggingProviderTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets its own empty
        /// folder.
        /// </summary>
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        private LoggingProviderBase CreateProvider(string componentName)
        {
            Environment.SetEnvironmentVariable("RDE_DATA_PATH_LOG", _folder);
            Type type = typeof(AAATokenOOP).Assembly.GetType("CyvaVio.Toolkit.Utah.EikonBox.EikonBoxLoggingProvider");
            return (LoggingProviderBase)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { componentName }, null);
        }

        [Fact]
        public void LogAppendsTheEntryToTheComponentsTimeStampedFile()
        {
            LoggingProviderBase provider = CreateProvider("Tool");

            provider.Log(LoggingSeverity.Error, "boom", new InvalidOperationException("bad state"));

            string file = Assert.Single(Directory.GetFiles(_folder));
            Assert.Matches(@"^Tool\.\d{8}_\d{6}\.txt$", Path.GetFileName(file));
            // The expected file holds a time with milliseconds, the severity in brackets and the
            // message, followed by the exception type and message on the next line.
            Assert.Matches(@"^\d\d:\d\d:\d\d\.\d{3}: \[Error\] boom\r?\nSystem.InvalidOperationException: bad state\r?\n$", File.ReadAllText(file));
        }

        [Fact]
        public void FilesOlderThanTheLifetimeAreDeleted()
        {
            string old = Path.Combine(_folder, "Tool.20000101_000000.txt");
            // Keeps its current timestamps, so it must survive.
            string young = Path.Combine(_folder, "Tool.young.txt");
            // Old enough to delete, but it belongs to another component, so it must survive.
            string other = Path.Combine(_folder, "Other.20000101_000000.txt");
            foreach (string file in new[] { old, young, other })
            {
                File.WriteAllText(file, "");
            }
            foreach (string file in new[] { old, other })
            {
                // Mono takes a file's creation time from its last write.
                File.SetCreationTime(file, DateTime.Now.AddDays(-15));
                File.SetLastWriteTime(file, DateTime.Now.AddDays(-15));
            }

            CreateProvider("Tool");

            // Polls up to 100 times at 50 ms each, about five seconds, because deletion may finish
            // after the constructor returns.
            for (int i = 0; i < 100 && File.Exists(old); i++)
            {
                Thread.Sleep(50);
            }
            Assert.False(File.Exists(old));
            Assert.True(File.Exists(young));
            Assert.True(File.Exists(other));
        }
    }
}
