/*
 * Runs FormMain's message loop on an STA thread until the window closes.
 */
using System;
using System.Windows.Forms;

namespace GX_Force_Program_Loader
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new FormMain());
        }
    }
}
