/*
 * Gives UI automation and a developer terminal access to the application's views through
 * reflection. Views and tools register into static dictionaries, and ContextSwitch sets the
 * current view and menu names. ExecuteControlCommand resolves a command name against the "Shell"
 * view, then the current view, then registered tools, and queues matching ICommand properties on
 * the WPF dispatcher. The SDK and terminal callbacks route text commands into that same lookup.
 * Initialize must run first: it installs the assembly resolver and sets the flag that the
 * terminal, listener and context-switch refresh check.
 */
using System;
using log4net;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using System.IO;
using System.Windows.Input;
using System.Windows.Controls;
using SMCommon.Automation;
//Needed Interface Libraries
using Perceive;
using PerceiveSDK;
using PerceiveHUD;


namespace talnenia.Common
{
    public sealed class AutomationController
    {
        /// <summary>
        /// Singleton created lazily by GetInstance; the static dictionaries below only exist after
        /// that first call.
        /// </summary>
        static AutomationController instance = null;

        /// <summary>
        /// Set true by the constructor, and nothing here sets it back to false, so the instance
        /// always reports automated mode.
        /// </summary>
        private bool bAutomationActive = false;

        /// <summary>
        /// Current context written by ContextSwitch; ViewName picks which registered view the
        /// command and element lookups search.
        /// </summary>
        public static string ViewName;
        public static string MenuName;

        public static Dictionary<string, object> RegisteredViews;
        public static Dictionary<string, object> RegisteredTools;
        public static Dictionary<string, List<VisualElement>> VisualElements;

        /// <summary>
        /// Toggled by the terminal "JSON" command; JSONOutputFile is overwritten with the name of
        /// the last command that matched, and ProcessSDKResult uses it as the file prefix.
        /// </summary>
        public static bool LogJSONResults;
        public static string JSONOutputFile;

        private List<AutomatedView> ControlViews = new List<AutomatedView>();
        private List<AutomatedItem> AutomatedItems = new List<AutomatedItem>();

        private List<TestCase> TestCases = new List<TestCase>();
        /// <summary>
        /// Latches only after a non-empty test list has started, so an absent or empty tests.json
        /// lets a later call try again.
        /// </summary>
        private bool TestCasesExecuted = false;
        private TestExecutor AutoTesting = null;

        private static bool UIInitialized = false;
        private static bool SDKInitialized = false;

        AutomationController()
        {
            bAutomationActive = true;

            RegisteredViews = new Dictionary<string, object>();
            RegisteredTools = new Dictionary<string, object>();
            VisualElements = new Dictionary<string, List<VisualElement>>();
        }

        public static AutomationController GetInstance()
        {
            lock (typeof(AutomationController))
            {
                // This will be free threaded because
                // only one instance can be created
                if (instance == null)
                {
                    instance = new AutomationController();
                }

                return instance;
            }
        }

        public bool AutomatedMode { get { return bAutomationActive; } }

        public static void RegisterTool(object toolObject, string toolName)
        {
            // Duplicate names are suffixed rather than replaced: if "Camera" is taken the tool
            // becomes "CameraTool", then "CameraToolTool". The dictionary must already exist, so
            // GetInstance has to run before any registration.
            while (RegisteredTools.ContainsKey(toolName))
                toolName += "Tool";
            RegisteredTools.Add(toolName, toolObject);
        }

        public static void RegisterView(object viewObject, string viewName)
        {
            // Unlike tools, a view re-registered under the same name replaces the earlier object.
            if (RegisteredViews.ContainsKey(viewName))
                RegisteredViews.Remove(viewName);
            RegisteredViews.Add(viewName, viewObject);
        }

        public void AttachView(object parentView, string viewName)
        {
            if (!bAutomationActive)
                return;

            // Every attached view is rescanned and its controller file rewritten on each attach;
            // the new view is already in the list, so it is written twice.
            ControlViews.Add(new AutomatedView { View = parentView, Name = viewName});

            GetAutomatadItems(parentView, viewName);
            foreach (var item in ControlViews)
            {
                GetAutomatadItems(item.View, item.Name);
            }
        }

        public void ViewCompleted(string viewName)
        {
        }

