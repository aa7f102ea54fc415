// Stand-in for the Perceive automation SDK, which no registry serves: the members that
// AutomationController calls. Its terminal is the console: PrintToTerminal prints, ShowTerminal
// reads typed lines and hands each to the listener registered with AddEventListener, printing its
// answer. The automation server (a remote driver's connection) is not rebuilt: starting it only
// marks the SDK active.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Perceive
{
    public class Situation
    {
        public delegate string SDKEventCallBack(string Cmd, List<string> Args = null);
    }
}

namespace PerceiveHUD
{
    public class PerceiveHUDWindow
    {
        public delegate string TerminalEventCallback(string Cmd, List<string> Args = null);
    }
}

namespace PerceiveSDK
{
    public static class Interface
    {
        private static bool active;
        private static List<string> terminalCommands = new List<string>();
        private static Perceive.Situation.SDKEventCallBack sdkListener;
        private static PerceiveHUD.PerceiveHUDWindow.TerminalEventCallback terminalListener;

        public static void Initialize()
        {
            active = true;
        }

        public static bool IsActive()
        {
            return active;
        }

        public static void PrintToTerminal(string text)
        {
            Console.WriteLine(text);
        }

        public static void InitializeTerminalCommands(List<string> commands)
        {
            terminalCommands = commands ?? new List<string>();
        }

        public static void StartAutomationServer()
        {
            active = true;
        }

        public static void AttachSDKListener(Perceive.Situation.SDKEventCallBack listener)
        {
            sdkListener = listener;
        }

        public static void AddEventListener(PerceiveHUD.PerceiveHUDWindow.TerminalEventCallback listener)
        {
            terminalListener = listener;
        }

        /// <summary>
        /// Reads commands until the input ends: the first word is the command, the rest its
        /// arguments.
        /// </summary>
        public static void ShowTerminal()
        {
            Console.WriteLine("Commands: " + string.Join(", ", terminalCommands));
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                if (words.Count == 0 || terminalListener == null)
                    continue;
                Console.WriteLine(terminalListener(words[0], words.Skip(1).ToList()));
            }
        }
    }
}
