/*
 * Checks that MainViewModel loads its settings from LanreLorService.config and writes them back.
 * Each test first rewrites the file at ConfigPath, builds a view model, then either changes a
 * property or runs SaveCommand. It confirms what reached disk by building a second view model from
 * the same file, so tests depend on the file's state rather than on in-memory values.
 */
using System;
using System.IO;
using BelnoVio.ViewModel;
using Xunit;

namespace BelnoVio.Tests
{
    // One class, so that the tests run one after another on the shared LanreLorService.config.
    public class MainViewModelTests
    {
        /// <summary>
        /// The file sits in the test output directory, and every test overwrites it before building
        /// a view model, so contents left by an earlier test never leak into the next.
        /// </summary>
        private static readonly string ConfigPath =
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LanreLorService.config");

        /// <summary>
        /// The value of pollingPeriod is pasted into the XML as given, which lets a test store
        /// non-numeric text.
        /// </summary>
        private static void WriteConfig(string pollingPeriod = "30")
        {
            File.WriteAllText(ConfigPath,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<configuration>\n  <appSettings>\n" +
                "    <add key=\"URL\" value=\"http://service.test/api\" />\n" +
                "    <add key=\"Token\" value=\"tok-1\" />\n" +
                "    <add key=\"Username\" value=\"lanre\" />\n" +
                "    <add key=\"Password\" value=\"secret\" />\n" +
                "    <add key=\"Location\" value=\"Lagos\" />\n" +
                "    <add key=\"PollingPeriod\" value=\"" + pollingPeriod + "\" />\n" +
                "    <add key=\"Version\" value=\"24\" />\n" +
                "    <add key=\"Logging\" value=\"Off\" />\n" +
                "  </appSettings>\n</configuration>\n");
        }

        [Fact]
        public void OpeningLoadsEverySettingWithoutStatus()
        {
            WriteConfig();
            var vm = new MainViewModel();

            Assert.Equal("http://service.test/api", vm.URL);
            Assert.Equal("tok-1", vm.Token);
            Assert.Equal("lanre", vm.Username);
            Assert.Equal("secret", vm.Password);
            Assert.Equal("Lagos", vm.Location);
            Assert.Equal(30, vm.PollingPeriod);
            Assert.Equal("24", vm.Version);
            Assert.Equal("Off", vm.Logging);
            Assert.Null(vm.Status);

            WriteConfig("soon");
            // Text that isn't a number, such as "soon", is expected to give a polling period of 0
            // rather than an exception.
            Assert.Equal(0, new MainViewModel().PollingPeriod);
        }

        [Fact]
        public void SaveWritesOnlyTheNamedKey()
        {
            WriteConfig();
            var vm = new MainViewModel();
            vm.URL = "http://other.test/";
            vm.Token = "unsaved";

            vm.SaveCommand.Execute("URL");

            Assert.Equal("URL updated sucessfully", vm.Status);
            var reread = new MainViewModel();
            Assert.Equal("http://other.test/", reread.URL);
            Assert.Equal("tok-1", reread.Token);

            // A key name outside the view model's settings is expected to be reported through
            // Status, not thrown.
            vm.SaveCommand.Execute("Port");
            Assert.Equal("Port Invalid parameter", vm.Status);
        }

        [Fact]
        public void PollingPeriodIsWrittenAtOnce()
        {
            WriteConfig();
            var vm = new MainViewModel();

            // No command is run here: assigning the property alone is expected to write the file
            // and set Status.
            vm.PollingPeriod = 45;

            Assert.Equal("Polling Period updated to 45", vm.Status);
            Assert.Equal(45, new MainViewModel().PollingPeriod);
        }

        [Fact]
        public void VersionAndLoggingChoicesAreWrittenAtOnce()
        {
            // The file has no appSettings section, so this checks that choosing an option still
            // creates the keys, with VersionOptions[0] read back as "24" and LoggingOptions[0] as
            // "On".
            File.WriteAllText(ConfigPath, "<configuration />");
            var vm = new MainViewModel();

            vm.Version = vm.VersionOptions[0];
            vm.Logging = vm.LoggingOptions[0];

            var reread = new MainViewModel();
            Assert.Equal("24", reread.Version);
            Assert.Equal("On", reread.Logging);
        }

        [Fact]
        public void MalformedFileReportsTheError()
        {
            // The elements are never closed, so the XML can't be parsed, and the constructor is
            // expected to report this through Status.
            File.WriteAllText(ConfigPath, "<configuration><appSettings>");
            Assert.StartsWith("Error exception: ", new MainViewModel().Status);

            WriteConfig();
            var vm = new MainViewModel();
            // The file is damaged after loading, so the failure occurs on the write paths instead.
            File.WriteAllText(ConfigPath, "<configuration><appSettings>");

            vm.SaveCommand.Execute("URL");
            Assert.StartsWith("Error exception: ", vm.Status);
            vm.PollingPeriod = 45;
            Assert.StartsWith("Error exception: ", vm.Status);
        }
    }
}
