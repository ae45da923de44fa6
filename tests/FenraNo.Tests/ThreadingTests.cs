/*
 * Checks the per-thread Mmcss instance. FromThread gives null for null, for an unstarted thread
 * when passed false, and for a finished thread. For the current thread it gives the same instance
 * on every call, which also matches CurrentMmcss. Setting Priority or Task from another thread
 * throws InvalidOperationException.
 */
using System;
using System.Threading;
using FenraNo.ThreadingUI;
using Xunit;

namespace FenraNo.Tests
{
    public class ThreadingTests
    {
        [Fact]
        public void MmcssHasOneInstancePerLiveThread()
        {
            Assert.Null(LanreLixMmcss.FromThread(null));
            var mmcss = LanreLixMmcss.FromThread(Thread.CurrentThread);
            Assert.Same(mmcss, LanreLixMmcss.FromThread(Thread.CurrentThread));
            Assert.Same(mmcss, LanreLixMmcss.CurrentMmcss);

            var other = new Thread(() => { });
            Assert.Null(LanreLixMmcss.FromThread(other, false));
            other.Start();
            other.Join();
            Assert.Null(LanreLixMmcss.FromThread(other));
        }

        [Fact]
        public void MmcssSettingsChangeOnlyFromItsOwnThread()
        {
            LanreLixMmcss mmcss = null;
            // The instance is captured on the worker thread, so the setters below run after the
            // worker has ended and on a thread other than the instance's own.
            var other = new Thread(() => mmcss = LanreLixMmcss.CurrentMmcss);
            other.Start();
            other.Join();
            Assert.Throws<InvalidOperationException>(() => mmcss.Priority = SiEMmcssPriority.High);
            Assert.Throws<InvalidOperationException>(() => mmcss.Task = LanreLixMmcss.AudioTask);
        }
    }
}
