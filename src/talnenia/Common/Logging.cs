/*
 * Static entry point for logging. It sends messages to telemetry and, through a lazily created
 * LoggerAdapter, to the log file and trace output. The category and Controller.IsDebugLog decide
 * which of these outputs each call reaches.
 */
using talnenia.Controller;
using Microsoft.Practices.Prism.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace talnenia.Common
{
    public class Logging
    {
        /// <summary>
        /// Lazy defers the log4net setup in the LoggerAdapter constructor until Logger is first
        /// read, and builds the adapter only once.
        /// </summary>
        private static Lazy<ILoggerFacade> _instance = new Lazy<ILoggerFacade>(() => new LoggerAdapter());
        public static ILoggerFacade Logger
        {
            get { return _instance.Value; }
        }

        public static void Log(string message,
            Category category = Category.Info,
            Priority p = Priority.Medium)
        {
            // Warnings and exceptions go to telemetry even when debug logging is off; other
            // categories go there only when it is on.
            if (category.In(Category.Exception, Category.Warn) || talnenia.Controller.Controller.IsDebugLog)
            {
                SMCommon.Telemetry.Active.TrackTrace(message);
            }

            if (talnenia.Controller.Controller.IsDebugLog)
            {
                // The file entry is written at Debug level, whatever category the caller passed.
                Logger?.Log(message, Category.Debug, p);
                Trace.WriteLine(message);
            }
        }

        public static int Log(Exception ex,
            Category category = Category.Exception,
            Priority p = Priority.Medium)
        {
            // Trace output happens on every call, before the category check. A null exception
            // writes an empty line.
            Trace.WriteLine(ex?.Message ?? "");
            if (category == Category.Exception || talnenia.Controller.Controller.IsDebugLog)
            {
                SMCommon.Telemetry.Active.TrackException(ex);
                Logger?.Log(ex?.Message, Category.Debug, p);
            }
            return 0;
        }

        public static int Log(string message, Exception ex,
            Category category = Category.Exception,
            Priority p = Priority.Medium, bool dummy = false)
        {
            Dictionary<string, string> props = new Dictionary<string, string>();
            if (category == Category.Exception || talnenia.Controller.Controller.IsDebugLog)
            {
                props["message"] = message;   
                SMCommon.Telemetry.Active.TrackException(ex, props);
            }

            // Unlike the two overloads above, this one always writes to the log file and trace
            // output, whatever the category and debug setting.
            Logger?.Log(message + " -> " + ex?.Message, Category.Debug, p);
            Trace.WriteLine(message + " -> " + ex?.Message);
            return 0;
        }
    }

}
