using System;
using System.Diagnostics;
using System.Threading;

namespace Tridion.SmartTarget.Utils
{
    /// <summary>
    /// Implements a Measurement class which can be used with the using statement to encapsulate a performance measurment
    /// </summary>
    /// <example>
    /// This sample logs a performance measurement along with additional details:
    /// <code>
    /// using (new Measurement("Method Name"))
    /// {
    ///   Console.WriteLine("Some Code");
    /// } // Dispose will be called at this point on the Measurement instance and will log the measurement
    /// </code>
    /// </example>
    internal class Measurement : IDisposable
    {
        private readonly string _id;
        /// <summary>
        /// Output appears only if a trace source with this name is configured at Verbose level or
        /// lower.
        /// </summary>
        private const string TraceSourceName = "XoPerformanceLogger";
        private static readonly TraceSource _traceSource = new TraceSource(TraceSourceName);

        /// <summary>
        /// Timing starts at construction, so the measurement covers everything from new Measurement
        /// to Dispose.
        /// </summary>
        private readonly Stopwatch _watch = Stopwatch.StartNew();

        /// <summary>
        /// Creates a measurement with a user defined id
        /// </summary>
        /// <param name="id">User defined id and description for this performance measurement - will be logged on disposal</param>
        public Measurement(string id)
        {
            _id = id;
        }

        /// <summary>
        /// Creates a new measurement which will use the <i>type.name()</i> of the calling Method as a name for the measurement
        /// </summary>
        public Measurement()
        {
            // Frame 1 is the constructor's caller. A null ReflectedType yields a name starting
            // with ".".
            var method = new StackTrace().GetFrame(1).GetMethod();
            _id = method.ReflectedType?.Name + "." + method.Name;
        }

        /// <summary>
        /// Can be used to get current method info (used for Measurements)
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentMethodName()
        {
            var method = new StackTrace().GetFrame(1).GetMethod();
            return method.ReflectedType?.Name + "." + method.Name;
        }

        public void Dispose()
        {
            _watch.Stop();
            // Runs of 300 ms or more get a " (LONG)" suffix so they are easy to spot in the log.
            var bigResultPostfix = _watch.ElapsedMilliseconds >= 300 ? " (LONG)" : "";
            int thead = Thread.CurrentThread.ManagedThreadId;
            long milliseconds = _watch.ElapsedMilliseconds;
            var message = $"Performance result [thread: {thead}] '{_id}': {milliseconds} ms{bigResultPostfix}.";
            _traceSource.TraceEvent(TraceEventType.Verbose, 0, message);
        }
    }
}
