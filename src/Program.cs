/*
 * Parses the switches, then either runs the headless self-test and returns its result as the exit
 * code, or holds a session-local named mutex while the WPF App runs. A second copy finds the first
 * one's window by either of two titles, brings it forward and exits with 0. An exception from the
 * App is written to a crash log in the temp folder and gives exit code 1.
 */
using System;
using System.IO;
using System.Threading;

namespace Vault
{
    /// <summary>AccountVault.exe entry point.</summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            BootOptions opt = BootOptions.Parse(args);

            // Headless self-test mode (no UI at all).
            if (opt.SelfTest)
            {
                // Runs before the mutex check, so a self-test can run beside an open window.
                return SelfTest.Run(opt.LogPath);
            }

            bool createdNew;
            using (new Mutex(true, "Local\\AccountVault.SingleInstance", out createdNew))
            {
                if (!createdNew)
                {
                    // Another instance: try to bring its window forward.
                    IntPtr hwnd = Native.FindWindow(null, "账号管理板");
                    if (hwnd == IntPtr.Zero) hwnd = Native.FindWindow(null, "AccountPad");
                    if (hwnd != IntPtr.Zero)
                    {
                        Native.ShowWindow(hwnd, 9);
                        Native.SetForegroundWindow(hwnd);
                    }
                    return 0;
                }

                try
                {
                    App.Options = opt;
                    var app = new App();
                    return app.Run();
                }
                catch (Exception ex)
                {
                    try { File.WriteAllText(Path.Combine(Path.GetTempPath(), "accountvault_crash.log"), ex.ToString()); }
                    catch (Exception) { }
                    return 1;
                }
            }
        }
    }
}
