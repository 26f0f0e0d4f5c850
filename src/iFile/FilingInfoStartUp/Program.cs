/*
 * Starts the Windows Forms application on an STA thread with visual styles on, and runs the
 * FilingInformation form until it is closed.
 */
using System;
using System.Windows.Forms;
using iFileCoreBase.Manage;

namespace iFile.FilingInfoStartUp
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
            Application.Run(new iFile.Package.FilingInformation());
        }
    }
}
