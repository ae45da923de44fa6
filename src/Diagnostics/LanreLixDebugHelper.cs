/*
 * Central debug logging and tracing helper. Every logging overload funnels into WriteLogMsg, which
 * asks IsLogable whether the message's level reaches the threshold for its source. If so, it
 * formats the message and passes it to LanreLixLogger with the caller information; separately it
 * breaks into the debugger when the level reaches BreakLevel. Per-source thresholds come from the
 * TraceLevel attached property on a DependencyObject or from a list of types registered through
 * SetTraceLevel, with the global TraceLevel as fallback. The class also detects a designer
 * process, builds readable object descriptions and can trace keyboard focus, all through static
 * fields.
 */
using System;
using System.Windows;
using System.CodeDom.Compiler;
using System.Windows.Controls;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Input;
using FenraNo.Markup;
using System.Collections.Generic;

namespace FenraNo.Diagnostics
{
    public static class LanreLixDebugHelper
    {
        #region Helper

        private enum InProcess
        {
            NotTested, Other, Devenv, Blend
        }

        /// <summary>
        /// Cached process kind; stays NotTested until the first call to GetProcess.
        /// </summary>
        private static InProcess inProcess = InProcess.NotTested;

        private static InProcess GetProcess()
        {
            if (inProcess == InProcess.NotTested)
            {
                // The lowercased process name is compared against "devenv" and "blend"; any other
                // name yields Other, and the result is reused on all later calls.
                var procName = Process.GetCurrentProcess().ProcessName.ToLower();
                switch (procName)
                {
                    case ("devenv"): 
                        inProcess = InProcess.Devenv; 
                        break;
                    case ("blend"):
                        inProcess = InProcess.Blend;
                        break;
                    default:
                        inProcess = InProcess.Other;
                        break;
                }
            }
            return inProcess;
        }

        /// <summary>
        /// True inside either designer process, devenv or blend.
        /// </summary>
        public static bool IsInDesigner { get { return GetProcess() != InProcess.Other; } }
        public static bool IsInBlend { get { return GetProcess() == InProcess.Blend; } }

        #endregion

        #region Logging

        #region Logging Options TraceLevel and BreakLevel

        // Logging Options
        private static SiEDebugReason breakLevel = SiEDebugReason.None;
        public static SiEDebugReason BreakLevel { get { return breakLevel; } set { breakLevel = value; } }

        /// <summary>
        /// Initialized once from the logger's global threshold when the type is first used; setting
        /// TraceLevel afterwards changes it for every source without a level of its own.
        /// </summary>
        private static SiEDebugReason traceLevel = LanreLixLogger.GetGlobalThresholdSiEDebugReason();
        public static SiEDebugReason TraceLevel { get { return traceLevel; } set { traceLevel = value; } }

        #endregion

        #region Logging Methods
        /// <summary>
        /// Overloads without a source pass "-", which is neither a DependencyObject nor a Type, so
        /// the global TraceLevel applies to them unless a registered type entry matches string.
        /// </summary>
        public static void Information(LanreLixCallSiteInfo callSite, string format, params object[] args)
        {
            WriteLogMsg(callSite, SiEDebugReason.Info, "-", format, args);
        }
        public static void Information(LanreLixCallSiteInfo callSite, object source, string format, params object[] args)
        {
            WriteLogMsg(callSite, SiEDebugReason.Info, source, format, args);
        }
        public static void Debug(LanreLixCallSiteInfo callSite, string format, params object[] args)
        {
            WriteLogMsg(callSite, SiEDebugReason.Debug, "-", format, args);
        }
        public static void DebugWithSource(LanreLixCallSiteInfo callSite, object source, string format, params object[] args)
        {
            WriteLogMsg(callSite, SiEDebugReason.Debug, source, format, args);
        }
        public static void Trace(LanreLixCallSiteInfo callSite, string format, params object[] args)
        {
            WriteLogMsg(callSite, SiEDebugReason.Trace, "-", format, args);
        }
        public static void TraceWithSource(LanreLixCallSiteInfo callSite, object source, string format, params object[] args)
        {
            WriteLogMsg(callSite, SiEDebugReason.Trace, source, format, args);
        }
        public static void Warning(LanreLixCallSiteInfo callSite, string format, params object[] args)
        {
            WriteLogMsg(callSite, SiEDebugReason.Warning, "-", format, args);
        }
        public static void WarningWithSource(LanreLixCallSiteInfo callSite, object source, string format, params object[] args)
        {
            WriteLogMsg(callSite, SiEDebugReason.Warning, source, format, args);
        }
        public static void Error(LanreLixCallSiteInfo callSite, string format, params object[] args)
        {
            WriteLogMsg(callSite, SiEDebugReason.Error, "-", format, args);
        }
        public static void ErrorWithSource(LanreLixCallSiteInfo callSite, object source, string format, params object[] args)
        {
            WriteLogMsg(callSite, SiEDebugReason.Error, source, format, args);
        }
        public static void Fatal(LanreLixCallSiteInfo callSite, string format, params object[] args)
        {
            WriteLogMsg(callSite, SiEDebugReason.Fatal, "-", format, args);
        }
        public static void FatalWithSource(LanreLixCallSiteInfo callSite, object source, string format, params object[] args)
        {
            WriteLogMsg(callSite, SiEDebugReason.Fatal, source, format, args);
        }
        #endregion

