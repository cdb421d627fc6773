/*
 * Decides whether the program runs licensed, as a trial or in free mode, using a license stored as
 * XML properties and checked against a key template. The constructor loads the stored license, and
 * StartupCheck validates it, showing this form modally when it is invalid. Validation builds a
 * LicenseTemplate from the key's group count, runs ValidateLicenseHelper on a worker thread while
 * the UI thread polls, and then PopulateLicenseFields shows the outcome. Registering from a file,
 * starting a trial and deleting the license all rewrite the same XmlKey properties and validate
 * again. Closing only hides the form, so the same instance and its flags stay usable afterwards.
 */
using System;
using System.Collections;
using System.IO;
using System.Management;
using System.Windows.Forms;
using SoftActivate.Licensing;
using SoftActivate.Licensing.CrossPlatform;
using QuaneTia;
using System.Net.Sockets;
using System.Threading; 


namespace MiteVex
{
    internal partial class LicenseForm : Form
    {
        /// <summary>
        /// Holds the stored registration as named properties; the constructor fills it with the
        /// parameterless Load, and every register, trial and delete path writes back to it.
        /// </summary>
        public XmlLicenseKey XmlKey;

        #region Constants

        public const double FREE_VERSION_MINUTES_LIMIT = -1;
        private const int TemplateSignatureSize = 109;
        private const int TemplateCharsPerGroup = 5;
        private const int TemplateBitsPerChar = 5;
        /// <summary>
        /// Raw 16-bit FeatureBitMask read from the key; it stays 0 unless the key has at least 16
        /// data bits.
        /// </summary>
        public int FeatureBits;
        /// <summary>
        /// Set only when the user stops waiting for a hung validation; StartupCheck then returns
        /// false at once.
        /// </summary>
        public bool WeirdDeadlockEncountered;

        /// <summary>
        /// Property and field names shared by the XML store and the key template; they must match
        /// on both sides for a stored license to validate.
        /// </summary>
        public const string ValidationField1CustomerName = "CustomerName";
        public const string ValidationField2ProductID = "ProductId";
        public const string PropertyNameLicenseKey = "LicenseKey";
        public const string PropertyNameActivationKey = "ActivationKey";
        public const string PropertyNameActivationHardwareId = "ActivationHardwareId";

        /// <summary>
        /// Data field names inside the key; the template places FeatureBitMask at bit offset 0 and
        /// AmplifierGain at offset 16, each 16 bits wide.
        /// </summary>
        public const string DataField1 = "FeatureBitMask";
        public const string DataField2 = "AmplifierGain";

        //unique key for calculating/validating licenses
        public const string PublicKeyCertificate = "YOUR_PUBLIC_KEY_CERTIFICATE";

        #endregion Constants

        #region Delegates
        /// <summary>
        /// Matches ValidateLicenseHelper so that ValidateLicense can start it on another thread
        /// with BeginInvoke.
        /// </summary>
        private delegate bool LicenseValidator(int productId);
        /// <summary>
        /// Called with an empty string and null action after a successful activation or a license
        /// deletion, to relaunch the interface.
        /// </summary>
        public delegate void RestartGUI_Proc(string s, Action action);
        public delegate void SetTextBoxValueDelegate(TextBox textBox, string value);
        /// <summary>
        /// Matches CheckClockManipulation so that it can be run on another thread.
        /// </summary>
        private delegate void CheckClockManipulationCaller();

        /// <summary>
        /// Passed through to ActivationForm; it is not called directly here.
        /// </summary>
        public delegate void StatusReportDelegate(string s, int logFileNum = 0);

        #endregion Delegates

        #region Private data members
        /// <summary>
        /// Name and key used by the trial button; a stored key equal to trialLicenseKey is shown as
        /// a trial.
        /// </summary>
        private readonly string trialCustomerName;
        private readonly string trialLicenseKey;
        /// <summary>
        /// Template in use, rebuilt on each ValidateLicense and on file registration;
        /// ValidateLicenseHelper adds or removes its ProductId field in place.
        /// </summary>
        private LicenseTemplate kt;
        /// <summary>
        /// Expiration dates equal to this value count as perpetual; any other date marks the
        /// license as a trial and enables the clock check.
        /// </summary>
        private readonly DateTime perpetualLicenseDate;
        /// <summary>
        /// Set after the first StartupCheck; registration relaunches the interface only once it is
        /// true.
        /// </summary>
        private bool startupCheckOccurred = false;
        /// <summary>
        /// Accepted product IDs form the half-open range [PID_RangeStart, PID_RangeStart +
        /// PID_Range); for example, 100 and 100 accept IDs 100 through 199.
        /// </summary>
        private readonly int PID_RangeStart;
        private readonly int PID_Range;

