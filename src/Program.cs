using System;
using System.Windows.Forms;

namespace ImplantController
{
    static class Program
    {
        /// <summary>
        /// Runs from the output folder, which holds the Settings folder.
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
