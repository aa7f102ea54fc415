/*
 * Builds one lazily created Application Insights client, shared through Telemetry.Active, and
 * shapes what it sends. CreateTelemetryClient assembles the configuration from a server channel,
 * the connection string, an adaptive-sampling processor with entitlement-driven limits,
 * ToolResultProcessor and MyTelemetryInitializer. It then stamps version, session, machine and
 * command-line context onto the client. Each tracked item first passes the initializer, which
 * toggles telemetry from the entitlement flag and adds a short stack to exceptions. It also adds
 * process and product details to Heartbeat and DayRecord events. The item then goes through
 * sampling, and ToolResultProcessor drops some Day Record events in the tray process.
 */
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.ApplicationInsights.Extensibility.Implementation.Tracing;
using Microsoft.ApplicationInsights.WindowsServer.Channel.Implementation;
using Microsoft.ApplicationInsights.WindowsServer.TelemetryChannel;
using talnenia.Common;
using talnenia.Controller;
using SMCommon;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace SMCommon
{
    public static class Telemetry
    {
        /// <summary>
        /// Lazy's default mode is thread-safe, so concurrent first reads of Active still build just
        /// one client.
        /// </summary>
        static Lazy<TelemetryClient> telemetryClient = new Lazy<TelemetryClient>(() => CreateTelemetryClient());

        public static TelemetryClient Active { get { return telemetryClient.Value; } }

        public class MyTelemetryInitializer : ITelemetryInitializer
        {
            public void Initialize(ITelemetry telemetry)
            {
                // Runs on every item tracked while telemetry is on, so an entitlement that turns it
                // off takes effect on the next tracked item without rebuilding the client.
                Active.TelemetryConfiguration.DisableTelemetry = !talnenia.Controller.EntitlementController.EnableTelemetry;

                var needEnrichment = false;
                var evtTel = telemetry as EventTelemetry;
                if (evtTel != null)
                {
                    // Names are compared exactly and with case; an event named "Day Record", which
                    // ToolResultProcessor checks, is not enriched here.
                    needEnrichment = evtTel.Name == "Heartbeat" || evtTel.Name == "DayRecord";
                }
                if (telemetry is ExceptionTelemetry)
                {
                    // Skips the top six frames, which lie inside the SDK and this initializer,
                    // and keeps the next five whole frames.
                    var stackLines = new StackTrace(6, true).ToString().Split(new string[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                    var callStack = stackLines.Take(5);
                    // The joined frames go into the item's GlobalProperties under Stack, replacing
                    // any value already there.
                    telemetry.Context.GlobalProperties["Stack"] = string.Join(Environment.NewLine, callStack);
                }
                if (needEnrichment)
                {
                    var asm = Assembly.GetEntryAssembly();
                    var cmd = new AppCommandLine();
                    var ret = cmd.Validate(Environment.GetCommandLineArgs());
                    // Holds the local time at which this item was initialized, to the minute.
                    telemetry.Context.GlobalProperties["FirstRun"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
                    // Skip(1) drops the first entry of cmd.Args, which is read after Validate has
                    // been given the process arguments.
                    telemetry.Context.GlobalProperties["Path"] = asm.Location + " " + string.Join(" ", cmd.Args.Skip(1));
                    telemetry.Context.GlobalProperties["X64"] = Environment.Is64BitProcess.ToString();
                    telemetry.Context.GlobalProperties["Elevated"] = talnenia.Controller.Utils.IsProcessElevated.ToString();
                    telemetry.Context.Device.OperatingSystem = Environment.OSVersion.ToString();
                    var productInfo = EntitlementController.ActiveProduct;
                    // Product fields are added only when an active product exists; ExpDate
                    // additionally needs a non-empty serial number.
                    if (productInfo != null)
                    {
                        telemetry.Context.GlobalProperties["ProductId"] = productInfo.ProductId;
                        telemetry.Context.GlobalProperties["ProductName"] = productInfo.ProductName;
                        telemetry.Context.GlobalProperties["ECommId"] = productInfo.ECommId;
                        telemetry.Context.GlobalProperties["EmailAddress"] = productInfo.EmailAddress;
                        telemetry.Context.GlobalProperties["SerialNumber"] = productInfo.SerialNumber;
                        telemetry.Context.GlobalProperties["Language"] = talnenia.Common.Settings.AppData.Language;
                        telemetry.Context.GlobalProperties["SegmentId"] = productInfo.SegmentId.ToString();
                        
                        if (!string.IsNullOrEmpty(productInfo.SerialNumber))
                        {
                            telemetry.Context.GlobalProperties["ExpDate"] = productInfo.ExpDateStr;
                        }
                    }
                }
            }
        }

        static TelemetryClient CreateTelemetryClient()
        {
            var cfg = TelemetryConfiguration.CreateDefault();
            // The diagnostics module is initialized against this configuration with its heartbeat
            // turned off.
            new DiagnosticsTelemetryModule() { IsHeartbeatEnabled = false }.Initialize(cfg);
            var channel = new ServerTelemetryChannel();
            channel.Initialize(cfg);
            cfg.TelemetryChannel = channel;
            cfg.ConnectionString = AIKeys.SMStd;
            var builder = cfg.DefaultTelemetrySink.TelemetryProcessorChainBuilder;
            // Processors run in the order they are added, so sampling happens before
            // ToolResultProcessor sees an item, with the rate limit and sampled types taken from
            // entitlement settings.
            builder.Use(next => new AdaptiveSamplingTelemetryProcessor(
                new SamplingPercentageEstimatorSettings()
                {
                    MaxTelemetryItemsPerSecond = talnenia.Controller.EntitlementController.MaxTelemetryItemsPerSecond,
                    SamplingPercentageDecreaseTimeout = TimeSpan.FromSeconds(2),
                    SamplingPercentageIncreaseTimeout = TimeSpan.FromSeconds(2),
                    EvaluationInterval = TimeSpan.FromSeconds(1),
                }, null, next)
                {
                    IncludedTypes = talnenia.Controller.EntitlementController.TelemetrySamplingTypes
                                       
                });

            builder.Use(next => new ToolResultProcessor(next));
            // Build puts the chain into effect; processors added after it would not run until the
            // chain is built again.
            builder.Build();
            cfg.TelemetryInitializers.Add(new MyTelemetryInitializer());
            var client = new TelemetryClient(cfg);
            var fileInfo = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
            client.Context.Component.Version = fileInfo.FileVersion;
            // A fresh GUID per client, and so, with the single lazy client, one per process.
            client.Context.Session.Id = Guid.NewGuid().ToString();
            client.Context.Cloud.RoleInstance = Environment.MachineName;
            client.Context.User.Id = talnenia.Controller.Utils.GetMachineID(false);
            var cmd = new AppCommandLine();
            var ret = cmd.Validate(Environment.GetCommandLineArgs());
            // Set once at creation: true when either ActiveCare flag is set on the command line.
            client.Context.GlobalProperties["ActiveCare"] = (cmd.IsActiveCare2 || cmd.IsActiveCare).ToString();
            return client;
        }
    }

    public class ToolResultProcessor : ITelemetryProcessor
    {
        private ITelemetryProcessor Next { get; set; }

        /// <summary>
        /// Static, so every instance shares it; each constructor sets it again from the current
        /// process, which gives the same value each time.
        /// </summary>
        private static bool isTrayApplication;

        public ToolResultProcessor(ITelemetryProcessor next)
        {
            Next = next;
            isTrayApplication = System.Diagnostics.Process.GetCurrentProcess().ProcessName.Equals(SMConstants.TrayAppProcessName);
        }

        public void Process(ITelemetry item)
        {
            if (item is EventTelemetry)
            {
                var eventTelemetryItem = item as EventTelemetry;

                if (eventTelemetryItem.Name.Equals("Day Record", StringComparison.OrdinalIgnoreCase) && isTrayApplication)
                {
                    // Drops the item by not calling Next when any property value is exactly "0" or
                    // "2"; a value such as "20" or " 2" passes.
                    if (eventTelemetryItem.Properties.Values.Contains("0") || eventTelemetryItem.Properties.Values.Contains("2"))
                    {
                        return;
                    }
                }
            }

            // Every item not dropped above continues down the chain.
            Next.Process(item);
        }

    }
}
