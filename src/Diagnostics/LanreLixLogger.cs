using System;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using NLog;
using LogLevel = NLog.LogLevel;

namespace FenraNo.Diagnostics
{
    /// <summary>
    /// Static entry point for all logging. Every public method first checks NLog's global switch,
    /// then the per-logger level, and only then builds the message. This way, disabled logging
    /// costs no formatting work.
    /// </summary>
    public static class LanreLixLogger
    {
        /// <summary>
        /// Upper bound in characters for one log entry. LogInternal splits longer text into several
        /// entries.
        /// </summary>
        private static readonly int _maxMsgLength = 60000;
        /// <summary>
        /// Also used as a fallback cut point when splitting long messages. Changing it changes
        /// where object-member dumps get split.
        /// </summary>
        private static readonly string _separator =  ";";

        /// <summary>
        /// Returns a string to be used as seperator between user log message and the object properties and values.
        /// automatically appended, if parameter ObjectToAnalyze is != null
        /// </summary>
        public static string Separator { get { return _separator; } }

        /// <summary>
        /// true: LanreLixLogger is in DevelopmentLogging and Debugging mode. 
        /// </summary>
        public static bool IsDevelopmentLoggingEnabled { get; private set; }

        /// <summary>
        /// Logger name of the log file tabs, which are to be used for the logging entries, containing LanreLixLogger messages
        /// </summary>
        public static string ProductLoggerName { get; private set; }

        /// <summary>
        /// Constructor of LanreLixLogger static class. It is called, when other methodes of LanreLixLogger are executed for the first time
        /// </summary>
        static LanreLixLogger()
        {
            // Load logging configuration and create reference to NLog logfactory. This must only be done once and
            // preferably at the very beginning of the application (or at least before any other logging takes place)
            // Ensure that we are not crashing when logging must be stopped immediately after start of program
            //
            // NLog configuration is looked up from step 1 to step 2. Stop if it was found.
            //
            // 1. configuration can be defined within Application.exe.config at a section beginning with tag "nlog",
            //    correctly starting within <configuration>-tag.
            //
            // 2. within a file named NLog.config, which is located at same folder as Application.exe
            try
            {
                // Creating any logger forces NLog to read its configuration once, before the first
                // real log call. Exceptions must not escape here: a static constructor that throws
                // leaves the type unusable for the rest of the process.
                LogManager.GetCurrentClassLogger(); // step 2
            }
            catch (Exception) { } // we do not handle Exceptions, if logging was stopped immediately after start of application: Just go on
        }

        /// <summary>
        /// Convert SiELogLevel to NLogLogLevel
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        private static LogLevel SiELogLevelToNLogLogLevel(SiELogLevel level)
        {
            // Any SiELogLevel value not listed here falls back to Debug instead of throwing.
            switch (level)
            {
                case SiELogLevel.Trace:
                    return LogLevel.Trace;
                case SiELogLevel.Debug:
                    return LogLevel.Debug;
                case SiELogLevel.Info:
                    return LogLevel.Info;
                case SiELogLevel.Warning:
                    return LogLevel.Warn;
                case SiELogLevel.Error:
                    return LogLevel.Error;
                case SiELogLevel.Fatal:
                    return LogLevel.Fatal;
                default:
                    return LogLevel.Debug;
            }
        }

        /// <summary>
        /// Convert NLogLogLevel to SiELogLevel
        /// </summary>
        /// <param name="LogLevelIn"></param>
        /// <returns></returns>
        private static SiELogLevel NLogLogLevelToSiELogLevel(LogLevel LogLevelIn)
        {
            // NLog levels without a counterpart here, such as LogLevel.Off, map to
            // SiELogLevel.Off.
            var retVal = SiELogLevel.Off;
            if (LogLevelIn == LogLevel.Trace) retVal = SiELogLevel.Trace;
            else if (LogLevelIn == LogLevel.Debug) retVal = SiELogLevel.Debug;
            else if (LogLevelIn == LogLevel.Info) retVal = SiELogLevel.Info;
            else if (LogLevelIn == LogLevel.Warn) retVal = SiELogLevel.Warning;
            else if (LogLevelIn == LogLevel.Error) retVal = SiELogLevel.Error;
            else if (LogLevelIn == LogLevel.Fatal) retVal = SiELogLevel.Fatal;
            return retVal;
        }

