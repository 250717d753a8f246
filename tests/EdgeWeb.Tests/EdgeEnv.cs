using System;
using System.IO;
using System.Threading;

namespace EdgeWeb.Tests
{
    /// <summary>
    /// Points the native stand-in at a fresh store and a system definition of the test's own.
    /// </summary>
    public static class EdgeEnv
    {
        public static string Use(string definition, string service)
        {
            string dir = Path.Combine(Path.GetTempPath(), "edgeweb-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string def = Path.Combine(dir, "system.def");
            File.WriteAllText(def, definition);
            Environment.SetEnvironmentVariable("EGHG_SYSDEF", def);
            Environment.SetEnvironmentVariable("EGHG_SERVICE", service);
            Environment.SetEnvironmentVariable("EGHG_STORE", Path.Combine(dir, "store"));
            return dir;
        }

        public static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 200; i++)
            {
                if (condition()) return true;
                Thread.Sleep(25);
            }
            return false;
        }
    }
}
