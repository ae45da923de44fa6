/*
 * Registers threads with the Windows multimedia class scheduler through Avrt.dll, keeping one
 * LanreLixMmcss per managed thread in a static list guarded by a global lock. FromThread finds or
 * creates the instance for a thread, prunes dead threads on the way, and caches the last result in
 * a weak reference. Setting Task drops any current registration and registers the thread under the
 * new task name. Priority and Responsiveness take effect or are read only while a registration
 * handle is held. Both setters must run on the instance's own thread.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Threading;
using System.ComponentModel;

namespace FenraNo.ThreadingUI
{
    public class LanreLixMmcss
    {
        #region constants
        /// <summary>
        /// Task names passed unchanged to AvSetMmThreadCharacteristicsW; a null or empty Task
        /// leaves the thread unregistered.
        /// </summary>
        public const string AudioTask = "Audio";
        public const string CaptureTask = "Capture";
        public const string DistributionTask = "Distribution";
        public const string GamesTask = "Games";
        public const string PlaybackTask = "Playback";
        public const string ProAudioTask = "Pro Audio";
        public const string WindowManagerTask = "Window Manager";

        #endregion

        #region static members
        private static readonly object _globalLock = new object();
        /// <summary>
        /// Weak cache of the last instance returned; FromThread uses it only after checking it
        /// still belongs to the requested, living thread.
        /// </summary>
        private static readonly WeakReference _possibleMmcss = new WeakReference(null);
        /// <summary>
        /// Keeps instances alive for as long as their thread lives; dead entries are removed only
        /// while FromThread scans the list.
        /// </summary>
        private static readonly List<LanreLixMmcss> _mmcssList = new List<LanreLixMmcss>();
        #endregion

        #region fields
        /// <summary>
        /// Zero means no registration is held; IsActive reports exactly this.
        /// </summary>
        private IntPtr _handle = IntPtr.Zero;
        private string _task;
        private SiEMmcssPriority _priority;
        /// <summary>
        /// Filled by AvQuerySystemResponsiveness after each successful priority update and reset to
        /// 0 by Revert.
        /// </summary>
        private int _responsiveness;
        #endregion

        #region winapi-dllimports
        [DllImport("Avrt.dll", SetLastError = true)]
        private static extern bool AvSetMmThreadPriority(IntPtr handle, SiEMmcssPriority priority);

        [DllImport("Avrt.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr AvSetMmThreadCharacteristicsW(string task, ref UInt32 taskIndex);

        [DllImport("Avrt.dll", SetLastError = true)]
        private static extern bool AvRevertMmThreadCharacteristics(IntPtr handle);

        [DllImport("Avrt.dll", SetLastError = true)]
        private static extern bool AvQuerySystemResponsiveness(IntPtr handle, out Int32 systemResponsivenessValue);

        #endregion

        #region publics
        public bool IsActive
        {
            get
            {
                return _handle != IntPtr.Zero;
            }
        }

        public Thread Thread { get; private set; }

        /// <summary>
        /// A priority set before Task is only stored, because UpdatePriority returns without a
        /// handle; Activate applies it later once registration succeeds.
        /// </summary>
        public SiEMmcssPriority Priority
        {
            get
            {
                return _priority;
            }
            set
            {
                CheckAccess();
                if (_priority == value)
                    return;

                _priority = value;
                UpdatePriority();
            }
        }

        public string Task
        {
            get
            {
                return _task;
            }
            set
            {
                // Setting the same value does nothing. Setting another value reverts the current
                // registration and then registers again, so assigning null or an empty string
                // leaves the thread unregistered.
                CheckAccess();
                if (_task == value)
                    return;
                _task = value;
                Revert();
                Activate();
            }
        }


        /// <summary>
        /// Creates an instance for the calling thread on first access, since FromThread is called
        /// with create left true.
        /// </summary>
        public static LanreLixMmcss CurrentMmcss
        {
            get
            {
                return FromThread(Thread.CurrentThread);
            }
        }


        /// <summary>
        /// Returns null for a null thread, for a thread with no entry when create is false, and for
        /// a dead thread, which never gets a new instance. Both the cache and the list are only
        /// touched under the global lock.
        /// </summary>
        public static LanreLixMmcss FromThread(Thread thread, bool create = true)
        {
            lock (_globalLock)
            {
                LanreLixMmcss result = null;
                if (thread != null)
                {
                    result = _possibleMmcss.Target as LanreLixMmcss;
                    if (result == null || result.Thread != thread || thread.IsAlive == false)
                    {
                        result = null;
                        // The loop does not stop at a match, so each full scan prunes every dead
                        // thread; index-- compensates for RemoveAt shifting the later entries
                        // down.
                        for (var index = 0; index < _mmcssList.Count; index++)
                        {
                            var mmcss = _mmcssList[index];
                            if (mmcss.Thread.IsAlive)
                            {
                                if (!mmcss.Thread.Equals(thread))
                                    continue;
                                result = mmcss;
                            }
                            else
                            {
                                _mmcssList.RemoveAt(index);
                                index--;
                            }
                        }
                    }
                    if (result == null && create && thread.IsAlive)
                    {
                        result = new LanreLixMmcss(thread);
                        _mmcssList.Add(result);
                    }

                    if (result != null)
                    {
                        _possibleMmcss.Target = result;
                    }
                }
                return result;
            }
        }

        public int Responsiveness
        {
            get
            {
                return _responsiveness;
            }
        }
        #endregion



        #region privates

        /// <summary>
        /// The Avrt calls act on the calling thread, so registration and priority changes are only
        /// allowed from the thread this instance describes; any other thread gets
        /// InvalidOperationException.
        /// </summary>
        private void CheckAccess()
        {
            if (Thread != Thread.CurrentThread)
                throw new InvalidOperationException("Cannot change from another Thread");
        }

        /// <summary>
        /// Private so that instances exist only through FromThread and are always tracked in the
        /// list.
        /// </summary>
        private LanreLixMmcss(Thread thread)
        {
            Thread = thread;
        }

        private void Revert()
        {
            if (_handle != IntPtr.Zero)
            {
                // On failure a Win32Exception is thrown and the handle is kept, so IsActive still
                // reports true.
                if (!AvRevertMmThreadCharacteristics(_handle))
                    throw new Win32Exception();
                _handle = IntPtr.Zero;
                _responsiveness = 0;
            }
        }

        private void Activate()
        {
            string task = this.Task;
            if (!IsSupported || String.IsNullOrEmpty(task))
                return;
            // The Task setter calls Revert before Activate, so the handle is already zero when
            // reached through that path.
            if (_handle != IntPtr.Zero)
                throw new Win32Exception();

            // The task index is passed in as 0 and its returned value is not kept.
            UInt32 taskIndex = 0;
            _handle = AvSetMmThreadCharacteristicsW(task, ref taskIndex);
            if (_handle == IntPtr.Zero)
                throw new Win32Exception();
            UpdatePriority();
        }

        /// <summary>
        /// Runs after every Priority change and after each registration; the responsiveness value
        /// is refreshed only after the priority call succeeds.
        /// </summary>
        private void UpdatePriority()
        {
            if (_handle == IntPtr.Zero)
                return;
            if (!AvSetMmThreadPriority(_handle, this.Priority))
                throw new Win32Exception();
            if (!AvQuerySystemResponsiveness(_handle, out _responsiveness))
                throw new Win32Exception();
        }

        /// <summary>
        /// Computed on first read and cached for the process: true only on Win32NT with an OS
        /// version of at least 6.0.6000.
        /// </summary>
        private static bool? _isSupported;
        /// <summary>
        /// Is MMCSS (See http://msdn.microsoft.com/en-us/windows/desktop/aa367224.aspx) supported? We only support WinVista and above 
        /// (http://msdn.microsoft.com/en-us/windows/desktop/aa368257.aspx)
        /// </summary>
        protected static bool IsSupported
        {
            get
            {
                if (_isSupported == null)
                    _isSupported = (Environment.OSVersion.Platform == PlatformID.Win32NT) &&
                                   Environment.OSVersion.Version >= new Version(6, 0, 6000);

                return _isSupported.Value;
            }
        }
        #endregion
    }
}
