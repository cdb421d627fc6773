namespace MiteVex
{
    partial class ControlCrossCorrelograms
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.SplitContainer splitContainerPlots;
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
            ClassLibraryShared.EventAggregator.ChangedSelectedChannel -= EventAggregator_ChangedSelectedChannel;
            ClassLibraryShared.EventAggregator.ClosedFile -= CloseFile;
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainerPlots = new System.Windows.Forms.SplitContainer();
            this.textBoxStatus = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerPlots)).BeginInit();
            this.splitContainerPlots.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainerPlots
            // 
            this.splitContainerPlots.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerPlots.Location = new System.Drawing.Point(0, 0);
            this.splitContainerPlots.Name = "splitContainerPlots";
            this.splitContainerPlots.Size = new System.Drawing.Size(860, 600);
            this.splitContainerPlots.SplitterDistance = 430;
            this.splitContainerPlots.TabIndex = 0;
            // 
            // textBoxStatus
            // 
            this.textBoxStatus.Dock = System.Windows.Forms.DockStyle.Right;
            this.textBoxStatus.Location = new System.Drawing.Point(860, 0);
            this.textBoxStatus.Multiline = true;
            this.textBoxStatus.Name = "textBoxStatus";
            this.textBoxStatus.ReadOnly = true;
            this.textBoxStatus.Size = new System.Drawing.Size(140, 600);
            this.textBoxStatus.TabIndex = 1;
            // 
            // ControlCrossCorrelograms
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainerPlots);
            this.Controls.Add(this.textBoxStatus);
            this.Name = "ControlCrossCorrelograms";
            this.Size = new System.Drawing.Size(1000, 600);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerPlots)).EndInit();
            this.splitContainerPlots.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
