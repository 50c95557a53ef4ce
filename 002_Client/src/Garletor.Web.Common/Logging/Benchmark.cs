using System;
using System.Diagnostics;

namespace Garletor.Web.Experience.Logging
{
    /// <summary>
    /// Logs the time elapsed between its creation and its disposal, formatted into the given message ({0} = milliseconds).
    /// </summary>
    public class Benchmark : IDisposable
    {
        private readonly string _format;
        private readonly Stopwatch _watch = Stopwatch.StartNew();

        public Benchmark(string format)
        {
            _format = format;
        }

        public void Dispose()
        {
            _watch.Stop();
            Logger.Write(TraceEventType.Verbose, _format, _watch.ElapsedMilliseconds);
        }
    }
}
