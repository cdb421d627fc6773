/*
 * Lists the spike channels of an open recording, one row per trodal group, and sends the chosen
 * group to the spike, cluster and interspike plot grids. State is shared through the plx field and
 * the three grid fields: Init fills them for each file and CloseFile drops them, so the selection,
 * menu and recalculation handlers depend on Init having succeeded since the last CloseFile. Row 0
 * of the channel list is a placeholder, and row r maps to trodal group r - 1 everywhere here. Most
 * work is driven through EventAggregator: loading a file rebuilds the sort-factor choices, and the
 * recalculate events recompute clusters for the selected group and then refresh the visible plots.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ClassLibraryShared;

namespace MiteVex
{
    partial class ControlSpikeSorter : UserControlWithToolTips
    {
        /// <summary>
        /// One tooltip per control: the two sort-factor combo boxes and the channel list,
        /// registered in the constructor.
        /// </summary>
        private readonly ToolTip toolTipXfactor = new ToolTip();
        private readonly ToolTip toolTipYfactor = new ToolTip();
        private readonly ToolTip toolTipListBox = new ToolTip();

        public ControlSpikeSorter()
        {
            // The designer controls must exist before the tooltip dictionary below refers to them.
            InitializeComponent();

            // Set up tooltips for controls
            // ReSharper disable once UseObjectOrCollectionInitializer
            tipTextDictionary = new Dictionary<ToolTip, ToolTipInfo>();
            tipTextDictionary[toolTipXfactor] = new ToolTipInfo(comboBoxSortType1, "Specifies spike parameter for X-coordinate of dots in clusterplot");
            tipTextDictionary[toolTipYfactor] = new ToolTipInfo(comboBoxSortType2, "Specifies spike parameter for Y-coordinate of dots in clusterplot");
            tipTextDictionary[toolTipListBox] = new ToolTipInfo(listBoxAvailableChannels, "List of channels in PLX file. Select a channel to analyze it in plots to the right");
            InitializeToolTipsInDictionary();

            // Events external to the SpikeSorter
            EventAggregator.LoadedPlxFile += EventAggregator_LoadedPlxFile;
            // These handlers are removed again in Dispose, so a disposed control stops reacting to
            // later files.
            EventAggregator.ClosedFile += EventAggregator_ClosedFile;

            // Events from within the SpikeSorter
            EventAggregator.RecalculatePCA += EventAggregator_RecalculatePCA;
            EventAggregator.RecalculateClustersKeepPreviousPCA += RecalculateAllPlotsKeepPreviousPCA;
            EventAggregator.AddedNewChannels += ReInit;
        }

        private void EventAggregator_ClosedFile()
        {
            textBoxTrodalness.Text = "";
        }

        /// <summary>
        /// The incoming argument is not used; AddSortOptions reads the plx field, so Init must have
        /// stored the current file before this event arrives.
        /// </summary>
        private void EventAggregator_LoadedPlxFile(DataStructuresBase plx)
        {
            // Both lists are emptied first so that AddSortOptions does not append a second copy of
            // every sort type.
            comboBoxSortType1.Items.Clear();
            comboBoxSortType2.Items.Clear();

            AddSortOptions();

            // Clears the shared per-panel nearest-spike markers so no marker from the previous
            // file is shown.
            for (int i = 0; i < PanelClusterPlot.spikeClosestToCursor.Length; i++)
            {
                PanelClusterPlot.spikeClosestToCursor[i] = null;
            }
        }

        /// <summary>
        /// Fixes the trodalness in the header, picks the matching sort-type dictionary, and fills
        /// both sort combo boxes from it.
        /// </summary>
        private void AddSortOptions()
        {
            // Only 1, 2 and 4 are accepted; 0, 3 or anything above 4 is reported and replaced with
            // single-wire mode.
            if (plx.CurrentReadHeader.Trodalness < 1 || plx.CurrentReadHeader.Trodalness > 4 || plx.CurrentReadHeader.Trodalness == 3)
            {
                MessageBox.Show("Warning: header has unrecognized trodalness value " + plx.CurrentReadHeader.Trodalness + ".\r\n" + "Will default to single wire mode.");
                plx.CurrentReadHeader.Trodalness = (byte)TrodalModeFunctions.Trodalness.Single;
            }
            // A forced detect mode overrides whatever the header held; Auto keeps the header value
            // checked above.
            switch (EventAggregator.TrodalDetectMode)
            {
                case EventAggregator.TrodalDetectModeEnum.ForceSingle:
                    plx.CurrentReadHeader.Trodalness = (byte)TrodalModeFunctions.Trodalness.Single;
                    break;
                case EventAggregator.TrodalDetectModeEnum.ForceStereotrode:
                    plx.CurrentReadHeader.Trodalness = (byte)TrodalModeFunctions.Trodalness.Stereotrode;
                    break;
                case EventAggregator.TrodalDetectModeEnum.ForceTetrode:
                    plx.CurrentReadHeader.Trodalness = (byte)TrodalModeFunctions.Trodalness.Tetrode;
                    break;
                case EventAggregator.TrodalDetectModeEnum.Auto:
                    break;
            }
            textBoxTrodalness.Text = plx.CurrentReadHeader.Trodalness.ToString();
            // The selected dictionary decides which sort types the loop below offers.
            switch (plx.CurrentReadHeader.Trodalness)
            {
                case (byte)TrodalModeFunctions.Trodalness.Single:
                    DataStructuresBase.SelectDictionary((int)TrodalModeFunctions.Trodalness.Single);
                    break;
                case (byte)TrodalModeFunctions.Trodalness.Stereotrode:
                    DataStructuresBase.SelectDictionary((int)TrodalModeFunctions.Trodalness.Stereotrode);
                    break;
                case (byte)TrodalModeFunctions.Trodalness.Tetrode:
                    DataStructuresBase.SelectDictionary((int)TrodalModeFunctions.Trodalness.Tetrode);
                    break;
            }

            // Both combo boxes get the same entries in the dictionary's order, so either axis can
            // use any sort type.
            foreach (var item in DataStructuresBase.SortTypeDictionary)
            {
                comboBoxSortType1.Items.Add(item.Value);
                comboBoxSortType2.Items.Add(item.Value);
            }
            // Setting SelectedItem raises the SelectedIndexChanged handlers below; their
            // recalculation returns early while no channel row is selected.
            comboBoxSortType1.SelectedItem = DataStructuresBase.SortTypeDictionary[DataStructuresBase.SortType.PCA1];
            comboBoxSortType2.SelectedItem = DataStructuresBase.SortTypeDictionary[DataStructuresBase.SortType.PCA2];
        }

        /// <summary>
        /// Recomputes clusters for the group, then rewrites the list rows (their waveform counts)
        /// while keeping the current selection.
        /// </summary>
        private void EventAggregator_RecalculatePCA(EphysDataArray.TrodeGroupID groupID)
        {
            RecalculateAllPlotsFull(groupID);
            PopulateAvailableChannels(plx, true);
        }

        GridOfPanels<PanelSpikePlot> spikePlotGridArray;
        GridOfPanels<PanelClusterPlot> clusterPlotGridArray;
        GridOfPanels<PanelInterspikePlot> interspikePlotGridArray;
        DataStructuresBase plx;
        /// <summary>
        /// Row index under the cursor at the last mouse-up on the channel list; the delete-channel
        /// menu item uses it.
        /// </summary>
        int rightClickedListBoxIndex;

        /// <summary>
        /// Returns false without building any grid when the headers cannot be read, leaving the
        /// grid fields as they were.
        /// </summary>
        public bool Init(DataStructuresBase plx0, RichTextBox richTextBoxHeaderInfo, string filename, FileBase.SelectiveLoadParameters selectiveLoad)
        {
            plx = plx0;
            if (!plx.ReadDisplayAllHeaders(listBoxAvailableChannels, richTextBoxHeaderInfo, filename, selectiveLoad))
            {
                return false;
            }

            // Each child control creates its grid inside the given panel and hands it back through
            // the out parameter.
            controlSpikes1.Init(out spikePlotGridArray, plx, splitContainerSpikes.Panel1);
            controlClusters1.Init(out clusterPlotGridArray, plx, splitContainerClusters.Panel1);
            interspikePlotGridArray = new GridOfPanels<PanelInterspikePlot>(6, plx, contextMenuStripISImenu, null, false);

            // The interspike grid is laid out with its rows constrained to 2 and starts focused on
            // group 0.
            interspikePlotGridArray.SetLayout(GridOfPanels<PanelInterspikePlot>.LayoutStyle.ConstrainRows, 2);
            interspikePlotGridArray.ChooseFocus(new EphysDataArray.TrodeGroupID(0));

            // Removes the interspike grid of any earlier file before adding the new one.
            panelISI.Controls.Clear();
            panelISI.Controls.Add(interspikePlotGridArray);

            PopulateAvailableChannels(plx);
            // The spike grid needs the trodalness before ArrangePanels so its panels are grouped
            // per trode.
            spikePlotGridArray.GridInfo.Trodalness = plx.CurrentReadHeader.Trodalness;
            spikePlotGridArray.ArrangePanels();

            // Register the controls of the plot panels to events in the event aggregator.
            EventAggregator.ChangedSelectedChannel += spikePlotGridArray.ChooseFocus;
            EventAggregator.ChangedSelectedChannel += clusterPlotGridArray.ChooseFocus;
            // CloseFile removes this handler; calling Init twice without CloseFile between them
            // would add it twice.
            EventAggregator.ChooseNewSelectedChannel += EventAggregator_ChooseNewSelectedChannel;

            return true;
        }

        /// <summary>
        /// Runs on AddedNewChannels: the child controls rebuild first, then the list rows are
        /// rewritten.
        /// </summary>
        public void ReInit()
        {
            controlSpikes1.ReInit();
            controlClusters1.ReInit();
            PopulateAvailableChannels(plx);
        }

        /// <summary>
        /// chan is a zero-based group index, so its row is chan + 1. Example: a placeholder plus 3
        /// groups gives Count 4; chan 2 selects row 3, while chan 3 fails 4 &gt;= 4 and is ignored.
        /// </summary>
        private void EventAggregator_ChooseNewSelectedChannel(int chan)
        {
            if (chan < 0 || chan + 1 >= listBoxAvailableChannels.Items.Count)
                return;
            chan++;
            // A newly selected row runs listBoxAvailableChannels_SelectedIndexChanged, which loads
            // and plots that group.
            if (chan != listBoxAvailableChannels.SelectedIndex)
                listBoxAvailableChannels.SelectedIndex = chan;
        }

        public void CloseFile()
        {
            splitContainerSpikes.Panel1.Controls.Clear();
            splitContainerClusters.Panel1.Controls.Clear();
            panelISI.Controls.Clear();
            listBoxAvailableChannels.Items.Clear();
            // The sorting buttons are reset to group 0 before the grids are dropped; after this,
            // handlers that use the grids must not run until Init succeeds again. Disposing the
            // grids removes their event handlers, and Init adds them again for the next file.
            controlClusters1.RefreshSortingButtons(new EphysDataArray.TrodeGroupID(0), 0);
            // The null-conditional calls let CloseFile run even when Init never built the grids.
            spikePlotGridArray?.Dispose();
            clusterPlotGridArray?.Dispose();
            interspikePlotGridArray?.Dispose();
            EventAggregator.ChooseNewSelectedChannel -= EventAggregator_ChooseNewSelectedChannel;
            spikePlotGridArray = null;
            clusterPlotGridArray = null;
            interspikePlotGridArray = null;
        }

        private void listBoxAvailableChannels_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Row 0 is the placeholder and -1 means no selection; neither maps to a group.
            if (listBoxAvailableChannels.SelectedIndex <= 0)
            {
                return;
            }
            var trodeGroupID = new EphysDataArray.TrodeGroupID(listBoxAvailableChannels.SelectedIndex - 1);

            // The interspike focus is announced before the range check, so it is sent even for a
            // group that is rejected below.
            EventAggregator.OnChangedInterspikePanelFocus(trodeGroupID, interspikePlotGridArray.GridInfo.FocusedPanelIndex);

            // Group index times trodalness is the group's first panel in the spike grid. Example:
            // with trodalness 4, group 3 starts at panel 12, so the grid needs at least 13 panels.
            if (trodeGroupID.TrodalGroupIndex * plx.CurrentReadHeader.Trodalness >= spikePlotGridArray.panelArray.Length)
            {
                MessageBox.Show("This channel is outside of allowable range.  Will not display.");
                return;
            }
            // The spike and cluster grids move their focus through the ChooseFocus handlers that
            // Init attached.
            EventAggregator.OnChangedSelectedChannel(trodeGroupID);
            interspikePlotGridArray.GridInfo.IsiChannelNumber = trodeGroupID;
            ShowSpikes(trodeGroupID);
        }

        /// <summary>
        /// Rows are overwritten in place rather than cleared, so an existing selection index stays
        /// meaningful.
        /// </summary>
        public void PopulateAvailableChannels(DataStructuresBase plx, bool keepPreviousSelection = false)
        {
            if (listBoxAvailableChannels == null)
            {
                return;
            }
            int originalIndex = 0;
            // The selection is saved before any row is rewritten, so it can be put back
            // afterwards.
            if (keepPreviousSelection)
            {
                originalIndex = listBoxAvailableChannels.SelectedIndex;
            }
            // The placeholder is added only when the list is empty, which keeps it at row 0 on
            // repeated calls.
            if (listBoxAvailableChannels.Items.Count == 0)
            {
                listBoxAvailableChannels.Items.Add("Choose channel to analyze");
            }
            // The header index advances by the number of wires per group, so each group yields one
            // row.
            int increment = 1;
            string trodalType;
            switch (plx.CurrentReadHeader.Trodalness)
            {
                case (byte)TrodalModeFunctions.Trodalness.Stereotrode:
                    trodalType = "Stereotrode channel";
                    increment = (int)TrodalModeFunctions.Trodalness.Stereotrode;
                    break;
                case (byte)TrodalModeFunctions.Trodalness.Tetrode:
                    trodalType = "Tetrode channel";
                    increment = (int)TrodalModeFunctions.Trodalness.Tetrode;
                    break;
                default:
                    trodalType = "Single channel";
                    break;
            }
            int listRow = 0;
            for (int headerIndex = 0; headerIndex < plx.CurrentReadHeader.NumSpikeChannels; headerIndex++)
            {
                // Row 0 is always the placeholder, so the first group lands in row 1.
                listRow++;
                // Listing stops at the first missing spike header; later headers get no rows.
                if (plx.SpikeHeaderArray[headerIndex] == null) break;
                int channelID = plx.SpikeHeaderArray[headerIndex].ChannelID;
                string displayString = trodalType + " " + plx.SpikeHeaderArray[headerIndex].ChannelID + ", (" +
                                       plx.CurrentReadHeader.GetTotalSpikeCount(channelID).ToString("N0") + " waveforms)";

                if (listBoxAvailableChannels.Items.Count > listRow)
                    listBoxAvailableChannels.Items[listRow] = displayString;
                else
                    listBoxAvailableChannels.Items.Add(displayString);

                // Together with the loop's ++, this moves ahead by increment. Example: 8 headers
                // and increment 4 give headers 0 and 4, which fill rows 1 and 2.
                headerIndex += increment - 1;
            }

            if (keepPreviousSelection)
            {
                // A saved -1, meaning nothing was selected, also passes this test and restores an
                // empty selection.
                if (originalIndex < listBoxAvailableChannels.Items.Count)
                    listBoxAvailableChannels.SelectedIndex = originalIndex;
            }
        }
        /// <summary>
        /// Loads the group's waveforms if needed, then recomputes all plots for it.
        /// </summary>
        private void ShowSpikes(EphysDataArray.TrodeGroupID groupIndex)
        {
            if (plx.DataArray == null)
            {
                return;
            }
            // The group index must fall inside the data array's trode list before that trode is
            // used.
            if (groupIndex.TrodalGroupIndex >= plx.DataArray.TrodeArray.Length)
            {
                MessageBox.Show("This is not a spike channel, will not display");
                return;
            }
            // Waveforms are loaded lazily: if the group's first wire has none stored, the file is
            // scanned for that group alone. The list stays disabled during the scan so another row
            // cannot be chosen meanwhile.
            if (!plx.DataArray.TrodeArray[groupIndex.TrodalGroupIndex].WireList[0].HaveStoredSpikeWaveforms)
            {
                listBoxAvailableChannels.Enabled = false;
                plx.ScanData(false, false, false, false, DataStructuresBase.ScanMode.StoreTrodalGroup, null, groupIndex);
                listBoxAvailableChannels.Enabled = true;
            }
            // Checked after loading, so an out-of-range group leaves the previous channel's plots
            // on screen.
            if (groupIndex.TrodalGroupIndex >= spikePlotGridArray.panelArray.Length)
            {
                MessageBox.Show("No spikes for this channel.  Display will continue to show last selected channel.");
                return;
            }
            RecalculateAllPlotsFull(groupIndex);
        }

        /// <summary>
        /// With no group given, the list selection supplies it; it differs from
        /// RecalculateAllPlotsKeepPreviousPCA only in passing true as the second argument of
        /// RecalculateClusters.
        /// </summary>
        public void RecalculateAllPlotsFull(EphysDataArray.TrodeGroupID groupID = null)
        {
            if (groupID == null)
            {
                if (listBoxAvailableChannels.SelectedIndex <= 0)
                {
                    return;
                }
                groupID = new EphysDataArray.TrodeGroupID(listBoxAvailableChannels.SelectedIndex - 1);
            }
            // The list is disabled during the recalculation so the selection cannot change while
            // clusters are being computed.
            listBoxAvailableChannels.Enabled = false;
            // The two axes come from the sort-factor combo boxes, looked up by their displayed
            // names.
            plx.DataArray.RecalculateClusters(groupID, true, DataStructuresBase.GetSortTypeByName((string)comboBoxSortType1.SelectedItem),
                DataStructuresBase.GetSortTypeByName((string)comboBoxSortType2.SelectedItem), Preferences.Get(Preferences.PreferenceBoolean.UseAllWAveformsPCA));
            listBoxAvailableChannels.Enabled = true;
            EventAggregator.TriggerRefreshVisiblePlots();
        }

        /// <summary>
        /// Runs on RecalculateClustersKeepPreviousPCA and uses only the current list selection;
        /// with no channel row selected it does nothing.
        /// </summary>
        public void RecalculateAllPlotsKeepPreviousPCA()
        {
            if (listBoxAvailableChannels.SelectedIndex <= 0)
            {
                return;
            }
            var groupID = new EphysDataArray.TrodeGroupID(listBoxAvailableChannels.SelectedIndex - 1);

            listBoxAvailableChannels.Enabled = false;
            plx.DataArray.RecalculateClusters(groupID, false, DataStructuresBase.GetSortTypeByName((string)comboBoxSortType1.SelectedItem),
                DataStructuresBase.GetSortTypeByName((string)comboBoxSortType2.SelectedItem), Preferences.Get(Preferences.PreferenceBoolean.UseAllWAveformsPCA));
            listBoxAvailableChannels.Enabled = true;
            EventAggregator.TriggerRefreshVisiblePlots();
        }

        /// <summary>
        /// A user preference decides whether changing an axis recomputes everything or keeps the
        /// earlier PCA.
        /// </summary>
        private void comboBoxSortType1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (Preferences.Get(Preferences.PreferenceBoolean.AutomaticallyRecalculcatePCA))
                RecalculateAllPlotsFull();
            else
                RecalculateAllPlotsKeepPreviousPCA();
            // DoEvents runs queued window messages before AutoZoom fits the cluster plot to its
            // new points.
            Application.DoEvents();
            controlClusters1.AutoZoom();
        }

        private void comboBoxSortType2_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (Preferences.Get(Preferences.PreferenceBoolean.AutomaticallyRecalculcatePCA))
                RecalculateAllPlotsFull();
            else
                RecalculateAllPlotsKeepPreviousPCA();
            Application.DoEvents();
            controlClusters1.AutoZoom();
        }

        private void buttonRecalculate_Click(object sender, EventArgs e)
        {
            RecalculateAllPlotsFull();
        }

        private void buttonInvalidate_Click(object sender, EventArgs e)
        {
            clusterPlotGridArray.SetupMode(EventAggregator.UpdateType.Invalidate);
        }

        private void addPointsToThisUnitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // These ISI context-menu items switch the cluster grid into adding or removing points
            // for the current unit.
            clusterPlotGridArray.SetupMode(EventAggregator.UpdateType.Add);
        }

        private void removePointsFromThisUnitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            clusterPlotGridArray.SetupMode(EventAggregator.UpdateType.Remove);
        }

        private void deleteThisUnitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            controlClusters1.DeleteSelectedUnit();
        }

        /// <summary>
        /// The channel comes from the row under the last right-click, not from the current
        /// selection.
        /// </summary>
        private void deleteAllDataInThisChannelToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (listBoxAvailableChannels.SelectedIndex < 0)
                return;
            controlClusters1.DeleteSelectedChannel(rightClickedListBoxIndex - 1);
        }

        private void listBoxAvailableChannels_MouseUp(object sender, MouseEventArgs e)
        {
            var menuLocation = new Point(e.X, e.Y);
            // IndexFromPoint gives -1 when no row is under the cursor; that and the placeholder
            // row both lead to a negative group and no menu.
            rightClickedListBoxIndex = listBoxAvailableChannels.IndexFromPoint(e.X, e.Y);
            if (e.Button == MouseButtons.Right)
            {
                int trodalGroup = rightClickedListBoxIndex - 1;
                if (trodalGroup < 0)
                    return;
                // Group times trodalness is the header index of the group's first wire, which
                // names the channel shown in the menu.
                deleteAllDataInThisChannelToolStripMenuItem.Text = "Delete all spike data in channel " + plx.GetChannelIDfromIndex(trodalGroup * plx.CurrentReadHeader.Trodalness) +
                    " \"" + plx.SpikeHeaderArray[trodalGroup * plx.CurrentReadHeader.Trodalness].Name + "\"";
                contextMenuStripChannelList.Show(listBoxAvailableChannels, menuLocation);
            }
        }

        private void comboBoxTrodalness_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void controlClusters1_Load(object sender, EventArgs e)
        {
        }
    }
}
