/*
 * Sends the library's messages to one shared trace source whose default level is Warning, so
 * informational and verbose events are dropped unless configuration lowers that level.
 */
using System;
using System.Diagnostics;
using System.Globalization;

namespace Garletor.AudienceManager.ContentDelivery.Logging
{
    /// <summary>
    /// Writes the library's messages to the trace source "Garletor.AudienceManager.ContentDelivery".
    /// </summary>
    public static class Logger
    {
        private static readonly TraceSource Source = new TraceSource("Garletor.AudienceManager.ContentDelivery", SourceLevels.Warning);

        public static void Write(TraceEventType eventType, string format, params object[] args)
        {
            // With no arguments the format is written verbatim, so braces in a plain message such
            // as "a {b}" cannot make string.Format throw.
            Source.TraceEvent(eventType, 0, args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args));
        }

        public static void LogException(Exception exception)
        {
            LogException(TraceEventType.Error, exception);
        }

        public static void LogException(TraceEventType eventType, Exception exception)
        {
            // A null exception still writes an event, with empty text.
            Source.TraceEvent(eventType, 0, exception == null ? string.Empty : exception.ToString());
        }
    }
}
