/*
 * Runs the jobs that talk to the local vendor-services server: licence activation and validation,
 * the help link, toaster content, telemetry and bug reports. Each test seeds kept products through
 * EntitlementTests and calls EntitlementController.Initialize before acting, then wipes the
 * products and initializes again in finally. Results are checked through the server's count of
 * served paths and through the files it keeps per kind.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using talnenia.Controller;
using talnenia.EntitlementDefinitions.Entitlements;
using Xunit;

namespace talnenia.Common.Tests
{
    /// <summary>
    /// The jobs that reach the vendor's services, here the stand-in.
    /// </summary>
    [Collection("Library")]
    public class ServiceTests
    {
        /// <summary>
        /// The collection fixture is shared by every test in the Library collection, so its counts
        /// and kept files add up across tests.
        /// </summary>
        private readonly LibraryFixture fixture;

        public ServiceTests(LibraryFixture fixture)
        {
            this.fixture = fixture;
        }

        private int Served(string prefix)
        {
            // The list is locked while counting because the server appends to it from its own
            // threads.
            lock (fixture.Services.Served)
                return fixture.Services.Served.Count(p => p.StartsWith(prefix));
        }

        private string[] Kept(string kind)
        {
            string dir = Path.Combine(fixture.Kept, kind);
            // A kind with no folder yet yields an empty array, so polling can start before
            // anything has arrived.
            return Directory.Exists(dir) ? Directory.GetFiles(dir).Select(File.ReadAllText).ToArray() : new string[0];
        }

        private bool Eventually(Func<bool> condition)
        {
            // Polls up to 300 times at 100 ms, about 30 seconds, then checks the condition once
            // more for the result.
            for (int i = 0; i < 300 && !condition(); i++)
                Thread.Sleep(100);
            return condition();
        }

        [Fact]
        public void ActivationIsRefusedAndLeavesProductsAsTheyWere()
        {
            EntitlementTests.ForgetKeptProducts();
            EntitlementTests.ExpiredProduct().Save();
            try
            {
                EntitlementController.Initialize();
                // A baseline is taken because earlier tests may already have hit the same
                // endpoint.
                int licenceCalls = Served("license/ACTIVATE_SERIAL_NUMBER_API_KEY");

                var result = EntitlementController.ActivateLicense("ABCD-EFGH", "user@example.com");

                Assert.Equal(EntitlementErrorCode.InvalidLicense, result);
                // Exactly one activation request went out for the refused serial.
                Assert.Equal(licenceCalls + 1, Served("license/ACTIVATE_SERIAL_NUMBER_API_KEY"));
                var product = Assert.Single(EntitlementController.Products);
                Assert.Equal("EXPIRED1", product.SerialNumber);
                // The saved products are read back from disk to show the refusal did not rewrite
                // them.
                Assert.Equal("EXPIRED1", new Products(ApplicationConstants.EntitlementRootPath, true).Single().SerialNumber);
                Assert.False(EntitlementController.Performance.IsLicensed);

                // The same serial as a kept, valid one is not sent again; an expired one is.
                Assert.Equal(EntitlementErrorCode.InvalidLicense, EntitlementController.ActivateLicense("EXPIRED1", "user@example.com"));
            }
            finally
            {
                EntitlementTests.ForgetKeptProducts();
                // Initializing again after wiping the products leaves the controller empty for the
                // next test.
                EntitlementController.Initialize();
            }
        }

        [Fact]
        public void ValidationWithNothingActivatedSendsNothingButNotifies()
        {
            EntitlementTests.ForgetKeptProducts();
            EntitlementController.Initialize();
            int updates = 0;
            EntitlementUpdatedDelegate counter = () => updates++;
            EntitlementController.EntitlementUpdated += counter;
            try
            {
                int licenceCalls = Served("license/");

                EntitlementController.ValidateLicense();

                // With nothing activated, no licence path was requested, yet EntitlementUpdated
                // still fired once.
                Assert.Equal(licenceCalls, Served("license/"));
                Assert.Equal(1, updates);
            }
            finally
            {
                EntitlementController.EntitlementUpdated -= counter;
            }
        }

        [Fact]
        public void HelpLinkComesFromTheRedirectService()
        {
            EntitlementController.Initialize();

            string link = EntitlementController.GetHelpLink();

            // The link must come from the fixture's server at page 211 and carry the current
            // product version.
            Assert.StartsWith(fixture.Services.BaseUrl + "page/211?product=", link);
            Assert.Contains("version=" + Utils.GetCurrentProductVersion(), link);
        }

        [Fact]
        public void ToasterComesFromTheToasterService()
        {
            EntitlementTests.ForgetKeptProducts();
            EntitlementController.Initialize();
            // Even with no products the service returns popup content with ToasterType 1.
            Assert.Contains("\"ToasterType\": 1", Utils.GetToasterContent(ToasterType.Popup, InstalledProduct.SystemMechanic));

            EntitlementTests.ExpiredProduct().Save();
            try
            {
                EntitlementController.Initialize();

                string toaster = Utils.GetToasterContent(ToasterType.Popup, InstalledProduct.SystemMechanic);

                Assert.Contains("\"ToasterType\": 1", toaster);
                // With the expired product kept, the content carries the lowercased product id.
                Assert.Contains(ApplicationConstants.SMSTDProductId.ToLower(), toaster);
            }
            finally
            {
                EntitlementTests.ForgetKeptProducts();
                EntitlementController.Initialize();
            }
        }

        [Fact]
        public void TrackedEventsReachTelemetryIngestion()
        {
            // The fixture path's hash tags the event, so this run's event can be told apart in the
            // kept telemetry.
            SMCommon.Telemetry.Active.TrackEvent("TestEvent-" + fixture.Kept.GetHashCode());
            SMCommon.Telemetry.Active.Flush();
            Assert.True(Eventually(() => Kept("telemetry").Any(t => t.Contains("TestEvent-" + fixture.Kept.GetHashCode()))));

            // installEvent is static, and these fields fill the install event that
            // SendTelemetryData sends.
            TelemetryController.installEvent.InstallType = talnenia.Controller.InstallType.Install;
            TelemetryController.installEvent.InstallResult = InstallResult.Success;
            TelemetryController.installEvent.Version = "1.2.3";
            Assert.True(TelemetryController.SendTelemetryData());
            // The kept payload must contain both the install-result name and the success value.
            Assert.True(Eventually(() => Kept("telemetry").Any(t => t.Contains("eset-install-result") && t.Contains("success-install"))));
        }

        [Fact]
        public void NoEventIsSentWhileTelemetryIsOff()
        {
            string name = "OffEvent-" + Guid.NewGuid().ToString("N");
            EntitlementTests.ForgetKeptProducts();
            // The kept product turns the telemetry feature off through its feature data.
            EntitlementTests.ExpiredProduct(@"[{ ""Key"": ""Feature_EnableTelemetry"", ""Data"": false }]").Save();
            try
            {
                EntitlementController.Initialize();
                // The switch is read as an item is tracked, and holds from the next item on.
                SMCommon.Telemetry.Active.TrackEvent(name + "-first");
                SMCommon.Telemetry.Active.TrackEvent(name + "-second");
                SMCommon.Telemetry.Active.Flush();
            }
            finally
            {
                EntitlementTests.ForgetKeptProducts();
                EntitlementController.Initialize();
                // Once off, the client runs no initializer that could turn it on again.
                SMCommon.Telemetry.Active.TelemetryConfiguration.DisableTelemetry = false;
            }
            SMCommon.Telemetry.Active.TrackEvent(name + "-on");
            SMCommon.Telemetry.Active.Flush();

            Assert.True(Eventually(() => Kept("telemetry").Any(t => t.Contains(name + "-on"))));
            // The second event, tracked after the switch took hold, never reached ingestion.
            Assert.DoesNotContain(Kept("telemetry"), t => t.Contains(name + "-second"));
        }

        [Fact]
        public void BugReportIsNotSentWhileReportingIsOff()
        {
            EntitlementController.Initialize();
            int posts = Served("bugreport");

            // CreateBugReport is called with reporting off, so no request to the bug report path
            // should follow.
            ProductBugReport.CreateBugReport(new InvalidOperationException("boom"), "message", "Class", true);

            Assert.False(EntitlementController.SendBugReport);
            Assert.Equal(posts, Served("bugreport"));
        }
    }
}
