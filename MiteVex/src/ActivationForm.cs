/*
 * Runs license activation in a modal wait dialog. The constructor checks the key locally against
 * the template, customer name and product ID, starts the server request and then blocks in
 * ShowDialog until the form closes. The completion and exception callbacks record the outcome
 * under licenseCancelLock and use Invoke to close or retry on the form's thread. Cancel shares
 * that lock and is ignored once serverCommunicationDone is set. Callers read IsActivated and the
 * license properties after construction.
 */
using SoftActivate.Licensing;
using System;
using System.Windows.Forms;

namespace MiteVex
{
    /// <summary>
    /// This form is shown to the user while contacting the remote server.
    /// </summary>
    internal class ActivationForm : Form
    {
        public const int DEFUNCT_PRODUCT_ID = -1;
        public string ActivationKey { get; private set; }
        public string HardwareId { get; private set; }
        public DateTime LicenseExpirationDate { get; private set; }
        public bool IsActivated { get; private set; }
        public bool RetryFlag = false;
        /// <summary>
        /// Each failure decrements this before deciding. Starting at 3, the first and second
        /// failures retry silently (2 and 1 left) and the third prompts the user. The count keeps
        /// dropping below zero, so every later failure prompts as well.
        /// </summary>
        private int autoRetryLimit = 3;
        private LicensingClient licensingClient;
        private bool userCanceled = false;
        private bool serverCommunicationDone = false;
        private object licenseCancelLock = new object();                // this one prevents user from clicking the Cancel button in the middle
                                                                        // of receiving server response, prevents the cancel from going through.

        LicenseForm.StatusReportDelegate statusReporter = null;

        private System.ComponentModel.IContainer components = null;
        private Label actionLabel;
        private ProgressBar progressBar;
        private Button buttonCancel;

        /// <summary>
        /// If the key fails to parse or fails validation, this returns early without showing the
        /// dialog, and IsActivated stays false.
        /// </summary>
        public ActivationForm(string actionText, string licenseKey, string userName, LicenseTemplate template, int validationProductId, bool useLocalHost, LicenseForm.StatusReportDelegate _statusReporter)
        {
            // init form
            InitializeComponent();
            actionLabel.Text = actionText + " (requires internet. May take a couple of minutes.)";

            statusReporter = _statusReporter;

            IsActivated = false;

            // check for defunct licenses
            if (template.ContainsValidationField("ProductId") == false)
            {
                // The field is added only when the template lacks it and a positive product ID was
                // given; otherwise the template is used unchanged.
                if (validationProductId > 0)
                    template.AddValidationField("ProductId", LicenseKeyFieldType.Integer, 32, 800);
            }

            // verify the key and get the validation data
            KeyValidator keyValidator;
            try
            {
                keyValidator = new KeyValidator(template, licenseKey);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message + "\r\n\r\nCannot activate product.\r\n\r\nPlease contact support@licensing.example for a valid license.");
                IsActivated = false;
                return;
            }

            byte[] validationData = null;
            keyValidator.SetValidationData("CustomerName", userName);
            keyValidator.SetValidationData("ProductId", validationProductId);

            // Only a key that passes with the name and product ID set above yields the validation
            // data sent to the server.
            if (keyValidator.IsKeyValid())
            {
                // key is valid, query server for validation of CustomerName + Product ID
                validationData = keyValidator.QueryValidationData();
            }
            else
            {
                // key is not valid, wrong CustomerName / Product ID
                MessageBox.Show("License key is not valid, or is for the wrong Customer or Product ID.");
                return;
            }

            // use the SoftActivate library to communicate with the server
            string url = useLocalHost ? "http://localhost/LicensingService/" : "http://203.0.113.10/LicensingService/";
            template.SetSigningServiceParameters("ActivationName=" + userName);
            licensingClient = new LicensingClient(url, template, licenseKey, validationData, validationProductId);
            licensingClient.OnLicensingException += OnLicensingException;
            // The handlers are attached before the request starts so that no callback can fire
            // without one.
            licensingClient.OnLicensingComplete += OnLicensingComplete;

