namespace MiteVex
{
    partial class ControlClusters
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        public System.Windows.Forms.TextBox textBoxStatus;
        private System.Windows.Forms.Label labelZoom;
        private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.Button buttonRemove;
        private System.Windows.Forms.Button buttonResetMagnification;
        public System.Windows.Forms.CheckBox checkBoxShowInRange;
        private System.Windows.Forms.Button buttonRecalculate;
        private System.Windows.Forms.Button buttonZoomOut;
        private System.Windows.Forms.Button buttonZoomIn;
        private System.Windows.Forms.Button buttonDeleteWire;
        private System.Windows.Forms.TextBox textBoxZoom;
        private System.Windows.Forms.Button buttonInvalidate;
        private System.Windows.Forms.Button buttonRevalidate;
        private System.Windows.Forms.Button buttonDeleteUnit;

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlClusters));
            this.textBoxStatus = new System.Windows.Forms.TextBox();
            this.labelZoom = new System.Windows.Forms.Label();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.buttonRemove = new System.Windows.Forms.Button();
            this.buttonResetMagnification = new System.Windows.Forms.Button();
            this.checkBoxShowInRange = new System.Windows.Forms.CheckBox();
            this.buttonRecalculate = new System.Windows.Forms.Button();
            this.buttonZoomOut = new System.Windows.Forms.Button();
            this.buttonZoomIn = new System.Windows.Forms.Button();
            this.buttonDeleteWire = new System.Windows.Forms.Button();
            this.textBoxZoom = new System.Windows.Forms.TextBox();
            this.buttonInvalidate = new System.Windows.Forms.Button();
            this.buttonRevalidate = new System.Windows.Forms.Button();
            this.buttonDeleteUnit = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // textBoxStatus
            // 
            this.textBoxStatus.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.textBoxStatus.Location = new System.Drawing.Point(0, 348);
            this.textBoxStatus.Multiline = true;
            this.textBoxStatus.Name = "textBoxStatus";
            this.textBoxStatus.Size = new System.Drawing.Size(91, 148);
            this.textBoxStatus.TabIndex = 16;
            // 
            // labelZoom
            // 
            this.labelZoom.Location = new System.Drawing.Point(0, 66);
            this.labelZoom.Name = "labelZoom";
            this.labelZoom.Size = new System.Drawing.Size(36, 17);
            this.labelZoom.TabIndex = 15;
            this.labelZoom.Text = "Zoom";
            this.labelZoom.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // buttonAdd
            // 
            this.buttonAdd.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.buttonAdd.Location = new System.Drawing.Point(1, 131);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(88, 23);
            this.buttonAdd.TabIndex = 23;
            this.buttonAdd.Text = "Add region";
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // buttonRemove
            // 
            this.buttonRemove.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.buttonRemove.Location = new System.Drawing.Point(1, 161);
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.Size = new System.Drawing.Size(88, 23);
            this.buttonRemove.TabIndex = 24;
            this.buttonRemove.Text = "Remove region";
            this.buttonRemove.UseVisualStyleBackColor = true;
            this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
            // 
            // buttonResetMagnification
            // 
            this.buttonResetMagnification.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.buttonResetMagnification.Location = new System.Drawing.Point(1, 86);
            this.buttonResetMagnification.Name = "buttonResetMagnification";
            this.buttonResetMagnification.Size = new System.Drawing.Size(88, 23);
            this.buttonResetMagnification.TabIndex = 25;
            this.buttonResetMagnification.Text = "Auto zoom";
            this.buttonResetMagnification.UseVisualStyleBackColor = true;
            this.buttonResetMagnification.Click += new System.EventHandler(this.buttonResetMagnification_Click);
            // 
            // checkBoxShowInRange
            // 
            this.checkBoxShowInRange.AutoSize = true;
            this.checkBoxShowInRange.Location = new System.Drawing.Point(0, 0);
            this.checkBoxShowInRange.Name = "checkBoxShowInRange";
            this.checkBoxShowInRange.Size = new System.Drawing.Size(97, 17);
            this.checkBoxShowInRange.TabIndex = 27;
            this.checkBoxShowInRange.Text = "Use time range";
            this.checkBoxShowInRange.UseVisualStyleBackColor = true;
            this.checkBoxShowInRange.CheckedChanged += new System.EventHandler(this.checkBoxShowInRange_CheckedChanged);
            // 
            // buttonRecalculate
            // 
            this.buttonRecalculate.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.buttonRecalculate.Location = new System.Drawing.Point(1, 319);
            this.buttonRecalculate.Name = "buttonRecalculate";
            this.buttonRecalculate.Size = new System.Drawing.Size(88, 23);
            this.buttonRecalculate.TabIndex = 28;
            this.buttonRecalculate.Text = "Recalc PCA";
            this.buttonRecalculate.UseVisualStyleBackColor = true;
            this.buttonRecalculate.Click += new System.EventHandler(this.buttonRecalculate_Click);
            // 
            // buttonZoomOut
            // 
            this.buttonZoomOut.FlatAppearance.BorderSize = 0;
            this.buttonZoomOut.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonZoomOut.ForeColor = System.Drawing.Color.Transparent;
            this.buttonZoomOut.Image = ((System.Drawing.Image)(resources.GetObject("buttonZoomOut.Image")));
            this.buttonZoomOut.Location = new System.Drawing.Point(43, 33);
            this.buttonZoomOut.Name = "buttonZoomOut";
            this.buttonZoomOut.Size = new System.Drawing.Size(33, 34);
            this.buttonZoomOut.TabIndex = 30;
            this.buttonZoomOut.UseVisualStyleBackColor = true;
            this.buttonZoomOut.Click += new System.EventHandler(this.buttonZoomOut_Click);
            // 
            // buttonZoomIn
            // 
            this.buttonZoomIn.BackColor = System.Drawing.Color.Transparent;
            this.buttonZoomIn.FlatAppearance.BorderSize = 0;
            this.buttonZoomIn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonZoomIn.ForeColor = System.Drawing.Color.Transparent;
            this.buttonZoomIn.Image = ((System.Drawing.Image)(resources.GetObject("buttonZoomIn.Image")));
            this.buttonZoomIn.Location = new System.Drawing.Point(9, 33);
            this.buttonZoomIn.Name = "buttonZoomIn";
            this.buttonZoomIn.Size = new System.Drawing.Size(33, 34);
            this.buttonZoomIn.TabIndex = 29;
            this.buttonZoomIn.UseVisualStyleBackColor = false;
            this.buttonZoomIn.Click += new System.EventHandler(this.buttonZoomIn_Click);
            // 
            // buttonDeleteWire
            // 
            this.buttonDeleteWire.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.buttonDeleteWire.Location = new System.Drawing.Point(1, 290);
            this.buttonDeleteWire.Name = "buttonDeleteWire";
            this.buttonDeleteWire.Size = new System.Drawing.Size(88, 23);
            this.buttonDeleteWire.TabIndex = 31;
            this.buttonDeleteWire.Text = "Delete channel";
            this.buttonDeleteWire.UseVisualStyleBackColor = true;
            this.buttonDeleteWire.Click += new System.EventHandler(this.buttonDeleteWire_Click);
            // 
            // textBoxZoom
            // 
            this.textBoxZoom.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.textBoxZoom.Location = new System.Drawing.Point(41, 64);
            this.textBoxZoom.Name = "textBoxZoom";
            this.textBoxZoom.Size = new System.Drawing.Size(46, 20);
            this.textBoxZoom.TabIndex = 32;
            this.textBoxZoom.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxZoom_KeyDown);
            this.textBoxZoom.Leave += new System.EventHandler(this.textBoxZoom_Leave);
            // 
            // buttonInvalidate
            // 
            this.buttonInvalidate.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.buttonInvalidate.Location = new System.Drawing.Point(1, 190);
            this.buttonInvalidate.Name = "buttonInvalidate";
            this.buttonInvalidate.Size = new System.Drawing.Size(88, 23);
            this.buttonInvalidate.TabIndex = 33;
            this.buttonInvalidate.Text = "Invalidate";
            this.buttonInvalidate.UseVisualStyleBackColor = true;
            this.buttonInvalidate.Click += new System.EventHandler(this.buttonInvalidate_Click);
            // 
            // buttonRevalidate
            // 
            this.buttonRevalidate.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.buttonRevalidate.Location = new System.Drawing.Point(1, 218);
            this.buttonRevalidate.Name = "buttonRevalidate";
            this.buttonRevalidate.Size = new System.Drawing.Size(88, 23);
            this.buttonRevalidate.TabIndex = 34;
            this.buttonRevalidate.Text = "Revalidate";
            this.buttonRevalidate.UseVisualStyleBackColor = true;
            this.buttonRevalidate.Click += new System.EventHandler(this.buttonRevalidate_Click);
            // 
            // buttonDeleteUnit
            // 
            this.buttonDeleteUnit.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.buttonDeleteUnit.Location = new System.Drawing.Point(1, 248);
            this.buttonDeleteUnit.Name = "buttonDeleteUnit";
            this.buttonDeleteUnit.Size = new System.Drawing.Size(88, 23);
            this.buttonDeleteUnit.TabIndex = 35;
            this.buttonDeleteUnit.Text = "Delete unit";
            this.buttonDeleteUnit.UseVisualStyleBackColor = true;
            this.buttonDeleteUnit.Click += new System.EventHandler(this.buttonDeleteUnit_Click);
            // 
            // ControlClusters
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonDeleteUnit);
            this.Controls.Add(this.buttonRevalidate);
            this.Controls.Add(this.buttonInvalidate);
            this.Controls.Add(this.textBoxZoom);
            this.Controls.Add(this.buttonDeleteWire);
            this.Controls.Add(this.buttonZoomOut);
            this.Controls.Add(this.buttonZoomIn);
            this.Controls.Add(this.buttonRecalculate);
            this.Controls.Add(this.checkBoxShowInRange);
            this.Controls.Add(this.buttonResetMagnification);
            this.Controls.Add(this.buttonRemove);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.textBoxStatus);
            this.Controls.Add(this.labelZoom);
            this.MinimumSize = new System.Drawing.Size(53, 0);
            this.Name = "ControlClusters";
            this.Size = new System.Drawing.Size(91, 500);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
