namespace MiteVex
{
    internal partial class LicenseForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.buttonExit = new System.Windows.Forms.Button();
            this.buttonDeleteRegistrationData = new System.Windows.Forms.Button();
            this.buttonRegisterProduct = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.txtLicenseKey = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtActivationKey = new System.Windows.Forms.TextBox();
            this.txtActivationName = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtRegistrationStatus = new System.Windows.Forms.TextBox();
            this.buttonSimulateError = new System.Windows.Forms.Button();
            this.buttonFreeMode = new System.Windows.Forms.Button();
            this.buttonStartTrial = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonExit
            // 
            this.buttonExit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonExit.Location = new System.Drawing.Point(174, 232);
            this.buttonExit.Name = "buttonExit";
            this.buttonExit.Size = new System.Drawing.Size(126, 23);
            this.buttonExit.TabIndex = 0;
            this.buttonExit.Text = "&Close";
            this.buttonExit.UseVisualStyleBackColor = true;
            this.buttonExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // buttonDeleteRegistrationData
            // 
            this.buttonDeleteRegistrationData.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonDeleteRegistrationData.Location = new System.Drawing.Point(327, 197);
            this.buttonDeleteRegistrationData.Name = "buttonDeleteRegistrationData";
            this.buttonDeleteRegistrationData.Size = new System.Drawing.Size(126, 23);
            this.buttonDeleteRegistrationData.TabIndex = 1;
            this.buttonDeleteRegistrationData.Text = "&Delete Registration Data";
            this.buttonDeleteRegistrationData.UseVisualStyleBackColor = true;
            this.buttonDeleteRegistrationData.Click += new System.EventHandler(this.btnDeleteRegistrationData_Click);
            // 
            // buttonRegisterProduct
            // 
            this.buttonRegisterProduct.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonRegisterProduct.Location = new System.Drawing.Point(174, 197);
            this.buttonRegisterProduct.Name = "buttonRegisterProduct";
            this.buttonRegisterProduct.Size = new System.Drawing.Size(126, 23);
            this.buttonRegisterProduct.TabIndex = 2;
            this.buttonRegisterProduct.Text = "&Register using XML file";
            this.buttonRegisterProduct.UseVisualStyleBackColor = true;
            this.buttonRegisterProduct.Click += new System.EventHandler(this.btnRegisterProduct_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(6, 53);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(141, 17);
            this.label1.TabIndex = 3;
            this.label1.Text = "License Key:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // txtLicenseKey
            // 
            this.txtLicenseKey.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtLicenseKey.Location = new System.Drawing.Point(153, 50);
            this.txtLicenseKey.Name = "txtLicenseKey";
            this.txtLicenseKey.ReadOnly = true;
            this.txtLicenseKey.Size = new System.Drawing.Size(234, 20);
            this.txtLicenseKey.TabIndex = 4;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(9, 90);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(138, 17);
            this.label2.TabIndex = 5;
            this.label2.Text = "Activation Key:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // txtActivationKey
            // 
            this.txtActivationKey.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtActivationKey.Location = new System.Drawing.Point(153, 87);
            this.txtActivationKey.Name = "txtActivationKey";
            this.txtActivationKey.ReadOnly = true;
            this.txtActivationKey.Size = new System.Drawing.Size(234, 20);
            this.txtActivationKey.TabIndex = 6;
            // 
            // txtActivationName
            // 
            this.txtActivationName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtActivationName.Location = new System.Drawing.Point(153, 19);
            this.txtActivationName.Name = "txtActivationName";
            this.txtActivationName.ReadOnly = true;
            this.txtActivationName.Size = new System.Drawing.Size(234, 20);
            this.txtActivationName.TabIndex = 7;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(0, 22);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(147, 17);
            this.label3.TabIndex = 8;
            this.label3.Text = "Registration name:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.txtLicenseKey);
            this.groupBox1.Controls.Add(this.txtActivationKey);
            this.groupBox1.Controls.Add(this.txtActivationName);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Location = new System.Drawing.Point(21, 51);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(432, 128);
            this.groupBox1.TabIndex = 9;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Registration Data";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(22, 21);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(99, 13);
            this.label4.TabIndex = 10;
            this.label4.Text = "Registration Status:";
            // 
            // txtRegistrationStatus
            // 
            this.txtRegistrationStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtRegistrationStatus.Location = new System.Drawing.Point(132, 18);
            this.txtRegistrationStatus.Name = "txtRegistrationStatus";
            this.txtRegistrationStatus.ReadOnly = true;
            this.txtRegistrationStatus.Size = new System.Drawing.Size(321, 20);
            this.txtRegistrationStatus.TabIndex = 11;
            // 
            // buttonSimulateError
            // 
            this.buttonSimulateError.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonSimulateError.Location = new System.Drawing.Point(327, 232);
            this.buttonSimulateError.Name = "buttonSimulateError";
            this.buttonSimulateError.Size = new System.Drawing.Size(126, 23);
            this.buttonSimulateError.TabIndex = 14;
            this.buttonSimulateError.Text = "Simulate license error";
            this.buttonSimulateError.UseVisualStyleBackColor = true;
            this.buttonSimulateError.Click += new System.EventHandler(this.buttonSimulateError_Click);
            // 
            // buttonFreeMode
            // 
            this.buttonFreeMode.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonFreeMode.ForeColor = System.Drawing.Color.DarkRed;
            this.buttonFreeMode.Location = new System.Drawing.Point(25, 197);
            this.buttonFreeMode.Name = "buttonFreeMode";
            this.buttonFreeMode.Size = new System.Drawing.Size(126, 23);
            this.buttonFreeMode.TabIndex = 15;
            this.buttonFreeMode.Text = "Run &FREE version!";
            this.buttonFreeMode.UseVisualStyleBackColor = true;
            this.buttonFreeMode.Click += new System.EventHandler(this.buttonDemoMode_Click);
            // 
            // buttonStartTrial
            // 
            this.buttonStartTrial.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonStartTrial.Location = new System.Drawing.Point(24, 232);
            this.buttonStartTrial.Name = "buttonStartTrial";
            this.buttonStartTrial.Size = new System.Drawing.Size(126, 23);
            this.buttonStartTrial.TabIndex = 13;
            this.buttonStartTrial.Text = "Start 30-Day &Trial";
            this.buttonStartTrial.UseVisualStyleBackColor = true;
            this.buttonStartTrial.Visible = false;
            this.buttonStartTrial.Click += new System.EventHandler(this.btnStartTrial_Click);
            // 
            // LicenseForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(475, 267);
            this.Controls.Add(this.buttonFreeMode);
            this.Controls.Add(this.buttonSimulateError);
            this.Controls.Add(this.buttonStartTrial);
            this.Controls.Add(this.txtRegistrationStatus);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buttonRegisterProduct);
            this.Controls.Add(this.buttonDeleteRegistrationData);
            this.Controls.Add(this.buttonExit);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Name = "LicenseForm";
            this.Text = "Product registration";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainLicenseForm_FormClosing);
            this.Shown += new System.EventHandler(this.MainLicenseForm_Shown);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button buttonExit;
        private System.Windows.Forms.Button buttonDeleteRegistrationData;
        private System.Windows.Forms.Button buttonRegisterProduct;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtLicenseKey;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtActivationKey;
        private System.Windows.Forms.TextBox txtActivationName;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtRegistrationStatus;
        private System.Windows.Forms.Button buttonSimulateError;
        private System.Windows.Forms.Button buttonFreeMode;
        private System.Windows.Forms.Button buttonStartTrial;
    }
}
