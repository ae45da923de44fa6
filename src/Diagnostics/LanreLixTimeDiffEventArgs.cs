/*
 * Carries minimum, maximum and average durations measured in Stopwatch ticks and exposes them as
 * TimeSpans and as a "min/avg/max" millisecond string.
 */
using System;
using System.Diagnostics;

namespace FenraNo.Diagnostics
{
    public class LanreLixTimeDiffEventArgs : EventArgs
    {
        public LanreLixTimeDiffEventArgs(Int64 maxTicks, Int64 minTicks, decimal avgTicks)
        {
            this.MaxTicks = maxTicks;
            this.MinTicks = minTicks;
            this.AvgTicks = avgTicks;
        }

        public Int64 MaxTicks { get; private set; }
        public Int64 MinTicks { get; private set; }
        public decimal AvgTicks { get; private set; }
        public TimeSpan MaxTime
        {
            get { return ToTimeSpan((decimal)MaxTicks); }
        }
        public TimeSpan MinTime
        {
            get { return ToTimeSpan((decimal)MinTicks); }
        }
        public TimeSpan AvgTime
        {
            get { return ToTimeSpan(AvgTicks); }
        }

        /// <summary>
        /// Converts Stopwatch ticks to TimeSpan ticks; e.g. at a Stopwatch.Frequency of 3,000,000,
        /// 3,000 ticks are 0.001 s, which is 10,000 TimeSpan ticks or 1 ms. Decimal keeps a
        /// fractional average, and the cast truncates the remainder.
        /// </summary>
        private static TimeSpan ToTimeSpan(decimal ticks)
        {
            decimal ticksCount = ticks / Stopwatch.Frequency * TimeSpan.TicksPerSecond;
            return new TimeSpan((long)ticksCount);
        }

        public override bool Equals(object obj)
        {
            LanreLixTimeDiffEventArgs castObj = obj as LanreLixTimeDiffEventArgs;

            if (castObj is null)
            {
                return false;
            }
            if (MaxTicks != castObj.MaxTicks)
            {
                return false;
            }
            if (MinTicks != castObj.MinTicks)
            {
                return false;
            }
            if (AvgTicks != castObj.AvgTicks)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Hashing only AvgTicks stays consistent with Equals, since equal instances always share
        /// AvgTicks.
        /// </summary>
        public override int GetHashCode()
        {
            return AvgTicks.GetHashCode();
        }

        public override string ToString()
        {
            // e.g. "1/2.5/4" for a 1 ms minimum, a 2.5 ms average and a 4 ms maximum.
            return $"{MinTime.TotalMilliseconds}/{AvgTime.TotalMilliseconds}/{MaxTime.TotalMilliseconds}";
        }
    }
}
