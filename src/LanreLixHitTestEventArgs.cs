/*
 * Carries the data for a hit-test event; HitTestParameters is fixed at construction, while
 * handlers may replace HitTestResult and set Handled.
 */
namespace FenraNo
{
	using System;
	using System.Windows;
	using System.Windows.Media;

	public class LanreLixHitTestEventArgs : EventArgs
	{
		public HitTestParameters HitTestParameters { get; private set; }
		public HitTestResult HitTestResult { get; set; }
		public bool Handled { get; set; }

		public LanreLixHitTestEventArgs(HitTestParameters hitTestParameters, HitTestResult hitTestResult)
		{
			this.HitTestParameters = hitTestParameters;
			this.HitTestResult = hitTestResult;
		}
	}
}
