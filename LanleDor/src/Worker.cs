using System;
using System.Threading;
using LanleDor.Diagnostics;

namespace LanleDor
{
    /// <summary>
    /// Runs <see cref="OnRun"/> again and again on its own thread between <see cref="Start"/> and
    /// <see cref="Stop"/>. Items handed to <see cref="Resume"/> wait in <see cref="DataStore"/>;
    /// OnRun takes them and calls <see cref="Pause"/>, which waits for the next item, for Stop or
    /// for at most one second, so work that does not wait on new data (marking old XML files)
    /// still runs when the data stops. An exception out of OnRun is reported and the next pass
    /// runs.
    /// </summary>
    public abstract class Worker<T>
    {
        private const int PauseTimeout = 1000;

        private readonly AutoResetEvent wakeUp = new AutoResetEvent(false);
        private Thread thread;
        private volatile bool isRunning;

        protected Worker()
        {
            this.DataStore = new DataStore<T>();
        }

        protected DataStore<T> DataStore { get; private set; }

        public void Start()
        {
            this.isRunning = true;
            this.thread = new Thread(this.Run) { IsBackground = true, Name = this.GetType().Name };
            this.thread.Start();
        }

        /// <summary>
        /// Ends the worker after the pass it is in; items still queued are not run.
        /// </summary>
        public void Stop()
        {
            this.isRunning = false;
            this.wakeUp.Set();

            if (this.thread != null)
            {
                this.thread.Join();
            }
        }

        /// <summary>
        /// Queues an item and wakes the worker if it is paused.
        /// </summary>
        public void Resume(T item)
        {
            this.DataStore.Add(item);
            this.wakeUp.Set();
        }

        protected abstract void OnRun();

        protected void Pause()
        {
            this.wakeUp.WaitOne(PauseTimeout);
        }

        private void Run()
        {
            while (this.isRunning)
            {
                try
                {
                    this.OnRun();
                }
                catch (Exception ex)
                {
                    ErrorReporting.Report(ex);
                }
            }
        }
    }
}
