/*
 * Tests the command queue's reentrancy and recovery after a throw, relay and weak commands, the
 * popup button and checkbox definitions, and the abortable background worker. The worker facts run
 * DoWork on another thread. They wait on ResetEvent and a ManualResetEvent with 5-second timeouts,
 * so a hang fails the assertion instead of blocking the run.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using FenraNo.Base;
using FenraNo.Commands;
using FenraNo.CustomControls;
using FenraNo.Helper;
using Xunit;

namespace FenraNo.Tests
{
    public class CommandsTests
    {
        [Fact]
        public void QueueRunsCommandsEnqueuedInAHandlerAfterIt()
        {
            var queue = new LanreLixCommandQueue<int>();
            var log = new List<string>();
            // Enqueue processes commands synchronously. A command enqueued inside the handler is
            // held until the current one finishes, so the log entries are sequential, not nested.
            queue.ProcessCommand += (s, e) =>
            {
                log.Add("start" + e.Data);
                if (e.Data == 1)
                    queue.Enqueue(2);
                log.Add("end" + e.Data);
            };
            queue.Enqueue(1);
            Assert.Equal(new[] { "start1", "end1", "start2", "end2" }, log);
        }

        [Fact]
        public void QueueStaysUsableAfterAHandlerThrows()
        {
            var queue = new LanreLixCommandQueue<int>();
            var calls = new List<int>();
            // The exception reaches the caller of Enqueue(1), yet 2, queued before the throw, is
            // still processed before 3. The queue neither drops pending work nor refuses later
            // commands.
            queue.ProcessCommand += (s, e) =>
            {
                calls.Add(e.Data);
                if (e.Data == 1)
                {
                    queue.Enqueue(2);
                    throw new InvalidOperationException();
                }
            };
            Assert.Throws<InvalidOperationException>(() => queue.Enqueue(1));
            queue.Enqueue(3);
            Assert.Equal(new[] { 1, 2, 3 }, calls);
        }

        [Fact]
        public void RelayCommandAsksItsPredicate()
        {
            object executed = null;
            // CanExecute hands its parameter to the predicate. Without a predicate, CanExecute
            // returns true, and a null execute action is rejected.
            var command = new LanreLixRelayCommand(p => executed = p, p => p is int);
            Assert.False(command.CanExecute("a"));
            Assert.True(command.CanExecute(1));
            command.Execute(7);
            Assert.Equal(7, executed);
            Assert.True(new LanreLixRelayCommand(p => { }).CanExecute(null));
            Assert.Throws<ArgumentNullException>(() => new LanreLixRelayCommand(null));
        }

        [Fact]
        public void WeakCommandForwardsWhileItsCommandLives()
        {
            object executed = null;
            var inner = new LanreLixRelayCommand(p => executed = p);
            var weak = new LanreLixWeakCommand(inner);
            weak.Execute("x");
            Assert.Equal("x", executed);
            // CompareCommand is true for the wrapped instance. GC.KeepAlive keeps inner reachable
            // until after these calls, so the weak reference cannot be cleared during the test.
            Assert.True(weak.CompareCommand(inner));
            GC.KeepAlive(inner);
        }

        [Fact]
        public void WeakCommandLetsItsCommandGo()
        {
            // Collecting, waiting for finalizers and collecting again gives the relay command
            // every chance to be reclaimed. Once it is gone, IsAlive and CanExecute are false and
            // CompareCommand matches null.
            var weak = CreateWeakCommandOfACollectedCommand();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            Assert.False(weak.IsAlive());
            Assert.False(weak.CanExecute(null));
            Assert.True(weak.CompareCommand(null));
        }

        /// <summary>
        /// NoInlining keeps the relay command's only strong reference inside this frame, so nothing
        /// in the caller's frame roots it during GC.Collect.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static LanreLixWeakCommand CreateWeakCommandOfACollectedCommand()
        {
            return new LanreLixWeakCommand(new LanreLixRelayCommand(p => { }));
        }

        [Fact]
        public void PopupDefinitionsHandThemselvesToTheirAction()
        {
            object got = null;
            var button = new LanreLixButtonDefinition { ClickAction = o => got = o };
            // The click command passes the definition itself to ClickAction and ignores the
            // "param" argument.
            button.ClickCommand.Execute("param");
            Assert.Same(button, got);

            // CanClickActionBeExecuted also receives the definition, so CanExecute follows
            // IsChecked.
            var checkBox = new LanreLixCheckBoxDefinition { CanClickActionBeExecuted = d => ((LanreLixCheckBoxDefinition)d).IsChecked };
            Assert.False(checkBox.ClickCommand.CanExecute(null));
            checkBox.IsChecked = true;
            Assert.True(checkBox.ClickCommand.CanExecute(null));
        }

        [Fact]
        public void AbortableWorkerRepeatsDoWorkUntilCancelled()
        {
            var worker = new LanreLixAbortableWorker { WorkerSupportsCancellation = true };
            int calls = 0;
            var completed = new System.Threading.ManualResetEvent(false);
            // DoWork is called again and again until a handler sets e.Cancel. The third call
            // cancels, so completion arrives after exactly 3 calls.
            worker.DoWork += (s, e) => { if (++calls == 3) e.Cancel = true; };
            worker.RunWorkerCompleted += (s, e) => completed.Set();
            worker.RunWorkerAsync();
            Assert.True(worker.ResetEvent.WaitOne(5000));
            Assert.True(completed.WaitOne(5000));
            Assert.Equal(3, calls);
        }

        [Fact]
        public void AbortedWorkerRaisesNoCompletion()
        {
            var worker = new LanreLixAbortableWorker { WorkerSupportsCancellation = true };
            bool completed = false;
            // Calling Abort from inside DoWork ends the run without raising RunWorkerCompleted.
            // The 200 ms sleep gives a late completion time to show up.
            worker.DoWork += (s, e) => worker.Abort();
            worker.RunWorkerCompleted += (s, e) => completed = true;
            worker.RunWorkerAsync();
            Assert.True(worker.ResetEvent.WaitOne(5000));
            System.Threading.Thread.Sleep(200);
            Assert.False(completed);
        }

        [Fact]
        public void AbortedWorkerCompletesItsNextRun()
        {
            var worker = new LanreLixAbortableWorker { WorkerSupportsCancellation = true };
            int calls = 0;
            var completed = new System.Threading.ManualResetEvent(false);
            // After an aborted run the same worker can be started again. The second run cancels
            // normally and completes, so calls ends at 2.
            worker.DoWork += (s, e) => { if (++calls == 1) worker.Abort(); else e.Cancel = true; };
            worker.RunWorkerCompleted += (s, e) => completed.Set();
            worker.RunWorkerAsync();
            Assert.True(worker.ResetEvent.WaitOne(5000));
            System.Threading.Thread.Sleep(200);
            worker.RunWorkerAsync();
            Assert.True(completed.WaitOne(5000));
            Assert.Equal(2, calls);
        }
    }
}
