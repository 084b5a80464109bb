/*
 * Creates, finds and deletes tasks in the root folder of the local Windows Task Scheduler through
 * its COM interop. Each method opens its own connection with Connect and null arguments, which
 * uses the local machine and the current user, so no connection is shared between calls.
 * CreateTaskScheduler deletes any task of the same name first and then builds a definition: a
 * trigger, an exec action and settings. It registers that definition with the highest run level
 * and the interactive logon token.
 */
using System;
using System.Linq;
using TaskScheduler;

namespace Hidpanel.Util
{
    public class TaskSchedulerHelper
    {

        public static void DeleteTask(String taskName)
        {
            TaskSchedulerClass scheduler = new TaskSchedulerClass();
            // Connect to the task service.
            scheduler.Connect(null, null, null, null);
            ITaskFolder taskFolder = scheduler.GetFolder(@"\");
            taskFolder.DeleteTask(taskName, 0);
        }
        public static IRegisteredTaskCollection GetAllRegisteredTasks()
        {
            TaskSchedulerClass scheduler = new TaskSchedulerClass();
            // Connect to the task service.
            scheduler.Connect(null, null, null, null);
            ITaskFolder taskFolder = scheduler.GetFolder(@"\");
            // The hidden flag makes the enumeration include hidden tasks, so IsExists also finds
            // those.
            return taskFolder.GetTasks((int)_TASK_ENUM_FLAGS.TASK_ENUM_HIDDEN);
        }
        public static bool IsExists(String taskName)
        {
            IRegisteredTaskCollection iRegisteredTasks = GetAllRegisteredTasks();
            // The name match is an exact, case-sensitive string comparison against each task in
            // the root folder.
            return iRegisteredTasks.Cast<IRegisteredTask>().Any(task => task.Name.Equals(taskName));
        }
        /// <summary>
        /// 创建触发器
        /// </summary>
        /// <param name="options">触发器基本配置项</param>
        /// <param name="triggerSet">触发器可变规则配置项</param>
        /// <returns></returns>
        public static IRegisteredTask CreateTaskScheduler(TaskTriggerOptions options, ITriggerSet triggerSet = null)
        {
            try
            {
                // Deleting first is what allows the plain TASK_CREATE flag below, which only
                // creates a task and does not update one.
                if (IsExists(options.TaskName))
                {
                    DeleteTask(options.TaskName);
                }
                TaskSchedulerClass scheduler = new TaskSchedulerClass();
                // Connect to the task service.
                scheduler.Connect(null, null, null, null);
                // A task definition needs Connect to have been called first.
                ITaskDefinition taskDefinition = scheduler.NewTask(0);
                taskDefinition.RegistrationInfo.Author = options.Creator;
                taskDefinition.RegistrationInfo.Description = options.Description;
                // The highest run level asks for the task to run with elevated rights when the
                // account has them.
                taskDefinition.Principal.RunLevel = _TASK_RUNLEVEL.TASK_RUNLEVEL_HIGHEST;
                //触发器设置
                ITrigger triggerDefinition = taskDefinition.Triggers.Create(options.TaskTriggerType);
                // The base trigger settings come from options. The optional triggerSet runs after
                // them, so it can change any of these fields as well as type-specific ones.
                triggerDefinition.Repetition.Interval = options.Interval;
                triggerDefinition.Enabled = true;
                triggerDefinition.StartBoundary = options.StartBoundary;
                triggerDefinition.EndBoundary = options.EndBoundary;
                // 具体触发器规则设置
                if (triggerSet != null)
                {
                    triggerSet.Set(triggerDefinition);
                }

                //执行动作
                IExecAction action = (IExecAction)taskDefinition.Actions.Create(_TASK_ACTION_TYPE.TASK_ACTION_EXEC);// Create the action, specifying that it is an executable action.
                action.Path = options.ActionPath;      // 要执行的文件路径
                action.Arguments = options.ActionArg;         //传输的 参数
                // Setup the task
                taskDefinition.Settings.ExecutionTimeLimit = "PT0S";//PT0S——》不限制运行时间
                taskDefinition.Settings.DisallowStartIfOnBatteries = false;
                taskDefinition.Settings.RunOnlyIfIdle = false;
                // Register the task in Scheduler
                ITaskFolder taskFolder = scheduler.GetFolder(@"\");

                // The definition is registered under options.TaskName in the root folder; the null
                // user and password go with the interactive token, so the task runs only while
                // that user is logged on.
                return taskFolder.RegisterTaskDefinition(
                                        options.TaskName,       //触发器名称
                                        taskDefinition,
                                        (int)_TASK_CREATION.TASK_CREATE,
                                        null,
                                        null,
                                        _TASK_LOGON_TYPE.TASK_LOGON_INTERACTIVE_TOKEN,
                                        System.Type.Missing);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
