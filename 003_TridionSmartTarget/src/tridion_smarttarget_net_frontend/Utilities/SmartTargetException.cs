/*
 * An exception whose message is the format filled invariantly with the arguments, or the bare
 * format when there are none.
 */
using System;
using System.Globalization;

namespace Tridion.SmartTarget.Utils
{
    public class SmartTargetException : Exception
    {
        public SmartTargetException(string format, params object[] args)
            : base(args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args))
        {
        }
    }
}
