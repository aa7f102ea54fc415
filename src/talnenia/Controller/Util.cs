using System.ServiceProcess;
using System.Net;                       // For IPAddress
using System.Globalization;             // For CultureInfo
using System.Runtime.InteropServices;   // For DllImport
using System.Runtime.CompilerServices;  // For CallerLineNumber
using System.Management;
using System.Reflection;                // For extracting file version information
using System.Windows;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Windows.Media.Animation;   // Storyboard, DoubleAnimation, et al
using System.Threading;                 // For Thread.Sleep
using System.Windows.Threading;         // For DispatcherTimer

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using talnenia.EntitlementDefinitions;
using Microsoft.Win32;

namespace talnenia.Controller
{
    public enum OSType { x86 = 1, x64 = 2 };
    public enum OSName { Win7 = 1, Win8 = 2, Win10 = 3 };
}
