using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;


namespace GALLAREN.Utils
{
    /// <summary>
    /// The body of a TaskHandler job: it gets the handler's cancellation token and the arguments
    /// given to Start.
    /// </summary>
    public delegate Task TaskRun(CancellationToken cancelToken, params object[] args);

    /// <summary>
    /// Wraps one restartable background job. At most one instance runs per handler, because every
    /// start first cancels and waits for the previous one.
    /// </summary>
    public class TaskHandler
    {
        public string TaskName;
        public TaskRun Run;

        private CancellationTokenSource? _cts;
        private Task? _task;


        public TaskHandler(string taskName, TaskRun run)
        {
            _cts = null;
            _task = null;

            TaskName = taskName;
            Run = run;
        }


        /// <summary>
        /// Blocks the caller until any earlier run has finished, so calling it from a thread the
        /// task itself needs can deadlock. Start and Stop hold the handler's lock, so starts and
        /// stops from several threads run one after another.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Start(params object[] args)
        {
            Stop(); // Stop previously running instances.

            Debug.WriteLine($"Begin {TaskName} task ...");

            // Clean-up resources from previous run.
            _cts?.Dispose();

            // Prepare cancellation token for new instance.
            _cts = new();
            CancellationToken cancelToken = _cts.Token;

            // Start new instance.
            _task = Task.Run(() => Run(cancelToken, args), cancelToken);

            Debug.WriteLine($"{TaskName} running ...");
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Stop()
        {
            Debug.WriteLine($"Begin stopping {TaskName} task ...");

            try
            {
                // Run must observe the token itself; cancellation only asks it to stop, and Wait
                // below blocks until it returns.
                _cts?.Cancel();

                // Wait for task to end.
                _task?.Wait();
            }
            catch (Exception ex)
            {
                // Wait wraps a cancelled or faulted task in an AggregateException, which lands
                // here and is only logged.
                Debug.WriteLine($"Task cancellation failed: {ex}.");
            }
            finally
            {
                // The source is disposed here, and Start disposes it again before replacing it;
                // repeated Dispose on a CancellationTokenSource has no effect.
                _cts?.Dispose();
            }

            Debug.WriteLine($"{TaskName} task stopped.");
        }


        /// <summary>
        /// Fire-and-forget variants: the caller is not blocked by the wait for the previous run,
        /// and exceptions are not observed.
        /// </summary>
        public void AsyncStart(params object[] args) => Task.Run(() => Start(args));
        public void AsyncStop(params object[] args) => Task.Run(() => Stop());
    }
}
