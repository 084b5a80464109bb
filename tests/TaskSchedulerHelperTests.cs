/*
 * Registers a logon task twice under one name through TaskSchedulerHelper, then reads it back from
 * the scheduler. The test checks that the second registration fully replaced the first, then
 * deletes the task. An ITriggerSet lets a caller adjust the trigger that CreateTaskScheduler
 * builds.
 */
using Hidpanel.Util;
using System.Linq;
using TaskScheduler;
using Xunit;

namespace Hidpanel.Tests
{
    public class TaskSchedulerHelperTests
    {
        /// <summary>
        /// Sets an hourly repetition, which the test expects to win over the five-minute Interval
        /// in the options.
        /// </summary>
        private class HourlyTrigger : ITriggerSet
        {
            public void Set(ITrigger trigger)
            {
                trigger.Repetition.Interval = "PT1H";
            }
        }

        /// <summary>
        /// Only the creator and the action path differ between the two registrations, so any value
        /// surviving from the first call would show up in the asserts.
        /// </summary>
        private static TaskTriggerOptions Options(string creator, string path)
        {
            return new TaskTriggerOptions
            {
                TaskName = "Hidpanel autostart",
                Creator = creator,
                Description = "Starts " + path,
                TaskTriggerType = (_TASK_TRIGGER_TYPE2)TaskTriggerType.TASK_TRIGGER_LOGON,
                Interval = "PT5M",
                StartBoundary = "2026-12-15T08:00:00",
                EndBoundary = "2027-12-15T08:00:00",
                ActionPath = path,
                ActionArg = "--hidden",
            };
        }

        [Fact]
        public void CreatingTheSameNameAgainReplacesTheTask()
        {
            TaskSchedulerHelper.CreateTaskScheduler(Options("first", "/opt/old/hidpanel"));
            TaskSchedulerHelper.CreateTaskScheduler(Options("second", "/opt/hidpanel"), new HourlyTrigger());

            // Single fails if the first task was kept alongside the second.
            IRegisteredTask task = TaskSchedulerHelper.GetAllRegisteredTasks().Cast<IRegisteredTask>().Single(t => t.Name == "Hidpanel autostart");
            ITaskDefinition definition = task.Definition;
            Assert.Equal("second", definition.RegistrationInfo.Author);
            Assert.Equal("Starts /opt/hidpanel", definition.RegistrationInfo.Description);
            // The options give neither the run level nor the execution time limit, so
            // CreateTaskScheduler must set both itself. PT0S is the scheduler's value for no time
            // limit.
            Assert.Equal(_TASK_RUNLEVEL.TASK_RUNLEVEL_HIGHEST, definition.Principal.RunLevel);
            Assert.Equal("PT0S", definition.Settings.ExecutionTimeLimit);
            IExecAction action = definition.Actions.Cast<IExecAction>().Single();
            Assert.Equal("/opt/hidpanel", action.Path);
            Assert.Equal("--hidden", action.Arguments);
            ITrigger trigger = definition.Triggers.Cast<ITrigger>().Single();
            // PT1H rather than PT5M shows the ITriggerSet is applied after the Interval from the
            // options.
            Assert.Equal("PT1H", trigger.Repetition.Interval);
            Assert.Equal("2026-12-15T08:00:00", trigger.StartBoundary);
            Assert.Equal("2027-12-15T08:00:00", trigger.EndBoundary);

            Assert.True(TaskSchedulerHelper.IsExists("Hidpanel autostart"));
            // Removes the test's task, so a later run starts without it.
            TaskSchedulerHelper.DeleteTask("Hidpanel autostart");
            Assert.False(TaskSchedulerHelper.IsExists("Hidpanel autostart"));
        }
    }
}
