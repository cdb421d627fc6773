/*
 * A small fixed-size form with no control box, whose only content is a centred label saying a
 * recalculation is under way. InitializeComponent builds the label and sets the form's size, and
 * Dispose releases the designer's component container.
 */
using System.Windows.Forms;

namespace ClassLibraryShared
{
    public class WaitForCalculation : Form
    {
        public WaitForCalculation()
        {
            InitializeComponent();
        }
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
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
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(75, 28);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(180, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Recalculating.  Please wait ...";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // WaitForCalculation
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(332, 86);
            this.ControlBox = false;
            this.Controls.Add(this.label1);
            this.Name = "WaitForCalculation";
            this.ResumeLayout(false);
            this.PerformLayout();


        }
        #endregion

    }
}
