/*
 * Starts the application: takes an optional file path from the first argument, sets up WinForms
 * rendering, the shared wait dialog and the license form, and opens the main form only if the
 * license check allows it.
 */
using ClassLibraryShared;
using System;
using System.Windows.Forms;

namespace MiteVex
{
    static class Program
    {
        const string TrialCustomerName = "Demo";
        const string TrialLicenseKey = "XXXXX-XXXXX-XXXXX-XXXXX-XXXXX";

        public static LicenseForm mainLicenseForm;

        [STAThread]
        static void Main(string[] args)
        {
            string dynamicFileName = null;

            if (args.Length > 0)
            {
                dynamicFileName = args[0];
            }

            Application.EnableVisualStyles();
            // WinForms requires this before any window is created.
            Application.SetCompatibleTextRenderingDefault(false);
            // The wait dialog is created before the main form so it is ready for use.
            EphysDataArray.WaitRecalculateForm = new WaitForCalculation();
            mainLicenseForm = new LicenseForm(TrialCustomerName, TrialLicenseKey, 400, 100, null, null, false);

            if (CheckLicense())
            {
                Application.Run(new MainForm(dynamicFileName));
            }
        }

        /// <summary>
        /// A valid license starts an asynchronous clock check and continues. An invalid one
        /// continues with a message only in the free version, where saving is disabled; otherwise
        /// the application exits.
        /// </summary>
        static bool CheckLicense()
        {
            mainLicenseForm.StartupCheck(true);

            if (!mainLicenseForm.LicenseValid)
            {
                if (mainLicenseForm.IsFreeVersion)
                {
                    MessageBox.Show("You are running a FREE version. All analysis features are fully functional, but files cannot be saved.");
                    return true;
                }
                else
                {
                    MessageBox.Show("License invalid. Application will now exit.");
                    return false;
                }
            }
            else
            {
                mainLicenseForm.CheckClockManipulationAsynchronous();
                return true;
            }
        }
    }
}
