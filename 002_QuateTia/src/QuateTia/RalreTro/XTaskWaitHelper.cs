using System.Windows.Forms;
using System.Threading.Tasks;

namespace QuateTia.RalreTro
{
    /// <summary>
    /// Waits for tasks while pumping the message loop, so a task that touches controls through the
    /// UI thread can still finish.
    /// </summary>
    public static class XTaskWaitHelper
    {
        /// <summary>
        /// WaitAll for tasks which are working on winform controls
        /// </summary>
        /// <param name="task">Current Task</param>
        /// <param name="waitTime">wait interval, default 300 ms</param>
        public static void WaitWinformMode(this Task task, int waitTime = 300)
        {
            while (!task.Wait(waitTime)) Application.DoEvents();
        }

        /// <summary>
        /// WaitAll for tasks which are working on winform controls
        /// </summary>
        /// <param name="task">Current Task</param>
        /// <param name="waitTime">wait interval, default 150 ms</param>
        public static T WaitWinformMode<T>(this Task<T> task, int waitTime = 150)
        {
            while (!task.Wait(waitTime)) Application.DoEvents();
            // Result rethrows a faulted task's exception wrapped in AggregateException.
            return task.Result;
        }
    }
}