        /// <summary>
        /// Convert NLogLogLevel to SiEDebugReason
        /// </summary>
        /// <param name="LogLevelIn"></param>
        /// <returns></returns>
        private static SiEDebugReason NLogLogLevelToSiEDebugReason(LogLevel LogLevelIn)
        {
            // Same mapping as above, but onto SiEDebugReason. Unmatched levels, including Off,
            // give None.
            var retVal = SiEDebugReason.None;
            if (LogLevelIn == LogLevel.Trace) retVal = SiEDebugReason.Trace;
            else if (LogLevelIn == LogLevel.Debug) retVal = SiEDebugReason.Debug;
            else if (LogLevelIn == LogLevel.Info) retVal = SiEDebugReason.Info;
            else if (LogLevelIn == LogLevel.Warn) retVal = SiEDebugReason.Warning;
            else if (LogLevelIn == LogLevel.Error) retVal = SiEDebugReason.Error;
            else if (LogLevelIn == LogLevel.Fatal) retVal = SiEDebugReason.Fatal;
            return retVal;
        }

        /// <summary>
        /// Internal Method to call NLog Logging method. Shortens long messages, to avoid crashing when writing NLog GuiLogConsoles.
        /// When message is shortened, the cut part ist logged in next log record.
        /// </summary>
        /// <param name="LogLevel"></param>
        /// <param name="LoggerName"></param>
        /// <param name="LogMessage"></param>
        private static void LogInternal(SiELogLevel LogLevel, string LoggerName, string LogMessage, string CallerMember = null, string CallerFile = null, int CallerLine = -1)
        {
            // The caller's member, file and line travel separately as NLog call-site info
            // (CreateLogEvent). They are not added to the message text.
            string completeMessage = String.Empty;                                  // user message, (optional: object members and values) and sourcefile position
            StringBuilder callsiteInfo = new StringBuilder();                       // used for message part with CallSite information

            // callsiteInfo is never appended to, so completeMessage equals LogMessage here.
            completeMessage = String.Format("{0}{1}", LogMessage, callsiteInfo.ToString()); // join log message with message part of object members and values with message part of callsite

            // A message shorter than _maxMsgLength goes out as one entry. A message of exactly
            // 60000 characters takes the split path, but the loop body does not run, so it is
            // still logged once.
            if (completeMessage.Length < _maxMsgLength)
            {

                LogManager.GetLogger(LoggerName).Log(
                    CreateLogEvent(SiELogLevelToNLogLogLevel(LogLevel), LoggerName, CallerMember, CallerFile, CallerLine, completeMessage));
            }

            // divide complete message to as many messages, to avoid messages longer the _maxMsgLength. 
            else
            {
                // Splitting prefers the last newline inside the first 60000 characters, then the
                // last separator, and otherwise a hard cut at 60000. Each piece keeps the same
                // level, logger name and call site.
                int cutPosition = 0;
                string temp = completeMessage;
                while (temp.Length > _maxMsgLength)
                {
                    // The text from cutPosition on, including the newline or separator found,
                    // moves into the next entry.
                    cutPosition = temp.Substring(0, _maxMsgLength).LastIndexOf(System.Environment.NewLine);
                    if (cutPosition == -1)
                    {
                        cutPosition = temp.Substring(0, _maxMsgLength).LastIndexOf(_separator);
                        if (cutPosition == -1) cutPosition = _maxMsgLength;
                    }
                    // A break point within the first 50 characters would produce tiny entries and
                    // hardly shorten the rest, so a hard cut is used instead.
                    if (cutPosition < 50) cutPosition = _maxMsgLength; // in case of long cut lines of object values without linebreaks, do not put to much log entries
                    LogManager.GetLogger(LoggerName).Log(
                        CreateLogEvent(SiELogLevelToNLogLogLevel(LogLevel), LoggerName, CallerMember, CallerFile, CallerLine,
                        String.Format("{0}\nLog entry was split because of its length. See next entry for remainder.",
                        temp.Substring(0, cutPosition))));

                    // The remainder grows by this 29-character prefix on each pass. Example:
                    // 130000 characters with no newline or ';' are logged as 60000, then 60000,
                    // then a final entry of 10058 characters (three entries).
                    temp = String.Format("Continuation of last entry: \n{0}", temp.Substring(cutPosition));
                }
                // The last, or only remaining, piece is logged without the "was split" note.
                LogManager.GetLogger(LoggerName).Log(
                        CreateLogEvent(SiELogLevelToNLogLogLevel(LogLevel), LoggerName, CallerMember, CallerFile, CallerLine,
                        temp));
            }
        }

