using System.Threading.Tasks;

namespace JalveTec.Extensions
{
    /// <summary>
    /// Ignore neither waits for the task nor observes its faults. A failure inside the task is not
    /// seen by the caller.
    /// </summary>
    public static class TaskExtensions
    {
        /// <summary>
        /// Use this extension method to quiet the compile warnings CS4014, which is caused
        /// by executing a Task without continuation (e.g. awaiting), which is ok sometimes.
        /// </summary>
        public static void Ignore(this Task task)
        {
            // nothing to do here
        }
    }
}
