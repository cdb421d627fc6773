namespace MiteVex
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem loadSelectiveToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem closeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem undoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem redoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem trodalModeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem autoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem singleToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem stereotrodeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tetrodeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolTipsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem preferencesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem registrationToolStripMenuItem;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelText;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelMemory;
        private ClassLibraryShared.TimeRangeZoomer timeRangeZoomer1;
        private System.Windows.Forms.TabControl tabControlViews;
        private System.Windows.Forms.TabPage tabPageHeader;
        private System.Windows.Forms.TabPage tabPageData;
        private System.Windows.Forms.TabPage tabPageSpikeSorter;
        private System.Windows.Forms.TabPage tabPageCrossCorrelograms;
        private ControlSpikeSorter controlSpikeSorter1;
        private ControlCrossCorrelograms controlCrossCorrelograms1;
        private System.Windows.Forms.RichTextBox richTextBoxHeader;
        private System.Windows.Forms.RichTextBox richTextBoxData;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanelData;
        private System.Windows.Forms.Button buttonListData;
        private System.Windows.Forms.CheckBox checkBoxWaveformValues;
        private System.Windows.Forms.CheckBox checkBoxUnsortedUnits;
        private System.Windows.Forms.CheckBox checkBoxInvalidatedUnits;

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
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.loadSelectiveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.undoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.redoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.trodalModeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.autoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.singleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.stereotrodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tetrodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolTipsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.preferencesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.registrationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabelText = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelMemory = new System.Windows.Forms.ToolStripStatusLabel();
            this.timeRangeZoomer1 = new ClassLibraryShared.TimeRangeZoomer();
            this.tabControlViews = new System.Windows.Forms.TabControl();
            this.tabPageHeader = new System.Windows.Forms.TabPage();
            this.tabPageData = new System.Windows.Forms.TabPage();
            this.tabPageSpikeSorter = new System.Windows.Forms.TabPage();
            this.tabPageCrossCorrelograms = new System.Windows.Forms.TabPage();
            this.controlSpikeSorter1 = new MiteVex.ControlSpikeSorter();
            this.controlCrossCorrelograms1 = new MiteVex.ControlCrossCorrelograms();
            this.richTextBoxHeader = new System.Windows.Forms.RichTextBox();
            this.richTextBoxData = new System.Windows.Forms.RichTextBox();
            this.flowLayoutPanelData = new System.Windows.Forms.FlowLayoutPanel();
            this.buttonListData = new System.Windows.Forms.Button();
            this.checkBoxWaveformValues = new System.Windows.Forms.CheckBox();
            this.checkBoxUnsortedUnits = new System.Windows.Forms.CheckBox();
            this.checkBoxInvalidatedUnits = new System.Windows.Forms.CheckBox();
            this.menuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.tabControlViews.SuspendLayout();
            this.tabPageHeader.SuspendLayout();
            this.tabPageData.SuspendLayout();
            this.tabPageSpikeSorter.SuspendLayout();
            this.tabPageCrossCorrelograms.SuspendLayout();
            this.flowLayoutPanelData.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.editToolStripMenuItem,
            this.optionsToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.TabIndex = 0;
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripMenuItem,
            this.loadSelectiveToolStripMenuItem,
            this.closeToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Text = "&File";
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Text = "&Open...";
            this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
            this.loadSelectiveToolStripMenuItem.Name = "loadSelectiveToolStripMenuItem";
            this.loadSelectiveToolStripMenuItem.Text = "Load &selective...";
            this.loadSelectiveToolStripMenuItem.Click += new System.EventHandler(this.loadSelectiveToolStripMenuItem_Click);
            this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            this.closeToolStripMenuItem.Text = "&Close";
            this.closeToolStripMenuItem.Click += new System.EventHandler(this.closeToolStripMenuItem_Click);
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Text = "E&xit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.undoToolStripMenuItem,
            this.redoToolStripMenuItem});
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Text = "&Edit";
            this.undoToolStripMenuItem.Enabled = false;
            this.undoToolStripMenuItem.Name = "undoToolStripMenuItem";
            this.undoToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Z)));
            this.undoToolStripMenuItem.Text = "&Undo";
            this.undoToolStripMenuItem.Click += new System.EventHandler(this.undoToolStripMenuItem_Click);
            this.redoToolStripMenuItem.Enabled = false;
            this.redoToolStripMenuItem.Name = "redoToolStripMenuItem";
            this.redoToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Y)));
            this.redoToolStripMenuItem.Text = "&Redo";
            this.redoToolStripMenuItem.Click += new System.EventHandler(this.redoToolStripMenuItem_Click);
            // 
            // optionsToolStripMenuItem
            // 
            this.optionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.trodalModeToolStripMenuItem,
            this.toolTipsToolStripMenuItem,
            this.preferencesToolStripMenuItem});
            this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            this.optionsToolStripMenuItem.Text = "&Options";
            this.trodalModeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.autoToolStripMenuItem,
            this.singleToolStripMenuItem,
            this.stereotrodeToolStripMenuItem,
            this.tetrodeToolStripMenuItem});
            this.trodalModeToolStripMenuItem.Name = "trodalModeToolStripMenuItem";
            this.trodalModeToolStripMenuItem.Text = "&Trodal mode";
            this.autoToolStripMenuItem.Name = "autoToolStripMenuItem";
            this.autoToolStripMenuItem.Tag = ClassLibraryShared.EventAggregator.TrodalDetectModeEnum.Auto;
            this.autoToolStripMenuItem.Text = "Auto";
            this.autoToolStripMenuItem.Click += new System.EventHandler(this.trodalModeToolStripMenuItem_Click);
            this.singleToolStripMenuItem.Name = "singleToolStripMenuItem";
            this.singleToolStripMenuItem.Tag = ClassLibraryShared.EventAggregator.TrodalDetectModeEnum.ForceSingle;
            this.singleToolStripMenuItem.Text = "Single";
            this.singleToolStripMenuItem.Click += new System.EventHandler(this.trodalModeToolStripMenuItem_Click);
            this.stereotrodeToolStripMenuItem.Name = "stereotrodeToolStripMenuItem";
            this.stereotrodeToolStripMenuItem.Tag = ClassLibraryShared.EventAggregator.TrodalDetectModeEnum.ForceStereotrode;
            this.stereotrodeToolStripMenuItem.Text = "Stereotrode";
            this.stereotrodeToolStripMenuItem.Click += new System.EventHandler(this.trodalModeToolStripMenuItem_Click);
            this.tetrodeToolStripMenuItem.Name = "tetrodeToolStripMenuItem";
            this.tetrodeToolStripMenuItem.Tag = ClassLibraryShared.EventAggregator.TrodalDetectModeEnum.ForceTetrode;
            this.tetrodeToolStripMenuItem.Text = "Tetrode";
            this.tetrodeToolStripMenuItem.Click += new System.EventHandler(this.trodalModeToolStripMenuItem_Click);
            this.toolTipsToolStripMenuItem.Checked = true;
            this.toolTipsToolStripMenuItem.CheckOnClick = true;
            this.toolTipsToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolTipsToolStripMenuItem.Name = "toolTipsToolStripMenuItem";
            this.toolTipsToolStripMenuItem.Text = "Tool&tips";
            this.toolTipsToolStripMenuItem.Click += new System.EventHandler(this.toolTipsToolStripMenuItem_Click);
            this.preferencesToolStripMenuItem.Name = "preferencesToolStripMenuItem";
            this.preferencesToolStripMenuItem.Text = "&Preferences...";
            this.preferencesToolStripMenuItem.Click += new System.EventHandler(this.preferencesToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.registrationToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Text = "&Help";
            this.registrationToolStripMenuItem.Name = "registrationToolStripMenuItem";
            this.registrationToolStripMenuItem.Text = "&Registration...";
            this.registrationToolStripMenuItem.Click += new System.EventHandler(this.registrationToolStripMenuItem_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabelText,
            this.toolStripStatusLabelMemory});
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.TabIndex = 1;
            this.toolStripStatusLabelText.Name = "toolStripStatusLabelText";
            this.toolStripStatusLabelText.Spring = true;
            this.toolStripStatusLabelText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.toolStripStatusLabelMemory.Name = "toolStripStatusLabelMemory";
            // 
            // timeRangeZoomer1
            // 
            this.timeRangeZoomer1.Dock = System.Windows.Forms.DockStyle.Top;
            this.timeRangeZoomer1.Name = "timeRangeZoomer1";
            this.timeRangeZoomer1.TabIndex = 2;
            // 
            // tabControlViews
            // 
            this.tabControlViews.Controls.Add(this.tabPageHeader);
            this.tabControlViews.Controls.Add(this.tabPageData);
            this.tabControlViews.Controls.Add(this.tabPageSpikeSorter);
            this.tabControlViews.Controls.Add(this.tabPageCrossCorrelograms);
            this.tabControlViews.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlViews.Name = "tabControlViews";
            this.tabControlViews.SelectedIndex = 0;
            this.tabControlViews.TabIndex = 3;
            // 
            // tabPageHeader
            // 
            this.tabPageHeader.Controls.Add(this.richTextBoxHeader);
            this.tabPageHeader.Name = "tabPageHeader";
            this.tabPageHeader.Text = "Header";
            this.tabPageHeader.UseVisualStyleBackColor = true;
            this.richTextBoxHeader.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richTextBoxHeader.Name = "richTextBoxHeader";
            this.richTextBoxHeader.ReadOnly = true;
            this.richTextBoxHeader.WordWrap = false;
            // 
            // tabPageData
            // 
            this.tabPageData.Controls.Add(this.richTextBoxData);
            this.tabPageData.Controls.Add(this.flowLayoutPanelData);
            this.tabPageData.Name = "tabPageData";
            this.tabPageData.Text = "Data";
            this.tabPageData.UseVisualStyleBackColor = true;
            this.richTextBoxData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richTextBoxData.Name = "richTextBoxData";
            this.richTextBoxData.ReadOnly = true;
            this.richTextBoxData.WordWrap = false;
            this.flowLayoutPanelData.AutoSize = true;
            this.flowLayoutPanelData.Controls.Add(this.buttonListData);
            this.flowLayoutPanelData.Controls.Add(this.checkBoxWaveformValues);
            this.flowLayoutPanelData.Controls.Add(this.checkBoxUnsortedUnits);
            this.flowLayoutPanelData.Controls.Add(this.checkBoxInvalidatedUnits);
            this.flowLayoutPanelData.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowLayoutPanelData.Name = "flowLayoutPanelData";
            this.buttonListData.AutoSize = true;
            this.buttonListData.Name = "buttonListData";
            this.buttonListData.Text = "List data blocks";
            this.buttonListData.Click += new System.EventHandler(this.buttonListData_Click);
            this.checkBoxWaveformValues.AutoSize = true;
            this.checkBoxWaveformValues.Name = "checkBoxWaveformValues";
            this.checkBoxWaveformValues.Text = "Waveform values";
            this.checkBoxUnsortedUnits.AutoSize = true;
            this.checkBoxUnsortedUnits.Checked = true;
            this.checkBoxUnsortedUnits.Name = "checkBoxUnsortedUnits";
            this.checkBoxUnsortedUnits.Text = "Unsorted units";
            this.checkBoxInvalidatedUnits.AutoSize = true;
            this.checkBoxInvalidatedUnits.Checked = true;
            this.checkBoxInvalidatedUnits.Name = "checkBoxInvalidatedUnits";
            this.checkBoxInvalidatedUnits.Text = "Invalidated units";
            // 
            // tabPageSpikeSorter
            // 
            this.tabPageSpikeSorter.Controls.Add(this.controlSpikeSorter1);
            this.tabPageSpikeSorter.Name = "tabPageSpikeSorter";
            this.tabPageSpikeSorter.Text = "Spike sorter";
            this.tabPageSpikeSorter.UseVisualStyleBackColor = true;
            this.controlSpikeSorter1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.controlSpikeSorter1.Name = "controlSpikeSorter1";
            // 
            // tabPageCrossCorrelograms
            // 
            this.tabPageCrossCorrelograms.Controls.Add(this.controlCrossCorrelograms1);
            this.tabPageCrossCorrelograms.Name = "tabPageCrossCorrelograms";
            this.tabPageCrossCorrelograms.Text = "Cross-correlograms";
            this.tabPageCrossCorrelograms.UseVisualStyleBackColor = true;
            this.controlCrossCorrelograms1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.controlCrossCorrelograms1.Name = "controlCrossCorrelograms1";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1200, 800);
            this.Controls.Add(this.tabControlViews);
            this.Controls.Add(this.timeRangeZoomer1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "MainForm";
            this.Text = "MiteVex";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.tabControlViews.ResumeLayout(false);
            this.tabPageHeader.ResumeLayout(false);
            this.tabPageData.ResumeLayout(false);
            this.tabPageData.PerformLayout();
            this.tabPageSpikeSorter.ResumeLayout(false);
            this.tabPageCrossCorrelograms.ResumeLayout(false);
            this.flowLayoutPanelData.ResumeLayout(false);
            this.flowLayoutPanelData.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
