/*
 * Times a code region and writes elapsed times to the debug log: create an instance at the start,
 * typically in a using block, and Dispose writes an "End of" line. Options select wall-clock time
 * from DateTime.UtcNow, a Stopwatch, or both; the PerformanceCounter option is rejected in the
 * constructor. Lines go through LanreLixDebugHelper.DebugWithSource with the source object, so
 * that source's trace threshold decides whether they appear.
 */
using System;
using System.Diagnostics;

namespace FenraNo.Diagnostics
{
    /// <summary>
    /// Flags may be combined, e.g. Stopwatch | Time reports both measurements.
    /// </summary>
    [Flags]
    public enum EPerformanceOptions : int
    {
        PerformanceCounter = 0x01
        ,Stopwatch = 0x02
        ,Time = 0x04
    }

    public class LanreLixPerformanceCounter : IDisposable
    {
        private PerformanceCounter _counter;
        private DateTime _startTime;
        private Stopwatch _stopWatch;
        private string _sourceName, _methodName;
        private object _sourceObject;
        private EPerformanceOptions _options;

        public LanreLixPerformanceCounter(
            object sourceObject
            , string methodName
            , EPerformanceOptions options = EPerformanceOptions.Time)
        {
            _sourceName = LanreLixDebugHelper.IndentifyObject(sourceObject).ToString();
            _sourceObject = sourceObject;
            _methodName = methodName;
            _options = options;

            if ((options & EPerformanceOptions.PerformanceCounter) != 0)
            {
                throw new ArgumentException("PerformanceCounter is not Supportet yet.");
            }
            if ((options & EPerformanceOptions.Stopwatch) != 0)
            {
                _stopWatch = new Stopwatch();
            }

            WriteStartText();

            _startTime = DateTime.UtcNow;
            if (_stopWatch != null)
                _stopWatch.Start();
        }

        public void Dispose()
        {
            // The end text is written before the stopwatch is stopped and cleared, since it reads
            // the running stopwatch.
            WriteEndText();

            if (_counter != null)
            {
                _counter.Dispose();
                _counter = null;
            }
            if (_stopWatch != null)
            {
                _stopWatch.Stop();
                _stopWatch = null;
            }
        }

        private void WriteStartText()
        {
        }
        private void WriteEndText()
        {
            WriteCurrentTimeTextInternal("End of");
        }

        /// <summary>
        /// Writes an intermediate reading, e.g. text "Loaded" for method "Init" logs "Loaded in
        /// Init, Time = ..."; with the Stopwatch option it must be called before Dispose, which
        /// clears the stopwatch.
        /// </summary>
        public void WriteCurrentTimeText(string text)
        {
            WriteCurrentTimeTextInternal(text + " in");
        }

        /// <summary>
        /// Builds the elapsed-time text for each selected option and writes it to the debug output;
        /// Time is measured with UtcNow and Stopwatch with the stopwatch.
        /// </summary>
        private void WriteCurrentTimeTextInternal(string markText)
        {
            string ownText = string.Empty;

            if ((_options & EPerformanceOptions.PerformanceCounter) != 0)
                ownText += ", TimeCount = " + _counter.NextValue();
            if ((_options & EPerformanceOptions.Stopwatch) != 0)
                ownText += ", StopwatchTime = " + _stopWatch.Elapsed;
            if ((_options & EPerformanceOptions.Time) != 0)
                ownText += ", Time = " + (DateTime.UtcNow - _startTime);
            LanreLixDebugHelper.DebugWithSource(new LanreLixCallSiteInfo(), _sourceObject, "{0} {1}{2}", markText, _methodName, ownText);
        }
    }
}
