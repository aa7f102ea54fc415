/*
 * Declares log category and priority enums and a logger whose Log writes every message to
 * ActiveBridge.log through CommonUtil.Log, ignoring category and priority.
 */
using talnenia.Common;
using System;

namespace talnenia.Controller
{
    public enum LogPriority
    {
        None,
        High,
        Medium,
        Low,
    }
    public enum LogCategory
    {
        Debug,
        Exception,
        Info,
        Warn
    }
    public class ControllerLogging
    {
        public void Log(string message, LogCategory category, LogPriority priority)
        {
            CommonUtil.Log(message, "", "ActiveBridge.log");
        }
    }

}
