using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace HelpLibManagerLauncher.Tests
{
    public class LauncherTests
    {
        /// <summary>
        /// Runs the built launcher's Main with the given command line and returns its exit code.
        /// </summary>
        private static int RunLauncher(params string[] Args)
        {
            return AppDomain.CurrentDomain.ExecuteAssembly(typeof(Registry).Assembly.Location, Args);
        }

        [Theory]
        [InlineData("/product", "VS", "/version", "100")]
        [InlineData("/product", "VS", "/version", "100", "/locale", "")]
        public void MissingOrEmptyLocaleIsRefused(params string[] Args)
        {
            Assert.Equal(5, RunLauncher(Args));
        }

        /// <summary>
        /// Switches match in any case; with no Windows registry here the check of the help key fails.
        /// </summary>
        [Fact]
        public void FullCommandLineEndsAtRegistryCheck()
        {
            Assert.Equal(1, RunLauncher("/PRODUCT", "VS", "/Version", "100", "/locale", "en-US"));
        }

        [Fact]
        public void RunningHelpLibManagerIsRefused()
        {
            string Copy = Path.Combine(Path.GetTempPath(), "HelpLibManager");
            File.Copy("/bin/sleep", Copy, true);
            ProcessStartInfo StartInfo = new ProcessStartInfo(Copy, "60");
            StartInfo.UseShellExecute = false;
            using (Process Hlm = Process.Start(StartInfo))
            {
                try
                {
                    // The copy carries its name only once exec has run in the new process.
                    for (int i = 0; i < 500 && Process.GetProcessesByName("HelpLibManager").Length == 0; i++)
                    {
                        System.Threading.Thread.Sleep(10);
                    }
                    Assert.Equal(3, RunLauncher("/product", "VS", "/version", "100", "/locale", "en-US"));
                }
                finally
                {
                    Hlm.Kill();
                    Hlm.WaitForExit();
                }
            }
        }

        [Fact]
        public void OpenSubKeyRefusesNullParent()
        {
            Exception Ex = Assert.Throws<Exception>(() =>
                    Registry.OpenSubKey(null, "SOFTWARE", false, Registry.RegWow64Options.None));
            Assert.Equal("OpenSubKey: Parent key is not open", Ex.Message);
        }
    }
}