        #region Logging Output Methods

        public static void WriteLogMsg(LanreLixCallSiteInfo callSite, SiEDebugReason reason, object source, string format, params object[] args)
        {
            // Both the development logging switch and the source's threshold must allow the
            // message before it is formatted, so filtered messages cost no formatting.
            if (LanreLixLogger.IsDevelopmentLoggingEnabled && IsLogable(reason, source))
            {
                LanreLixLogger.Log(SiEDebugReasonToSiELogLevel(reason), GetFormattedText(format, args)
                    , callSite.CallerMemberName, callSite.CallerFilePath, callSite.CallerLineNumber);
            }

            // The break check is independent of logging, so it fires even when the message itself
            // was filtered out; any reason at or above a BreakLevel whose value is above zero
            // breaks.
            if (breakLevel > 0 && reason >= breakLevel)
            {
                System.Diagnostics.Debugger.Break();
            }
        }


        private static string GetFormattedText(string format, params object[] args)
        {
            // Not really elegant: because debugging DebuggBaseOutput and format does not have the matching number of parameters
            // we need a temporary solution to cover missings. 
            try
            {
                // string.Format throws a FormatException when the format refers to more arguments
                // than were passed; that case falls through to the second call.
                return string.Format(format, args);
            }
            catch (Exception) { /* Vermutlich fehlen Parameter in der Formatanweisung */ }
            return string.Format(format, args, string.Empty, string.Empty, string.Empty);
        }

        private static bool IsLogable(SiEDebugReason reason, object source)
        {
            SiEDebugReason logLevel;
            
            // The source's own level wins unless it is Ignore or the source is null, in which case
            // the global traceLevel is used.
            if ((source == null) || ((logLevel = LanreLixDebugHelper.GetTraceLevel(source)) == SiEDebugReason.Ignore))
                logLevel = traceLevel;

            // A threshold whose value is not above zero disables logging; otherwise any reason at
            // or above it is logged.
            return (logLevel > 0 && reason >= logLevel);
        }

        private static SiELogLevel SiEDebugReasonToSiELogLevel(SiEDebugReason reason)
        {
            switch (reason)
            {
                case SiEDebugReason.Trace: return SiELogLevel.Trace;
                case SiEDebugReason.Debug: return SiELogLevel.Debug;
                case SiEDebugReason.Info: return SiELogLevel.Info;
                case SiEDebugReason.Warning: return SiELogLevel.Warning;
                case SiEDebugReason.Error: return SiELogLevel.Error;
                case SiEDebugReason.Fatal: return SiELogLevel.Fatal;
            }
            // Any reason not listed maps to Trace.
            return SiELogLevel.Trace;
        }

        #endregion

        #endregion

        /// <summary>
        /// Describes an object for log text: null gives "-", and primitives, enums and strings are
        /// quoted, so 5 becomes '5'. An object named by LanreLixWpfTools.GetName gives its full
        /// type name plus the quoted name; otherwise ToString is used.
        /// </summary>
        public static object IndentifyObject(this object obj)
        {
            if (obj == null) { return "-"; }

            Type t = obj.GetType();
            if (t.IsPrimitive || obj is Enum || obj is string)
            {
                return string.Format("'{0}'", obj);
            }
            else
            {
                string name = LanreLixWpfTools.GetName(obj, false);
                if (name != null)
                {
                    return string.Format("{0} '{1}'", t.FullName, name);
                }
                else
                {
                    name = obj.ToString();
                    if (name == null) return t.FullName;
                    // A ToString that already contains the short type name is returned as is, e.g.
                    // the default "System.Object" contains "Object"; otherwise the full type name
                    // is prefixed.
                    if (name.IndexOf(t.Name, StringComparison.InvariantCulture) >= 0) return name;
                    return string.Format("{0} '{1}'", t.FullName, name);
                }
            }
        }

        #region TraceLevel as ListOfTypes

        /// <summary>
        /// Entry in the type-based threshold list consulted when a source has no attached
        /// TraceLevel.
        /// </summary>
        private struct TraceLevelType
        {
            public Type type;
            public SiEDebugReason level;
            public bool forThisTypeOnly;    // Wenn true, dann gilt dieser Eintrag nur für den Type, sonst auch für von implementierende Typen.
        }

