// Servers.exe: starts one stand-in server, named by the first argument (brightcove, dropbox, youtube,
// experience, audiencemanager, discovery, web...). Each mode is a class Servers.<Mode>Server with a static
// Run(string[] args) that serves on 127.0.0.1 until the process is stopped.
using System;
using System.Linq;
using System.Reflection;

namespace Servers
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var modes = typeof(Program).Assembly.GetTypes().Where(t => t.Name.EndsWith("Server") && t.GetMethod("Run", BindingFlags.Public | BindingFlags.Static) != null).ToList();
            var type = args.Length > 0 ? modes.FirstOrDefault(t => string.Equals(t.Name, args[0] + "Server", StringComparison.OrdinalIgnoreCase)) : null;
            if (type == null)
            {
                Console.Error.WriteLine("usage: Servers.exe <" + string.Join("|", modes.Select(t => t.Name.Substring(0, t.Name.Length - 6).ToLowerInvariant())) + "> [options]");
                return 2;
            }
            type.GetMethod("Run").Invoke(null, new object[] { args.Skip(1).ToArray() });
            return 0;
        }
    }
}
