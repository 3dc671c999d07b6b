/*
 * Runs Form1 in an STA message loop until the form closes.
 */
using System;
using System.Windows.Forms;

namespace TEST_KW_KIP6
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
