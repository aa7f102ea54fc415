/*
 * Exercises the automation controller against small in-test views. One test attaches a view,
 * writes test cases to the app data folder, runs them and waits for the executor to finish. The
 * other registers views and a tool, initializes the SDK, and checks the terminal and SDK
 * callbacks, first called directly and then through the console terminal. Both work on the
 * controller's shared singleton and registrations. The "Library" collection keeps them from
 * running in parallel with the other tests in that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Input;
using Newtonsoft.Json;
using Xunit;

namespace talnenia.Common.Tests
{
    [Collection("Library")]
    public class AutomationTests
    {
        /// <summary>
        /// Does nothing and is always executable. Its event accessors are empty, so subscribers are
        /// never kept.
        /// </summary>
        private class Command : ICommand
        {
            public event EventHandler CanExecuteChanged { add { } remove { } }
            public bool CanExecute(object parameter) => true;
            public void Execute(object parameter) { }
        }

        /// <summary>
        /// A view as the program registers it: commands as ICommand properties, steps as
        /// non-public methods.
        /// </summary>
        private class ScanView
        {
            /// <summary>
            /// Records the order in which the step methods run, which the first test compares
            /// exactly.
            /// </summary>
            public readonly List<string> Calls = new List<string>();
            public ICommand Analyze { get; } = new Command();
            public ICommand Repair { get; } = new Command();
            /// <summary>
            /// The parameter types match the test cases' ParamType s and i, so the text "3" must
            /// arrive at Scroll as the int 3.
            /// </summary>
            private void Select(string name) { Calls.Add("Select " + name); }
            private void Scroll(int lines) { Calls.Add("Scroll " + lines); }
        }

        private class ShellView
        {
            public ICommand Exit { get; } = new Command();
        }

        [Fact]
        public void LoadedTestCasesRunOnTheAttachedView()
        {
            var view = new ScanView();
            var automation = AutomationController.GetInstance();
            automation.AttachView(view, "ScanView");
            // The test expects attaching to write the view's commands to
            // Automation/Controllers/ScanView.json under the app data folder. Only the Analyze
            // name is checked.
            Assert.Contains("\"Analyze\"", File.ReadAllText(Path.Combine(TalneniaFolderPaths.AppDataFolder, "Automation", "Controllers", "ScanView.json")));

            string folder = Path.Combine(TalneniaFolderPaths.AppDataFolder, "Automation", "TestCases");
            Directory.CreateDirectory(folder);
            // The disabled "skipped" case must not run: the expected status counts two passes, and
            // Calls must not hold "Select never".
            File.WriteAllText(Path.Combine(folder, "tests.json"), JsonConvert.SerializeObject(new[]
            {
                new TestCase { CaseName = "select", ViewController = "ScanView", Command = "Select", Params = "drive C", ParamType = ParamTypes.s, Enabled = true },
                new TestCase { CaseName = "skipped", ViewController = "ScanView", Command = "Select", Params = "never", Enabled = false },
                new TestCase { CaseName = "scroll", ViewController = "ScanView", Command = "Scroll", Params = "3", ParamType = ParamTypes.i, Enabled = true },
            }));

            automation.ExecuteTestCases();

            // The executor is held in the non-public instance field AutoTesting, so its Status is
            // read by reflection.
            var executor = typeof(AutomationController).GetField("AutoTesting", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(automation);
            Func<string> status = () => (string)executor.GetType().GetProperty("Status").GetValue(executor);
            // The loop polls at most 100 times with 50 ms between tries, about 5 seconds, until
            // Status starts with "Completed". A null status counts as not done.
            for (int i = 0; i < 100 && !(status() ?? "").StartsWith("Completed"); i++)
                Thread.Sleep(50);
            Assert.Equal("Completed: 2 passed, 0 failed", status());
            Assert.Equal(new[] { "Select drive C", "Scroll 3" }, view.Calls);
        }

        [Fact]
        public void TerminalListsTheRegisteredCommands()
        {
            // Creates the singleton before the static registrations; the returned instance is not
            // used.
            AutomationController.GetInstance();
            AutomationController.RegisterView(new ShellView(), "Shell");
            AutomationController.RegisterView(new ScanView(), "ScanView");
            AutomationController.RegisterTool(new object(), "Defrag");
            // Hooks the loading of the SDK, which the library carries as a resource, before any
            // method that names it is compiled.
            AutomationController.Initialize();
            UseTheSDK();
        }

        /// <summary>
        /// NoInlining keeps this body out of the caller. The JIT therefore compiles it, and
        /// resolves the SDK types it names, only when it is called after Initialize.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void UseTheSDK()
        {
            AutomationController.InitializeAutomationSDK();
            AutomationController.ContextSwitch("ScanView", "Main");

            string help = AutomationController.TerminalCallback("HELP");
            Assert.Contains("Exit", help);
            Assert.Contains("Analyze", help);
            Assert.Contains("Defrag", help);
            // The expected order is registration order: Shell's Exit, then ScanView's Analyze and
            // Repair, then the tool Defrag.
            Assert.Equal(JsonConvert.SerializeObject(new[] { "Exit", "Analyze", "Repair", "Defrag" }), AutomationController.SDKCallback("GetCommands"));
            // CHECK answers one tab-indented "Name = value" line per argument, reflecting the
            // ContextSwitch made above.
            Assert.Equal("\tView = ScanView\n\tMenu = Main\n", AutomationController.TerminalCallback("CHECK", new List<string> { "view", "menu" }));
            Assert.StartsWith("Available System Variables", AutomationController.TerminalCallback("CHECK", new List<string> { "screen" }));
            // MSG joins its arguments with a newline, with none at the end.
            Assert.Equal("a\nb", AutomationController.TerminalCallback("MSG", new List<string> { "a", "b" }));
            Assert.Equal("Unrecognized Terminal Command\n", AutomationController.TerminalCallback("NOPE"));

            // Typed at the stand-in's console terminal.
            var input = Console.In;
            var output = Console.Out;
            var typed = new StringWriter();
            // ShowTerminal reads until ReadLine returns null, so the single HELP line followed by
            // the end of input makes it return. The finally block puts the real console back even
            // if it throws.
            Console.SetIn(new StringReader("HELP\n"));
            Console.SetOut(typed);
            try
            {
                AutomationController.ShowTerminal();
            }
            finally
            {
                Console.SetIn(input);
                Console.SetOut(output);
            }
            // HELP typed at the terminal lists each command on its own line, after a tab and a
            // space.
            Assert.Contains("\t Analyze\n", typed.ToString());
        }
    }
}
