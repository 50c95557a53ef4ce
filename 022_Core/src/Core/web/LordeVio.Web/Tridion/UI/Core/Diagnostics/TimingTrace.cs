/*
 * Provides error, warning and information trace methods marked Conditional("TRACE"), so calls to
 * them are kept only where the TRACE symbol is defined. The plain overloads have empty bodies. The
 * overloads that take arguments format the message and read the managed thread id, the time of day
 * and the milliseconds, all held only in local variables.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Tridion.Web.UI.Core.Controls;

namespace Tridion.Web.UI.Core.Diagnostics
{
   /// <summary>
   /// The TimingTrace class provides specialized logging functionality 
   /// for collecting WebUI performance data.
   /// </summary>
   public static class TimingTrace
   {
      [Conditional("TRACE")]
      public static void TraceError(string message)
      {
         
      }

      [Conditional("TRACE")]
      public static void TraceWarning(string message)
      {
        
      }

      [Conditional("TRACE")]
      public static void TraceInformation(string message)
      {

      }

      [Conditional("TRACE")]
      public static void TraceError(string message, params object[] args)
      {
         // string.Format fills the numbered placeholders from args. For example, "Loaded {0} in
         // {1} ms" with ("page", 12) becomes "Loaded page in 12 ms". A placeholder index beyond
         // args.Length throws a FormatException.
         message = string.Format(message, args);
         int threadId = Thread.CurrentThread.ManagedThreadId;
         DateTime current = DateTime.Now;
         // "HH" is the 24-hour clock, so 2:05:09 PM gives "14:05:09".
         string time = current.ToString("HH:mm:ss");
         // Millisecond is always in the range 0 to 999.
         int ms = DateTime.Now.Millisecond;
      }

      [Conditional("TRACE")]
      public static void TraceWarning(string message, params object[] args)
      {
         message = string.Format(message, args);
         int threadId = Thread.CurrentThread.ManagedThreadId;
         DateTime current = DateTime.Now;
         string time = current.ToString("HH:mm:ss");
         int ms = DateTime.Now.Millisecond;
      }

      [Conditional("TRACE")]
      public static void TraceInformation(string message, params object[] args)
      {
         message = string.Format(message, args);
         int threadId = Thread.CurrentThread.ManagedThreadId;
         DateTime current = DateTime.Now;
         string time = current.ToString("HH:mm:ss");
         int ms = DateTime.Now.Millisecond;
      }
   }
}