        /// <summary>
        /// Forwarded to ActivationForm for both file registration and trial activation.
        /// </summary>
        private readonly bool useLocalHost;

        /// <summary>
        /// May be null, in which case relaunch steps are skipped.
        /// </summary>
        private readonly RestartGUI_Proc restartGUI_Proc;
        private readonly StatusReportDelegate logReporter;

        #endregion

        #region Public data members
        /// <summary>
        /// Written by ValidateLicenseHelper, which can run on a worker thread, and later by
        /// CheckClockManipulation on another thread.
        /// </summary>
        public bool LicenseValid { get; private set; }
        public bool IsTrial { get; private set; }
        public bool IsFreeVersion { get; private set; }
        public bool ClockManipulationDetected { get; private set; }
        /// <summary>
        /// Entry i is true when bit i of FeatureBits is set, for bits 0 to 15.
        /// </summary>
        public bool[] HasFeature = new bool[16];
        /// <summary>
        /// Stays -1 unless the key carries at least 32 data bits, enough to hold AmplifierGain.
        /// </summary>
        public int AmpGain = -1;
        #endregion

        #region Private fields
        /// <summary>
        /// Tolerance in hours added to the current time before event-log entries or temp files
        /// count as being from the future.
        /// </summary>
        private readonly double gracePeriodHours = 2.01; // Extra two hours is just fuzz for DST issue.
        /// <summary>
        /// Null until a key passes IsKeyValid; PopulateLicenseFields reads expiry and status from
        /// it.
        /// </summary>
        private LicensingClient licensingClient;
        /// <summary>
        /// Copied from licensingClient only when the license is valid; CheckClockManipulation
        /// compares against it.
        /// </summary>
        private DateTime licenseExpirationDate;
        #endregion Private fields

        #region Constructor

        /// <summary>
        /// Builds the controls, stores the settings and loads the saved license without validating
        /// it; callers must run StartupCheck or ValidateLicense before reading LicenseValid.
        /// </summary>
        public LicenseForm(string _trialCustomerName, string _trialLicenseKey, int _productIdStartRange, 
            int _productIdRange, RestartGUI_Proc _restartGUI_Proc, StatusReportDelegate _logReporter, 
            bool _useLocalHost = false)
        {
            this.InitializeComponent();
            // The simulate-error button is hidden at every start despite the designer setting.
            this.buttonSimulateError.Visible = false;

            this.trialCustomerName = _trialCustomerName;
            this.trialLicenseKey = _trialLicenseKey;
            this.PID_RangeStart = _productIdStartRange;
            this.PID_Range = _productIdRange;
            this.restartGUI_Proc = _restartGUI_Proc;
            this.useLocalHost = _useLocalHost;

            this.logReporter = _logReporter;

            // Read in the license if it exists
            this.XmlKey = new XmlLicenseKey();
            // Parameterless Load reads the license from its default location.
            this.XmlKey.Load();
        }

        #endregion Constructor

        #region Public methods
        /// <summary>
        /// Always returns false; the ts argument is ignored.
        /// </summary>
        public bool CheckFreeVersionExpired(TimeSpan ts)
        {
            return false;
        }
        #endregion Public methods

        #region Private helper methods
        /// <summary>
        /// Run once at startup: validates the stored license and, if it fails, shows this form
        /// modally until the user registers, starts a trial, chooses free mode or closes it.
        /// Returns the final LicenseValid.
        /// </summary>
        public bool StartupCheck(bool allowFreeMode)
        {
            // Stays -1 when the store has no integer ProductId, which tells ValidateLicenseHelper
            // to validate without the product field.
            int productId = -1;
            // Only a stored customer name without a readable ProductId triggers the warning; an
            // empty store skips it.
            if (!String.IsNullOrEmpty(this.XmlKey.GetProperty(LicenseForm.ValidationField1CustomerName))
                    && !this.XmlKey.GetPropertyInt(LicenseForm.ValidationField2ProductID, ref productId))
            {
                MessageBox.Show("You appear to have an old license key.\r\n\r\nProgram will still run normally, but for future compatibility, please contact support@licensing.example for an updated license key.");
            }

            // The free-mode button appears only if the caller allows it.
            this.buttonFreeMode.Visible = allowFreeMode;
            this.ValidateLicense(productId);
            // The user gave up on a hung validation and ExitOnError has already requested
            // application exit.
            if (this.WeirdDeadlockEncountered)
                return false; 

            // Display the license form if the license is not valid
            if (!this.LicenseValid)
            {
                // The close button is hidden while the dialog is shown, so the user must pick one
                // of the registration choices; the form's own close box still only hides it.
                this.buttonExit.Visible = false;
                // Returns when the form hides, because FormClosing turns a close into Hide.
                this.ShowDialog();
                this.buttonExit.Visible = true;

                // If the license is now valid, save the registration information
                if (this.LicenseValid)
                    this.XmlKey.Save();
            }

            this.startupCheckOccurred = true;
            return this.LicenseValid;
        }

