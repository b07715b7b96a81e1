/*
 * Runs the application: clears the stored decryption passwords once, sets up Windows Forms
 * rendering, then opens a new main form and opens a fresh one again whenever Rerun is true after
 * it closes.
 */
using System;
using System.Windows.Forms;

namespace CallaVan
{
    static class CallaVanProg
    {
        public static MainForm AppMainForm;
        public static bool Rerun;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            CopyMgr.DecryptionPasswordList.Clear();
            
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            do
            {
                // Cleared before each run, so the loop ends unless code sets Rerun while this form
                // is open.
                Rerun = false;
                AppMainForm = new MainForm();
                Application.Run(AppMainForm);
            } while (Rerun);
        }
    }
}
