/*
 * Process-wide static events let separate parts of the app signal a window refresh, a
 * pending-action flag and a select-all state without holding references to each other. Each Fire
 * or Set method invokes its event only when someone has subscribed. The select-all event also
 * serves as a query: passing null reads the state, and passing a value sets it.
 */
using static talnenia.Controller.GlobalSDKEvents;

namespace talnenia.Controller
{
    public static class GlobalSDKEvents
    {
        public delegate void WindowsUpdatedHandler();
        public static event WindowsUpdatedHandler WindowsUpdatedEvent;

        public delegate void PendingActionHandler(bool pending);
        public static event PendingActionHandler PendingActionEvent;
     
        public delegate bool ToolsSelectedAllHandler(bool? isSelected);
        public static event ToolsSelectedAllHandler ToolsSelectedAllEvent;

        public static void FireWindowsUpdatedEvent()
        {
            WindowsUpdatedEvent?.Invoke();
        }
        public static bool GetToolsSelectedAllEvent()
        {
            // With no subscriber nothing is selected; with several, only the last handler's
            // result is returned.
            return ToolsSelectedAllEvent?.Invoke(null) ?? false;
        }
        public static void SetToolsSelectedAllEvent(bool? isSelected)
        {
            // The handlers' return values are discarded here, because only the effect of setting
            // the state is needed.
            ToolsSelectedAllEvent?.Invoke(isSelected);
            return;
        }
        public static void FirePendingActionEvent(bool pending)
        {
            PendingActionEvent?.Invoke(pending);
            return;
        }

    }
}
