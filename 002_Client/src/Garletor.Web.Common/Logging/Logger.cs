using System.Diagnostics;
using System.Globalization;

namespace Garletor.Web.Experience.Logging
{
    /// <summary>
    /// Writes the Experience Optimization client's log messages to the "XoLogger" trace source (configured in the host's
    /// system.diagnostics section).
    /// </summary>
    public static class Logger
    {
        private const string TraceSourceName = "XoLogger";
        private static readonly TraceSource _traceSource = new TraceSource(TraceSourceName);

        public static void Write(TraceEventType eventType, string format, params object[] args)
        {
            if (!_traceSource.Switch.ShouldTrace(eventType))
            {
                return;
            }
            string message = args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
            _traceSource.TraceEvent(eventType, 0, message);
        }
    }
}
