/*
 * Refuses to start a second copy and stops when the demo check fails. When running from a drive
 * that is not fixed, it also stops unless the USB check returns zero. Only then does it open the
 * main window, passing the first command-line argument or an empty string.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using Talsatec.Protection;
using DemoProtect;

namespace ElvoFen
{
    public static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(String[] args)
        {
            if (Program.getPrevInstance())
            {
                Application.Exit();
                return;
            }

            if (!DemoCheck.Check())
            {
                Application.Exit();
                return;
            }
             
            // The drive letter is the first character of the startup folder's parent path, so a
            // startup path of E:\Apps\ElvoFen gives "E".
            DriveInfo dInfo = new DriveInfo(Path.GetDirectoryName(Application.StartupPath).Substring(0, 1));
            if (dInfo.DriveType != DriveType.Fixed)
            {
                // Any nonzero result from CheckUSB ends startup.
                if (UsbProtect.CheckUSB(Application.StartupPath) != 0)
                {
                    Application.Exit();
                    return;
                }
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            if (args.Length > 0)
            {
                // Only args[0] is used; any further arguments are ignored.
                Application.Run(new frmElvoFen(args[0]));
            }
            else
            {
                //No command line, regular ElvoFen
                Application.Run(new frmElvoFen(""));
            }
        }

        /// <summary>
        /// Checks to see if any previous instance of this application is running on 
        /// </summary>
        private static bool getPrevInstance()
        {
            // Matching is by process name only, and the current process is in the list, so a count
            // above one means another process with this name is running.
            string processName = Process.GetCurrentProcess().ProcessName;
            Process[] processes = Process.GetProcessesByName(processName);

            if (processes.Length > 1)
                return true; //if main form is already running...
            else
                return false; //no previous instance found...
        }

    }

}
