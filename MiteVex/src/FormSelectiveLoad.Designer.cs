namespace MiteVex
{
    partial class FormSelectiveLoad
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.CheckBox checkBoxSpikeTimestamps;
        private System.Windows.Forms.CheckBox checkBoxSpikeWaveforms;
        private System.Windows.Forms.CheckBox checkBoxEvents;
        private System.Windows.Forms.CheckBox checkBoxContinuous;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.checkBoxSpikeTimestamps = new System.Windows.Forms.CheckBox();
            this.checkBoxSpikeWaveforms = new System.Windows.Forms.CheckBox();
            this.checkBoxEvents = new System.Windows.Forms.CheckBox();
            this.checkBoxContinuous = new System.Windows.Forms.CheckBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // checkBoxSpikeTimestamps
            // 
            this.checkBoxSpikeTimestamps.AutoSize = true;
            this.checkBoxSpikeTimestamps.Checked = true;
            this.checkBoxSpikeTimestamps.Location = new System.Drawing.Point(12, 12);
            this.checkBoxSpikeTimestamps.Name = "checkBoxSpikeTimestamps";
            this.checkBoxSpikeTimestamps.TabIndex = 0;
            this.checkBoxSpikeTimestamps.Text = "Spike timestamps";
            // 
            // checkBoxSpikeWaveforms
            // 
            this.checkBoxSpikeWaveforms.AutoSize = true;
            this.checkBoxSpikeWaveforms.Checked = true;
            this.checkBoxSpikeWaveforms.Location = new System.Drawing.Point(12, 35);
            this.checkBoxSpikeWaveforms.Name = "checkBoxSpikeWaveforms";
            this.checkBoxSpikeWaveforms.TabIndex = 1;
            this.checkBoxSpikeWaveforms.Text = "Spike waveforms";
            // 
            // checkBoxEvents
            // 
            this.checkBoxEvents.AutoSize = true;
            this.checkBoxEvents.Checked = true;
            this.checkBoxEvents.Location = new System.Drawing.Point(12, 58);
            this.checkBoxEvents.Name = "checkBoxEvents";
            this.checkBoxEvents.TabIndex = 2;
            this.checkBoxEvents.Text = "Events";
            // 
            // checkBoxContinuous
            // 
            this.checkBoxContinuous.AutoSize = true;
            this.checkBoxContinuous.Checked = true;
            this.checkBoxContinuous.Location = new System.Drawing.Point(12, 81);
            this.checkBoxContinuous.Name = "checkBoxContinuous";
            this.checkBoxContinuous.TabIndex = 3;
            this.checkBoxContinuous.Text = "Continuous data";
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(40, 112);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 4;
            this.buttonOK.Text = "OK";
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(121, 112);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 5;
            this.buttonCancel.Text = "Cancel";
            // 
            // FormSelectiveLoad
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(236, 147);
            this.Controls.Add(this.checkBoxSpikeTimestamps);
            this.Controls.Add(this.checkBoxSpikeWaveforms);
            this.Controls.Add(this.checkBoxEvents);
            this.Controls.Add(this.checkBoxContinuous);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSelectiveLoad";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Load selective";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
