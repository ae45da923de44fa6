using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace FenraNo.Base
{
	/// <summary>
	/// Class for command queue use. This class is not thread safe.
    /// Collected commands will always executed one after another by the first enqueuing call.
	/// </summary>
	/// <typeparam name="T">Type of the commands</typeparam>
	public class LanreLixCommandQueue<T>
	{
		/// <summary>
        /// Queue of the pending commands.
		/// </summary>
        private Queue<T> _queue = new Queue<T>();

		/// <summary>
		/// Indicates whether the queue is being processed.
		/// </summary>
        private bool _isInProcess;

		/// <summary>
		/// Fired for every command to process
		/// </summary>
		public event EventHandler<LanreLixHandledEventArgs<T>> ProcessCommand;

        /// <summary>
        /// Will be executed after a command is enqueued
        /// If not the first executing command exits
        /// If queue empty exit
        /// </summary>
		private void OnEnqueue()
		{
            // A handler that enqueues again lands here and returns at once. The outer loop then
            // runs that command after the current handler, so commands run in queue order and
            // never nested.
            if (_isInProcess)
                return;

			_isInProcess = true;

			try
			{
                while (_queue.Count > 0)
                {
                    OnProcessCommandInternal(_queue.Dequeue());
				}
			}
			finally
			{
				// The flag is reset even when a handler throws, so the queue stays usable.
				// Commands still queued run on the next Enqueue.
				_isInProcess = false;
			}

		}

        /// <summary>
        /// Called internal in the executing context
        /// </summary>
        /// <param name="command">Command to execute</param>
        private void OnProcessCommandInternal(T command)
		{
			OnProcessCommand(new LanreLixHandledEventArgs<T>(command));
		}

        /// <summary>
		/// Command wird in die Queue geschoben. Diese Queue wird nach dem Enqueue sofort abgearbeitet. Ist aber bereits ein anderes Element in der Abarbeitung, so kehrt die Methode sofort wieder zurück.
		/// </summary>
		/// <param name="command">Command</param>
        public void Enqueue(T command)
		{
			_queue.Enqueue(command);
			OnEnqueue();
		}

        /// <summary>
        /// Fires event
        /// </summary>
        /// <param name="args">Event args</param>
        protected virtual void OnProcessCommand(LanreLixHandledEventArgs<T> args)
        {
            // With no subscriber, dequeued commands are dropped.
            if (ProcessCommand != null)
                ProcessCommand(this, args);
        }
	}
}
