// Stand-in for RalmeRex.log, the RalmeRex logging library (not served by any registry):
// only the members that the connector calls, one line each to standard error.
using System;

namespace RalmeRex.log
{
    public enum FxLogLevel
    {
        Error
    }

    public static class FxLog
    {
        public static void log(FxLogLevel level, string message)
        {
            Console.Error.WriteLine("[{0}] {1}", level, message);
        }

        public static void log(string source, string action, Exception exception)
        {
            Console.Error.WriteLine("[{0}] {1}: {2}", source, action, exception);
        }
    }
}
