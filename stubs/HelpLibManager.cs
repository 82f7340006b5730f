// Stand-in for the Help Library Manager (HelpLibManager.exe), a host program that is not on this machine:
// it prints each argument it was started with on a line of its own, and exits.
using System;

namespace InstallHelp {
    class HelpLibManager {
        static void Main(string[] args) {
            foreach (string arg in args) {
                Console.WriteLine(arg);
            }
        }
    }
}
