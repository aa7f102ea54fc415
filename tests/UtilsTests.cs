/*
 * Tests utility helpers that keep state in the registry, the settings files and the event log: the
 * machine id, event reporting throttled per entry, the toaster start time and hidden tools, and
 * size and date formatting. The registry value and settings each test relies on are set up inside
 * the test, and culture changes are restored in finally.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using Newtonsoft.Json;
using talnenia.Controller;
using Xunit;

namespace talnenia.Common.Tests
{
    [Collection("Library")]
    public class UtilsTests
    {
        [Fact]
        public void MachineIdIsStableAndKeptInTheRegistry()
        {
            string first = Utils.GetMachineID(true);
            // Two calls must return the same id, and it must be stored as MachineID under the
            // app's HKLM key.
            string second = Utils.GetMachineID(true);

            Assert.False(string.IsNullOrEmpty(first));
            Assert.Equal(first, second);
            Assert.Equal(first, Registry.GetValue(Registry.LocalMachine.Name + @"\" + ApplicationConstants.AppRegistryRootPath, "MachineID", null));
        }

        /// <summary>
        /// An event log entry, written to Mono's file-backed event log.
        /// </summary>
        private static EventLogEntry WriteEvent(int eventId)
        {
            // Mono's event log is pointed at a local file store in the temp folder.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(Path.GetTempPath(), "talnenia-eventlog"));
            const string source = "talneniaTests";
            if (!EventLog.SourceExists(source))
                EventLog.CreateEventSource(source, "talneniaTestsLog");
            EventLog.WriteEntry(source, "event " + eventId, EventLogEntryType.Information, eventId);
            // The last matching entry is taken because the same id may be left over from an
            // earlier run in the same log.
            return new EventLog("talneniaTestsLog").Entries.Cast<EventLogEntry>().Last(e => e.InstanceId == eventId);
        }

        [Fact]
        public void SameEventIsReportedOncePerInterval()
        {
            // A random id makes it unlikely that the entry was already recorded as processed.
            var entry = WriteEvent(new Random().Next(1000, 60000));
            using (var key = Registry.LocalMachine.CreateSubKey(ApplicationConstants.AppRegistryRootPath))
                key.SetValue(CommonConstants.ToastEvents, 1);
            EntitlementController.Initialize();
            // Clearing ProcessedEvents makes the first report of the entry succeed.
            Settings.ToolData.ProcessedEvents = "";

            Assert.True(Utils.ReportEvent(entry));
            Assert.False(Utils.ReportEvent(entry));

            // Once the interval (480 minutes by default) has passed, it is reported again.
            Settings.ToolData.ProcessedEvents = JsonConvert.SerializeObject(new[] { new { InstanceId = entry.InstanceId, LastReported = DateTime.Now.AddMinutes(-481) } });
            Assert.True(Utils.ReportEvent(entry));
            Assert.False(Utils.ReportEvent(entry));

            using (var key = Registry.LocalMachine.CreateSubKey(ApplicationConstants.AppRegistryRootPath))
                key.DeleteValue(CommonConstants.ToastEvents);
            // Without the ToastEvents value the entry is not reported. The call with no arguments
            // still returns true.
            Assert.False(Utils.ReportEvent(entry));
            Assert.True(Utils.ReportEvent());
        }

        [Fact]
        public void ToasterWaitsForItsNextStartAndToolsAreHidden()
        {
            Settings.AppData.ToasterNextStartDateTimeString = DateTime.MinValue;
            // A MinValue start time is due. The next start then moves 120 minutes ahead, so the
            // second call returns false.
            Assert.True(Utils.ToasterNextStart(120));
            Assert.False(Utils.ToasterNextStart(120));
            Settings.AppData.ToasterNextStartDateTimeString = DateTime.Now.AddMinutes(-1);
            Assert.True(Utils.ToasterNextStart(120));
            Assert.InRange(Settings.AppData.ToasterNextStartDateTimeString, DateTime.Now.AddMinutes(119), DateTime.Now.AddMinutes(121));
            // With a zero interval the call returns false even though the new start time has
            // passed.
            Assert.False(Utils.ToasterNextStart(0));

            // A value of 2000 with credit off is stored as "DontShowAgain". With credit on, 2 is
            // stored as a ticks time about two hours ahead.
            Utils.HideTool(7, 2000, false);
            Assert.Equal("DontShowAgain", Settings.UserData.GetProperty("HideTool_Expiry_Date.7", ""));
            Utils.HideTool(7, 2, true);
            long ticks = long.Parse(Settings.UserData.GetProperty("Credit_HideTool_Expiry_Date.7", ""));
            Assert.InRange(new DateTime(ticks), DateTime.Now.AddHours(1.9), DateTime.Now.AddHours(2.1));
            // A value of 0 clears the stored hide entry.
            Utils.HideTool(7, 0, false);
            Assert.Equal("", Settings.UserData.GetProperty("HideTool_Expiry_Date.7", "x"));
        }

        [Fact]
        public void SizesAndDatesAreFormatted()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            var uiCulture = Thread.CurrentThread.CurrentUICulture;
            // Invariant culture fixes '.' as the decimal separator and makes the expected strings
            // independent of the machine.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
            try
            {
                Assert.Equal("1.5K", SizeFormatter.Format(1536L));
                // 5000000 / 1048576 ≈ 4.768, which is rounded to two places: 4.77M.
                Assert.Equal("4.77M", SizeFormatter.Format(5000000L));
                Assert.Equal("-2K", SizeFormatter.Format(-2048L));
                // Below 1 KB sizes are shown in K, 0.1K at the least.
                Assert.Equal("0.5K", SizeFormatter.Format(512L));
                Assert.Equal("0.1K", SizeFormatter.Format(10L));
                Assert.Equal("0", SizeFormatter.Format(0L));

                Assert.Equal("1.5 KB", Utils.FormatBytes(1536));
                Assert.Equal("2 GB", Utils.FormatBytes(2L * 1024 * 1024 * 1024));
                Assert.Equal("1 byte", Utils.FormatBytes(1));
                Assert.Equal("500 bytes", Utils.FormatBytes(500));
                // FormatBytes returns an empty string for both 0 and null.
                Assert.Equal("", Utils.FormatBytes(0));
                Assert.Equal("", Utils.FormatBytes(null));

                var when = new DateTime(2024, 5, 17, 8, 30, 0);
                Assert.Equal(when, Utils.ConvertToDate(when.Ticks.ToString()));
                Assert.Equal(when, Utils.ConvertToDate("2024-05-17 08:30:00"));
                // An empty string is converted to about the current time.
                Assert.InRange(Utils.ConvertToDate(""), DateTime.Now.AddMinutes(-1), DateTime.Now);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = uiCulture;
            }
        }
    }
}