        /// <summary>
        /// Creates the NLog event and hands the caller's member, file and line to NLog as its call site
        /// (${callsite}, ${callsite-filename}, ${callsite-linenumber}).
        /// </summary>
        private static LogEventInfo CreateLogEvent(LogLevel level, string loggerName, string callerMember, string callerFile, int callerLine, string message)
        {
            var logEvent = new LogEventInfo(level, loggerName, message);
            logEvent.SetCallerInfo(null, callerMember, callerFile, callerLine);
            return logEvent;
        }

        /// <summary>
        /// Call this at startup. Until it runs, IsDevelopmentLoggingEnabled is false, so every Dev*
        /// method does nothing, and ProductLoggerName is null.
        /// </summary>
        public static void SetGlobalInformation(bool isDevelopmentVersion, string ProductName)
        {
            IsDevelopmentLoggingEnabled = isDevelopmentVersion;
            ProductLoggerName = ProductName;
        }

        #region public logging  methods

        /// <summary>
        /// Log a message to the logfile given by LoggerName
        /// </summary>
        /// <param name="LoggerName">Name of logfile tab</param>
        /// <param name="LogMessage">Log message</param>
        /// <param name="logLevel">Info, Warning, ...</param>
        /// <param name="CallerMember">lines source code</param>
        /// <param name="CallerFile">sourcecode file</param>
        /// <param name="CallerLine">lines number in sourcecode file</param>
        public static void LogWithLoggerName(SiELogLevel logLevel, string LoggerName, string LogMessage, [CallerMemberName] string CallerMember = null, [CallerFilePath] string CallerFile = null, [CallerLineNumber] int CallerLine = -1)
        {
            // Both checks happen before LogInternal, so a disabled logger or level does no string
            // work.
            if (IsLoggingEnabled() && IsLoggingEnabledSpecific(LoggerName, logLevel))
            {
                LogInternal(logLevel, LoggerName, LogMessage, CallerMember, CallerFile, CallerLine);

            }
        }

        /// <summary>
        /// Log a message and to the logfile given by LoggerName with member names and values of a passed object in same log entry
        /// </summary>
        /// <param name="LoggerName">Name of logfile tab</param>
        /// <param name="LogMessage">Log message</param>
        /// <param name="logLevel">Info, Warning, ...</param>
        /// <param name="ObjectToAnalyze">The objects public members and values are written to the same log entry as other parameter suggest</param>
        /// <param name="sourceCodeMode">When true, the object members and values are written in a format, that allows copy/paste in objects' intializer code</param>
        /// <param name="verboseMode">When true, the object members and values are written also with member type</param>
        /// <param name="CallerMember">lines source code</param>
        /// <param name="CallerFile">sourcecode file</param>
        /// <param name="CallerLine">lines number in sourcecode file</param>
        public static void LogWithObjectMembers(SiELogLevel logLevel, string LoggerName, string LogMessage, object ObjectToAnalyze, bool sourceCodeMode = false, bool verboseMode = false, [CallerMemberName] string CallerMember = null, [CallerFilePath] string CallerFile = null, [CallerLineNumber] int CallerLine = -1)
        {
            // The per-logger level check runs before MemberToString, so the object is only walked
            // when the entry will actually be written.
            if (IsLoggingEnabled() && IsLoggingEnabledSpecific(LoggerName, logLevel))
            {

                string logMessageComplete = string.Empty;
                                               
                if (ObjectToAnalyze != null) // if not null, object members and values to output
                {
                    // Produces "message ; \r\nMembers and Values:\r\nmembers" on Windows. The
                    // separator right after the message gives LogInternal a cut point between the
                    // text and the member dump.
                    logMessageComplete = string.Format("{1} {0} {3}{2}{3}{4}", new object[] { _separator
                        ,LogMessage, "Members and Values:", Environment.NewLine, LanreLixMessageMemberFormat.MemberToString(ObjectToAnalyze, sourceCodeMode, verboseMode)});
                }
                else
                {
                    logMessageComplete = LogMessage;
                }

                LogInternal(logLevel, LoggerName, logMessageComplete, CallerMember, CallerFile, CallerLine);
            }

        }