        /// <summary>
        /// Rebuilds the template from the stored key and runs ValidateLicenseHelper on a worker
        /// thread while the UI thread keeps pumping messages. If the user abandons a hung check,
        /// the application is told to exit and the fields are not refreshed; otherwise
        /// PopulateLicenseFields shows the result.
        /// </summary>
        public void ValidateLicense(int licensedProductId)
        {
            LicenseForm.LicenseValidator licenseValidatorDelegate = this.ValidateLicenseHelper;
            this.kt = this.CreateLicenseKeyTemplate(this.XmlKey);
            // A null key string gives no template, so the license is invalid without any
            // validation attempt.
            if (this.kt == null)
            {
                this.LicenseValid = false;
            }
            else
            {

                // Only the completion state of ar is used; the result is read from LicenseValid,
                // which the helper sets.
                IAsyncResult ar = licenseValidatorDelegate.BeginInvoke(licensedProductId, null, null);

                // MS seems to have a deadlock issue with this, probably with the time
                // server on the calls, so let's see if we can safeguard agsinst that.
                {
                    double elapsed = 0.0;
                    // Polling in seconds: each pass sleeps 50 ms, so the prompt appears after
                    // about 300 passes, roughly 15 seconds.
                    double pollInterval = 0.05;
                    while (!ar.IsCompleted)
                    {
                        Thread.Sleep((int)(pollInterval * 1000));
                        // Keeps the window painting and responding while the worker runs.
                        Application.DoEvents();
                        elapsed += pollInterval;
                        if (elapsed >= 15.0)
                        {
                            bool wait = (MessageBox.Show("License verifier seems to be hanging. It may be trying to contact a time server. Continue waiting?", "Warning", MessageBoxButtons.YesNo) == DialogResult.Yes);
                            if (!wait)
                            {
                                this.WeirdDeadlockEncountered = true;
                                this.LicenseValid = false; 
                                this.ExitOnError();
                                return; 
                            }
                            else
                            {
                                // Answering yes restarts the 15-second count instead of asking
                                // again at once.
                                elapsed = 0.0; 
                            }
                        }
                    }
                }
            }
            this.PopulateLicenseFields();
        }

        /// <summary>
        /// Rebuilds the status text and the field contents from LicenseValid, IsFreeVersion,
        /// licensingClient and XmlKey. It also enables the trial and free buttons only when the
        /// license is invalid.
        /// </summary>
        private void PopulateLicenseFields()
        {
            string registrationStatus = "NOT REGISTERED";
            this.buttonDeleteRegistrationData.Enabled = false;

            if (this.LicenseValid)
            {
                this.licenseExpirationDate = this.licensingClient.LicenseExpirationDate;

                // A license counts as a trial when it uses the trial key or has a non-perpetual
                // expiration date.
                if (this.XmlKey.GetProperty(LicenseForm.PropertyNameLicenseKey) == this.trialLicenseKey ||
                    (this.licenseExpirationDate != this.perpetualLicenseDate))
                {
                    // Whole days left plus one, so 2.5 days remaining shows as 3 and the last
                    // partial day shows as 1.
                    registrationStatus = "TRIAL: " + ((int)((this.licenseExpirationDate - DateTime.UtcNow).Days) + 1)
                            + " day(s) remaining.";
                    this.IsTrial = true;
                }
                else
                {
                    registrationStatus = "REGISTERED TO: " + this.XmlKey.GetProperty(LicenseForm.ValidationField1CustomerName);
                }
                this.buttonDeleteRegistrationData.Enabled = true;
            }
            else if (this.licensingClient != null)
            {
                registrationStatus = "INVALID LICENSE ";

                switch (this.licensingClient.LicenseStatus)
                {
                    case SoftActivate.Licensing.LICENSE_STATUS.Expired:
                        // Date shown as month/day/year, with no leading zeros.
                        registrationStatus += "(expired on " +
                                (this.licensingClient.LicenseExpirationDate.Month).ToString() + "/" +
                                (this.licensingClient.LicenseExpirationDate.Day).ToString() + "/" +
                                (this.licensingClient.LicenseExpirationDate.Year).ToString() + ")";
                        break;
                    case SoftActivate.Licensing.LICENSE_STATUS.InvalidActivationKey:
                        registrationStatus += "(invalid activation key)";
                        break;
                    case SoftActivate.Licensing.LICENSE_STATUS.InvalidHardwareId:
                        registrationStatus += "(invalid hardware id)";
                        break;
                    default:
                        registrationStatus += "(unknown reason)";
                        break;
                }
                this.buttonDeleteRegistrationData.Enabled = true;
            }
            else if (this.IsFreeVersion)
            {
                registrationStatus += " (FREE version)";
            }



            this.txtRegistrationStatus.Text = registrationStatus;
            this.txtActivationName.Text = this.XmlKey.GetProperty(LicenseForm.ValidationField1CustomerName);
            this.txtLicenseKey.Text = this.XmlKey.GetProperty(LicenseForm.PropertyNameLicenseKey);
            this.txtActivationKey.Text = this.XmlKey.GetProperty(LicenseForm.PropertyNameActivationKey);
            this.buttonStartTrial.Enabled = !this.LicenseValid;
            this.buttonFreeMode.Enabled = !this.LicenseValid;
        }

