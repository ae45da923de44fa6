/*
 * Counts WPF render passes per thread into the "WPF" event counter group by subscribing to
 * CompositionTarget.Rendering; Init creates at most one instance per thread because the instance
 * field is thread-static.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Media;

namespace FenraNo.Diagnostics
{
    public class LanreLixWpfRenderingFPS
    {
        [ThreadStatic]
        private static LanreLixWpfRenderingFPS _wpfRenderingFPS;
        private LanreLixEventCounter _onRenderingFpsCounter;
        private TimeSpan _lastRenderTime;

        private void OnRendering(object sender, EventArgs e)
        {
            var renderingEventArgs = (RenderingEventArgs)e;
            // Rendering can be raised more than once for the same frame; a repeated RenderingTime
            // is skipped so each frame counts once.
            if (_lastRenderTime == renderingEventArgs.RenderingTime) { return; }
            _lastRenderTime = renderingEventArgs.RenderingTime;
            _onRenderingFpsCounter++;
        }

        private LanreLixWpfRenderingFPS(string name)
        {
            Thread currentThread = Thread.CurrentThread;
            if (string.IsNullOrEmpty(name))
                name = (currentThread.Name ?? "T") + currentThread.ManagedThreadId;

             _onRenderingFpsCounter =
                 LanreLixEventCounterGroup.GetCounter<LanreLixEventCounter>("WPF", name + ".Render", true);

            CompositionTarget.Rendering += OnRendering;
            LanreLixEventCounterGroup.GetGroup("WPF").Enabled = true;
        }

        public static void Init(string name = null)
        {
            if (_wpfRenderingFPS == null)
            {
                _wpfRenderingFPS = new LanreLixWpfRenderingFPS(name);
            }
        }
    }
}
