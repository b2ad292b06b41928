/*
 * Starts Windows Forms on a single-threaded apartment thread and runs the main form until it
 * closes.
 */
using System;
using System.Windows.Forms;

namespace ZalleDor
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