        /// <summary>
        /// Registers from an XML file the user picks. It checks the product ID range, activates
        /// through ActivationForm, stores the result, validates it and closes the form. The loop
        /// repeats activation while ActivationForm sets RetryFlag.
        /// </summary>
        private void btnRegisterProduct_Click(object sender, EventArgs e)
        {
            // Stays -1 when the file has no integer ProductId, and the range check then rejects
            // it.
            int pid = -1;

            // Read the license key from a file
            XmlLicenseKey newXmlLicense = new XmlLicenseKey();
            string xmlFilePath;
            // Returns without changes if the user cancels the file prompt.
            if (!newXmlLicense.PromptUserFile(out xmlFilePath))
                return;

            string reason;
            bool loadResult = newXmlLicense.Load(xmlFilePath, out reason);
            if (!loadResult)
            {
                MessageBox.Show("Error reading License file :\r\n\r\n" + reason +
                                 "\r\n\r\nPlease make sure license is a properly formatted XML file containing the customer name and license key (should be 25 letters and numbers).\r\n\r\nAlternately, you can enter the customer name and key manually.");
                return;
            }
            string customerName = newXmlLicense.GetProperty(ValidationField1CustomerName);
            newXmlLicense.GetPropertyInt(ValidationField2ProductID, ref pid);
            string licenseKey = newXmlLicense.GetProperty(PropertyNameLicenseKey);

            // The template is built from the new file's key, not from the stored one, so later
            // validation matches the key being registered.
            this.kt = this.CreateLicenseKeyTemplate(newXmlLicense);

            ActivationForm form;
            do
            {
                // Rejects IDs outside the half-open product range, with a message and no
                // activation.
                if ((pid < this.PID_RangeStart) || (pid >= (this.PID_RangeStart + this.PID_Range)))
                {
                    string product = "";
                    // Two hard-coded ID ranges get a product name in the message; other
                    // out-of-range IDs get the numeric range instead.
                    if ((pid >= 200) && (pid < 300))
                        product = "NeuroPhys";
                    else if ((pid >= 400) && (pid < 500))
                        product = "SpikeSorter";

                    if (product != "")
                    {
                        MessageBox.Show("This key is for " + product + ", which is not the current product");

                    }
                    else
                    {
                        // The upper bound shown is inclusive: start 100 with range 100 shows
                        // 100-199.
                        MessageBox.Show("This key is for product ID " + pid + ". You need a key for product IDs in the range " + this.PID_RangeStart + "-" + (this.PID_RangeStart + this.PID_Range - 1).ToString() + ".");
                    }
                    return; 
                }

                // IsActivated is checked right after construction, so this call decides the
                // outcome.
                form = new ActivationForm("Activating product...", licenseKey, customerName, kt, pid, useLocalHost, logReporter);
                if (form.IsActivated)
                {
                    // All five properties are written and saved before validation, because
                    // ValidateLicenseHelper reads them from XmlKey.
                    this.XmlKey.SetProperty(LicenseForm.ValidationField1CustomerName, customerName);
                    this.XmlKey.SetProperty(LicenseForm.ValidationField2ProductID, pid.ToString());
                    this.XmlKey.SetProperty(LicenseForm.PropertyNameLicenseKey, licenseKey);
                    this.XmlKey.SetProperty(LicenseForm.PropertyNameActivationKey, form.ActivationKey);
                    this.XmlKey.SetProperty(LicenseForm.PropertyNameActivationHardwareId, form.HardwareId);
                    this.XmlKey.Save();

                    var box = QuaneTia.Tools.ModelessMessageBoxNoButton("License Activated. Checking validity.", "", 0);

                    // Validates synchronously on the UI thread, unlike ValidateLicense, using the
                    // template built from the new file.
                    if (this.ValidateLicenseHelper(pid))
                    {
                        this.PopulateLicenseFields();
                        box.Close();
                        // The relaunch happens only after StartupCheck has completed and a
                        // relaunch callback exists; during startup the check itself carries on
                        // instead.
                        if (startupCheckOccurred && this.restartGUI_Proc != null)  // If not in startup check, means user wants to change reg info w/o rerunning app
                        {
                            MessageBox.Show("Activation successful! Interface will now relaunch.");
                            // Marks the next launch as a first run before restarting the
                            // interface.
                            Preferences.FirstRun = true; 

                            restartGUI_Proc("", null);
                        }
                        else
                        {
                            MessageBox.Show("Activation successful!");
                        }
                    }
                    else
                    {
                        box.Close();
                    }

                    // The form closes (hides) after any activation, whether validation passed or
                    // not.
                    this.Close();
                    return; 
                }
            } while (form.RetryFlag); 
        }

