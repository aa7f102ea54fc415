/*
 * Adapts Prism's ILoggerFacade to log4net. The constructor configures the root logger in code so
 * that it writes to a size-limited file. Log then maps each Prism category onto a log4net level.
 */
using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using Microsoft.Practices.Prism.Logging;
using System.Diagnostics;
using System.IO;

namespace talnenia.Common
{

    public class LoggerAdapter : ILoggerFacade
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(LoggerAdapter));

        public LoggerAdapter()
        {
            // The log file is named after the running executable. For example, a process started
            // from "App.exe" logs to "App.log" in AppDataFolder.
            string applicationname = Path.GetFileNameWithoutExtension(
                Process.GetCurrentProcess().MainModule.FileName);

            Hierarchy hierarchy = (Hierarchy)log4net.LogManager.GetRepository();

            PatternLayout patternLayout = new PatternLayout();
            patternLayout.ConversionPattern = Pr.X("%date [%thread] %level %c - %message%newline");
            patternLayout.ActivateOptions();

            RollingFileAppender roller = new RollingFileAppender();
            roller.AppendToFile = true;
            roller.File = TalneniaFolderPaths.AppDataFolder + @"\" + applicationname + Pr.X(".log");
            roller.Layout = patternLayout;
            // With size rolling and zero backups, log4net keeps no old files and truncates the log
            // once it grows past 100KB.
            roller.MaxSizeRollBackups = 0;
            roller.MaximumFileSize = Pr.X("100KB");
            roller.RollingStyle = RollingFileAppender.RollingMode.Size;
            roller.StaticLogFileName = true;
            roller.ActivateOptions();
            hierarchy.Root.AddAppender(roller);

            // Level.All lets every message through at this point, so whether a call is written is
            // decided in Logging before it gets here.
            hierarchy.Root.Level = log4net.Core.Level.All;
            hierarchy.Configured = true;

        }

        public void Log(string message, Category category, Priority priority)
        {
            // Priority is ignored, and only the category picks the log4net level. A category not
            // listed here writes nothing.
            switch (category)
            {
                case Category.Debug:
                    log.Debug(message);
                    break;
                case Category.Exception:
                    log.Error(message);
                    break;
                case Category.Info:
                    log.Info(message);
                    break;
                case Category.Warn:
                    log.Warn(message);
                    break;
                default:
                    break;
            }
        }
    }
}
