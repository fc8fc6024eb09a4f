/*
 * Enables visual styles, then runs the main window on an STA thread until the window closes.
 */
using System;
using System.Windows.Forms;

namespace WM_SportQuantum
{
    internal static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Hauptfenster());
        }
    }
}
