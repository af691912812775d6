using System;
using System.IO;
using Microsoft.Win32.TaskScheduler;

namespace Ixnenex
{
    /// <summary>
    /// Registers the scheduled invoice downloads under the \Ixnenex folder of the Windows Task
    /// Scheduler, where TaskManager lists and deletes them.
    /// </summary>
    public class WindowsTaskScheduler
    {
        /// <summary>
        /// Without an interval the task runs once at startDate; otherwise every interval's days
        /// from then on. Without an executable the dispatcher beside the program is run.
        /// </summary>
        public void CreateTask(string taskName, DateTime startDate, TimeSpan? repetitionInterval, string arguments, string executablePath)
        {
            using (TaskService ts = new TaskService())
            {
                TaskFolder folder = ts.RootFolder.SubFolders.Exists("Ixnenex") ? ts.GetFolder("\\Ixnenex") : ts.RootFolder.CreateFolder("Ixnenex");
                TaskDefinition td = ts.NewTask();
                td.RegistrationInfo.Description = taskName;
                Trigger trigger = repetitionInterval.HasValue
                    ? new DailyTrigger { DaysInterval = (short)repetitionInterval.Value.Days }
                    : (Trigger)new TimeTrigger();
                trigger.StartBoundary = startDate;
                td.Triggers.Add(trigger);
                string program = executablePath ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Diszpecser.exe");
                td.Actions.Add(new ExecAction(program, string.IsNullOrEmpty(arguments) ? null : arguments, Path.GetDirectoryName(program)));
                folder.RegisterTaskDefinition(taskName, td);
            }
        }
    }
}