        /// <summary>
        /// Handles results coming from the automation sdk by writing them
        /// to the json output file when turned on
        /// </summary>
        public void ProcessSDKResult(string result)
        {
            if (bAutomationActive && LogJSONResults && JSONOutputFile != null)
            {
                string output_folder = TalneniaFolderPaths.AppDataFolder + "\\Automation\\TestCases";
                if (!Directory.Exists(output_folder))
                    Directory.CreateDirectory(output_folder);
                string output_path = output_folder + "\\" + JSONOutputFile + "_" + DateTime.Now.ToFileTime().ToString() + ".json";

                System.IO.File.WriteAllText(output_path, result);
                PerceiveSDK.Interface.PrintToTerminal(String.Format("Output Results For {0} Written To {1}", JSONOutputFile, output_path));
            }
        }

        /// <summary>
        /// Starts executing all test cases found within the tests.json file.
        /// </summary>
        public void ExecuteTestCases()
        {
            if (bAutomationActive && !TestCasesExecuted)
            {
                LoadTestCases();
                // A file holding JSON null deserializes to null, hence the null check alongside
                // the count.
                if (TestCases != null && TestCases.Count > 0)
                {
                    AutoTesting = new TestExecutor(TestCases, ControlViews);
                    AutoTesting.StartExecuting();
                    TestCasesExecuted = true;
                }
            }
        }

        private void LoadTestCases()
        {
            string tests_path = TalneniaFolderPaths.AppDataFolder + "\\Automation\\TestCases\\tests.json";
            if (File.Exists(tests_path))
            {
                string json_txt = File.ReadAllText(tests_path);
                if (!String.IsNullOrEmpty(json_txt))
                    TestCases = JsonConvert.DeserializeObject<List<TestCase>>(json_txt);
            }
        }

        private void GetAutomatadItems(object currentView, string viewName)
        {
            //Fill the ViewItems List with AutomatedItems found
            foreach (var prop in currentView.GetType().GetProperties())
            {
                // Matches by type name only, so any property whose type is named ICommand counts,
                // whatever its namespace.
                if (prop.PropertyType.Name == "ICommand")
                    AutomatedItems.Add(new AutomatedItem { Name = prop.Name, Target = AutomatedTarget.Command.ToString() });
            }
            SaveAutomatedItems(viewName);
            // Cleared after saving so the shared list holds one view's items at a time and each
            // file lists only its own view.
            AutomatedItems.Clear();
        }

        private void SaveAutomatedItems(string viewName)
        {
            // Overwrites the view's controller file on every scan, so the file lists exactly the
            // commands found in the latest scan.
            string json_obj = JsonConvert.SerializeObject(AutomatedItems, Formatting.Indented);
            string path_to_controller = TalneniaFolderPaths.AppDataFolder + "\\Automation\\Controllers";
            if (!Directory.Exists(path_to_controller))
                Directory.CreateDirectory(path_to_controller);
            System.IO.File.WriteAllText(path_to_controller + "//" + viewName + ".json", json_obj);
        }

        #region Automation Command Interface

        /// <summary>
        /// Execute a command via a string. Automation drivers
        /// will use this exclusively to interface with the applications
        /// </summary>
        public static string ExecuteControlCommand(string Cmd, object parameter = null)
        {
            // Lookup order is shell, then current view, then tools, with names compared
            // case-insensitively; a shell command therefore hides a view command or tool of the
            // same name.
            if (!RegisteredViews.ContainsKey("Shell"))
                return "Execution Shell Invalid";

            //First we have to check if the view context is a "self" command or a "data" command,
            //"self" commands to into the *Controller.cs file to handle modifying the states of the view,
            //"data" commands only operate within the *View.cs file to handle providing the View the data it needs
            //for whatever the user does
            foreach (PropertyInfo prop in RegisteredViews["Shell"].GetType().GetProperties())
            {
                // Only ICommand properties are commands; another property of the same name is
                // passed over.
                if (prop.Name.ToUpper() == Cmd.ToUpper() && prop.PropertyType.Name == "ICommand")
                {
                    // Recorded so a later ProcessSDKResult names its output after this command.
                    JSONOutputFile = prop.Name;
                    ICommand cmd = (ICommand)RegisteredViews["Shell"].GetType().GetProperty(prop.Name).GetValue(RegisteredViews["Shell"]);
                    // Execution is queued at Background priority, so "Success" means the command
                    // was queued, not that it ran; anything thrown by Execute never reaches this
                    // caller.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                    new Action(() =>
                    {
                        cmd.Execute(parameter);
                    }));
                    return "Success";
                }
            }