        /// <summary>
        /// The default Ignore means "no level of its own", which makes GetTraceLevel fall back to
        /// the type list and then the global level.
        /// </summary>
        public static readonly DependencyProperty TraceLevelProperty = DependencyProperty.RegisterAttached(
            "TraceLevel", typeof(SiEDebugReason), typeof(LanreLixDebugHelper), new FrameworkPropertyMetadata(SiEDebugReason.Ignore, TraceLevelPropertyChanged));

        public static SiEDebugReason GetTraceLevel(DependencyObject obj) { return (SiEDebugReason)obj.GetValue(TraceLevelProperty); }
        public static void SetTraceLevel(DependencyObject obj, SiEDebugReason value) { obj.SetValue(TraceLevelProperty, value); }
        private static void TraceLevelPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var dependObj = sender;
            if (dependObj != null)
            {
                var newTL = (SiEDebugReason)args.NewValue;
            }
        }

        /// <summary>
        /// Registered type thresholds in registration order; created by the first type
        /// registration.
        /// </summary>
        private static List<TraceLevelType> traceLevelTypes;

        public static SiEDebugReason GetTraceLevel(object source)
        {
            if (source != null)
            {
                var dependObj = source as DependencyObject;
                if (dependObj != null)
                {
                    var ret = GetTraceLevel(dependObj);
                    if (ret != SiEDebugReason.Ignore) return ret;
                }

                if (traceLevelTypes != null && traceLevelTypes.Count > 0)
                {
                    // The source may itself be a Type, in which case that type is looked up
                    // instead of typeof(Type).
                    var t = source as Type;
                    if (t == null) t = source.GetType();
                    if (t != null)
                    {
                        // Searched from the newest entry backwards, so the latest matching
                        // registration wins; e.g. with UIElement (any subtype) then Button
                        // (exact), a Button gets Button's level while a TextBox falls through to
                        // UIElement's.
                        for (var i = traceLevelTypes.Count - 1; i >= 0; i--)
                        {
                            var tlt = traceLevelTypes[i];
                            if (tlt.forThisTypeOnly)
                            {
                                if (tlt.type == t) return (tlt.level);
                            }
                            else
                            {
                                if (tlt.type.IsAssignableFrom(t)) return (tlt.level);
                            }
                        }
                    }
                }
            }
            return SiEDebugReason.Ignore;
        }
        /// <summary>
        /// A DependencyObject gets the attached property, a Type is registered in the list, and any
        /// other source is ignored.
        /// </summary>
        public static void SetTraceLevel(object source, SiEDebugReason traceLevel, bool forThisTypeOnly = true)
        {
            var dependObj = source as DependencyObject;
            if (dependObj != null)
            {
                 SetTraceLevel(dependObj, traceLevel);
            }
            else
            {
                var t = source as Type;
                if (t != null)
                {
                    if (traceLevelTypes == null) traceLevelTypes = new List<TraceLevelType>();
                    // Re-registering a type replaces its entry in place, keeping its original
                    // search position rather than moving it to the end.
                    for (var i = traceLevelTypes.Count - 1; i >= 0; i--)
                    {
                        if (traceLevelTypes[i].type == t)
                        {
                            traceLevelTypes[i] = new TraceLevelType { type = t, forThisTypeOnly = forThisTypeOnly, level = traceLevel };
                            return;
                        }
                    }
                    traceLevelTypes.Add(new TraceLevelType {type = t, forThisTypeOnly = forThisTypeOnly, level = traceLevel });
                }
            }
        }
        #endregion

        #region TraceKeyboardFocus

        /// <summary>
        /// Kept so the class handler is registered at most once; clearing TraceKeyboardFocus leaves
        /// the handler registered, and only the flag stops its output.
        /// </summary>
        private static RoutedEventHandler keyboardFocusHandler;
        private static Boolean traceKeyboardFocus = false;
        public static Boolean TraceKeyboardFocus
        {
            get { return traceKeyboardFocus; }
            set
            {
                if (traceKeyboardFocus == value) return;
                if (value && keyboardFocusHandler == null)
                {
                    keyboardFocusHandler = UIElement_GotFocus;
                    EventManager.RegisterClassHandler(typeof (UIElement), Keyboard.GotKeyboardFocusEvent, keyboardFocusHandler);
                }
                traceKeyboardFocus = value;
            }
        }

        private static void UIElement_GotFocus(object sender, RoutedEventArgs e)
        {
            if (traceKeyboardFocus)
            {
                // Traced at Trace level with the receiving element as source, so per-element or
                // per-type thresholds decide whether it appears; the class handler may run for
                // several elements as the focus event routes.
                TraceWithSource(new LanreLixCallSiteInfo(), sender
                    , "KeyboardFocus = {0}\n\t->FocusScope = {1}"
                    , LanreLixVisualTreeTools.VisualToString(e.OriginalSource as DependencyObject)
                    , LanreLixVisualTreeTools.VisualToString(FocusManager.GetFocusScope(e.OriginalSource as DependencyObject)));

                if (e.OriginalSource == Application.Current.MainWindow)
                {
                }
            }
        }

        #endregion
    }
}
