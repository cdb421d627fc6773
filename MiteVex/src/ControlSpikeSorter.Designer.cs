namespace MiteVex
{
    partial class ControlSpikeSorter
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // A disposed view no longer answers the events of later files.
            ClassLibraryShared.EventAggregator.LoadedPlxFile -= EventAggregator_LoadedPlxFile;
            ClassLibraryShared.EventAggregator.ClosedFile -= EventAggregator_ClosedFile;
            ClassLibraryShared.EventAggregator.RecalculatePCA -= EventAggregator_RecalculatePCA;
            ClassLibraryShared.EventAggregator.RecalculateClustersKeepPreviousPCA -= RecalculateAllPlotsKeepPreviousPCA;
            ClassLibraryShared.EventAggregator.AddedNewChannels -= ReInit;
            ClassLibraryShared.EventAggregator.ChooseNewSelectedChannel -= EventAggregator_ChooseNewSelectedChannel;
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.splitContainerSpikeCluster = new System.Windows.Forms.SplitContainer();
            this.splitContainerListAndClusters = new System.Windows.Forms.SplitContainer();
            this.listBoxAvailableChannels = new System.Windows.Forms.ListBox();
            this.splitContainerClusters = new System.Windows.Forms.SplitContainer();
            this.textBoxTrodalness = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.controlClusters1 = new MiteVex.ControlClusters();
            this.comboBoxSortType2 = new System.Windows.Forms.ComboBox();
            this.comboBoxSortType1 = new System.Windows.Forms.ComboBox();
            this.splitContainerSpikeISI = new System.Windows.Forms.SplitContainer();
            this.panelISI = new System.Windows.Forms.Panel();
            this.splitContainerSpikes = new System.Windows.Forms.SplitContainer();
            this.controlSpikes1 = new MiteVex.ControlSpikes();
            this.contextMenuStripISImenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addPointsToThisUnitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removePointsFromThisUnitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteThisUnitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStripChannelList = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.deleteAllDataInThisChannelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerSpikeCluster)).BeginInit();
            this.splitContainerSpikeCluster.Panel1.SuspendLayout();
            this.splitContainerSpikeCluster.Panel2.SuspendLayout();
            this.splitContainerSpikeCluster.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerListAndClusters)).BeginInit();
            this.splitContainerListAndClusters.Panel1.SuspendLayout();
            this.splitContainerListAndClusters.Panel2.SuspendLayout();
            this.splitContainerListAndClusters.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerClusters)).BeginInit();
            this.splitContainerClusters.Panel2.SuspendLayout();
            this.splitContainerClusters.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerSpikeISI)).BeginInit();
            this.splitContainerSpikeISI.Panel1.SuspendLayout();
            this.splitContainerSpikeISI.Panel2.SuspendLayout();
            this.splitContainerSpikeISI.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerSpikes)).BeginInit();
            this.splitContainerSpikes.Panel2.SuspendLayout();
            this.splitContainerSpikes.SuspendLayout();
            this.contextMenuStripISImenu.SuspendLayout();
            this.contextMenuStripChannelList.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainerSpikeCluster
            // 
            this.splitContainerSpikeCluster.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splitContainerSpikeCluster.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerSpikeCluster.Location = new System.Drawing.Point(0, 0);
            this.splitContainerSpikeCluster.Name = "splitContainerSpikeCluster";
            // 
            // splitContainerSpikeCluster.Panel1
            // 
            this.splitContainerSpikeCluster.Panel1.Controls.Add(this.splitContainerListAndClusters);
            this.splitContainerSpikeCluster.Panel1MinSize = 165;
            // 
            // splitContainerSpikeCluster.Panel2
            // 
            this.splitContainerSpikeCluster.Panel2.Controls.Add(this.splitContainerSpikeISI);
            this.splitContainerSpikeCluster.Size = new System.Drawing.Size(1003, 741);
            this.splitContainerSpikeCluster.SplitterDistance = 744;
            this.splitContainerSpikeCluster.TabIndex = 1;
            // 
            // splitContainerListAndClusters
            // 
            this.splitContainerListAndClusters.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splitContainerListAndClusters.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerListAndClusters.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainerListAndClusters.Location = new System.Drawing.Point(0, 0);
            this.splitContainerListAndClusters.Name = "splitContainerListAndClusters";
            // 
            // splitContainerListAndClusters.Panel1
            // 
            this.splitContainerListAndClusters.Panel1.Controls.Add(this.listBoxAvailableChannels);
            this.splitContainerListAndClusters.Panel1MinSize = 65;
            // 
            // splitContainerListAndClusters.Panel2
            // 
            this.splitContainerListAndClusters.Panel2.Controls.Add(this.splitContainerClusters);
            this.splitContainerListAndClusters.Size = new System.Drawing.Size(744, 741);
            this.splitContainerListAndClusters.SplitterDistance = 159;
            this.splitContainerListAndClusters.TabIndex = 0;
            // 
            // listBoxAvailableChannels
            // 
            this.listBoxAvailableChannels.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBoxAvailableChannels.FormattingEnabled = true;
            this.listBoxAvailableChannels.Location = new System.Drawing.Point(0, 0);
            this.listBoxAvailableChannels.Name = "listBoxAvailableChannels";
            this.listBoxAvailableChannels.Size = new System.Drawing.Size(155, 737);
            this.listBoxAvailableChannels.TabIndex = 4;
            this.listBoxAvailableChannels.SelectedIndexChanged += new System.EventHandler(this.listBoxAvailableChannels_SelectedIndexChanged);
            this.listBoxAvailableChannels.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listBoxAvailableChannels_MouseUp);
            // 
            // splitContainerClusters
            // 
            this.splitContainerClusters.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerClusters.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainerClusters.IsSplitterFixed = true;
            this.splitContainerClusters.Location = new System.Drawing.Point(0, 0);
            this.splitContainerClusters.Name = "splitContainerClusters";
            // 
            // splitContainerClusters.Panel2
            // 
            this.splitContainerClusters.Panel2.Controls.Add(this.textBoxTrodalness);
            this.splitContainerClusters.Panel2.Controls.Add(this.label2);
            this.splitContainerClusters.Panel2.Controls.Add(this.controlClusters1);
            this.splitContainerClusters.Panel2.Controls.Add(this.comboBoxSortType2);
            this.splitContainerClusters.Panel2.Controls.Add(this.comboBoxSortType1);
            this.splitContainerClusters.Size = new System.Drawing.Size(577, 737);
            this.splitContainerClusters.SplitterDistance = 455;
            this.splitContainerClusters.TabIndex = 1;
            // 
            // textBoxTrodalness
            // 
            this.textBoxTrodalness.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxTrodalness.Location = new System.Drawing.Point(68, 57);
            this.textBoxTrodalness.Name = "textBoxTrodalness";
            this.textBoxTrodalness.Size = new System.Drawing.Size(46, 20);
            this.textBoxTrodalness.TabIndex = 21;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 57);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(62, 13);
            this.label2.TabIndex = 20;
            this.label2.Text = "Trodalness:";
            // 
            // controlClusters1
            // 
            this.controlClusters1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.controlClusters1.Location = new System.Drawing.Point(1, 100);
            this.controlClusters1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.controlClusters1.MinimumSize = new System.Drawing.Size(53, 0);
            this.controlClusters1.Name = "controlClusters1";
            this.controlClusters1.Size = new System.Drawing.Size(114, 634);
            this.controlClusters1.TabIndex = 0;
            this.controlClusters1.Load += new System.EventHandler(this.controlClusters1_Load);
            // 
            // comboBoxSortType2
            // 
            this.comboBoxSortType2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxSortType2.FormattingEnabled = true;
            this.comboBoxSortType2.Location = new System.Drawing.Point(1, 30);
            this.comboBoxSortType2.Name = "comboBoxSortType2";
            this.comboBoxSortType2.Size = new System.Drawing.Size(113, 21);
            this.comboBoxSortType2.TabIndex = 6;
            this.comboBoxSortType2.Text = "Second sort factor";
            this.comboBoxSortType2.SelectedIndexChanged += new System.EventHandler(this.comboBoxSortType2_SelectedIndexChanged);
            // 
            // comboBoxSortType1
            // 
            this.comboBoxSortType1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxSortType1.FormattingEnabled = true;
            this.comboBoxSortType1.Location = new System.Drawing.Point(1, 3);
            this.comboBoxSortType1.Name = "comboBoxSortType1";
            this.comboBoxSortType1.Size = new System.Drawing.Size(113, 21);
            this.comboBoxSortType1.TabIndex = 5;
            this.comboBoxSortType1.Text = "First sort factor";
            this.comboBoxSortType1.SelectedIndexChanged += new System.EventHandler(this.comboBoxSortType1_SelectedIndexChanged);
            // 
            // splitContainerSpikeISI
            // 
            this.splitContainerSpikeISI.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splitContainerSpikeISI.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerSpikeISI.Location = new System.Drawing.Point(0, 0);
            this.splitContainerSpikeISI.Name = "splitContainerSpikeISI";
            this.splitContainerSpikeISI.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainerSpikeISI.Panel1
            // 
            this.splitContainerSpikeISI.Panel1.Controls.Add(this.panelISI);
            // 
            // splitContainerSpikeISI.Panel2
            // 
            this.splitContainerSpikeISI.Panel2.Controls.Add(this.splitContainerSpikes);
            this.splitContainerSpikeISI.Size = new System.Drawing.Size(255, 741);
            this.splitContainerSpikeISI.SplitterDistance = 355;
            this.splitContainerSpikeISI.TabIndex = 0;
            // 
            // panelISI
            // 
            this.panelISI.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelISI.Location = new System.Drawing.Point(0, 0);
            this.panelISI.Name = "panelISI";
            this.panelISI.Size = new System.Drawing.Size(251, 351);
            this.panelISI.TabIndex = 0;
            // 
            // splitContainerSpikes
            // 
            this.splitContainerSpikes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerSpikes.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainerSpikes.Location = new System.Drawing.Point(0, 0);
            this.splitContainerSpikes.Name = "splitContainerSpikes";
            this.splitContainerSpikes.Panel1MinSize = 120;
            // 
            // splitContainerSpikes.Panel2
            // 
            this.splitContainerSpikes.Panel2.Controls.Add(this.controlSpikes1);
            this.splitContainerSpikes.Panel2MinSize = 75;
            this.splitContainerSpikes.Size = new System.Drawing.Size(251, 378);
            this.splitContainerSpikes.SplitterDistance = 152;
            this.splitContainerSpikes.TabIndex = 0;
            // 
            // controlSpikes1
            // 
            this.controlSpikes1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.controlSpikes1.Location = new System.Drawing.Point(0, 0);
            this.controlSpikes1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.controlSpikes1.MinimumSize = new System.Drawing.Size(53, 0);
            this.controlSpikes1.Name = "controlSpikes1";
            this.controlSpikes1.Size = new System.Drawing.Size(95, 378);
            this.controlSpikes1.TabIndex = 5;
            // 
            // contextMenuStripISImenu
            // 
            this.contextMenuStripISImenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addPointsToThisUnitToolStripMenuItem,
            this.removePointsFromThisUnitToolStripMenuItem,
            this.deleteThisUnitToolStripMenuItem});
            this.contextMenuStripISImenu.Name = "contextMenuStripISImenu";
            this.contextMenuStripISImenu.Size = new System.Drawing.Size(293, 70);
            // 
            // addPointsToThisUnitToolStripMenuItem
            // 
            this.addPointsToThisUnitToolStripMenuItem.Name = "addPointsToThisUnitToolStripMenuItem";
            this.addPointsToThisUnitToolStripMenuItem.Size = new System.Drawing.Size(292, 22);
            this.addPointsToThisUnitToolStripMenuItem.Text = "Add points to this unit";
            this.addPointsToThisUnitToolStripMenuItem.Click += new System.EventHandler(this.addPointsToThisUnitToolStripMenuItem_Click);
            // 
            // removePointsFromThisUnitToolStripMenuItem
            // 
            this.removePointsFromThisUnitToolStripMenuItem.Name = "removePointsFromThisUnitToolStripMenuItem";
            this.removePointsFromThisUnitToolStripMenuItem.Size = new System.Drawing.Size(292, 22);
            this.removePointsFromThisUnitToolStripMenuItem.Text = "Remove points from this unit";
            this.removePointsFromThisUnitToolStripMenuItem.Click += new System.EventHandler(this.removePointsFromThisUnitToolStripMenuItem_Click);
            // 
            // deleteThisUnitToolStripMenuItem
            // 
            this.deleteThisUnitToolStripMenuItem.Name = "deleteThisUnitToolStripMenuItem";
            this.deleteThisUnitToolStripMenuItem.Size = new System.Drawing.Size(292, 22);
            this.deleteThisUnitToolStripMenuItem.Text = "Delete this unit (revert to unsorted status)";
            this.deleteThisUnitToolStripMenuItem.Click += new System.EventHandler(this.deleteThisUnitToolStripMenuItem_Click);
            // 
            // contextMenuStripChannelList
            // 
            this.contextMenuStripChannelList.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deleteAllDataInThisChannelToolStripMenuItem});
            this.contextMenuStripChannelList.Name = "contextMenuStripChannelList";
            this.contextMenuStripChannelList.Size = new System.Drawing.Size(229, 26);
            // 
            // deleteAllDataInThisChannelToolStripMenuItem
            // 
            this.deleteAllDataInThisChannelToolStripMenuItem.Name = "deleteAllDataInThisChannelToolStripMenuItem";
            this.deleteAllDataInThisChannelToolStripMenuItem.Size = new System.Drawing.Size(228, 22);
            this.deleteAllDataInThisChannelToolStripMenuItem.Text = "Delete all data in this channel";
            this.deleteAllDataInThisChannelToolStripMenuItem.Click += new System.EventHandler(this.deleteAllDataInThisChannelToolStripMenuItem_Click);
            // 
            // ControlSpikeSorter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainerSpikeCluster);
            this.Name = "ControlSpikeSorter";
            this.Size = new System.Drawing.Size(1003, 741);
            this.splitContainerSpikeCluster.Panel1.ResumeLayout(false);
            this.splitContainerSpikeCluster.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerSpikeCluster)).EndInit();
            this.splitContainerSpikeCluster.ResumeLayout(false);
            this.splitContainerListAndClusters.Panel1.ResumeLayout(false);
            this.splitContainerListAndClusters.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerListAndClusters)).EndInit();
            this.splitContainerListAndClusters.ResumeLayout(false);
            this.splitContainerClusters.Panel2.ResumeLayout(false);
            this.splitContainerClusters.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerClusters)).EndInit();
            this.splitContainerClusters.ResumeLayout(false);
            this.splitContainerSpikeISI.Panel1.ResumeLayout(false);
            this.splitContainerSpikeISI.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerSpikeISI)).EndInit();
            this.splitContainerSpikeISI.ResumeLayout(false);
            this.splitContainerSpikes.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerSpikes)).EndInit();
            this.splitContainerSpikes.ResumeLayout(false);
            this.contextMenuStripISImenu.ResumeLayout(false);
            this.contextMenuStripChannelList.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainerSpikeCluster;
        private System.Windows.Forms.SplitContainer splitContainerListAndClusters;
        private ControlClusters controlClusters1;
        public System.Windows.Forms.ComboBox comboBoxSortType2;
        public System.Windows.Forms.ComboBox comboBoxSortType1;
        private System.Windows.Forms.SplitContainer splitContainerSpikeISI;
        private System.Windows.Forms.Panel panelISI;
        private System.Windows.Forms.SplitContainer splitContainerSpikes;
        private ControlSpikes controlSpikes1;
        public System.Windows.Forms.ListBox listBoxAvailableChannels;
        private System.Windows.Forms.SplitContainer splitContainerClusters;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripISImenu;
        private System.Windows.Forms.ToolStripMenuItem addPointsToThisUnitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem removePointsFromThisUnitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteThisUnitToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripChannelList;
        private System.Windows.Forms.ToolStripMenuItem deleteAllDataInThisChannelToolStripMenuItem;
        private System.Windows.Forms.TextBox textBoxTrodalness;
    }
}
