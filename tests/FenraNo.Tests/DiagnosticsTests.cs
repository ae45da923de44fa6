/*
 * Tests the logger wrapper over NLog and the event-counter groups. Each logger test replaces
 * NLog's global configuration with an in-memory target through LogTo, then reads target.Logs. The
 * counter tests use their own group names and remove their groups when done, because groups are
 * looked up by name in static state.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using FenraNo.Diagnostics;
using NLog;
using NLog.Config;
using NLog.Targets;
using Xunit;

namespace FenraNo.Tests
{
    /// <summary>
    /// NLog's configuration is process-wide, so these tests run alone.
    /// </summary>
    [CollectionDefinition("NLog", DisableParallelization = true)]
    public class NLogCollection
    {
    }

    [Collection("NLog")]
    public class DiagnosticsTests
    {
        /// <summary>
        /// Only Info through Fatal reach the target, so Debug entries are filtered out.
        /// </summary>
        private static MemoryTarget LogTo(string layout)
        {
            var target = new MemoryTarget { Layout = layout };
            var config = new LoggingConfiguration();
            config.AddRule(NLog.LogLevel.Info, NLog.LogLevel.Fatal, target);
            LogManager.Configuration = config;
            return target;
        }

        #region logger
        [Fact]
        public void LoggerNamesTheLoggerAfterTheCallersFileAndKeepsTheCallSite()
        {
            var target = LogTo("${logger}|${callsite:className=false}|${callsite-linenumber}|${message}");
            // The logger name is "ManagedLogs." plus the file name up to its first dot. With no
            // file path, the name falls back to LanreLixLogger. The member name and line number
            // passed in show up as the call site.
            LanreLixLogger.Log(SiELogLevel.Info, "hello", "M", @"C:\src\Views\MainView.xaml.cs", 12);
            LanreLixLogger.Log(SiELogLevel.Warning, "no file", "M", null, 3);
            LanreLixLogger.Log(SiELogLevel.Debug, "below the rule's level", "M", @"C:\src\A.cs", 1);

            Assert.Equal(new[] { "ManagedLogs.MainView|M|12|hello", "LanreLixLogger|M|3|no file" }, target.Logs);
        }

        [Fact]
        public void LoggerSplitsAMessageOverSixtyThousandCharacters()
        {
            var target = LogTo("${message}");
            // The 130000-character message becomes three entries. The first ends with a pointer to
            // the next entry, and the last starts with the 29-character continuation prefix, so it
            // carries 10029 of the message's characters.
            LanreLixLogger.Info(new string('a', 130000));

            Assert.Equal(3, target.Logs.Count);
            Assert.EndsWith("See next entry for remainder.", target.Logs[0]);
            Assert.StartsWith("Continuation of last entry: \n", target.Logs[2]);
            Assert.Equal(10058, target.Logs[2].Length);
        }

        [Fact]
        public void DevMethodsLogOnlyAfterSetGlobalInformation()
        {
            var target = LogTo("${message}");
            // The dev methods write nothing until SetGlobalInformation is called with true.
            // Resetting it to false afterwards keeps later tests silent.
            LanreLixLogger.SetGlobalInformation(false, null);
            LanreLixLogger.DevInfo("silent");
            LanreLixLogger.DevLog(SiELogLevel.Error, "silent too");
            Assert.Empty(target.Logs);

            LanreLixLogger.SetGlobalInformation(true, "Product");
            LanreLixLogger.DevInfo("written");
            LanreLixLogger.SetGlobalInformation(false, null);
            Assert.Equal(new[] { "written" }, target.Logs);
        }
        #endregion

        #region counters
        [Fact]
        public void CounterGroupPublishesRatesAndTimesPerInterval()
        {
            string groupName = "DiagnosticsTests.Rates";
            var events = LanreLixEventCounterGroup.GetCounter<LanreLixEventCounter>(groupName, "events");
            var times = LanreLixEventCounterGroup.GetCounter<LanreLixTimeDiffCollection>(groupName, "times");
            var group = LanreLixEventCounterGroup.GetGroup(groupName);
            // Fifty increments within one 500 ms interval are expected to publish a rate of 100,
            // that is, events per second. The samples 10 and 30 give min 10, max 30 and average
            // 20. The handlers record only the first snapshot, since later intervals keep
            // publishing until the group is removed.
            group.MeasureInterval = TimeSpan.FromMilliseconds(500);
            double rate = -1;
            LanreLixTimeDiffEventArgs result = null;
            var published = new ManualResetEventSlim();
            events.NewSnapShot += (s, e) => { if (!published.IsSet) rate = e.Data; };
            times.NewSnapShot += (s, e) => { if (!published.IsSet) { result = e; published.Set(); } };

            group.Enabled = true;
            for (int i = 0; i < 50; i++) events.Increment();
            times.AddElapsedTicksSample(10);
            times.AddElapsedTicksSample(30);
            bool done = published.Wait(TimeSpan.FromSeconds(10));
            // The group is removed before the assertions, so it stops publishing even when an
            // assertion fails.
            LanreLixEventCounterGroup.RemoveGroup(groupName);

            Assert.True(done);
            Assert.Equal(100, rate);
            Assert.Equal(new long[] { 10, 30 }, new[] { result.MinTicks, result.MaxTicks });
            Assert.Equal(20m, result.AvgTicks);
            // Ticks are scaled by Stopwatch.Frequency into milliseconds: half a second's ticks
            // print as 500 and a full second's as 1000.
            Assert.Equal("0/500/1000", new LanreLixTimeDiffEventArgs(Stopwatch.Frequency, 0, Stopwatch.Frequency / 2m).ToString());
        }

        [Fact]
        public void GetCounterCreatesOrReturnsAndRefusesAnotherType()
        {
            string groupName = "DiagnosticsTests.Lookup";
            // With create set to false, a missing counter gives null and no group is made.
            Assert.Null(LanreLixEventCounterGroup.GetCounter<LanreLixEventCounter>(groupName, "c", false));
            Assert.Null(LanreLixEventCounterGroup.GetGroup(groupName));

            var counter = LanreLixEventCounterGroup.GetCounter<LanreLixEventCounter>(groupName, "c");
            Assert.Same(counter, LanreLixEventCounterGroup.GetCounter<LanreLixEventCounter>(groupName, "c"));
            Assert.Contains(counter, LanreLixEventCounterGroup.AllCounters);
            // A name already held by a counter of another type throws InvalidCastException rather
            // than replacing that counter. A zero MeasureInterval is rejected.
            Assert.Throws<InvalidCastException>(() => LanreLixEventCounterGroup.GetCounter<LanreLixTimeDiffCollection>(groupName, "c"));
            Assert.Throws<ArgumentException>(() => LanreLixEventCounterGroup.GetGroup(groupName).MeasureInterval = TimeSpan.Zero);

            // Removing the group's last counter also removes the group and drops the counter from
            // AllCounters.
            Assert.True(LanreLixEventCounterGroup.RemoveCounter(groupName, "c"));
            Assert.Null(LanreLixEventCounterGroup.GetGroup(groupName));
            Assert.DoesNotContain(counter, LanreLixEventCounterGroup.AllCounters);
        }
        #endregion
    }
}