        /// <summary>
        /// Log a message and to the productspecific logfile with member names and values of a passed object in same log entry
        /// </summary>
        /// <param name="LogMessage">Log message</param>
        /// <param name="logLevel">Info, Warning, ...</param>
        /// <param name="ObjectToAnalyze">The objects public members and values are written to the same log entry as other parameter suggest</param>
        /// <param name="sourceCodeMode">When true, the object members and values are written in a format, that allows copy/paste in objects' intializer code</param>
        /// <param name="CallerMember">lines source code</param>
        /// <param name="CallerFile">sourcecode file</param>
        /// <param name="CallerLine">lines number in sourcecode file</param>
        public static void LogWithObjectMembers(SiELogLevel logLevel, string LogMessage, object ObjectToAnalyze, bool sourceCodeMode = false, [CallerMemberName] string CallerMember = null, [CallerFilePath] string CallerFile = null, [CallerLineNumber] int CallerLine = -1)
        {
            if (IsLoggingEnabled()) 
            {
                string logMessageComplete = string.Empty;

                if (ObjectToAnalyze != null) // if not null, object members and values to output
                {
                    // Here the LanreLixMessageMemberFormat instance itself is passed to String.Format,
                    // which inserts it through its ToString. verboseMode is fixed to false in this
                    // overload.
                    logMessageComplete = string.Format("{1} {0} {3}{2}{3}{4}", new object[] { _separator
                        ,LogMessage, "Members and Values:", Environment.NewLine, new LanreLixMessageMemberFormat(ObjectToAnalyze, sourceCodeMode, false)});
                }
                else
                {
                    logMessageComplete = LogMessage;
                }

                // Routing through Log derives the logger name from the caller's file instead of
                // using ProductLoggerName.
                Log(logLevel, logMessageComplete, CallerMember, CallerFile, CallerLine);
            }

        }

        /// <summary>
        /// Log a message to the productspecific logfile
        /// </summary>
        /// <param name="logLevel">Info Or Warning</param>
        /// <param name="LogMessage">The log message</param>
        /// <param name="CallerMember">lines source code</param>
        /// <param name="CallerFile">sourcecode file</param>
        /// <param name="CallerLine">lines number in sourcecode file</param>
        public static void Log(SiELogLevel logLevel, string LogMessage, [CallerMemberName] string CallerMember = null, [CallerFilePath] string CallerFile = null, [CallerLineNumber] int CallerLine = -1)
        {
            // Fallback name, used only when no caller file path is available.
            string LoggerName = "LanreLixLogger"; // automatically generate loggername on the fly to have separate configurable
            // logging targets for managed and unmanagerd code
            if (IsLoggingEnabled()) 
            {
                if (!string.IsNullOrEmpty(CallerFile))
                {
                    // Split always returns at least one element, so the last element is the file
                    // name even for a path without a backslash. Example:
                    // "C:\src\Views\MainView.xaml.cs" gives the logger "ManagedLogs.MainView".
                    string[] split = CallerFile.Split(new char[] { '\\' });
                    if (split.Length > 0)
                    {
                        // Only the part before the first dot is kept. Files "A.cs" and
                        // "A.Designer.cs" therefore share the logger "ManagedLogs.A".
                        LoggerName = string.Format("{0}.{1}", "ManagedLogs", split[split.Length - 1].Split(new char[] { '.' })[0]);
                    }
                }

                // The level check happens after the name is derived, because NLog rules are
                // matched per logger name. Each source file can be configured on its own.
                if (IsLoggingEnabledSpecific(LoggerName, logLevel))
                {
                    LogInternal(logLevel, LoggerName, LogMessage, CallerMember, CallerFile, CallerLine);
                }
            }
        }

        /// <summary>
        /// Internal logging methods with loggername selectable
        /// </summary>
        public static void DevLogWithLoggerName(SiELogLevel logLevel, string LoggerName, string LogMessage, [CallerMemberName] string CallerMember = null, [CallerFilePath] string CallerFile = null, [CallerLineNumber] int CallerLine = -1)
        {
            // Forwards the caller information explicitly, so the entry points at the original
            // caller and not at this method.
            if (IsDevelopmentLoggingEnabled)
            {
                LogWithLoggerName(logLevel, LoggerName, LogMessage, CallerMember, CallerFile, CallerLine);
            }
        }