        /// <summary>
        /// Validates the stored key against kt and, if the key checks out, reads its feature data
        /// and asks a LicensingClient whether the license holds. It needs stored activation key,
        /// hardware ID and license key; without all three it changes nothing and returns the
        /// current LicenseValid. It may run on a worker thread.
        /// </summary>
        private bool ValidateLicenseHelper(int licensedProductId)
        {
            if (!String.IsNullOrEmpty(this.XmlKey.GetProperty(LicenseForm.PropertyNameActivationKey))
                    && !String.IsNullOrEmpty(this.XmlKey.GetProperty(LicenseForm.PropertyNameActivationHardwareId))
                    && !String.IsNullOrEmpty(this.XmlKey.GetProperty(LicenseForm.PropertyNameLicenseKey)))
            {
                // A license has been activated for the current computer already,
                // try to validate the license.
                string licenseKey = this.XmlKey.GetProperty(LicenseForm.PropertyNameLicenseKey);
                byte[] data = null;

                // Without a product ID the ProductId field is dropped and validation data shrinks
                // to the 800 bits of the customer name.
                if (licensedProductId == -1 && kt.ContainsValidationField(ValidationField2ProductID))
                {
                    kt.DeleteValidationField(ValidationField2ProductID);
                    kt.ValidationDataSize = 800;
                }
                // With a positive ID the ProductId field is restored at offset 800 if an earlier
                // call removed it; an ID of 0 or other negatives leaves the template as it is.
                if (licensedProductId > 0 && !kt.ContainsValidationField(ValidationField2ProductID))
                {
                    kt.AddValidationField(ValidationField2ProductID, LicenseKeyFieldType.Integer, 32, 800);
                    // In the license template, the value 800 is the offset since only strings can
                    // have a variable size (the string indicates itself how long it is).
                }

                // Populate the license key content
                KeyValidator keyValidator = new KeyValidator(this.kt, licenseKey);
                // Validation data uses the customer name, plus the product ID when it is positive.
                String customerName = this.XmlKey.GetProperty(LicenseForm.ValidationField1CustomerName);
                keyValidator.SetValidationData(LicenseForm.ValidationField1CustomerName, customerName);
                if (licensedProductId > 0)
                    keyValidator.SetValidationData(LicenseForm.ValidationField2ProductID, licensedProductId);

                this.IsTrial = false;

                // An out-of-range product ID fails before the key is checked, and clears both
                // validity and free mode.
                if (licensedProductId > 0)
                {
                    if (licensedProductId < this.PID_RangeStart || licensedProductId >= this.PID_RangeStart + this.PID_Range)
                    {
                        this.LicenseValid = false;
                        this.IsFreeVersion = false;
                        return false;
                    }
                }
                if (keyValidator.IsKeyValid())
                {
                    // Only query the validation data if the key is valid
                    data = keyValidator.QueryValidationData();

                    // retrieve feature bits
                    if (this.kt.DataSize >= 2 * 8)
                        this.FeatureBits = keyValidator.QueryIntKeyData(LicenseForm.DataField1);
                    if (this.kt.DataSize >= 4 * 8)
                        this.AmpGain = keyValidator.QueryIntKeyData(LicenseForm.DataField2);
                    // From FeatureBits, bits 0-15 currently reserved for 16 base features
                    for (int i = 0; i < HasFeature.Length; i++)
                    {
                        // For example, FeatureBits 5 sets entries 0 and 2.
                        HasFeature[i] = ((FeatureBits & (1 << i)) > 0);
                    }

                    // The client gets the key, its validation data and the stored hardware ID and
                    // activation key.
                    this.licensingClient = new LicensingClient(this.kt, licenseKey, data,
                        this.XmlKey.GetProperty(LicenseForm.PropertyNameActivationHardwareId),
                        this.XmlKey.GetProperty(LicenseForm.PropertyNameActivationKey));

                    // Force the application to use the local PC time.
                    this.licensingClient.TimeValidationMethod = TIME_VALIDATION_METHOD.UseLocalTime;

                    // Both outcomes clear IsFreeVersion; only this result decides LicenseValid
                    // once the key is valid.
                    if (this.licensingClient.IsLicenseValid())
                    {
                        // The license is valid
                        this.LicenseValid = true;
                        this.IsFreeVersion = false;
                    }
                    else
                    {
                        this.IsFreeVersion = false;
                        this.LicenseValid = false;
                    }
                }
            }

            return this.LicenseValid;
        }
        #endregion Control event handlers


