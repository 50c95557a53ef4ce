// Stand-in for Tridion.Logging (the Content Manager's tracing library, part of a host program): Tracer's
// method-entry traces, which the host does not collect here.
using System;

namespace Tridion.Logging
{
    /// <summary>Traces method calls; a trace ends when it is disposed.</summary>
    public class Tracer : IDisposable
    {
        private static readonly Tracer _tracer = new Tracer();

        public static Tracer GetTracer()
        {
            return _tracer;
        }

        public IDisposable StartTrace(params object[] parameters)
        {
            return this;
        }

        public void Dispose()
        {
        }
    }
}
