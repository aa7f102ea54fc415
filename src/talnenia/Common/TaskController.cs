/*
 * Creates or replaces a daily scheduled task that runs the notification service executable from
 * the application folder. Its first start time and its repetition interval depend on whether the
 * entitlement reports the free edition. If a task of that name already exists, its start boundary
 * is reused, so rescheduling keeps the existing start time.
 */
using Microsoft.Win32.TaskScheduler;
using System;
using System.IO;
using System.Management;
using talnenia.Controller;
using SMCommon;
using talnenia.AC.UI;
using talnenia.AC.Common;

namespace talnenia.Common
{
    public class TaskController
    {
        /// <summary>
        /// schedule notificationservice task
        /// </summary>
        public static void ScheduleNotificationSrviceTask(bool Enabled)
        {
            // When disabled, the method returns without touching any existing task, so passing
            // false does not remove a task that is already scheduled.
            if (!Enabled)
            {
                return;
            }

            string appDirectory = SMConstants.AppLocation;

            ExecAction task = new ExecAction(Path.Combine(appDirectory, SMConstants.MPNSExecutableName), null, appDirectory);

            var trigger = new DailyTrigger(1);

            var currentTrigger = TaskScheduleUtils.GetTaskTrigger(A.KP.V(41916));

            if (EntitlementController.Performance.IsSMFree)
            {
                // With no existing trigger, a free-edition start lands 12 hours from now (09:00
                // becomes 21:00); otherwise it lands one day from now.
                trigger.StartBoundary = currentTrigger?.StartBoundary ?? (DateTime.Now + TimeSpan.FromHours(12));
            }
            else
            {
                trigger.StartBoundary = currentTrigger?.StartBoundary ?? (DateTime.Now + TimeSpan.FromDays(1));
            }

            if (EntitlementController.Performance.IsSMFree)
            {
                trigger.Repetition.Interval = TaskSchedulerConstants.SMFNotificationServiceTaskRepetitionInterval;
            }
            else
            {
                trigger.Repetition.Interval = TaskSchedulerConstants.NotificationServiceTaskRepetitionInterval;
            }

            // The same string is used as both task name and description; false and
            // TimeSpan.MinValue leave idle start and the idle-wait settings off.
            TaskScheduleUtils.ScheduleATask(trigger, task, A.KP.V(41916), A.KP.V(41916), false, TimeSpan.MinValue);
        }
    }
}
