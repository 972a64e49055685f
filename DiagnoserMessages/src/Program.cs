/*
 * Entry point that marks the process DPI-aware on Windows Vista or later (OS major version 6 or
 * higher, where SetProcessDPIAware exists), enables visual styles and runs frmDiagnoserMessages as
 * the main form until it closes.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace DiagnoserMessages
{
    static class Program
    {
        [DllImport("user32.dll", EntryPoint = "SetProcessDPIAware")]
        private static extern bool SetProcessDPIAware();

        [STAThread]
        static void Main()
        {
            if (Environment.OSVersion.Version.Major >= 6)
            {
                SetProcessDPIAware();
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmDiagnoserMessages());
        }
    }
}
