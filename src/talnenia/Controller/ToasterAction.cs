/*
 * Lists the events a toaster notification can report, numbered from Show = 0.
 */
using System.Windows;

namespace talnenia.Controller
{
    public enum ToasterAction
    {
        Show = 0,
        Exit,
        Clicked,
        Disabled,
        Enabled
    };
}