            //If the shell had no command by that name them we are dealing with a view specific command so search their
            if (!RegisteredViews.ContainsKey(ViewName))
                return "View Invalid";

            foreach (PropertyInfo prop in RegisteredViews[ViewName].GetType().GetProperties())
            {
                if (prop.Name.ToUpper() == Cmd.ToUpper() && prop.PropertyType.Name == "ICommand")
                {
                    JSONOutputFile = prop.Name;
                    var p = RegisteredViews[ViewName].GetType().GetProperty(prop.Name);
                    ICommand cmd = (ICommand)p.GetValue(RegisteredViews[ViewName]);
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                    new Action(() =>
                    {
                        cmd.Execute(parameter);
                    }));
                    return "Success";
                }
            }

            //If the view had no "self" or "data" command by that name them we are dealing with a request
            //for one of the tool interfaces
            foreach (string tool in RegisteredTools.Keys)
            {
                // Tools are invoked late-bound: the object must expose a parameterless Analyze
                // method, checked only at run time, and its result is returned as text.
                if (Cmd.ToUpper() == tool.ToUpper())
                {
                    var toolObj = ((dynamic)RegisteredTools[tool]).Analyze();
                    return toolObj.ToString();
                }
            }

            
            return "Invalid Request";
        }

        /// <summary>
        /// Provides the automation server with a list of the available commands
        /// </summary>
        public static List<string> GetViewCommandsList(bool uppercase = false)
        {
            List<string> commands = new List<string>();
            // A missing "Shell" entry throws at the first lookup, and the catch returns an empty
            // list. A null ViewName throws from ContainsKey after the shell commands were added,
            // so only those are returned.
            try
            {
                //Get available commands on the shell first
                foreach (PropertyInfo prop in RegisteredViews["Shell"].GetType().GetProperties())
                {
                    if (prop.PropertyType.Name == "ICommand")
                        commands.Add(uppercase ? prop.Name.ToUpper() : prop.Name);
                }
                //Now get the rest of the available commands
                if (RegisteredViews.ContainsKey(ViewName))
                {
                    foreach (PropertyInfo prop in RegisteredViews[ViewName].GetType().GetProperties())
                    {
                        if (prop.PropertyType.Name == "ICommand")
                            commands.Add(uppercase ? prop.Name.ToUpper() : prop.Name);
                    }
                }
                // The warning only reports an unregistered context; the tools are still appended
                // below.
                if (!RegisteredViews.ContainsKey(ViewName))
                    Interface.PrintToTerminal(String.Format("Unregistered View/Menu: {0}/{1}", ViewName, MenuName));
                //Finally get the available tools to call
                foreach (string tool in RegisteredTools.Keys)
                    commands.Add(uppercase ? tool.ToUpper() : tool);
            }
            catch
            {
                //Do nothing
            }
            return commands;
        }

        /// <summary>
        /// Returns a list of the visual control elements of the current view and its control
        /// </summary>
        public static List<VisualElement> GetVisualElements(string ElementType = null, bool uppercase = false)
        {
            List<VisualElement> elements = new List<VisualElement>();
            // Elements are built once per view name and cached, so later calls for that view
            // return the same list even if the field values have changed since.
            if (RegisteredViews.ContainsKey(ViewName) && !VisualElements.ContainsKey(ViewName))
            {
                foreach (var ui in RegisteredViews[ViewName].GetType().GetFields())
                {
                    VisualElement el = new VisualElement();
                    el.Name = ui.Name;
                    // This reads each public field's current value; a field holding null gives
                    // its declared type.
                    el.Type = RegisteredViews[ViewName].GetType().GetField(ui.Name).GetValue(RegisteredViews[ViewName])?.GetType() ?? ui.FieldType;
                    elements.Add(el);
                }

                // A companion view registered as ViewName plus "Control" (for example
                // "MainControl" for "Main") contributes its public fields to the same list.
                if (RegisteredViews.ContainsKey(ViewName + "Control"))
                {
                    foreach (var ui in RegisteredViews[ViewName + "Control"].GetType().GetFields())
                    {
                        VisualElement el = new VisualElement();
                        el.Name = ui.Name;
                        el.Type = RegisteredViews[ViewName + "Control"].GetType().GetField(ui.Name).GetValue(RegisteredViews[ViewName + "Control"])?.GetType() ?? ui.FieldType;
                        elements.Add(el);
                    }
                }
                
                VisualElements.Add(ViewName, elements);
            }
            else if (VisualElements.ContainsKey(ViewName))
            {
                elements = VisualElements[ViewName];
            }

            return elements;
        }

        public static string GetAvailableVisualElements()
        {
            string response = "";
            foreach (var elem in GetVisualElements(null, false))
            {
                // Each element becomes one tab-indented line: the field name, then a dash and the
                // type's short name.
                response += String.Format("\t {0}\t -{1}\n", elem.Name, elem.Type.Name);
            }
            return response;
        }

        /// <summary>
        /// Call this function to output the view menu commands to the terminal
        /// </summary>
        public static string GetAvailableViewCommands()
        {
            string response = "";
            foreach (var cmd in GetViewCommandsList(false))
            {
                response += String.Format("\t {0}\n", cmd);
            }
            return response;
        }

        /// <summary>
        /// Call back function for when the SDK wants to establish a control
        /// call to the SM Application
        /// </summary>
        public static string SDKCallback(string Cmd, List<string> Args = null)
        {
            // "GetCommands" returns a JSON array of command names in their declared case; any
            // other name, including a tool name, is run through ExecuteControlCommand.
            if (Cmd == "GetCommands")
            {
                string commands = JsonConvert.SerializeObject(GetViewCommandsList());
                return commands;
            }
            //The Interface dispatcher should already be handling the result from here
            return ExecuteControlCommand(Cmd, Args);
        }

        /// <summary>
        /// Call back from the terminal handles terminal commands
        /// </summary>
        public static string TerminalCallback(string Cmd, List<string> Args = null)
        {
            // Commands are compared case-sensitively in upper case; the final branch checks
            // against the upper-cased command list, so the terminal must send upper-case names.
            string response = "";
            int found = 0;
            if (Cmd == "HELP")
            {
                try
                {
                    response += AutomationController.GetAvailableViewCommands();
                }
                catch
                {
                    response = "Error Listing Commands";
                }
            }
            else if (Cmd == "ELEMENTS")
            {
                try
                {
                    response += AutomationController.GetAvailableVisualElements();
                }
                catch
                {
                    response = "Error Listing Elements";
                }
            }
            else if (Cmd == "CHECK")
            {
                if (Args.Contains("view"))
                {
                    found++;
                    response += String.Format("\tView = {0}\n", ViewName);
                }
                if (Args.Contains("menu"))
                {
                    found++;
                    response += String.Format("\tMenu = {0}\n", MenuName);
                }

                // Example: Args ["view","menu"] gives found 2 and both lines are kept; with
                // ["view","other"] found is 1, not 2, so the output is replaced by the variable
                // listing.
                if (Args.Count == 0 || found != Args.Count)
                {
                    response = "Available System Variables:\n";
                    response += "\tscreen\n";
                }

            }
            else if (Cmd == "JSON")
            {
                // Each call flips the flag, so two "JSON" calls in a row leave logging off again.
                LogJSONResults = !LogJSONResults;
                if (LogJSONResults)
                    response = String.Format("JSON Logging Enabled, Output Folder: {0}",  TalneniaFolderPaths.AppDataFolder + "\\Automation\\TestCases");
                else
                    response = String.Format("JSON Logging Disabled");
            }
            else if (Cmd == "MSG")
            {
                response = string.Join("\n", Args.ToArray());
            }
            else if (Cmd == "MENUSWITCH")
            {
                response = String.Format("Menu Context Switched:\nMenu: {0}\nView: {1}", MenuName, ViewName);
            }
            else
            {
                if (AutomationController.GetViewCommandsList(true).Contains(Cmd))
                {
                    // The string result is discarded, so a command that ran gives an empty
                    // response.
                    AutomationController.ExecuteControlCommand(Cmd);
                }
                else
                {
                    response = "Unrecognized Terminal Command\n";
                }
            }
            return response;
        }

        public static void ContextSwitch(string _viewName, string _menuName)
        {
            ViewName = _viewName;
            MenuName = _menuName;
            // The terminal's command list is refreshed only after Initialize has run and the SDK
            // interface reports active; otherwise only the names change.
            if (SDKInitialized && Interface.IsActive())
            {
                Interface.PrintToTerminal(String.Format("Context Switch To View: {0}, Menu: {1}", ViewName, MenuName));
                Interface.InitializeTerminalCommands(AutomationController.GetViewCommandsList());
            }

            
        }

        public static void AutomationCallback(object[] args)
        {
        }

        public static void StartAutomationServer()
        {
            Interface.StartAutomationServer();
        }

        /// <summary>
        /// We need to force the test automation library to look in the same directory for
        /// SM library dependencies
        /// </summary>
        public static Assembly PluginResolveHandler(object source, ResolveEventArgs args)
        {
            AssemblyName assemblyName = new AssemblyName(args.Name);

            //Handle all resources
            if (assemblyName.Name.EndsWith(".resources"))
                return null;

            // The SDK assembly is loaded from talnenia.Common.Properties.PerceiveSDK.SDK rather
            // than from disk; any other unresolved name is left unresolved.
            if (assemblyName.Name == "PerceiveSDK")
                return Assembly.Load(talnenia.Common.Properties.PerceiveSDK.SDK);
            
            return null;
        }

        public static void Initialize()
        {
            // The resolver must be attached before anything that touches the SDK types loads, and
            // the flag set here gates the HUD, listener and context-switch refresh.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(PluginResolveHandler);
            SDKInitialized = true;
        }

        public static void InitializeAutomationSDK()
        {
            Interface.Initialize();
        }

        /// <summary>
        /// Binds Ctrl+Shift+D on the main window to open the terminal
        /// </summary>
        public static void InitializeTerminalHUD()
        {
            if (SDKInitialized)
            {
                KeyGesture gesture = new KeyGesture(Key.D, ModifierKeys.Control | ModifierKeys.Shift);
                KeyBinding binding = new KeyBinding(new TerminalCommand(o => ShowTerminal()), gesture);
                // With no current application or main window, the binding is skipped silently, but
                // the terminal commands are still initialized.
                System.Windows.Application.Current?.MainWindow?.InputBindings.Add(binding);
                Interface.InitializeTerminalCommands(GetViewCommandsList());
            }
        }

        public static void InitializeSDKEventListener()
        {
            if (SDKInitialized)
            {
                Interface.AttachSDKListener(new Perceive.Situation.SDKEventCallBack(SDKCallback));
            }
        }

        public static void ShowTerminal()
        {
            // The terminal listener is attached only on the first show, so repeated Ctrl+Shift+D
            // presses do not register duplicate callbacks.
            if (!UIInitialized)
            {
                Interface.AddEventListener(new PerceiveHUD.PerceiveHUDWindow.TerminalEventCallback(TerminalCallback));
                UIInitialized = true;
            }
            Interface.ShowTerminal();
        }
        #endregion

        /// <summary>
        /// Type holds the runtime type of the field's value, or the declared field type when the
        /// value was null.
        /// </summary>
        public class VisualElement
        {
            public string Name { get; set; }
            public Type Type { get; set; }
        }

        /// <summary>
        /// Wraps a delegate so a key binding can run it; CanExecute always returns true, so the
        /// binding is always enabled.
        /// </summary>
        public class TerminalCommand : ICommand
        {
            private Action<object> _action;

            public TerminalCommand(Action<object> action)
            {
                _action = action;
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                _action(parameter);
            }

            public event EventHandler CanExecuteChanged;
        }
    }
}
