/*
 * Starts the main window, giving it the local HidSharp device list that it searches for USB
 * indicators.
 */
using System;
using System.Windows.Forms;

namespace SeldeRo
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm(HidSharp.DeviceList.Local));
        }
    }
}
