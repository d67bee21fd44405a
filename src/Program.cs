/*
 * Validates a Help Library Manager request before running it, then starts the program and returns
 * its exit code. Main reads three required switches and refuses to start a second instance. It
 * then reads AppRoot and LocalStore from the help registry key, checks that the executable, the
 * local store and the catalog cab exist, and starts HelpLibManager.exe with the launcher's own
 * arguments. Each failed check prints a message and returns its own exitCodes value, so callers
 * can tell the reasons apart.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace HelpLibManagerLauncher
{
    /// <summary>
    /// Checks that Help Library Manager can take a request, then starts it with the launcher's own
    /// command line and returns its exit code.
    /// </summary>
    internal static class Program
    {
        static int Main(string[] args)
        {
            try
            {
                // Values holds the switch values in the same order as Switches: product, version,
                // locale.
                string[] Values = new string[3];
                string[] Switches = new string[] { "/product", "/version", "/locale" };
                for (int i = 0; i < Switches.Length; i++)
                {
                    Values[i] = GetSwitchValue(args, Switches[i]);
                    if (string.IsNullOrEmpty(Values[i]))
                    {
                        Console.WriteLine("Missing command line argument: {0}", Switches[i]);
                        return (int)exitCodes.MissingCommandLineArg;
                    }
                }

                // The check is by process name only, so any running HelpLibManager process blocks
                // the launch.
                if (Process.GetProcessesByName("HelpLibManager").Length > 0)
                {
                    Console.WriteLine("Help Library Manager is already running");
                    return (int)exitCodes.HlmAlreadyRunning;
                }

                RegistryKey HelpKey;
                try
                {
                    HelpKey = Registry.OpenSubKey(Microsoft.Win32.Registry.LocalMachine,
                            @"SOFTWARE\Microsoft\Help\v1.0", false, Registry.RegWow64Options.KEY_WOW64_64KEY);
                }
                catch (Exception Ex)
                {
                    Console.WriteLine("Help Library Manager not found: {0}", Ex.Message);
                    return (int)exitCodes.HlmNotFound;
                }
                string AppRoot = HelpKey.GetValue("AppRoot") as string;
                // An empty or missing AppRoot is turned into null, so the single test below covers
                // both a missing value and a missing executable.
                string HlmPath = string.IsNullOrEmpty(AppRoot) ? null : Path.Combine(AppRoot, "HelpLibManager.exe");
                if (HlmPath == null || !File.Exists(HlmPath))
                {
                    Console.WriteLine("Help Library Manager not found");
                    return (int)exitCodes.HlmNotFound;
                }

                string LocalStore = HelpKey.GetValue("LocalStore") as string;
                if (string.IsNullOrEmpty(LocalStore) || !Directory.Exists(LocalStore))
                {
                    Console.WriteLine("The help local store is not initialized");
                    return (int)exitCodes.LocalStoreNotInitialized;
                }

                // Product and version are joined with no separator and locale follows an
                // underscore, so /product vs /version 100 /locale en-us gives
                // CatalogInfo\vs100_en-us.cab.
                string CatalogFile = Path.Combine(Path.Combine(AppRoot, "CatalogInfo"),
                        Values[0] + Values[1] + "_" + Values[2] + ".cab");
                if (!File.Exists(CatalogFile))
                {
                    Console.WriteLine("Catalog not installed: {0}", CatalogFile);
                    return (int)exitCodes.CatalogNotInstalled;
                }

                // Each argument is wrapped in quotes, so /locale en-us becomes "/locale" "en-us"
                // and values with spaces stay whole.
                Process Hlm = Process.Start(HlmPath, "\"" + string.Join("\" \"", args) + "\"");
                Hlm.WaitForExit();
                if (Hlm.ExitCode != (int)exitCodes.OK)
                {
                    // The cast lets a known code print by name; an undefined code prints as its
                    // number.
                    Console.WriteLine("Help Library Manager exited with code {0} ({1})", Hlm.ExitCode, (exitCodes)Hlm.ExitCode);
                }
                return Hlm.ExitCode;
            }
            catch (Exception Ex)
            {
                Console.WriteLine(Ex.Message);
                return (int)exitCodes.OtherError;
            }
        }

        /// <summary>
        /// Returns the value that follows a switch, matched case-insensitively, or null when the
        /// switch or its value is not given.
        /// </summary>
        private static string GetSwitchValue(string[] Args, string Switch)
        {
            // The loop stops one short of the end, so Args[i + 1] is always in range. A switch
            // given last yields null, and if a switch repeats, the first one wins.
            for (int i = 0; i < Args.Length - 1; i++)
            {
                if (string.Equals(Args[i], Switch, StringComparison.OrdinalIgnoreCase))
                {
                    return Args[i + 1];
                }
            }
            return null;
        }
    }
}
