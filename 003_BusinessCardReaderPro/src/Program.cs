using System;
using System.Windows.Forms;

namespace BusinessCardReaderPro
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
            // The form starts minimized and is not shown in the taskbar, so the tray icon is the
            // only visible interface.
            Application.Run(new frmBcrPro());
        }
    }
}