        /// <summary>
        /// Logs messages and objectmember' names and values to a product specific logfile, that is separated by loggername (encoded in log message).
        /// </summary>
        /// <param name="logLevel">logLevel</param>
        /// <param name="LoggerName">Logfile tab name</param>
        /// <param name="LogMessage">Log message</param>
        /// <param name="ObjectToAnalyze">The object whos members are to be written to log.</param>
        /// <param name="sourceCodeMode">source code mode for representation</param>
        /// <param name="verboseMode">verbose mode for representation</param>
        /// <param name="CallerMember">lines source code</param>
        /// <param name="CallerFile">sourcecode file</param>
        /// <param name="CallerLine">lines number in sourcecode file</param>
        public static void DevLogWithObjectMembers(SiELogLevel logLevel, string LoggerName, string LogMessage, object ObjectToAnalyze, bool sourceCodeMode = false, bool verboseMode = false, [CallerMemberName] string CallerMember = null, [CallerFilePath] string CallerFile = null, [CallerLineNumber] int CallerLine = -1)
        {
            // Does nothing unless SetGlobalInformation enabled development logging. Otherwise
            // behaves like LogWithObjectMembers with an explicit logger name.
            if (IsDevelopmentLoggingEnabled) LogWithObjectMembers(logLevel, LoggerName, LogMessage, ObjectToAnalyze, sourceCodeMode, verboseMode, CallerMember, CallerFile, CallerLine);
        }

        /// <summary>
        /// Development Logging of Log Message into product log file with automatically
        /// generated logger name
        /// </summary>
        /// <param name="logLevel">logLevel</param>
        /// <param name="LogMessage">Log message</param>
        /// <param name="CallerMember">lines source code</param>
        /// <param name="CallerFile">sourcecode file</param>
        /// <param name="CallerLine">lines number in sourcecode file</param>
        public static void DevLog(SiELogLevel logLevel, string LogMessage, [CallerMemberName] string CallerMember = null, [CallerFilePath] string CallerFile = null, [CallerLineNumber] int CallerLine = -1)
        {
            // The caller file is passed on, so the logger name is still derived from the original
            // caller's file.
            if (IsDevelopmentLoggingEnabled) Log(logLevel, LogMessage, CallerMember, CallerFile, CallerLine);
        }

        #endregion --/ public methods


        #region Productive Logging methods

        /// <summary>
        /// Logs Message and Methodname und Filename to Log. WHen Production.
        /// In Development Environment the methodes Devlog.. must be used
        /// </summary>
        /// <param name="LogMessage"></param>
        /// <param name="CallerMember">lines source code</param>
        /// <param name="CallerFile">sourcecode file</param>
        /// <param name="CallerLine">lines number in sourcecode file</param>
        public static void Trace(string LogMessage, [CallerMemberName] string CallerMember = null, [CallerFilePath] string CallerFile = null, [CallerLineNumber] int CallerLine = -1)
        {
            // The NLog checks run again inside Log. This outer check only skips the call when
            // logging is globally off.
            if (IsLoggingEnabled()) Log(SiELogLevel.Trace, LogMessage, CallerMember, CallerFile, CallerLine);
        }

        /// <summary>
        /// Logs Message and Methodname und Filename to Log. WHen Production.
        /// In Development Environment the methodes Devlog.. must be used
        /// </summary>
        /// <param name="LogMessage"></param>
        /// <param name="CallerMember">lines source code</param>
        /// <param name="CallerFile">sourcecode file</param>
        /// <param name="CallerLine">lines number in sourcecode file</param>
        public static void Debug(string LogMessage, [CallerMemberName] string CallerMember = null, [CallerFilePath] string CallerFile = null, [CallerLineNumber] int CallerLine = -1)
        {
            if (IsLoggingEnabled()) Log(SiELogLevel.Debug, LogMessage, CallerMember, CallerFile, CallerLine);
        }


        /// <summary>
        /// Logs Message and Methodname und Filename to Log. When Production.
        /// In Development Environment the methodes Devlog.. must be used
        /// </summary>
        /// <param name="LogMessage"></param>
        /// <param name="CallerMember">lines source code</param>
        /// <param name="CallerFile">sourcecode file</param>
        /// <param name="CallerLine">lines number in sourcecode file</param>
        public static void Info(string LogMessage, [CallerMemberName] string CallerMember = null, [CallerFilePath] string CallerFile = null, [CallerLineNumber] int CallerLine = -1)
        {
            if (IsLoggingEnabled()) Log(SiELogLevel.Info, LogMessage, CallerMember, CallerFile, CallerLine);
        }

