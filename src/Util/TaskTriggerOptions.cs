/*
 * Holds the settings for one scheduled task as plain properties, each reading and writing its own
 * backing field with no checks, so whatever is set, null included, comes back unchanged. Left
 * unset, every string is null and TaskTriggerType is 0. TaskTriggerType has the type that
 * ITriggerCollection.Create takes, and Interval, StartBoundary and EndBoundary match the string
 * properties of IRepetitionPattern and ITrigger.
 */
using System;
using TaskScheduler;

namespace Hidpanel.Util
{
    /// <summary>
    /// 触发器基本配置项. Interval and the boundaries are ISO 8601 strings.
    /// </summary>
    public class TaskTriggerOptions
    {
        private String _taskName;
        public string TaskName { get => _taskName; set => _taskName = value; }

        private String _creator;
        public string Creator { get => _creator; set => _creator = value; }

        private String _description;
        public string Description { get => _description; set => _description = value; }

        private _TASK_TRIGGER_TYPE2 _taskTriggerType;
        public _TASK_TRIGGER_TYPE2 TaskTriggerType { get => _taskTriggerType; set => _taskTriggerType = value; }

        private String _interval;
        public string Interval { get => _interval; set => _interval = value; }

        private String _startBoundary;
        public string StartBoundary { get => _startBoundary; set => _startBoundary = value; }

        private String _endBoundary;
        public string EndBoundary { get => _endBoundary; set => _endBoundary = value; }

        private String _actionPath;
        public string ActionPath { get => _actionPath; set => _actionPath = value; }

        private String _actionArg;
        public string ActionArg { get => _actionArg; set => _actionArg = value; }
    }
}
