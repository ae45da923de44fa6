/*
 * Accumulates elapsed-tick samples (sum, count, maximum, minimum) for one timing point and turns
 * them into maximum, minimum and average per measurement slice. CalcSnapShot builds the result
 * under the group's lock, records whether it changed and clears the accumulators. OnSnapShot then
 * raises NewSnapShot and the property change.
 */
using System;
using System.Diagnostics;


namespace FenraNo.Diagnostics
{
    public class LanreLixTimeDiffCollection : LanreLixSampleCollection
    {
        public LanreLixTimeDiffEventArgs Result { get; private set; }
        public void AddStopwatch(Stopwatch stopwatch)
        {
            AddElapsedTicksSample(stopwatch.ElapsedTicks);
        }
        public void AddElapsedTicksSample(long ticks)
        {
            lock (LockObject)
            {
                _sumTicks += ticks;
                _sampleCount++;
                if (ticks > _maxTicks) _maxTicks = ticks;
                // The minimum starts at long.MaxValue, so the first sample always replaces it.
                if (ticks < _minTicks) _minTicks = ticks;
            }
        }
        internal override void CalcSnapShot(double timeFactor)
        {
            lock (LockObject)
            {
                LanreLixTimeDiffEventArgs newResult = new LanreLixTimeDiffEventArgs(
                    _maxTicks, 
                    _minTicks == long.MaxValue ? 0 : _minTicks, 
                    _sampleCount > 0 ? (decimal)_sumTicks / _sampleCount : 0);
                _isChanged = !newResult.Equals(Result);
                if (_isChanged) Result = newResult;
                // Clears the accumulators so that each snapshot covers only the samples since the
                // previous one.
                Reset();
            }
        }
        public event EventHandler<LanreLixTimeDiffEventArgs> NewSnapShot;
        internal override void OnSnapShot(bool fireNewSnapshot)
        {
            if (fireNewSnapshot && NewSnapShot != null) NewSnapShot(this, Result);
            if (_isChanged)
            {
                OnAllPropertyChanged();
            }
        }
        internal override void Reset()
        {
            _sampleCount = 0;
            _sumTicks = 0;
            _maxTicks = 0;
            _minTicks = long.MaxValue;
        }
        public override string ToString()
        {
            return Name + "=" + (Result != null ? Result.ToString() : "-");
        }
        long _minTicks = long.MaxValue;
        long _sumTicks;
        int _sampleCount;
        long _maxTicks;
        bool _isChanged;
    }
}
