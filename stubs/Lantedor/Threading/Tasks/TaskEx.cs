// Stand-in for the framework's task helpers (the framework assembly is not here).
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace Lantedor.Threading.Tasks
{
    public static class TaskEx
    {
        public static Task CompletedTask { get; } = Task.FromResult(true);

        /// <summary>
        /// Awaited, goes on on the dispatcher's thread (at once when already on it).
        /// </summary>
        public static DispatcherSwitch SwitchToThread(System.Windows.Threading.Dispatcher dispatcher)
        {
            return new DispatcherSwitch(dispatcher);
        }

        /// <summary>
        /// Waits for the task and returns its result; a failure is thrown as the task's own exception, not wrapped.
        /// </summary>
        public static T GetResultOrRethrow<T>(Task<T> task)
        {
            try
            {
                return task.GetAwaiter().GetResult();
            }
            catch (System.AggregateException ex) when (ex.InnerExceptions.Count == 1)
            {
                ExceptionDispatchInfo.Capture(ex.InnerExceptions[0]).Throw();
                throw;
            }
        }

        /// <summary>
        /// Lets the task run on its own; a failure is written to the log instead of being lost.
        /// </summary>
        /// <summary>
        /// Waits for a task; a failure of the task is left unobserved.
        /// </summary>
        public static void WaitSilent(this Task task)
        {
            try
            {
                task?.Wait();
            }
            catch (System.AggregateException)
            {
            }
        }

        public static void FireAndForget(this Task task)
        {
            task.ContinueWith(t => Lantedor.Diagnostics.Logging.GlobalLogManager.GetClassLogger(typeof(TaskEx)).TraceWarning(t.Exception, "A background task failed"),
                TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Awaits without coming back to the caller's synchronization context.
        /// </summary>
        public static System.Runtime.CompilerServices.ConfiguredTaskAwaitable NoCapture(this Task task)
        {
            return task.ConfigureAwait(false);
        }

        public static System.Runtime.CompilerServices.ConfiguredTaskAwaitable<T> NoCapture<T>(this Task<T> task)
        {
            return task.ConfigureAwait(false);
        }
    }
}
