using System;
using System.Linq;

namespace Garletor.Web.Experience.Client.Proxies.Query
{
    internal static class WireName
    {
        /// <summary>
        /// The upper-case name the query service knows an enum value by (the value may also carry a builder name).
        /// </summary>
        internal static string ToWireName(this Enum value)
        {
            Type type = value.GetType();
            return Enum.GetNames(type).First(name => name == name.ToUpperInvariant() && Equals(Enum.Parse(type, name), value));
        }
    }
}
