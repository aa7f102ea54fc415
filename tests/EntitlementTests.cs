/*
 * Tests the entitlement controller and its products against records kept in the LocalMachine
 * registry under EntitlementRootPath. Tests that need a known start delete that subtree first.
 * Tests that change controller state put it back in a finally block: Performance as the active
 * category, or a re-Initialize with nothing kept. ExpiredProduct builds a Service product from
 * JSON with an optional entitlement list. Its expiry is always yesterday, so the results do not
 * depend on the day the tests run.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Newtonsoft.Json;
using talnenia.Controller;
using talnenia.EntitlementDefinitions.Entitlements;
using Xunit;

namespace talnenia.Common.Tests
{
    [Collection("Library")]
    public class EntitlementTests
    {
        internal static void ForgetKeptProducts()
        {
            // Passing false means an absent subtree is not an error, so this can run when nothing
            // is kept.
            Registry.LocalMachine.DeleteSubKeyTree(ApplicationConstants.EntitlementRootPath, false);
        }

        /// <summary>
        /// A product whose licence ran out yesterday, as the licence service would have kept it.
        /// </summary>
        internal static Product ExpiredProduct(string entitlementsJson = "[]")
        {
            // The JSON is built by concatenation, and entitlementsJson is inserted as it stands,
            // so it must be a valid JSON array. The date uses the yyyy-MM-dd form that ExpDateStr
            // is parsed from.
            return JsonConvert.DeserializeObject<Product>(@"{
                ""ProductId"": """ + ApplicationConstants.SMSTDProductId + @""",
                ""ECommId"": ""6f9619ff-8b86-d011-b42d-00c04fc964ff"",
                ""SerialNumber"": ""EXPIRED1"",
                ""ActivationType"": ""Service"",
                ""ComponentType"": ""SystemMechanic"",
                ""ExpDateStr"": """ + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd") + @""",
                ""Entitlements"": " + entitlementsJson + "}");
        }

        [Fact]
        public void WithNoProductKeptPerformanceIsActiveAndUnlicensed()
        {
            ForgetKeptProducts();
            int changes = 0;
            ActiveProductChangedDelegate counter = () => changes++;
            // The handler is removed in finally so later tests raising the event do not touch this
            // counter.
            EntitlementController.ActiveProductChanged += counter;
            try
            {
                // Initialize returns false when no product is kept.
                Assert.False(EntitlementController.Initialize());

                Assert.Same(EntitlementController.Performance, EntitlementController.ActiveCategory);
                Assert.False(EntitlementController.Performance.IsLicensed);
                Assert.Equal(LicenseState.NoKey, EntitlementController.LicenseState);
                // With no product, every feature takes its default: a 480 reporting interval,
                // telemetry on, no bug reports, no service countries and an empty toaster
                // definition list.
                Assert.Equal(480, EntitlementController.EventsReportingMinInterval);
                Assert.True(EntitlementController.EnableTelemetry);
                Assert.False(EntitlementController.SendBugReport);
                Assert.Empty(EntitlementController.ServiceCountries);
                Assert.Equal("[]", EntitlementController.ToasterEventDefinitions.Trim());

                // Resetting the count means only the switch to Privacy is counted, and it must
                // raise the event exactly once.
                changes = 0;
                EntitlementController.SetActiveCategory(CategoryType.Privacy);
                Assert.Same(EntitlementController.Privacy, EntitlementController.ActiveCategory);
                Assert.Equal(1, changes);
            }
            finally
            {
                EntitlementController.ActiveProductChanged -= counter;
                // Performance is restored because other tests expect it to be the active category.
                EntitlementController.SetActiveCategory(CategoryType.Performance);
            }
        }

        [Fact]
        public void LicenceStatesFollowTheKeptRecordAndTheDate()
        {
            string yesterday = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            Func<ActivationType, string, string, Product> product = (type, serial, expiry) =>
                new Product { ActivationType = type, SerialNumber = serial, ExpDateStr = expiry };

            // An expiry of today is still Active, so the day itself counts. Yesterday, or a date
            // that cannot be parsed, gives Expired. An empty date means a perpetual key. An empty
            // serial gives NoKey whatever the date, but Freemium needs no serial. Trial follows
            // the same dates with its own states.
            Assert.Equal(LicenseState.Active, product(ActivationType.Service, "K", today).LicenseState);
            Assert.True(product(ActivationType.Service, "K", "").IsPerpetualKey);
            Assert.Equal(LicenseState.Expired, product(ActivationType.Service, "K", yesterday).LicenseState);
            Assert.False(product(ActivationType.Service, "K", yesterday).IsActivePaidVersion);
            Assert.Equal(LicenseState.Expired, product(ActivationType.Service, "K", "not a date").LicenseState);
            Assert.Equal(LicenseState.NoKey, product(ActivationType.Service, "", "").LicenseState);
            Assert.Equal(LicenseState.Trial, product(ActivationType.Trial, "T", today).LicenseState);
            Assert.Equal(LicenseState.ExpiredTrial, product(ActivationType.Trial, "T", yesterday).LicenseState);
            Assert.False(product(ActivationType.Trial, "T", yesterday).IsActiveTrialVersion);
            Assert.Equal(LicenseState.Freemium, product(ActivationType.Freemium, "", "").LicenseState);
            Assert.Equal(LicenseState.NoKey, new Product().LicenseState);
        }

        [Fact]
        public void SavedProductIsFoundAgainAndReadOnlyProductsWriteNothing()
        {
            ForgetKeptProducts();
            ExpiredProduct().Save();

            // The test name and the read-back below show that products loaded with true are
            // read-only. Their Save leaves the kept serial EXPIRED1, as seen through a fresh
            // Products loaded with false.
            var kept = new Products(ApplicationConstants.EntitlementRootPath, true);
            Assert.Single(kept);
            Assert.Equal(LicenseState.Expired, kept[0].LicenseState);
            // Lookup matches the ComponentType from the JSON and returns the same instance. A
            // component with no kept product gives null.
            Assert.Same(kept[0], kept.GetProductForComponent(ApplicationConstants.ComponentType.SystemMechanic));
            Assert.Null(kept.GetProductForComponent(ApplicationConstants.ComponentType.ByePass));

            kept[0].SerialNumber = "CHANGED";
            kept[0].Save();
            Assert.Equal("EXPIRED1", new Products(ApplicationConstants.EntitlementRootPath, false)[0].SerialNumber);
            ForgetKeptProducts();
        }

        [Fact]
        public void FeatureValuesComeFromTheActiveProductOrFallBack()
        {
            ForgetKeptProducts();
            ExpiredProduct(@"[
                { ""Key"": ""Feature_EventsReportingMinInterval"", ""Data"": 15 },
                { ""Key"": ""Feature_InternetJunkFileThreshold"", ""Data"": 1000 },
                { ""Key"": ""Feature_ServicePageCountries"", ""Data"": [""JP"", ""US""] },
                { ""Key"": ""Feature_DashboardHintType"", ""Data"": ""Popup"" },
                { ""Key"": ""Feature_MemoryUseThreshold"", ""Data"": ""high"" }
            ]").Save();
            try
            {
                // Initialize returns true once a product is kept, even an expired one.
                Assert.True(EntitlementController.Initialize());

                // Kept but expired: the category is active, not licensed.
                Assert.Equal(LicenseState.Expired, EntitlementController.LicenseState);
                Assert.False(EntitlementController.Performance.IsLicensed);
                // An expired product puts the SystemMechanic category in the Reactivate state.
                Assert.Equal(CategoryState.Reactivate, EntitlementController.SMActivationState);
                Assert.Equal(15, EntitlementController.EventsReportingMinInterval);
                // The junk-file threshold is a long, so the expected value is written 1000L.
                Assert.Equal(1000L, EntitlementController.InternetJunkFileThreshold);
                Assert.Equal(new List<string> { "JP", "US" }, EntitlementController.ServiceCountries);
                Assert.Equal(ToasterType.Popup, EntitlementController.DashboardHintType);
                // A value of the wrong type, and a feature the product does not name, give the default.
                Assert.Equal(80, EntitlementController.MemoryUseThreshold);
                Assert.Equal(30, EntitlementController.AppPrioritizerThreshold);
            }
            finally
            {
                ForgetKeptProducts();
                // Initializing again after the deletion returns the controller to the no-product
                // state that the other tests start from.
                EntitlementController.Initialize();
            }
        }
    }
}
