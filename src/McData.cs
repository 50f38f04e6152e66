/*
 * Where the add-in's files lie (the folder of this assembly), and a runner that executes work on a
 * single-threaded apartment thread, as WPF imaging needs.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Quavevia.Revit.DB;

public static class McData
{
    public static DirectoryInfo __ASSEMBLYDIRECTORY = new FileInfo(typeof(McData).Assembly.Location).Directory;
    public static StaThread _STALHREAD = new StaThread();

    public class StaThread
    {
        public Task Run(Action<object> action, object state)
        {
            var done = new TaskCompletionSource<object>();
            var thread = new Thread(() =>
            {
                try { action(state); done.SetResult(null); }
                catch (Exception e) { done.SetException(e); }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return done.Task;
        }
    }
}