            if (statusReporter != null)
                statusReporter("Contacting server at URL " + url + " to activate product ID " + validationProductId + " for username " + userName, 0);

            // begin server communication
            serverCommunicationDone = false;
            licensingClient.BeginAcquireLicense();
            // Blocks the constructor until a callback or the Cancel button closes the form.
            ShowDialog();
        }

        /// <summary>
        /// The result is copied under the lock so that a concurrent Cancel click sees
        /// serverCommunicationDone and leaves it alone. If the user has already cancelled, the form
        /// is closed and no Invoke is made.
        /// </summary>
        private void OnLicensingComplete()
        {
            lock(licenseCancelLock)
            {
                serverCommunicationDone = true;
                IsActivated = true;
                ActivationKey = licensingClient.ActivationKey;
                HardwareId = licensingClient.HardwareId;
                LicenseExpirationDate = licensingClient.LicenseExpirationDate;
            }

            if (statusReporter != null)
                statusReporter("Activation successful", 0);

            if (userCanceled)
                return;

            this.Invoke(new LicensingCompleteEventHandler(OnLicensingCompleteUI));
        }

        private void OnLicensingCompleteUI()
        {
            Close();
        }

        private void OnLicensingException(Exception ex)
        {
            lock(licenseCancelLock)
            { 
                serverCommunicationDone = true;
                IsActivated = false;
                if (userCanceled)
                    return;
            }

            // we need to update the UI on the applications main thread, so we invoke this method on the main form
            this.Invoke(new LicensingExceptionEventHandler(OnLicensingExceptionUI), new object[] { ex });
        }

        /// <summary>
        /// A retry restarts the same client and returns without closing, so the dialog stays up. A
        /// message containing "Forbidden" is shown with no retry option, and RetryFlag stays false.
        /// </summary>
        private void OnLicensingExceptionUI(Exception ex)
        {
            if (--autoRetryLimit > 0) // silently retry
            {
                RetryFlag = true;
            }
            else
            {
                RetryFlag = false;
                if (!ex.Message.Contains("Forbidden"))
                {
                    if (MessageBox.Show("Error: " + ex.Message + ".\r\n\r\nTimeout error could occur if server has been idle. In this case retrying right away will be successful. Retry?", "Error", MessageBoxButtons.RetryCancel) == DialogResult.Retry)
                        RetryFlag = true;
                }
                else
                {
                    MessageBox.Show(ex.Message);
                }
            }

            if (RetryFlag)
            {
                serverCommunicationDone = false;
                licensingClient.BeginAcquireLicense();
                return;
            }

            Close();
        }

        /// <summary>
        /// If the server has already answered, the click does nothing and the callback sets the
        /// outcome. Otherwise the request is cancelled and the form closes unactivated.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            lock(licenseCancelLock)
            {
                if (serverCommunicationDone) // if server has answered, no need to stop on this dialog
                    return;

                userCanceled = true;
                licensingClient.CancelAcquiringLicense();

                IsActivated = false;
                Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The marquee bar shows activity of unknown length. ControlBox is off, so the title bar
        /// has no close button. The placeholder label text is replaced in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.actionLabel = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // actionLabel
            // 
            this.actionLabel.AutoSize = true;
            this.actionLabel.Location = new System.Drawing.Point(7, 5);
            this.actionLabel.Name = "actionLabel";
            this.actionLabel.Size = new System.Drawing.Size(82, 13);
            this.actionLabel.TabIndex = 0;
            this.actionLabel.Text = "xxxxxxxxxxxxxxx";
            // 
            // progressBar
            // 
            this.progressBar.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.progressBar.Location = new System.Drawing.Point(7, 25);
            this.progressBar.MarqueeAnimationSpeed = 20;
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(476, 23);
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar.TabIndex = 1;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(200, 69);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // ActivationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(492, 104);
            this.ControlBox = false;
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.actionLabel);
            this.Name = "ActivationForm";
            this.Text = "Please Wait";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
