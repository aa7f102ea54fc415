/*
 * Declares shared enums and a status callback delegate that passes a text status together with an
 * integer progress value.
 */
using System.Windows.Forms;
using System.Windows;
using System.Windows.Interop;
using System.ServiceProcess;
using talnenia.Common;

namespace talnenia.Common
{
    public enum EventID
    {
        /// <summary>
        /// Numbering starts at 1, so the next two members get 2 and 3.
        /// </summary>
        TestEvent1 = 1,
        TestEvent2,
        TestEvent3
    }

    public delegate void StatusEventHandler(string status, int progress);

    public enum InstallType
    {
        InstallSilently = 1,
        InstallWithUI = 2
    }

    public enum InstalledProduct
    {
        SystemMechanic = 0,
        SystemCheckup = 1
    }

}
