/*
 * Starts the updater with Persian (fa) as both the UI and the formatting culture, then runs
 * MainForm until it closes or exits itself.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace MyMarketUpdater
{
    internal static class Program
    {
        [STAThread]
        static void Main()
        {
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("fa");
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("fa");

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