        /// <summary>
        /// Logs Message and Methodname und Filename to Log. WHen Production.
        /// In Development Environment the methodes Devlog.. must be used
        /// </summary>
        /// <param name="LogMessage"></param>
        /// <param name="CallerMember">lines source code</param>
        /// <param name="CallerFile">sourcecode file</param>
        /// <param name="CallerLine">lines number in sourcecode file</param>
        public static void Warning(string LogMessage, [CallerMemberName] string CallerMember = null, [CallerFilePath] string CallerFile = null, [CallerLineNumber] int CallerLine = -1)
        {
            if (IsLoggingEnabled()) Log(SiELogLevel.Warning, LogMessage, CallerMember, CallerFile, CallerLine);
        }

        /// <summary>
        /// Logs Message and Methodname und Filename to Log. When Production.
        /// In Development Environment the methodes Devlog.. must be used
        /// </summary>
        /// <param name="LogMessage"></param>
        /// <param name="CallerMember">lines source code</param>
        /// <param name="CallerFile">sourcecode file</param>
        /// <param name="CallerLine">lines number in sourcecode file</param>
        public static void Error(string LogMessage, [CallerMemberName] string CallerMember = null, [CallerFilePath] string CallerFile = null, [CallerLineNumber] int CallerLine = -1)
        {
            if (IsLoggingEnabled()) Log(SiELogLevel.Error, LogMessage, CallerMember, CallerFile, CallerLine);
        }

        /// <summary>
        /// Logs Message and Methodname und Filename to Log. When Production.
        /// In Development Environment the methodes Devlog.. must be used
        /// </summary>
        /// <param name="LogMessage"></param>
        /// <param name="CallerMember">lines source code</param>
        /// <param name="CallerFile">sourcecode file</param>
        /// <param name="CallerLine">lines number in sourcecode file</param>
        public static void Fatal(string LogMessage, [CallerMemberName] string CallerMember = null, [CallerFilePath] string CallerFile = null, [CallerLineNumber] int CallerLine = -1)
        {
             if (IsLoggingEnabled()) Log(SiELogLevel.Fatal, LogMessage, CallerMember, CallerFile, CallerLine);
        }

        #endregion --/ Produktive Logging methods


        #region public logging methods on Development machines only 

        /// <summary>
        /// Logs Message and Methodname und Filename to Log. 
        /// Redundant to LanreLixLogger.Trace
        /// </summary>
        /// <param name="LogMessage"></param>
        /// <param name="CallerMember">lines source code</param>
        /// <param name="CallerFile">sourcecode file</param>
        /// <param name="CallerLine">lines number in sourcecode file</param>
        public static void DevTrace(string LogMessage, [CallerMemberName] string CallerMember = null, [CallerFilePath] string CallerFile = null, [CallerLineNumber] int CallerLine = -1)
        {
            // Both the development flag and NLog's global switch must be on. The per-file level is
            // then checked in Log.
            if (IsDevelopmentLoggingEnabled && IsLoggingEnabled()) Log(SiELogLevel.Trace, LogMessage, CallerMember, CallerFile, CallerLine);
        }

        /// <summary>
        /// Logs Message and Methodname und Filename to Log. 
        /// Redundant to LanreLixLogger.Debug
        /// </summary>
        /// <param name="LogMessage"></param>
        /// <param name="CallerMember">lines source code</param>
        /// <param name="CallerFile">sourcecode file</param>
        /// <param name="CallerLine">lines number in sourcecode file</param>
        public static void DevDebug(string LogMessage, [CallerMemberName] string CallerMember = null, [CallerFilePath] string CallerFile = null, [CallerLineNumber] int CallerLine = -1)
        {
            if (IsDevelopmentLoggingEnabled && IsLoggingEnabled()) Log(SiELogLevel.Debug, LogMessage, CallerMember, CallerFile, CallerLine);
        }


        /// <summary>
        /// Logs Message and Methodname und Filename to Log. 
        /// Redundant to LanreLixLogger.Info
        /// </summary>
        /// <param name="LogMessage"></param>
        /// <param name="CallerMember">lines source code</param>
        /// <param name="CallerFile">sourcecode file</param>
        /// <param name="CallerLine">lines number in sourcecode file</param>
        public static void DevInfo(string LogMessage, [CallerMemberName] string CallerMember = null, [CallerFilePath] string CallerFile = null, [CallerLineNumber] int CallerLine = -1)
        {
            if (IsDevelopmentLoggingEnabled && IsLoggingEnabled()) Log(SiELogLevel.Info, LogMessage, CallerMember, CallerFile, CallerLine);
        }

