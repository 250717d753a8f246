using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using RTedge;
using Xunit;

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

        /// <summary>
        /// The definition that ships with EgWebSvr, in a fresh store.
        /// </summary>
        public static string UseShipped()
        {
            return Use(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "system.def")), "EgWebSvr");
        }

        public static bool WaitFor(Func<bool> condition, int tries = 200)
        {
            for (int i = 0; i < tries; i++)
            {
                if (condition()) return true;
                Thread.Sleep(25);
            }
            return false;
        }

        /// <summary>
        /// Starts EgWebSvr.exe as its users do, in the store that UseShipped set, and waits for its
        /// first Live tick. Needs an X display (the README runs the tests under Xvfb).
        /// </summary>
        public static Process StartService(StringBuilder log)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            ProcessStartInfo psi = new ProcessStartInfo("mono", "EgWebSvr.exe");
            psi.WorkingDirectory = dir;
            psi.UseShellExecute = false;
            psi.RedirectStandardError = true;
            Process p = Process.Start(psi);
            p.ErrorDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
            p.BeginErrorReadLine();
            Assert.True(WaitFor(() => Read("SERVICE.EgWebSvr.Live") is uint && (uint)Read("SERVICE.EgWebSvr.Live") > 0));
            return p;
        }

        /// <summary>
        /// SIGTERM, which ends EgWebSvr and lets start-site.sh end its servers.
        /// </summary>
        public static void Stop(Process p)
        {
            if (!p.HasExited) Process.Start("kill", "-TERM " + p.Id).WaitForExit();
            p.WaitForExit();
        }

        public static object Read(string name)
        {
            object value = null;
            new edge_API().EgTagRead(name, ref value, false);
            return value;
        }
    }
}
