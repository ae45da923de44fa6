using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

using FenraNo.Collections;

namespace FenraNo.Diagnostics
{
	/// <summary>
	/// Base for named sample collectors in a counter group. Every instance shares its group's lock,
	/// which Init must set before any sample is added.
	/// </summary>
	public abstract class LanreLixSampleCollection : INotifyPropertyChanged
	{
		/// <summary>
		/// A property name of null in PropertyChangedEventArgs tells bindings that all properties
		/// changed. A single instance is shared because the arguments never differ.
		/// </summary>
		protected static readonly PropertyChangedEventArgs PropertyChangedEventArgsForAll = new PropertyChangedEventArgs(null);

		public object LockObject { get; private set;}
		public string Name { get; private set; }
		internal void Init(LanreLixEventCounterGroup group, string name)
		{
			LockObject = group.LockObject;
			Name = name;
		}
		/// <summary>
		/// Called on the timer thread while the group lock is held. It turns the samples gathered
		/// in the last slice into the published value and starts a new slice.
		/// </summary>
		internal abstract void CalcSnapShot(double timeFactor);
		/// <summary>
		/// Called after the lock is released, so handlers run without holding the group lock.
		/// </summary>
		internal abstract void OnSnapShot(bool fireNewSnapshot);
		internal virtual void Close()
		{
			PropertyChanged = null;
		}
		internal abstract void Reset();
		public string Text
		{
			get { return ToString(); }
		}
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnAllPropertyChanged()
		{
			OnPropertyChanged(PropertyChangedEventArgsForAll);
		}
		protected void OnPropertyChanged(PropertyChangedEventArgs args)
		{
			PropertyChangedEventHandler ev = PropertyChanged;
			if (ev != null)
				ev(this, args);
		}
		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler ev = PropertyChanged;
			if (ev != null)
				ev(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	/// <summary>
	/// A VisualStateManager with additional debugging code.
	/// </summary>
	[ContractVerification(false)]
	public class LanreLixDebugVisualStateManager : VisualStateManager
	{
		protected override bool GoToStateCore(FrameworkElement control, FrameworkElement stateGroupsRoot, string stateName, VisualStateGroup group, VisualState state, bool useTransitions)
		{
			// The base transition runs first, so the trace shows the state after the change and
			// its real result.
			bool doUpdateVisualStateResult = base.GoToStateCore(control, stateGroupsRoot, stateName, group, state, useTransitions);

			if (LanreLixLogger.IsDevelopmentLoggingEnabled)
			{
				// The level is set to Debug on every call, so the checks that follow test that
				// fixed level, not an externally configured one.
				LanreLixDebugHelper.SetTraceLevel(this, SiEDebugReason.Debug);
				if (LanreLixDebugHelper.GetTraceLevel(this) <= SiEDebugReason.Info)
				{
					StringBuilder sb = new StringBuilder();

					sb.AppendFormat("{0}: GotoState('{1}', '{2}') = {3} in Group '{4}'", LanreLixDebugHelper.IndentifyObject(control), stateName, useTransitions, doUpdateVisualStateResult, group.Name);

					if (LanreLixDebugHelper.GetTraceLevel(this) <= SiEDebugReason.Debug)
					{
						foreach (VisualStateGroup visualStateGroup in VisualStateManager.GetVisualStateGroups(stateGroupsRoot))
						{
							sb.AppendLine().Append("  VisualStateGroup ").Append(visualStateGroup.Name).Append(": ");

							string separator = "";
							foreach (VisualState vs in visualStateGroup.States)
							{
								sb.Append(separator);
								separator = ", ";
								// The current state of each group is shown in brackets, for
								// example "Normal, [MouseOver], Pressed".
								if (vs == visualStateGroup.CurrentState)
								{
									sb.Append('[').Append(vs.Name).Append(']');
								}
								else
									sb.Append(vs.Name);
							}
						}
					}

					LanreLixDebugHelper.TraceWithSource(new LanreLixCallSiteInfo(), this, "{0}", sb);
				}
			}
			return doUpdateVisualStateResult;
		}
	}

	/// <summary>
	/// An Event Counter.
	/// </summary>
	public class LanreLixEventCounter : LanreLixSampleCollection
	{
		public void Increment()
		{
			// Counts are gathered under the group lock so that none are lost between a read and
			// the reset in CalcSnapShot.
			lock (LockObject) _count++;
		}
		public static LanreLixEventCounter operator ++(LanreLixEventCounter counter)
		{
			counter.Increment();
			return counter;
		}
		internal override void CalcSnapShot(double timeFactor)
		{
			// Scales the count to a rate per calc interval. For example, 50 events over a 500 ms
			// measure interval with a 1000 ms calc interval gives 50 × 2 = 100.
			_snapShot = _count * timeFactor;
			_count = 0;
		}
		public double SnapShot
		{
			get { return _snapShot; }
		}
		internal override void OnSnapShot(bool fireNewSnapshot)
		{
			if (fireNewSnapshot && NewSnapShot != null) NewSnapShot(this, new LanreLixEventArgs<double>(_snapShot));
			// Property change is raised only when the published value changes, so a steady rate
			// does not refresh bindings on every tick.
			if (_oldSnapShot != _snapShot)
			{
				_oldSnapShot = _snapShot;
				OnAllPropertyChanged();
			}
		}
		public event EventHandler<LanreLixEventArgs<double>> NewSnapShot;
		internal override void Close()
		{
			base.Close();
			NewSnapShot = null;
		}
		internal override void Reset()
		{
			_count = 0;
			_snapShot = 0;
		}
		public override string ToString()
		{
			return Name + "=" + _snapShot;
		}
		int _count;
		double _snapShot;
		double _oldSnapShot;
	}

	/// <summary>
	/// A collection of LanreLixCounters.
	/// </summary>
	/// <remarks>
	/// When <see cref="Enabled"/> is <code>true</code> the counting, measuring and calculating is active.
	/// </remarks>
	public class LanreLixEventCounterGroup : INotifyPropertyChanged, IListSource
	{
		public string Name { get; private set; }
		private LanreLixEventCounterGroup(string name)
		{
			Name = name;
		}
		/// <summary>
		/// Access to all internal members of this LanreLixEventCounterGroup should be locked on this object.
		/// </summary>
		public object LockObject
		{
			get { return _lockObject; }
		}
		readonly object _lockObject = new object();
		readonly ObservableCollection<LanreLixSampleCollection> _counters = new ObservableCollection<LanreLixSampleCollection>();
		ReadOnlyObservableCollection<LanreLixSampleCollection> _roCounters;
		bool IListSource.ContainsListCollection
		{
			get { return true; }
		}
		IList IListSource.GetList()
		{
			return (IList)Counters;
		}

		/// <summary>
		/// Access to the underlying LanreLixEventCounters.
		/// </summary>
		public IList<LanreLixSampleCollection> Counters
		{
			get
			{
				// Created lazily and cached, so every caller gets the same read-only view that
				// tracks the live collection.
				if (_roCounters == null) _roCounters = new ReadOnlyObservableCollection<LanreLixSampleCollection>(_counters);
				return _roCounters;
			}
		}
		/// <summary>
		/// Gets a counter from this counter group.
		/// </summary>
		/// <typeparam name="T">Type of LanreLixSampleCollection to get.</typeparam>
		/// <param name="name">Name of the counter to get.</param>
		/// <param name="create">If the counter with this name does not exist, and this parameter is true a new counter with the given name is created, else null is returned.</param>
		/// <returns>Counter with the given name or, if no or a wrong counter exists and create is true a new counter with the given name.</returns>
		/// <exception cref="InvalidCastException">If a counter with the given name exists but has a wrong type an <see cref="InvalidCastException"/> is thrown.</exception>
		public T GetCounter<T>(string name, bool create = true) where T : LanreLixSampleCollection, new()
		{
			// Names are unique within a group. An existing counter of another type throws instead
			// of being replaced.
			lock (_lockObject)
			{
				for (int i = 0; i < _counters.Count; i++)
				{
					if (_counters[i].Name == name)
					{
						LanreLixSampleCollection counter = _counters[i];
						if (counter is T) return (T)counter;
						throw new InvalidCastException(string.Format("Object is not {0}, but a {1}", typeof(T).FullName, counter.GetType().FullName));
					}
				}
				if (create)
				{
					T newCounter = new T();
					newCounter.Init(this, name);
					_counters.Add(newCounter);
					return newCounter;
				}
			}
			return default(T);
		}
		/// <summary>
		/// Removes a counter with a given name from this counter group
		/// </summary>
		/// <param name="name">Name of the counter to remove</param>
		/// <returns><code>true</code> if a counter with the <code>name</code> were found and removed, <code>false</code> otherwise</returns>
		public bool RemoveCounter(string name)
		{
			lock (_lockObject)
			{
				for (int i = 0; i < _counters.Count; i++)
				{
					if (_counters[i].Name == name)
					{
						// Unlike removal by reference, this does not call Close, so handlers stay
						// attached to the removed counter.
						_counters.RemoveAt(i);
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Removes a counter with a given reference from this counter group.
		/// </summary>
		/// <param name="counter">Counter to remove.</param>
		/// <returns><code>true</code> if the exact <code>counter</code> reference were found in the group and removed, <code>false</code> otherwise</returns>
		public bool RemoveCounter(LanreLixSampleCollection counter)
		{
			lock (_lockObject)
			{
				int i = _counters.IndexOf(counter);
				if (i >= 0)
				{
					_counters[i].Close();
					_counters.RemoveAt(i);
					return true;
				}
				return false;
			}
		}
		TimeSpan _calcInterval = TimeSpan.FromSeconds(1);
		/// <summary>
		/// Gets or sets the calc interval (length of a time slice) 
		/// that is used to calculate the snapshot values of attached counters.
		/// </summary>
		public TimeSpan CalcInterval
		{
			get { return _calcInterval; }
			set
			{
				// A new interval is picked up by MesureTimes on the next timer tick, not
				// immediately.
				CheckDisposed();
				if (_calcInterval != value)
				{
					if (value <= TimeSpan.Zero)
						throw new ArgumentException("Argument must be greater than 0");
					_calcInterval = value;
					OnPropertyChanged("CalcInterval");
				}
			}
		}

		TimeSpan _measureInterval = TimeSpan.FromSeconds(1);
		/// <summary>
		/// Gets or sets the measure interval. This is the interval in which
		/// the attached counters are calculated.
		/// </summary>
		public TimeSpan MeasureInterval
		{
			get { return _measureInterval; }
			set
			{
				CheckDisposed();
				if (_measureInterval != value)
				{
					if (value <= TimeSpan.Zero) throw new ArgumentException("Argument must be greater than 0");
					_measureInterval = value;
					OnPropertyChanged("MeasureInterval");
				}
			}
		}
		private double _timeFactor;
		private Timer _timer;
		/// <summary>
		/// Gets or sets a value indicating if the collection of counters is enabled.
		/// </summary>
		/// <remarks>
		/// Property <code>Enabled=false</code> stops
		/// the collection and calculation of the snapshot values of the attached counters
		/// and resets the values of attached counters to 0.
		/// <p>Property <code>Enabled=true</code> switches
		/// the collection and calculation of the snapshot values of the attached counters
		/// to on. All counter will be reset to 0 before the counting starts.</p>
		/// </remarks>
		public bool Enabled
		{
			get { return _timer != null && _timer.Enabled; }
			set
			{
				CheckDisposed();
				// Enabling or disabling resets all counters under the lock, so a timer tick never
				// computes a snapshot from counts gathered in an earlier session.
				if (Enabled == value) return;
				if (value)
				{
					lock (_lockObject)
					{
						InitTimer();
						for (int i = 0; i < _counters.Count; i++)
							_counters[i].Reset();

						_timer.Enabled = true;
					}
				}
				else if (_timer != null)
				{
					lock (_lockObject)
					{
						_timer.Enabled = false;
						for (int i = 0; i < _counters.Count; i++)
							_counters[i].Reset();
					}
				}
				OnPropertyChanged("Enabled");

				// Counters with no further measurement get fixed in the state "stopped" (OnPropertyChanged is not called and indicators do not become reset.)
				// Here they are being brought back to the state "Stopped" and the PropertyChange ("Enabled") is called.
				for (int i = 0; i < _counters.Count; i++)
					_counters[i].OnSnapShot(false);
			}
		}
		/// <summary>
		/// Initialisiert den Timer.
		/// </summary>
		private void InitTimer()
		{
			if (_timer == null)
			{
				_timer = new Timer();
				_timer.Elapsed += delegate { MesureTimes(); };
			}
			// The factor converts counts per measure interval into counts per calc interval. For
			// example, 1000 / 250 gives 4. The expression also sets the timer interval.
			_timeFactor = _calcInterval.TotalMilliseconds / (_timer.Interval = _measureInterval.TotalMilliseconds);
		}
		/// <summary>
		/// Indicators are being interpreted (calculated) at regular intervals.
		/// </summary>
		private void MesureTimes()
		{
			lock (_lockObject)
			{
				// The factor computed before this tick is used for the counts just gathered. The
				// new factor and timer interval apply only from the next slice, so a change of
				// interval never rescales counts already taken.
				double oldInterval = _measureInterval.TotalMilliseconds;
				double oldFactor = _timeFactor;
				_timeFactor = _calcInterval.TotalMilliseconds / oldInterval;
				if (_timer.Interval != oldInterval) _timer.Interval = oldInterval;
				for (int i = 0; i < _counters.Count; i++)
					_counters[i].CalcSnapShot(oldFactor);
			}
			// Snapshot events and property changes fire on the timer thread, outside the lock. WPF
			// bindings to these counters therefore get change notices from a non-UI thread.
			for (int i = 0; i < _counters.Count; i++)
				_counters[i].OnSnapShot(true);

			OnMeasure();
		}

		private void OnMeasure()
		{
		}

		/// <summary>
		/// Fires if a property of this counter has changed.
		/// </summary>
		/// <remarks>
		/// Only meta properties of this counter group are handled by this event,
		/// not property changes of the attached counters.
		/// </remarks>
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler ev = PropertyChanged;
			if (ev != null)
				ev(this, new PropertyChangedEventArgs(propertyName));
		}

		//
		// static public members
		//
		static ObservableCollection<LanreLixEventCounterGroup> s_groups = new ObservableCollection<LanreLixEventCounterGroup>();
		static ReadOnlyObservableCollection<LanreLixEventCounterGroup> s_roGroups;
		static LanreLixObservableListSourcesReadOnlyWrapper<LanreLixSampleCollection, LanreLixEventCounterGroup> s_roAllCounters;

		private bool _disposed;
		/// <summary>
		/// Checks the disposed flag and throws an <see cref="ObjectDisposedException"/> if this counter group has been closed already.
		/// </summary>
		/// <exception cref="ObjectDisposedException">If this counter group has been closed it is no longer useable.</exception>
		private void CheckDisposed()
		{
			if (_disposed) throw new ObjectDisposedException(Name);
		}
		
		/// <summary>
		/// Gets a ReadOnly ObservableCollection of all LanreLixCounterGroups.
		/// </summary>
		public static IList<LanreLixEventCounterGroup> Groups
		{
			get
			{
				if (s_roGroups == null) s_roGroups = new ReadOnlyObservableCollection<LanreLixEventCounterGroup>(s_groups);
				return s_roGroups;
			}
		}
		/// <summary>
		/// Gets a ReadOnly Collection of all LanreLixEventCounter that are in all Groups.
		/// </summary>
		public static IList<LanreLixSampleCollection> AllCounters
		{
			get
			{
				if (s_roAllCounters == null) s_roAllCounters = new LanreLixObservableListSourcesReadOnlyWrapper<LanreLixSampleCollection, LanreLixEventCounterGroup>(s_groups);
				return s_roAllCounters;
			}
		}
		/// <summary>
		/// Gets a group of counters from the event counter framework with the given name.
		/// </summary>
		/// <param name="name">Name of the group to get.</param>
		/// <returns>The group with the given name of null.</returns>
		public static LanreLixEventCounterGroup GetGroup(string name)
		{
			for (int i = 0; i < s_groups.Count; i++)
			{
				if (s_groups[i].Name == name) return s_groups[i];
			}
			return null;
		}
		/// <summary>
		/// Gets or creates a counter in a counter group.
		/// </summary>
		/// <param name="groupName">Name of the group in which the counter is defined.</param>
		/// <param name="counterName">Name of the counter to get.</param>
		/// <param name="create">If true the counter and/or the group is created if it does not exist.</param>
		/// <typeparam name="T">Type of LanreLixSampleCollection to get.</typeparam>
		/// <returns>Counter with the name or a new counter it it does not exist and <code>create</code> is <code>true</code></returns>
		/// <exception cref="InvalidCastException">If a counter with the given name exists but has a wrong type an <see cref="InvalidCastException"/> is thrown.</exception>
		public static T GetCounter<T>(string groupName, string counterName, bool create = true) where T : LanreLixSampleCollection, new()
		{
			// Locks the group list so that two callers cannot both create a group with the same
			// name.
			lock (s_groups)
			{
				LanreLixEventCounterGroup group = GetGroup(groupName);
				if (group == null)
				{
					if (!create) return null;
					s_groups.Add(group = new LanreLixEventCounterGroup(groupName));
				}
				return group.GetCounter<T>(counterName, create);
			}
		}
		/// <summary>
		/// Removes a counter from a counter group.
		/// </summary>
		/// <param name="groupName">Name of the group in which the counter is defined.</param>
		/// <param name="counterName">Name of the counter to remove.</param>
		/// <returns><code>true</code> if the <code>counter</code> exists and has been removed</returns>
		public static bool RemoveCounter(string groupName, string counterName)
		{
			lock (s_groups)
			{
				LanreLixEventCounterGroup group = GetGroup(groupName);
				if (group == null) return false;
				bool result = group.RemoveCounter(counterName);
				// A group is closed and dropped once its last counter is gone, so later lookups
				// recreate it as a new, disabled group.
				if (group.Counters.Count == 0)
				{
					group.Close();
					s_groups.Remove(group);
				}
				return result;
			}
		}
		/// <summary>
		/// Removes a counter group from this static counter framework.
		/// </summary>
		/// <param name="groupName">Name of the group to remove.</param>
		/// <returns><code>true</code> if the group existed and has been removed, <code>false</code> otherwise.</returns>
		public static bool RemoveGroup(string groupName)
		{
			lock (s_groups)
			{
				LanreLixEventCounterGroup group = GetGroup(groupName);
				if (group == null) return false;
				group.Close();
				return s_groups.Remove(group);
			}
		}
		/// <summary>
		/// Stops the collection and calculation of the snapshot values of the attached counters
		/// and resets the values of attached counters to 0.
		/// </summary>
		/// <remarks>
		/// No more actions can be executed on this instance.
		/// </remarks>
		private void Close()
		{
			// Disabling stops the timer and zeroes the counters before the group is marked
			// disposed, because Enabled itself throws once disposed is set.
			Enabled = false;
			_disposed = true;
			_timer = null;
			PropertyChanged = null;
		}
	}

	/// <summary>
	/// WPF control to display a list of LanreLixCounter's.
	/// </summary>
	/// <remarks>
	/// <seealso cref="LanreLixEventCounterGroup"/>
	/// </remarks>
	public class LanreLixEventCounters : ItemsControl
	{
		static LanreLixEventCounters()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(LanreLixEventCounters), new FrameworkPropertyMetadata(typeof(LanreLixEventCounters)));
		}

		/// <summary>
		/// Items are usually counters, so each one gets wrapped in a LanreLixEventCountersItem container
		/// to pick up that control's default style.
		/// </summary>
		protected override bool IsItemItsOwnContainerOverride(object item)
		{
			return item is LanreLixEventCountersItem;
		}

		protected override DependencyObject GetContainerForItemOverride()
		{
			return new LanreLixEventCountersItem();
		}
	}

	public class LanreLixEventCountersItem : Control
	{
		static LanreLixEventCountersItem()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(LanreLixEventCountersItem), new FrameworkPropertyMetadata(typeof(LanreLixEventCountersItem)));
		}
	}
}
