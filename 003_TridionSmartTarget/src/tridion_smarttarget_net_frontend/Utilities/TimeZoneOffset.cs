using System;

namespace Tridion.SmartTarget.Utils
{
    /// <summary>
    /// The offset of the server's time zone from UTC, as hours and minutes with a sign.
    /// </summary>
    internal class TimeZoneOffset
    {
        public int Hours { get; private set; }

        public int Minutes { get; private set; }

        public bool Negative { get; private set; }

        public static TimeZoneOffset GetInstance()
        {
            TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
            return new TimeZoneOffset { Hours = Math.Abs(offset.Hours), Minutes = Math.Abs(offset.Minutes), Negative = offset < TimeSpan.Zero };
        }
    }
}
