/*
 * Tests small shared pieces of the library: debug logging, the checked download, INI parsing, the
 * tray named pipe, app start and browser emulation, cross-object sync triggers, dictionary upsert
 * and prune, and static SDK events. Most tests change process-wide state such as static flags,
 * static events or registry values, and restore it in finally blocks. Servers that the library
 * code talks to, an HTTP listener and a pipe, are hosted inside the test itself on background
 * tasks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using talnenia.Controller;
using talnenia.Controller.EntitlementLib;
using Xunit;

namespace talnenia.Common.Tests
{
    [Collection("Library")]
    public class PlumbingTests
    {
        [Fact]
        public void DebugLoggingWritesTheLogFiles()
        {
            string message = "debug message " + Guid.NewGuid();
            // IsDebugLog is a static switch, so it is turned back off in finally to keep other
            // tests from logging.
            Controller.Controller.IsDebugLog = true;
            try
            {
                Logging.Log(message);
                new ControllerLogging().Log(message, LogCategory.Info, LogPriority.Low);
            }
            finally
            {
                Controller.Controller.IsDebugLog = false;
            }

            // The message must appear both in some .log file in AppData and in ActiveBridge.log in
            // the logs folder.
            Assert.Contains(Directory.GetFiles(TalneniaFolderPaths.AppDataFolder, "*.log"), f => ReadShared(f).Contains(message));
            Assert.Contains(message, ReadShared(Path.Combine(TalneniaFolderPaths.LogsFolder, "ActiveBridge.log")));
        }

        /// <summary>
        /// FileShare.ReadWrite lets the file be read while another handle may still have it open
        /// for writing.
        /// </summary>
        private static string ReadShared(string path)
        {
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }

        [Fact]
        public void DownloadedFileIsKeptOnlyWithTheRightSizeAndHash()
        {
            byte[] content = Encoding.UTF8.GetBytes("updater payload");
            // BitConverter gives uppercase hex pairs joined by dashes. Removing the dashes gives a
            // 64-character uppercase SHA-256 string.
            string sha = BitConverter.ToString(SHA256.Create().ComputeHash(content)).Replace("-", "");
            // The random port in the range 20000–21999 lowers the chance of colliding with another
            // listener on the machine.
            string url = "http://127.0.0.1:" + (20000 + new Random().Next(2000)) + "/updater.exe";
            var server = new HttpListener();
            // HttpListener prefixes must end with '/', so the prefix is the URL cut just after its
            // last slash.
            server.Prefixes.Add(url.Substring(0, url.LastIndexOf('/') + 1));
            server.Start();
            // The serving loop answers HEAD with headers only and any other method with the body.
            // Exceptions are swallowed, so the Stop call in finally ends the loop instead of
            // crashing the task.
            Task.Run(() =>
            {
                while (server.IsListening)
                {
                    try
                    {
                        var context = server.GetContext();
                        context.Response.Headers["Last-Modified"] = DateTime.UtcNow.ToString("R");
                        context.Response.ContentLength64 = content.Length;
                        if (context.Request.HttpMethod != "HEAD")
                            context.Response.OutputStream.Write(content, 0, content.Length);
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            });
            string file = Path.Combine(Path.GetTempPath(), "talnenia-update-" + Guid.NewGuid() + ".exe");
            try
            {
                Assert.True(UpdaterUtil.DownloadAndValidateFile(url, file, content.Length, sha));
                Assert.Equal(content, File.ReadAllBytes(file));

                // A lowercase hash is rejected, so the hash comparison is case-sensitive. The file
                // written on the first call is then gone.
                Assert.False(UpdaterUtil.DownloadAndValidateFile(url, file, content.Length, sha.ToLower()));
                Assert.False(File.Exists(file));
                // A size one byte too large also fails, and again no file is left behind.
                Assert.False(UpdaterUtil.DownloadAndValidateFile(url, file, content.Length + 1, sha));
                Assert.False(File.Exists(file));
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void IniFileGivesSectionsKeysAndSkipsComments()
        {
            string file = Path.GetTempFileName();
            // The lines cover a comment before any section, a value that itself holds '=', a
            // commented-out key, a key with a space before '=', a blank line and a line without
            // '='.
            File.WriteAllText(file, string.Join("\n",
                "; a comment", "[Update]", "Url=http://host/a=b", "; Size=1", "Size = 42", "", "[Other]", "Key=Value", "no equals sign"));

            var ini = new IniFile(file);

            // Sections come back in file order. The line without '=' does not add a key.
            Assert.Equal(new[] { "Update", "Other" }, ini.GetSectionNames());
            // Section lookup ignores case ("update" finds [Update]). The value is split at the
            // first '=' only.
            Assert.Equal("http://host/a=b", ini.GetValue("update", "Url"));
            // Keys are not trimmed ("Size "), and the commented Size line is not counted.
            Assert.Equal(new[] { "Url", "Size " }, ini.GetKeys("Update"));
            Assert.Equal("def", ini.GetValue("Update", "Missing", "def"));
            Assert.Null(ini.GetValue("Nowhere", "Key"));
            Assert.Empty(ini.GetKeys("Nowhere"));
            // A file that does not exist yields no sections rather than an exception.
            Assert.Empty(new IniFile(file + ".missing").Sections);
        }

        [Fact]
        public void TrayMessageReachesThePipe()
        {
            // The test plays the tray app's side of the named pipe.
            using (var server = new NamedPipeServerStream(CommonConstants.TrayMessageNamedPipe, PipeDirection.InOut))
            {
                var received = Task.Run(() =>
                {
                    server.WaitForConnection();
                    // The reader uses UTF-16 (Encoding.Unicode), and ReadToEnd returns only once
                    // the client closes its end.
                    using (var reader = new StreamReader(server, Encoding.Unicode))
                        return reader.ReadToEnd();
                });

                Assert.True(MessengerClient.SendMsgToTrayApp("show tray"));
                Assert.Equal("show tray", received.Result);
            }
            // The server is disposed by now, so no one listens and the send reports false. The
            // second argument is 200 here.
            Assert.False(MessengerClient.SendMsgToTrayApp("nobody listens", 200));
        }

        [Fact]
        public void ControllerStartsAppsAndFixesTheBrowserVersion()
        {
            string marker = Path.Combine(Path.GetTempPath(), "talnenia-started-" + Guid.NewGuid());

            // The marker exists right after the call returns, so with true as the third argument
            // StartAnApp waited for the one-second shell command to finish.
            Controller.Controller.Instance.StartAnApp("/bin/sh", "-c \"sleep 1; echo started > " + marker + "\"", true);
            Assert.True(File.Exists(marker));

            BrowserHelper.FixBrowserVersion();
            // The emulation value is stored under the running process's friendly name and must
            // equal GetEmbVersion.
            Assert.Equal(BrowserHelper.GetEmbVersion(), Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION", AppDomain.CurrentDomain.FriendlyName, null));
            Assert.False(BrowserHelper.IsProcessRunning("no-such-browser.exe"));
        }

        [Fact]
        public void TriggerRunsTheHandlerOfAnotherObjectWithTheSameName()
        {
            // A GUID in the name keeps other runs and tests from sharing the same named objects.
            string name = "talneniaTestSync" + Guid.NewGuid().ToString("N");
            var received = new ManualResetEventSlim();
            using (var sender = new SyncObject(name, SyncObject.SyncModeType.Global))
            using (var listener = new SyncObject(name, SyncObject.SyncModeType.Global))
            {
                listener.Triggered += () => received.Set();
                // Only the other object listens: Mono's named events may miss a waiter that wakes
                // after the sender's own listener has already reset the signal.
                sender.Stop();
                // The pause gives the stopped sender's listener time to wind down before the
                // trigger is sent.
                Thread.Sleep(200);

                sender.Trigger();

                // Waiting is bounded at five seconds so a missed signal fails the test instead of
                // hanging it.
                Assert.True(received.Wait(5000));
            }
        }

        /// <summary>
        /// Value equality on Value lets UpsertIfChanged tell an equal item from a changed one.
        /// </summary>
        private class Setting : IEqualityComparer<Setting>
        {
            public string Value;
            public bool Equals(Setting x, Setting y) => x.Value == y.Value;
            public int GetHashCode(Setting obj) => obj.Value.GetHashCode();
            public override bool Equals(object obj) => obj is Setting other && other.Value == Value;
            public override int GetHashCode() => Value.GetHashCode();
        }

        [Fact]
        public void EntitlementDictionariesAreUpsertedAndPruned()
        {
            var items = new Dictionary<string, Setting>();
            // The returned bool reports a change: the first insert is true, an equal value is
            // false, and a different value is true.
            Assert.True(items.UpsertIfChanged("a", new Setting { Value = "1" }));
            Assert.False(items.UpsertIfChanged("a", new Setting { Value = "1" }));
            Assert.True(items.UpsertIfChanged("a", new Setting { Value = "2" }));
            items.UpsertIfChanged("b", new Setting { Value = "3" });

            var keeper = new Dictionary<string, Setting> { { "a", new Setting { Value = "2" } } };
            var changes = new List<string>();
            // Prune removes key "b", which the keeper lacks, records it in changes and returns
            // true. Key "a" stays.
            Assert.True(items.Prune(keeper, changes));
            Assert.Equal(new[] { "a" }, items.Keys);
            Assert.Equal(new[] { "b" }, changes);
            // A second prune finds nothing to remove and returns false.
            Assert.False(items.Prune(keeper, changes));
        }

        [Fact]
        public void GlobalEventsReachTheirSubscribers()
        {
            // asked starts as false, so the later Null assert proves the getter passed null to the
            // handler.
            bool? asked = false;
            bool pending = false;
            int updates = 0;
            GlobalSDKEvents.ToolsSelectedAllHandler selected = s => { asked = s; return true; };
            GlobalSDKEvents.PendingActionHandler pendingHandler = p => pending = p;
            GlobalSDKEvents.WindowsUpdatedHandler updated = () => updates++;
            GlobalSDKEvents.ToolsSelectedAllEvent += selected;
            GlobalSDKEvents.PendingActionEvent += pendingHandler;
            GlobalSDKEvents.WindowsUpdatedEvent += updated;
            try
            {
                // The getter returns the handler's answer, true here.
                Assert.True(GlobalSDKEvents.GetToolsSelectedAllEvent());
                Assert.Null(asked);
                GlobalSDKEvents.SetToolsSelectedAllEvent(false);
                Assert.False(asked);
                GlobalSDKEvents.FirePendingActionEvent(true);
                Assert.True(pending);
                GlobalSDKEvents.FireWindowsUpdatedEvent();
                Assert.Equal(1, updates);
            }
            finally
            {
                // These events are static, so the handlers are removed or they would fire in later
                // tests.
                GlobalSDKEvents.ToolsSelectedAllEvent -= selected;
                GlobalSDKEvents.PendingActionEvent -= pendingHandler;
                GlobalSDKEvents.WindowsUpdatedEvent -= updated;
            }
            // With no subscriber nothing is selected.
            Assert.False(GlobalSDKEvents.GetToolsSelectedAllEvent());
        }
    }
}
