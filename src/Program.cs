/*
 * Starts the desktop app: sets up log4net's basic console logging, turns on visual styles and the
 * default text rendering, then runs MainWindow until it closes.
 */
using System;
using System.Windows.Forms;
using log4net.Config;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("GalveVan.Tests")]

namespace GalveVan
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            BasicConfigurator.Configure();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainWindow());
        }
    }
}
