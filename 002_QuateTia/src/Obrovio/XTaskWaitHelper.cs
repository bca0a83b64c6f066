/*
 * Blocks the calling thread until a task finishes, calling Application.DoEvents after each
 * timed-out wait so window messages keep being processed. The generic overload then returns
 * task.Result.
 */
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Obrovio
{
    public static class XTaskWaitHelper
    {
        public static void WaitWinformMode(this Task task, int waitTime = 300)
        {
            while (!task.Wait(waitTime))
            {
                Application.DoEvents();
            }
        }

        public static T WaitWinformMode<T>(this Task<T> task, int waitTime = 150)
        {
            while (!task.Wait(waitTime))
            {
                Application.DoEvents();
            }
            return task.Result;
        }

    }
}
