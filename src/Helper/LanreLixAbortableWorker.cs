using System.ComponentModel;
using System.Threading;

namespace FenraNo.Helper
{
    /// <summary>
    /// Defines a <see cref="BackgroundWorker"/> that can be aborted.
    /// </summary>
    public class LanreLixAbortableWorker : BackgroundWorker
    {
        /// <summary>
        /// Event to signal completion
        /// </summary>
        public AutoResetEvent ResetEvent = new AutoResetEvent(false);
        private Thread workerThread;
        private bool isAborted = false;


        /// <summary>
        /// Executes the background operation.
        /// </summary>
        protected override void OnDoWork(DoWorkEventArgs e)
        {
            workerThread = Thread.CurrentThread;

            try
            {
                // With cancellation support, the DoWork handler is called again and again until it
                // sets Cancel or Abort is called, so each call should do one unit of work. Abort
                // does not interrupt a call that is already running.
                if (WorkerSupportsCancellation)
                {
                    while (!e.Cancel && !isAborted)
                    {
                        base.OnDoWork(e);
                    }
                }
                else
                {
                    base.OnDoWork(e);
                }

                // Signalled only on normal completion, not after a thread abort or any other
                // exception.
                ResetEvent.Set();
            }
            catch (ThreadAbortException)
            {
                e.Cancel = true; //We must set Cancel property to true!
                Thread.ResetAbort(); //Prevents ThreadAbortException propagation
            }
        }

        /// <summary>
        /// Raises the <see cref="BackgroundWorker.RunWorkerCompleted"/> event.
        /// </summary>
        protected override void OnRunWorkerCompleted(RunWorkerCompletedEventArgs e)
        {
            // After Abort, no completion event is raised.
            if (isAborted)
            {
                isAborted = false;
                return;
            }

            base.OnRunWorkerCompleted(e);
        }

        /// <summary>
        /// Aborts this operation.
        /// </summary>
        public void Abort()
        {
            isAborted = true;
        }
    }
}
