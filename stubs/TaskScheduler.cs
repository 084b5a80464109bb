// Stand-in for the Windows Task Scheduler 2.0 COM interop (taskschd.dll), which Mono can't create:
// the interop's names and parameter types, with only the members that Hidpanel calls. It keeps one
// root folder in memory, shared by every TaskSchedulerClass in the process, and runs nothing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace TaskScheduler
{
    public enum _TASK_ENUM_FLAGS { TASK_ENUM_HIDDEN = 1 }

    public enum _TASK_RUNLEVEL { TASK_RUNLEVEL_LUA = 0, TASK_RUNLEVEL_HIGHEST = 1 }

    public enum _TASK_ACTION_TYPE { TASK_ACTION_EXEC = 0 }

    public enum _TASK_CREATION { TASK_CREATE = 2 }

    public enum _TASK_LOGON_TYPE { TASK_LOGON_INTERACTIVE_TOKEN = 3 }

    /// <summary>
    /// Its values are those of Hidpanel.Util.TaskTriggerType.
    /// </summary>
    public enum _TASK_TRIGGER_TYPE2 { }

    public interface ITaskFolder
    {
        IRegisteredTaskCollection GetTasks(int flags);
        void DeleteTask(string Name, int flags);
        IRegisteredTask RegisterTaskDefinition(string Path, ITaskDefinition pDefinition, int flags, object UserId, object password, _TASK_LOGON_TYPE LogonType, object sddl);
    }

    public interface IRegisteredTaskCollection : IEnumerable { }

    public interface IRegisteredTask
    {
        string Name { get; }
        ITaskDefinition Definition { get; }
    }

    public interface ITaskDefinition
    {
        IRegistrationInfo RegistrationInfo { get; }
        IPrincipal Principal { get; }
        ITriggerCollection Triggers { get; }
        IActionCollection Actions { get; }
        ITaskSettings Settings { get; }
    }

    public interface IRegistrationInfo
    {
        string Author { get; set; }
        string Description { get; set; }
    }

    public interface IPrincipal
    {
        _TASK_RUNLEVEL RunLevel { get; set; }
    }

    public interface ITriggerCollection : IEnumerable
    {
        ITrigger Create(_TASK_TRIGGER_TYPE2 Type);
    }

    public interface ITrigger
    {
        IRepetitionPattern Repetition { get; }
        bool Enabled { get; set; }
        string StartBoundary { get; set; }
        string EndBoundary { get; set; }
    }

    public interface IRepetitionPattern
    {
        string Interval { get; set; }
    }

    public interface IActionCollection : IEnumerable
    {
        IAction Create(_TASK_ACTION_TYPE Type);
    }

    public interface IAction { }

    public interface IExecAction : IAction
    {
        string Path { get; set; }
        string Arguments { get; set; }
    }

    public interface ITaskSettings
    {
        string ExecutionTimeLimit { get; set; }
        bool DisallowStartIfOnBatteries { get; set; }
        bool RunOnlyIfIdle { get; set; }
    }

    public class TaskSchedulerClass
    {
        private static readonly TaskFolder RootFolder = new TaskFolder();

        /// <summary>
        /// Ignores every argument and can't fail, where the real Connect reaches the Task Scheduler
        /// service of the named or local machine.
        /// </summary>
        public void Connect(object serverName, object user, object domain, object password) { }

        /// <summary>
        /// Path is ignored and every path gives the same root folder, where the real GetFolder
        /// throws for a folder that does not exist.
        /// </summary>
        public ITaskFolder GetFolder(string Path) => RootFolder;

        public ITaskDefinition NewTask(uint flags) => new TaskDefinition();
    }

    internal class TaskFolder : ITaskFolder
    {
        private readonly List<RegisteredTask> _tasks = new List<RegisteredTask>();

        public IRegisteredTaskCollection GetTasks(int flags)
        {
            lock (_tasks)
            {
                return new RegisteredTaskCollection(_tasks.ToArray());
            }
        }

        public void DeleteTask(string Name, int flags)
        {
            lock (_tasks)
            {
                if (_tasks.RemoveAll(task => task.Name == Name) == 0)
                {
                    throw new System.IO.FileNotFoundException("The task does not exist: " + Name);
                }
            }
        }

        public IRegisteredTask RegisterTaskDefinition(string Path, ITaskDefinition pDefinition, int flags, object UserId, object password, _TASK_LOGON_TYPE LogonType, object sddl)
        {
            lock (_tasks)
            {
                // TASK_CREATE, the only creation flag here, refuses a name that is already registered.
                if (_tasks.Exists(task => task.Name == Path))
                {
                    throw new InvalidOperationException("The task already exists: " + Path);
                }
                RegisteredTask registered = new RegisteredTask { Name = Path, Definition = pDefinition };
                _tasks.Add(registered);
                return registered;
            }
        }
    }

    internal class RegisteredTaskCollection : List<IRegisteredTask>, IRegisteredTaskCollection
    {
        public RegisteredTaskCollection(IEnumerable<IRegisteredTask> tasks) : base(tasks) { }
    }

    internal class RegisteredTask : IRegisteredTask
    {
        public string Name { get; set; }
        public ITaskDefinition Definition { get; set; }
    }

    internal class TaskDefinition : ITaskDefinition, IRegistrationInfo, IPrincipal, ITaskSettings
    {
        public IRegistrationInfo RegistrationInfo => this;
        public IPrincipal Principal => this;
        public ITriggerCollection Triggers { get; } = new TriggerCollection();
        public IActionCollection Actions { get; } = new ActionCollection();
        public ITaskSettings Settings => this;
        public string Author { get; set; }
        public string Description { get; set; }
        public _TASK_RUNLEVEL RunLevel { get; set; }
        /// <summary>
        /// ExecutionTimeLimit starts null and DisallowStartIfOnBatteries starts false here; a new
        /// real definition has a limit of 72 hours and disallows starting on batteries.
        /// </summary>
        public string ExecutionTimeLimit { get; set; }
        public bool DisallowStartIfOnBatteries { get; set; }
        public bool RunOnlyIfIdle { get; set; }
    }

    internal class TriggerCollection : List<ITrigger>, ITriggerCollection
    {
        /// <summary>
        /// Type is ignored and every trigger is of one class, where the real Create returns an
        /// object of the requested trigger type.
        /// </summary>
        public ITrigger Create(_TASK_TRIGGER_TYPE2 Type)
        {
            Trigger trigger = new Trigger();
            Add(trigger);
            return trigger;
        }
    }

    internal class Trigger : ITrigger, IRepetitionPattern
    {
        public IRepetitionPattern Repetition => this;
        public string Interval { get; set; }
        /// <summary>
        /// Enabled starts false here, while a trigger the real service creates starts enabled.
        /// </summary>
        public bool Enabled { get; set; }
        public string StartBoundary { get; set; }
        public string EndBoundary { get; set; }
    }

    internal class ActionCollection : List<IAction>, IActionCollection
    {
        public IAction Create(_TASK_ACTION_TYPE Type)
        {
            ExecAction action = new ExecAction();
            Add(action);
            return action;
        }
    }

    internal class ExecAction : IExecAction
    {
        public string Path { get; set; }
        public string Arguments { get; set; }
    }
}
