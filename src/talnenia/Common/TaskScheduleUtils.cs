/*
 * Wraps the Task Scheduler managed library to register, look up and delete tasks. Each method
 * opens its own TaskService and swallows any exception. ScheduleATask removes a task of the same
 * name, then registers a new definition with fixed run settings plus battery and wake options
 * taken from the user settings. A failure there gives the caller no error. GetTaskTrigger and
 * TaskExists let callers read back what was registered.
 */
using talnenia.AC.UI;
using talnenia.Controller;
using Microsoft.Win32.TaskScheduler;
using System;
using System.Linq;
using System.Management;

namespace talnenia.Common
{
    public class TaskScheduleUtils
    {
        #region Methods
        private static void RemoveAnyTask(TaskService TaskServiceObject, string taskName)
        {

            // Lookup and delete errors are ignored, so scheduling goes on even if the old task
            // could not be removed.
            try
            {
                Task talneniaTask = TaskServiceObject.GetTask(A.KP.V(21474) + taskName);
                if (talneniaTask != null)
                {
                    TaskServiceObject.RootFolder.DeleteTask(talneniaTask.Path);
                }
            }
            catch
            {

            }
        }

        public static void ScheduleATask(Trigger trigger, ExecAction action, string taskName, string taskDesc, bool startOnIdle, TimeSpan idleTime)
        {
            try
            {
                using (TaskService ts = new TaskService())
                {
                    RemoveAnyTask(ts, taskName);

                    TaskDefinition td = ts.NewTask();
                    // With IgnoreNew, a trigger firing while the task is still running does not
                    // start a second instance.
                    td.Settings.MultipleInstances = TaskInstancesPolicy.IgnoreNew;
                    td.RegistrationInfo.Description = taskDesc;
                    td.RegistrationInfo.Author = CommonConstants.CompanyName;

                    td.Triggers.Add(trigger);

                    td.Actions.Add(action);

                    td.Settings.DisallowStartIfOnBatteries = Settings.UserData.DontRunOnBatteryCheckBox;
                    td.Settings.WakeToRun = Settings.UserData.WakeACCheckbox;

                    // Don't stop if going on batteries
                    td.Settings.StopIfGoingOnBatteries = false;

                    td.Settings.StartWhenAvailable = true;
                    td.Settings.IdleSettings.RestartOnIdle = startOnIdle;
                    td.Settings.IdleSettings.StopOnIdleEnd = false;

                    // TimeSpan.Zero means no execution time limit, so the scheduler never stops a
                    // long run.
                    td.Settings.ExecutionTimeLimit = TimeSpan.Zero;
                    // TimeSpan.MinValue means no idle wait. Any other value sets a fixed 5-minute
                    // idle duration and uses idleTime as how long to wait for that idle period.
                    if (idleTime != TimeSpan.MinValue)
                    {
                        td.Settings.IdleSettings.IdleDuration = TimeSpan.FromMinutes(5);
                        td.Settings.IdleSettings.WaitTimeout = idleTime;
                    }
                    td.Settings.RunOnlyIfIdle = startOnIdle;
                    td.Principal.RunLevel = TaskRunLevel.Highest;
                    // InteractiveToken runs the task only in a logged-on user's session, and
                    // RunLevel Highest runs it with the highest privileges that user has.
                    td.Principal.LogonType = TaskLogonType.InteractiveToken;
                    td.Principal.GroupId = A.KP.V(41901);

                    // CreateOrUpdate also overwrites a definition already present at this path.
                    ts.RootFolder.RegisterTaskDefinition(CommonConstants.TaskRoot  + taskName, td, TaskCreation.CreateOrUpdate, null, null, TaskLogonType.InteractiveToken, null);
                }
            }
            catch
            {

            }
        }

        public static bool TaskExists(string taskName)
        {
            try
            {
                using (TaskService ts = new TaskService())
                {

                    // taskName must be the full task path here, since no prefix is added; any
                    // error reads as false.
                    return (ts.GetTask(taskName) != null);
                }
            }
            catch
            {
                return false;
            }
        }
        #endregion

        public class TaskScheduledSettings
        {
            public int HoursIntervalIndex = 6;
            public bool WakeToRun = true;
            public bool DisallowStartIfOnBatteryPower = true;
            public bool IsEnabled = true;

            /// <summary>
            /// The array is static, so all instances share one array of thirteen ascending values
            /// from 0 to 720.
            /// </summary>
            public static int[] ScheduleTimes = new int[] { 0, 3, 6, 12, 24, 48, 72, 96, 120, 144, 168, 336, 720 };
        }

        public static void talneniaDeleteScheduledTask(string taskName)
        {
            DeleteScheduledTask(taskName, CommonConstants.TaskRoot);
        }

        private static void DeleteScheduledTask(string taskName, string taskPath)
        {
            try
            {
                using (TaskService ts = new TaskService())
                {
                    Task talneniaTask = ts.GetTask(taskPath + taskName);
                    if (talneniaTask != null)
                    {
                        // The false argument makes a missing task no error, and any other failure
                        // is swallowed by the catch.
                        ts.RootFolder.DeleteTask(talneniaTask.Path, false);
                    }
                }
            }
            catch
            {

            }
        }

        public static Trigger GetTaskTrigger(string TaskName)
        {
            try
            {
                using (TaskService ts = new TaskService())
                {
                    // With true, FindTask searches every folder by name and the first matching
                    // task is used. Only that task's first trigger is returned, and null comes
                    // back when there is no task, no trigger or an error.
                    Task task = ts.FindTask(TaskName, true);
                    if (task != null)
                    {
                        return task.Definition.Triggers.FirstOrDefault();
                    }
                }
            }
            catch
            {

            }

            return null;
        }
    }
}
