namespace MiteVex
{
    partial class ControlSpikes
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        public System.Windows.Forms.CheckBox checkBoxShowInRange;
        private System.Windows.Forms.Label labelZoom;
        private System.Windows.Forms.TextBox textBoxZoom;
        public System.Windows.Forms.TextBox textBoxStatus;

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
            ClassLibraryShared.EventAggregator.DrawHighlightedSpike -= EventAggregator_DrawHighlightedSpike;
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.checkBoxShowInRange = new System.Windows.Forms.CheckBox();
            this.labelZoom = new System.Windows.Forms.Label();
            this.textBoxZoom = new System.Windows.Forms.TextBox();
            this.textBoxStatus = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // checkBoxShowInRange
            // 
            this.checkBoxShowInRange.AutoSize = true;
            this.checkBoxShowInRange.Location = new System.Drawing.Point(0, 0);
            this.checkBoxShowInRange.Name = "checkBoxShowInRange";
            this.checkBoxShowInRange.Size = new System.Drawing.Size(97, 17);
            this.checkBoxShowInRange.TabIndex = 0;
            this.checkBoxShowInRange.Text = "Use time range";
            this.checkBoxShowInRange.UseVisualStyleBackColor = true;
            this.checkBoxShowInRange.CheckedChanged += new System.EventHandler(this.checkBoxShowInRange_CheckedChanged);
            // 
            // labelZoom
            // 
            this.labelZoom.Location = new System.Drawing.Point(0, 23);
            this.labelZoom.Name = "labelZoom";
            this.labelZoom.Size = new System.Drawing.Size(36, 17);
            this.labelZoom.TabIndex = 1;
            this.labelZoom.Text = "Zoom";
            this.labelZoom.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // textBoxZoom
            // 
            this.textBoxZoom.Location = new System.Drawing.Point(38, 22);
            this.textBoxZoom.Name = "textBoxZoom";
            this.textBoxZoom.ReadOnly = true;
            this.textBoxZoom.Size = new System.Drawing.Size(53, 20);
            this.textBoxZoom.TabIndex = 2;
            // 
            // textBoxStatus
            // 
            this.textBoxStatus.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.textBoxStatus.Location = new System.Drawing.Point(0, 48);
            this.textBoxStatus.Multiline = true;
            this.textBoxStatus.Name = "textBoxStatus";
            this.textBoxStatus.Size = new System.Drawing.Size(91, 320);
            this.textBoxStatus.TabIndex = 3;
            // 
            // ControlSpikes
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkBoxShowInRange);
            this.Controls.Add(this.labelZoom);
            this.Controls.Add(this.textBoxZoom);
            this.Controls.Add(this.textBoxStatus);
            this.Name = "ControlSpikes";
            this.Size = new System.Drawing.Size(95, 378);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
