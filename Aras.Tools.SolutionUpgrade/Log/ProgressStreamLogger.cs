/*
 * Lets producers log without blocking on the writer: WriteLine only enqueues, while a background
 * task started by Start dequeues lines and writes them in order until cancelled. Complete cancels
 * that task, waits for it, and then writes any remaining lines on the calling thread. Lines
 * enqueued before Start stay queued until the task or Complete writes them.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Aras.Tools.SolutionUpgrade.Log
{
    public sealed class ProgressStreamLogger : IDisposable
    {
        private readonly System.IO.TextWriter writer;
        private readonly ConcurrentQueue<string> queue = new ConcurrentQueue<string>();
        private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        private Task task;

        public ProgressStreamLogger(System.IO.TextWriter writer)
        {
            this.writer = writer;
        }

        public void WriteLine(string input)
        {
            queue.Enqueue(input);
        }

        public void Start()
        {
            // A second Start while a task exists is ignored.
            if(task != null) return;

            CancellationToken cancellationToken = cancellationTokenSource.Token;

            task = Task.Run(() =>
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    string item;
                    if (queue.TryDequeue(out item))
                    {
                        writer.WriteLine(item);
                    }
                }
            }, cancellationToken);
        }

        /// <summary>
        /// After cancelling and waiting for the background task to stop, the remaining lines are
        /// drained on the caller's thread so that queued output is not lost.
        /// </summary>
        public void Complete()
        {
            if(task == null) return;

            cancellationTokenSource.Cancel();
            // WaitAny waits for the task to end without throwing if it ended cancelled or faulted.
            Task.WaitAny(task);
            // Clearing the task makes a repeated Complete a no-op.
            task = null;

            while (true)
            {
                string item;
                if (!queue.TryDequeue(out item)) break;
                writer.WriteLine(item);
            }
        }

        public void Dispose()
        {
            // Stops a background task that Complete never stopped.
            if (!cancellationTokenSource.IsCancellationRequested) cancellationTokenSource.Cancel();
            // Dispose cancels but does not wait for the task or drain the queue; Complete does
            // both.
            cancellationTokenSource?.Dispose();
        }
    }
}