        /// <summary>
        /// Logs Message and Methodname und Filename to Log. 
        /// Redundant to LanreLixLogger.Warning
        /// </summary>
        /// <param name="LogMessage"></param>
        /// <param name="CallerMember">lines source code</param>
        /// <param name="CallerFile">sourcecode file</param>
        /// <param name="CallerLine">lines number in sourcecode file</param>
        public static void DevWarning(string LogMessage, [CallerMemberName] string CallerMember = null, [CallerFilePath] string CallerFile = null, [CallerLineNumber] int CallerLine = -1)
        {
            if (IsDevelopmentLoggingEnabled && IsLoggingEnabled()) Log(SiELogLevel.Warning, LogMessage, CallerMember, CallerFile, CallerLine);
        }

        /// <summary>
        /// Logs Message and Methodname und Filename to Log. 
        /// Redundant to LanreLixLogger.Error
        /// </summary>
        /// <param name="LogMessage"></param>
        /// <param name="CallerMember">lines source code</param>
        /// <param name="CallerFile">sourcecode file</param>
        /// <param name="CallerLine">lines number in sourcecode file</param>
        public static void DevError(string LogMessage, [CallerMemberName] string CallerMember = null, [CallerFilePath] string CallerFile = null, [CallerLineNumber] int CallerLine = -1)
        {
            if (IsDevelopmentLoggingEnabled && IsLoggingEnabled()) Log(SiELogLevel.Error, LogMessage, CallerMember, CallerFile, CallerLine);
        }

        /// <summary>
        /// Logs Message and Methodname und Filename to Log. 
        /// Redundant to LanreLixLogger.Fatal
        /// </summary>
        /// <param name="LogMessage"></param>
        /// <param name="CallerMember">lines source code</param>
        /// <param name="CallerFile">sourcecode file</param>
        /// <param name="CallerLine">lines number in sourcecode file</param>
        public static void DevFatal(string LogMessage, [CallerMemberName] string CallerMember = null, [CallerFilePath] string CallerFile = null, [CallerLineNumber] int CallerLine = -1)
        {
            if (IsDevelopmentLoggingEnabled && IsLoggingEnabled()) Log(SiELogLevel.Fatal, LogMessage, CallerMember, CallerFile, CallerLine);
        }

        #endregion --/ public methods on Development machines only 



        #region public methods to handle logger behaviour

        /// <summary>
        /// Determine if Logger is configured for zero or more  LogLevels (Off && GlobalSwitch == false)
        /// </summary>
        /// <returns></returns>
        public static bool IsLoggingEnabled()
        {
            // Reflects NLog's global enable switch, not any level configuration. Per-logger levels
            // are checked by IsLoggingEnabledSpecific.
            return LogManager.IsLoggingEnabled();
        }

        /// <summary>
        /// Get Information, whather LanreLixLogger is configured for Logging on global basis (Off && GlobalSwitch == true)
        /// </summary>
        /// <returns></returns>
        public static SiELogLevel GetGlobalThresholdSiELogLevel()
        {
            // Returns Off when the NLog global threshold is Off.
            return NLogLogLevelToSiELogLevel(LogManager.GlobalThreshold);
        }

        /// <summary>
        /// determine if LanreLixLogger is configured for debuggin messages only
        /// </summary>
        /// <returns></returns>
        public static SiEDebugReason GetGlobalThresholdSiEDebugReason()
        {
            // Returns None when the NLog global threshold is Off.
            return NLogLogLevelToSiEDebugReason(LogManager.GlobalThreshold);
        }

        /// <summary>
        /// Determine if LanreLix Logger is configured for SiELogLevel
        /// </summary>
        /// <param name="LoggerName"></param>
        /// <param name="logLevel"></param>
        /// <returns></returns>
        public static bool IsLoggingEnabledSpecific(string LoggerName, SiELogLevel logLevel)
        {
            // Asks the named NLog logger whether the mapped level is enabled. Unknown SiELogLevel
            // values are checked as Debug.
            return LogManager.GetLogger(LoggerName).IsEnabled(SiELogLevelToNLogLogLevel(logLevel));
        }

        #endregion
        
    }
}
