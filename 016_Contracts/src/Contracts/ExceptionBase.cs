/*
 * Abstract exception base that can carry a stack trace given as a string, which StackTrace reports
 * in place of the runtime trace. ToString then prints the type name, the message, that trace and
 * the inner exception.
 */
using System;
using System.Text;

namespace Tridion.Remoting.Contracts
{
    public abstract class ExceptionBase : Exception
    {
        private string _stackTrace;

        protected ExceptionBase(string message) : base(message) { }
        protected ExceptionBase(string message, Exception cause) : base(message, cause) { }
        protected ExceptionBase(string message, string stackTrace, Exception cause) : base(message, cause)
        {
            this._stackTrace = stackTrace;
        }

        public override string StackTrace
        {
            get
            {
                // The two shorter constructors leave this null, so the runtime trace is used. An
                // empty supplied string still wins over it.
                if (_stackTrace != null)
                {
                    return _stackTrace;
                }
                return base.StackTrace;
            }
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(GetType().FullName);
            builder.Append(": ");
            builder.Append(Message);
            builder.Append(Environment.NewLine);
            if (!string.IsNullOrWhiteSpace(StackTrace))
            {
                builder.Append(StackTrace);
            }
            if (InnerException != null) {
                builder.Append(Environment.NewLine);
                // Append(object) uses the inner exception's ToString, after a line break.
                builder.Append(InnerException);
            }
            return builder.ToString();
        }
    }
}