        /// <summary>
        /// Starts CheckClockManipulation on a worker thread and returns at once; results show up
        /// later in ClockManipulationDetected and LicenseValid.
        /// </summary>
        public void CheckClockManipulationAsynchronous()
        {
            LicenseForm.CheckClockManipulationCaller checkClockManipulationDelegate =
                    new LicenseForm.CheckClockManipulationCaller(this.CheckClockManipulation);
            checkClockManipulationDelegate.BeginInvoke(null, null);
        }

        /// <summary>
        /// Only checks valid licenses with a non-perpetual expiration; when the clock appears
        /// manipulated, the license becomes invalid.
        /// </summary>
        private void CheckClockManipulation()
        {
            if (this.LicenseValid && this.licenseExpirationDate != this.perpetualLicenseDate)
            {
                // The license is still valid, but is the time going back?
                if (DetectClockManipulation(this.licenseExpirationDate))
                {
                    this.ClockManipulationDetected = true;
                    this.LicenseValid = false;
                }
            }
        }

        /// <summary>
        /// Returns true if any system event-log entry or top-level temp file is timestamped after
        /// the end of the threshold day or more than gracePeriodHours ahead of now. For example, a
        /// threshold at 14:00 gives a cutoff of 23:59:59 that same day.
        /// </summary>
        public bool DetectClockManipulation(DateTime thresholdTime)
        {
            // No reasonable check is possible after license has expired, so just use today's date.
            // We have to do it this way because the web requests only check the most recent event records
            DateTime eventCheckTime = new DateTime(thresholdTime.Year, thresholdTime.Month, thresholdTime.Day, 23, 59, 59);

            string[] res;
            // DMTF-formatted time lets WQL compare TimeGenerated; any returned event means the log
            // has entries after the threshold day.
            res = this.GetWmiPropertyList("SELECT EventIdentifier FROM Win32_NTLogEvent WHERE LogFile='system' AND TimeGenerated > '" +
                   ManagementDateTimeConverter.ToDmtfDateTime(eventCheckTime) + "'", "EventIdentifier");
            if (res.Length > 0)
                return true;

            // Entries dated more than 2.01 hours ahead of the local clock mean the clock was moved
            // back.
            res = this.GetWmiPropertyList("SELECT EventIdentifier FROM Win32_NTLogEvent WHERE LogFile='system' AND TimeGenerated > '" +
                   ManagementDateTimeConverter.ToDmtfDateTime(DateTime.Now.AddHours(this.gracePeriodHours)) + "'", "EventIdentifier");
            if (res.Length > 0)
                return true;

            // This is a much faster check and doesn't have strange DST interactions. However it's also easier to clear these files
            // compared to the register or even log files.
            string[] tempFiles = Directory.GetFiles(Path.GetTempPath(), "*.*", SearchOption.TopDirectoryOnly);
            foreach (string tempFile in tempFiles)
            {
                DateTime lastWriteTime = File.GetLastWriteTime(tempFile);
                // A file passes only if it is neither after the cutoff nor ahead of now plus
                // grace; the first file failing either test returns true.
                if (lastWriteTime <= eventCheckTime && lastWriteTime <= DateTime.Now.AddHours(this.gracePeriodHours))
                    continue;
                else
                    return true;
            }

            return false;
        }


