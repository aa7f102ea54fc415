/*
 * Manages the app's Windows event log sources and a daily toaster task. Install first re-creates
 * every source in MessagesSources under the custom log named by
 * TaskSchedulerConstants.EventLogName, then schedules the task. UnInstall removes sources, log,
 * task and power profiles. EventLogEntry chooses a source by the numeric value of a
 * MessagesSource, makes sure it sits under that log, and writes an event whose text comes from a
 * shared message resource file.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Security.Principal;
using Microsoft.Win32.TaskScheduler;
using Constants = talnenia.Core.Constants;
using System;
using Microsoft.Practices.Prism.Logging;
using System.Dynamic;
using Newtonsoft.Json;

namespace talnenia.Common
{
    public static class EventLogger
    {
        public static Dictionary<int, string> SubscribedEvents = new Dictionary<int, string>();

        /// <summary>
        /// Order matters: EventLogEntry indexes this array by (int)MessagesSource, so value 0
        /// writes as SMMessagesSource and value 2 as SmartPlugConstants.Introduce. Reordering
        /// entries shifts every mapping, and a value outside 0 to 11 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static string[] MessagesSources = new[]
        {
            LogConstants.SMMessagesSource,
            MigrationUpdaterConstants.SMUMessagesSource,
            SmartPlugConstants.Introduce,
            SmartPlugConstants.Start,
            ReinstallConstants.Reinstall,
            RestoreConstants.Restore,
            AdClick.SCAutostart,
            DisplayNameConstants.DisplayName,
            IdentityHandlerConstants.Subscribed,
            IdentityHandlerConstants.Unsubscribed,
            ToasterConstants.ToasterSource,
            ForwarderLogConstants.SMActiveMessengerSource
        };

        public static void Install(string productPath,InstalledProduct installedProduct)
        {
            RegisterEventSourceLibrary();
            SetSchduledTasks(true,productPath, installedProduct);
        }
        
        private static void SetSchduledTasks(bool set,string productFolderPath,InstalledProduct installedProduct)
        {
            if (set)
            {
                var workingDirectory = productFolderPath;
                var toastActionExecutable = TalneniaFolderPaths.SystemMechanicExecutableName;
                var toastActionArguements = CommonConstants.AppExecutableName + " " + toastActionExecutable + " " + CommonConstants.ActiveMessengerMode;
                // Runs the toaster executable from the product folder, which is also its working
                // directory, passing three names joined by single spaces.
                var toastAction = new ExecAction(Path.Combine(workingDirectory, TaskSchedulerConstants.ToasterActionExecutableName), toastActionArguements, workingDirectory);
                // First fires one day from now in local time, then daily, repeating within each
                // day at the configured interval.
                var trigger = new Microsoft.Win32.TaskScheduler.DailyTrigger
                {
                    StartBoundary = DateTime.Now + TimeSpan.FromDays(1),
                    Repetition = { Interval = TaskSchedulerConstants.ToasterScheduledTaskRepetitionInterval }

                };

                TaskScheduleUtils.ScheduleATask(trigger, toastAction, TaskSchedulerConstants.ToasterScheduledTaskName, TaskSchedulerConstants.ToasterScheduledTaskDesc);
            }
            else
            {
                TaskScheduleUtils.talneniaDeleteScheduledTask(TaskSchedulerConstants.ToasterScheduledTaskName);
            }
        }

        public static void RemoveSchduledTasks()
        {
            TaskScheduleUtils.talneniaDeleteScheduledTask(TaskSchedulerConstants.ToasterScheduledTaskName);
        }

        public static void UnInstall(InstalledProduct installedProduct)
        {
            foreach (var source in MessagesSources)
            {
                if (EventLog.SourceExists(source))
                {
                    EventLog.DeleteEventSource(source);
                }

            }
            // Removes the whole custom log, including entries from other sources; a log that does
            // not exist is skipped so the rest of the uninstall still runs.
            if (EventLog.Exists(TaskSchedulerConstants.EventLogName))
            {
                EventLog.Delete(TaskSchedulerConstants.EventLogName);
            }

            RemoveSchduledTasks();

            CommonUtil.RemovePowerProfiles();
        }

        public static void RegisterEventSourceLibrary()
        {
            try
            {
                foreach (string source in MessagesSources)
                {
                    if (EventLog.SourceExists(source))
                    {
                        EventLog.DeleteEventSource(source);
                    }
                }

                // Everything is wiped first so each source is created fresh below; EventLog.Delete
                // throws when the log is missing, and the empty catch lets that failure pass.
                EventLog.Delete(TaskSchedulerConstants.EventLogName);
            }
            catch
            {

            }

            try
            {
                // After a full wipe no source exists, so each one is added. An exception is logged
                // and ends the loop, leaving later sources unregistered until the next call.
                foreach (string source in MessagesSources)
                {
                    if (!CheckSourceExistsInCorrectEventLog(source))
                    {
                        AddEventSource(source);
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.Log(ex, Category.Exception, Priority.Medium);
            }
        }

        public static bool CheckSourceExistsInCorrectEventLog(string source)
        {
            var returnValue= EventLog.SourceExists(source);
            if (returnValue)
            {
                // With no Log set, EventLog looks up the log name from the source's registration.
                // A source found under another log, such as Application, is deleted and false is
                // returned, so callers re-add it under the custom log.
                var log = new EventLog {Source = source};
                if (log.Log != TaskSchedulerConstants.EventLogName)
                {
                    EventLog.DeleteEventSource(source);
                    returnValue = false;
                }
            }
            return returnValue;
        }

        public static bool AddEventSource(string source)
        {
            if (!EventLog.SourceExists(source))
            {
                var messageSourceFilesLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Path.Combine(TalneniaFolderPaths.AppDataFolder, TaskSchedulerConstants.EventCvsFile));
               
                // Also creates the custom log if it does not exist yet. Message, category and
                // parameter strings all come from one resource file under the common application
                // data folder, which Event Viewer reads to format entries.
                EventLog.CreateEventSource(new EventSourceCreationData(source, TaskSchedulerConstants.EventLogName)
                {
                    MessageResourceFile = messageSourceFilesLocation,
                    CategoryResourceFile = messageSourceFilesLocation,
                    CategoryCount = 1,
                    ParameterResourceFile = messageSourceFilesLocation
                });
            }
            
            return EventLog.SourceExists(source);
        }

        public static void EventLogEntry(MessagesSource messagesSource, MessagesIds messagesId, string[] args = null)
        {

            var source = MessagesSources[(int)messagesSource];

            if (!CheckSourceExistsInCorrectEventLog(source))
            {
                AddEventSource(source);
            }

            // Event ID is the MessagesIds value, category 0, type Information; args fill the
            // placeholders in that ID's message, and null supplies none.
            var eventInstance = new EventInstance((int)messagesId, 0, EventLogEntryType.Information);
            EventLog.WriteEvent(source, eventInstance, args);
        }

        public static void EventLogEntry(MessagesSource messagesSource, MessagesIds messagesId, ExpandoObject argo)
        {

            // The whole object becomes one JSON string, passed as the only insertion string; an
            // object with Count set to 3 becomes {"Count":3}.
            var args = new[] { JsonConvert.SerializeObject(argo) };
            EventLogEntry(messagesSource, messagesId, args);
        }
    }
}
