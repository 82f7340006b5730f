/*
 * Launches HelpLibManager.exe from the AppRoot of the first subkey under
 * HKLM\SOFTWARE\Microsoft\Help that has a non-empty AppRoot, passing fixed product, version,
 * locale and silent switches followed by this program's own arguments. Before launching, it polls
 * for a running HelpLibManager process so that two instances do not overlap. Only one launch
 * happens, and it is not waited on. All messages and errors go to standard error.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using Microsoft.Win32;
using System.Threading;

namespace InstallHelp {
    class Program {
        static void Main(string[] args) {
            // Nothing to pass through, so the program prints usage and exits without touching the
            // registry.
            if (args == null || args.Length < 1) {
                Console.Error.WriteLine(
                    "Syntax: InstallHelp args-for-HelpLibManager...\n" +
                    "  the arguments are appended to: /product VS /version 100 /locale en-US /silent "
                );
                return;
            }
            try {
                using (RegistryKey rkHelp = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Help")) {
                    if (rkHelp != null) {
                        foreach (string instance in rkHelp.GetSubKeyNames()) {
                            using (RegistryKey rkInstance = rkHelp.OpenSubKey(instance))
                            if (rkInstance != null) {
                                string appPath = rkInstance.GetValue("AppRoot") as string;
                                if (appPath != null && appPath.Length > 0) {
                                    // The root must end in a backslash so that appending the file
                                    // name forms a valid path.
                                    if (appPath[appPath.Length - 1] != '\\') {
                                        appPath += "\\";
                                    }
                                    string appExe = appPath + @"HelpLibManager.exe";
                                    // wait to exit...
                                    int k = 20;
                                    // The pre-decrement allows at most 19 waits of 3 seconds each,
                                    // about 57 seconds. If no process is running at the first
                                    // check, the loop never runs and k stays 20.
                                    while (Process.GetProcessesByName("HelpLibManager").Length > 0 && (--k) > 0) {
                                        Console.Error.WriteLine("waiting for HelpLibManager to exit... " +
                                            k.ToString(CultureInfo.InvariantCulture));
                                        Thread.Sleep(3000);
                                    }
                                    // k reaches 0 only when the process was still running on the
                                    // last check.
                                    if (k == 0) {
                                        Console.Error.WriteLine(
                                            "waiting for HelpLibManager to exit timed out; trying anyway...");
                                        Thread.Sleep(3000);
                                    }
                                    // build command line
                                    string args2 = "/product VS /version 100 /locale en-US /silent ";
                                    foreach (string arg in args) {
                                        // Arguments with spaces are wrapped in quotes so they stay
                                        // one argument, but embedded quotes are not escaped.
                                        // Trailing backslashes are doubled so they keep the closing quote.
                                        if (arg.Contains(" ")) {
                                            // For example, the argument C:\My Dir\ becomes "C:\My
                                            // Dir\\" followed by a space.
                                            args2 += "\"" + arg + new string('\\', arg.Length - arg.TrimEnd('\\').Length) + "\" ";
                                        } else {
                                            args2 += arg + " ";
                                        }
                                    }
                                    Process.Start(appExe, args2);
                                    // The method returns after the first usable instance, so any
                                    // later subkeys are ignored.
                                    return;
                                }
                            }
                        }
                    } else {
                        Console.Error.WriteLine(@"Registry key HKLM/SOFTWARE/Microsoft/Help not found");
                    }
                }
            } catch (Exception e) {
                // Registry or process-start failures are reported here, and the program then ends
                // normally.
                Console.Error.WriteLine(e.ToString());
            }
        }
    }
}