        /// <summary>
        /// Runs a WMI query and collects the trimmed, non-blank string values of one property; null
        /// values and per-object exceptions are skipped, so no matches give an empty array.
        /// </summary>
        private string[] GetWmiPropertyList(string wqlQuery, string propertyName)
        {
            ArrayList list = new ArrayList();
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(wqlQuery);
            foreach (ManagementObject onObject in searcher.Get())
            {
                try
                {
                    if (onObject[propertyName] == null)
                        continue;

                    String propertyValue = onObject[propertyName].ToString();

                    if (!String.IsNullOrEmpty(propertyValue) && !String.IsNullOrEmpty(propertyValue.Trim()))
                        list.Add(propertyValue.Trim());
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            return list.ToArray(typeof(String)) as String[];
        }



        /// <summary>
        /// Exits only when the license is invalid or validation was abandoned; Application.Exit
        /// gives ApplicationExitCall, which FormClosing lets through.
        /// </summary>
        private void ExitOnError()
        {
            if (!this.LicenseValid || this.WeirdDeadlockEncountered)
            {
                this.LicenseValid = false;
                Application.Exit();
            }
        }

        /// <summary>
        /// Matches SetTextBoxValueDelegate.
        /// </summary>
        private void SetTextBoxValue(TextBox textBox, string value)
        {
            textBox.Text = value;
        }
        private void btnExit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Activates the built-in trial key for the first product ID in range. On success it stores
        /// the trial properties, validates them through ValidateLicense, and hides the form.
        /// </summary>
        private void btnStartTrial_Click(object sender, EventArgs e)
        {
            // Uses the current template if there is one, otherwise builds one from the trial key.
            ActivationForm form = new ActivationForm("Acquiring trial license...", this.trialLicenseKey
                                                                , this.trialCustomerName, this.kt ?? this.CreateLicenseKeyTemplate(this.trialLicenseKey), this.PID_RangeStart, useLocalHost, logReporter);
            if (form.IsActivated)
            {
                this.XmlKey.SetProperty(LicenseForm.ValidationField1CustomerName, this.trialCustomerName);
                this.XmlKey.SetProperty(LicenseForm.ValidationField2ProductID, this.PID_RangeStart.ToString());
                this.XmlKey.SetProperty(LicenseForm.PropertyNameLicenseKey, this.trialLicenseKey);
                this.XmlKey.SetProperty(LicenseForm.PropertyNameActivationKey, form.ActivationKey);
                this.XmlKey.SetProperty(LicenseForm.PropertyNameActivationHardwareId, form.HardwareId);
                this.XmlKey.Save();

                // Revalidation rebuilds kt from the saved trial key and refreshes the fields.
                this.ValidateLicense(this.PID_RangeStart);

                Thread.Sleep(250);

                this.Close();
            }

        }

        /// <summary>
        /// Asks for confirmation and deletes with relaunch allowed.
        /// </summary>
        private void btnDeleteRegistrationData_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Are you sure you want to delete license?", "Warning", MessageBoxButtons.YesNo) == DialogResult.No)
                return;
            this.DeleteLicense(suppressRelaunch: false);
        }

        /// <summary>
        /// Blanks the name, key, activation key and hardware ID, deletes the stored file and resets
        /// the form to free mode. It relaunches the interface unless suppressRelaunch is set or no
        /// callback exists. ProductId is not blanked.
        /// </summary>
        public void DeleteLicense(bool suppressRelaunch = false)
        {
            this.XmlKey.SetProperty(LicenseForm.ValidationField1CustomerName, "");
            this.XmlKey.SetProperty(LicenseForm.PropertyNameLicenseKey, "");
            this.XmlKey.SetProperty(LicenseForm.PropertyNameActivationKey, "");
            this.XmlKey.SetProperty(LicenseForm.PropertyNameActivationHardwareId, "");
            this.XmlKey.Delete();

            this.txtLicenseKey.Clear();
            this.txtActivationKey.Clear();
            this.txtActivationName.Clear();
            this.txtRegistrationStatus.Text = "NOT REGISTERED";
            this.LicenseValid = false;
            this.buttonStartTrial.Enabled = true;
            this.buttonFreeMode.Enabled = true;
            this.buttonDeleteRegistrationData.Enabled = false;
            this.IsFreeVersion = true;

            MessageBox.Show("You have deleted the license key. Will now revert to free mode.");
            if (!suppressRelaunch)
            {
                if (restartGUI_Proc != null)
                    restartGUI_Proc("", null);
            }

            // Recomputes the status from the flags, so the text set above is replaced.
            this.PopulateLicenseFields();
            this.Hide();
        }

        /// <summary>
        /// Builds the template from the stored license key string; the parameter hides the field of
        /// the same name.
        /// </summary>
        private LicenseTemplate CreateLicenseKeyTemplate(XmlLicenseKey XmlKey)
        {
            // Create the license key template - Note the values of the following
            // parameters need to match the ones you defined when you created
            // the project template in the Activation Wizard (Step 1/2).
            // This template is very basic and may not fit your needs. Please refer to
            // http://activate.softactivate.com/documentation/index.html#Tutorial3.htm

            return this.CreateLicenseKeyTemplate(XmlKey.GetProperty(LicenseForm.PropertyNameLicenseKey));
        }

        /// <summary>
        /// Sizes the template from the key: each dash-separated group holds 5 characters of 5 bits,
        /// and 109 bits go to the signature. Returns null for a null key.
        /// </summary>
        private LicenseTemplate CreateLicenseKeyTemplate(string licenseKey)
        {
            if (licenseKey == null)
                return null;

            int numberOfGroups = licenseKey.Split('-').Length;
            // For example, 5 groups give 125 - 109 = 16 data bits, enough only for FeatureBitMask,
            // and 7 groups give 66 bits, enough for both fields.
            int availableBits = numberOfGroups * LicenseForm.TemplateCharsPerGroup * LicenseForm.TemplateBitsPerChar 
                                - LicenseForm.TemplateSignatureSize;

            LicenseTemplate licenseKeyTemplate = new LicenseTemplate
            {
                CharactersPerGroup = LicenseForm.TemplateCharsPerGroup,
                NumberOfGroups = numberOfGroups,
                SignatureSize = LicenseForm.TemplateSignatureSize

            };

            licenseKeyTemplate.SetPublicKeyCertificate(LicenseForm.PublicKeyCertificate);
            licenseKeyTemplate.DataSize = availableBits;
            if (availableBits >= 16)
                licenseKeyTemplate.AddDataField(LicenseForm.DataField1, LicenseKeyFieldType.Integer, 16, 0);
            if (availableBits >= 32)
                licenseKeyTemplate.AddDataField(LicenseForm.DataField2, LicenseKeyFieldType.Integer, 16, 16);
            // Customer name is a string validation field sized 800 bits, and ProductId follows at
            // bit offset 800.
            licenseKeyTemplate.AddValidationField("CustomerName", LicenseKeyFieldType.String, 800);
            // Add customer name merely so it won't be user-specific
            licenseKeyTemplate.AddValidationField(LicenseForm.ValidationField2ProductID, LicenseKeyFieldType.Integer, 32, 800);
            // In the license template, the value 800 is the offset since only strings can
            // have a variable size (the string indicates itself how long it is).

            return licenseKeyTemplate;
        }

        /// <summary>
        /// Any close not caused by Application.Exit is cancelled and turned into Hide, so the
        /// instance and its state survive and a modal ShowDialog returns.
        /// </summary>
        private void MainLicenseForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.ApplicationExitCall)
                return;
            e.Cancel = true;
            this.Hide();
        }

        /// <summary>
        /// Forces the invalid state and exits the application through ExitOnError.
        /// </summary>
        private void buttonSimulateError_Click(object sender, EventArgs e)
        {
            this.LicenseValid = false;
            this.ExitOnError();
        }

        /// <summary>
        /// Chooses free mode: marks the license invalid and free, refreshes the fields and hides
        /// the form.
        /// </summary>
        private void buttonDemoMode_Click(object sender, EventArgs e)
        {
            this.LicenseValid = false;
            this.IsFreeVersion = true; 
            this.PopulateLicenseFields();
            this.Close();
        }

        /// <summary>
        /// Refreshes the fields each time the form is first displayed.
        /// </summary>
        private void MainLicenseForm_Shown(object sender, EventArgs e)
        {
            this.PopulateLicenseFields();
        }
    }
}
