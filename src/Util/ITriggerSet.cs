/*
 * A contract for applying settings to a Task Scheduler trigger passed in.
 */
using System.Threading.Tasks;

namespace Hidpanel.Util
{
    public interface ITriggerSet
    {
        void Set(TaskScheduler.ITrigger trigger);
    }
}
