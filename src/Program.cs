/*
 * Starts the test window on a single-threaded apartment thread.
 */
using System;
using System.Windows.Forms;

namespace Test.AdoxcWCF
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new Form1());
        }
    }
}
