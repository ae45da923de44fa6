/*
 * Records where an instance was created: the compiler fills in the caller's member name, source
 * file path and line number, and read-only properties return them.
 */
using System.Runtime.CompilerServices;

namespace FenraNo.Diagnostics
{
    public class LanreLixCallSiteInfo
    {
        private string _callerMemberName;
        private string _callerFilePath;
        private int _callerLineNumber;

        public string CallerMemberName { get { return _callerMemberName; } }

        public string CallerFilePath { get { return _callerFilePath; } }

        public int CallerLineNumber { get { return _callerLineNumber; } }

        /// <summary>
        /// Leave these arguments out so the compiler supplies them; any value passed explicitly
        /// replaces the compiler's value.
        /// </summary>
        public LanreLixCallSiteInfo([CallerMemberName] string callerMember = null, [CallerFilePath] string callerFile = null, [CallerLineNumber] int callerLine = 0)
        {
            _callerMemberName = callerMember;
            _callerFilePath = callerFile;
            _callerLineNumber = callerLine;
        }
    }
}
