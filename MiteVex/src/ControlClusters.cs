/*
 * Side panel for a cluster-plot view of spike data. Init builds a GridOfPanels of
 * PanelClusterPlot, one panel per trode group, returns it through an out parameter and places it
 * in the parent control, or places a "No spikes in this file" label when there are no panels. Zoom
 * and tooltips are handled by a UserControlWithZoom helper. The buttons either put the grid into a
 * selection mode (add, remove, invalidate) or change the data through
 * ReclassifyAndUpdateHeaderCounts and then raise refresh events on EventAggregator. Init must run
 * before any handler that uses gridArrayRef or baseControl.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

using ClassLibraryShared;

namespace MiteVex
{
    partial class ControlClusters : UserControl, IControlGeneric
    {
        #region Object references
        /// Reference to parent control
        Control parentControl;
        /// Reference to UserControlWithZoom object used to add additional functionality to this control
        UserControlWithZoom<PanelClusterPlot> baseControl;
        /// Reference to GridOfPanels object specified in Init() (and assigned to gridArray in output parameter of Init), which is, in turn, owned by PCScope object, MainFrameForm
        GridOfPanels<PanelClusterPlot> gridArrayRef;
        #endregion Object references
        #region Constants
        /// <summary>
        /// Copied into baseControl.MINZOOM during Init, so changing it affects only controls
        /// initialized afterwards.
        /// </summary>
        protected double MINZOOM { get { return 0.5; } }  // if MINZOOM == min_magnif, then min magnification for either axis is 2^16/(1/2) = 131072.
        #endregion Constants
        #region Constructors 
        public ControlClusters()
        {
            InitializeComponent();
            // Subscribing here means RefreshSortingButtons can fire before Init has created the
            // grid, which is why that method tolerates a null gridArrayRef.
            EventAggregator.ChangedInterspikePanelFocus += RefreshSortingButtons;
        }
        #endregion
        #region General methods
        /// <summary>
        /// Relabels the sort buttons for a unit and enables Remove and Delete unit only when the
        /// current trode group has counted spikes for that unit. sortID labels the Add button as
        /// given; a negative sortID is replaced by EventAggregator.SelectedInterspikePanel for the
        /// other two. For example, with sortID -1 and panel 3 selected, Add uses GetUnitName(-1,
        /// true) while Remove reads "Remove from" unit 3.
        /// </summary>
        public void RefreshSortingButtons(EphysDataArray.TrodeGroupID groupIndex, int sortID)
        {
            // Perform operations
            int unitIndex = sortID;
            string unitName = DataStructuresBase.GetUnitName(unitIndex, true);
            buttonAdd.Text = ($"Add to {unitName}");
            if (unitIndex < 0)
            {
                unitIndex = EventAggregator.SelectedInterspikePanel;
            }

            // If unitIndex is still negative after the fallback, neither branch runs and the
            // Remove and Delete unit texts keep their previous values.
            if (unitIndex > 0)
            {
                unitName = DataStructuresBase.GetUnitName(unitIndex, false);
                buttonRemove.Text = ($"Remove from {unitName}");
                buttonDeleteUnit.Text = ($"Delete unit {unitName}");
            }
            else if (unitIndex == 0)
            {
                buttonRemove.Text = ($"Remove points");
                buttonDeleteUnit.Text = ($"Delete unit");
            }
            int trodeIndex = -1;
            // A null group or a negative group index falls back to the focused panel (none before
            // Init has built the grid).
            if (groupIndex == null || groupIndex.TrodalGroupIndex < 0)
            {
                trodeIndex = gridArrayRef?.GridInfo.FocusedPanelIndex ?? -1;
            }
            else
            {
                trodeIndex = groupIndex.TrodalGroupIndex;
            }
            EphysDataArray.TrodalGroup currentTrode = null;
            // currentTrode stays null when no data array is loaded or the index is negative (no
            // panel has focus) or past the end of TrodeArray. The buttons are then disabled rather
            // than indexing out of range.
            if (trodeIndex >= 0 && gridArrayRef != null && gridArrayRef.GridInfo.PlxRef.DataArray != null && gridArrayRef.GridInfo.PlxRef.DataArray.TrodeArray != null && gridArrayRef.GridInfo.PlxRef.DataArray.TrodeArray.Length > trodeIndex)
            {
                currentTrode = gridArrayRef.GridInfo.PlxRef.DataArray.TrodeArray[trodeIndex];
            }
            {
                // Only the group's first wire is checked. Unit 0 is never enabled, and unit 2 with
                // WireList[0].NumCountedSpikes[2] == 0 disables both buttons.
                buttonDeleteUnit.Enabled = buttonRemove.Enabled = unitIndex > 0 && currentTrode != null && currentTrode.WireList[0].NumCountedSpikes[unitIndex] > 0;
            }
        }
        #region Initialization quasi-constructors
        /// <summary>
        /// One ToolTip per control; Init pairs each with its control and text in
        /// baseControl.tipTextDictionary.
        /// </summary>
        private readonly ToolTip toolTipCheckboxInRange = new ToolTip();
        private readonly ToolTip toolTipAddDots = new ToolTip();
        private readonly ToolTip toolTipRemoveDots = new ToolTip();
        private readonly ToolTip toolTipDeleteChannel = new ToolTip();
        private readonly ToolTip toolTipRecalcPCA = new ToolTip();
        private readonly ToolTip toolTipInvalidate = new ToolTip();
        private readonly ToolTip toolTipRevalidate = new ToolTip();
        private readonly ToolTip toolTipDeleteUnit = new ToolTip();
        /// <summary>
        /// Builds the zoom helper and the panel grid for every trode group in plx, then hands the
        /// grid back in gridArray and shows it in parentControl. parentControl is kept for ReInit,
        /// which swaps in the grid later if this call found no panels.
        /// </summary>
        public void Init(out GridOfPanels<PanelClusterPlot> gridArray, DataStructuresBase plx, Control parentControl)
        {
            baseControl = new UserControlWithZoom<PanelClusterPlot>(this);
            baseControl.tipTextDictionary = new Dictionary<ToolTip, UserControlWithToolTips.ToolTipInfo>() {
                {toolTipCheckboxInRange, new UserControlWithToolTips.ToolTipInfo(checkBoxShowInRange, "If checked, clusterplot will only display items within time range indicated by red bar below. (Otherwise, will show points for entire file)")},
                {toolTipAddDots, new UserControlWithToolTips.ToolTipInfo(buttonAdd, $"After clicking this button, select points or waveforms to added to the sort unit selected in the ISI histograms (top-right).")},
                {toolTipRemoveDots, new UserControlWithToolTips.ToolTipInfo(buttonRemove, "After clicking this button, select points or waveforms to be REMOVED from the sort unit (they will return to the unsorted pool).")},
                {toolTipDeleteChannel, new UserControlWithToolTips.ToolTipInfo(buttonDeleteWire, $"Removes all data from this channel.")},
                {toolTipRecalcPCA, new UserControlWithToolTips.ToolTipInfo(buttonRecalculate, "Recalculate principal components analysis for all non-invalidated spikes in this channel")},
                {toolTipInvalidate, new UserControlWithToolTips.ToolTipInfo(buttonInvalidate, "After clicking this button, select points or waveforms to invalidate")},
                {toolTipRevalidate, new UserControlWithToolTips.ToolTipInfo(buttonRevalidate, "Revalidates all waveforms in this channel")},
                {toolTipDeleteUnit, new UserControlWithToolTips.ToolTipInfo(buttonDeleteUnit, $"Delete selected unit (will revert to unsorted status)")},
            };
            // Must come after the dictionary is assigned, since it sets up the tooltips listed
            // there.
            baseControl.InitializeToolTipsInDictionary();
            baseControl.zoomAffectsBothDimensions = true;
            baseControl.MINZOOM = MINZOOM;

            // Create a new 2x2 array of DataPanels
            gridArrayRef = new GridOfPanels<PanelClusterPlot>(plx.DataArray.GetNumTrodes(), plx, null, null, true);
            // The caller and this control share the same grid object, so later ReInit calls
            // rebuild the instance the caller holds.
            gridArray = gridArrayRef;  // Output parameter
            this.parentControl = parentControl;
            // The helper needs the grid for its zoom operations, so this assignment must precede
            // SetZoomAmount below.
            baseControl.gridArrayRef = gridArray;
            gridArrayRef.SetFullScreenMode(PanelGenericPlot.PanelDisplayMode.SingleGroupDisplay);

            // The starting zoom is 2 raised to the header's scale-factor bits; for example, 16
            // bits gives 65536.
            baseControl.SetZoomAmount((float)Math.Pow(2.0, plx.CurrentReadHeader.WidebandScaleFactorBits));
            // Starts on group 0 with unit 0, which sets the generic "Remove points" and "Delete
            // unit" labels and leaves both buttons disabled.
            RefreshSortingButtons(new EphysDataArray.TrodeGroupID(0), 0);

            #region Event handlers assignment
            // With zero trode groups the panel array is empty, so this hookup and the grid
            // placement below are skipped.
            if (gridArrayRef.panelArray.Length > 0)
            {
                gridArrayRef.panelArray[0].SetControlObject(this);
            }
            #endregion Event handlers assignment
            #region Add controls to parent
            // Whatever the parent showed before, a previous grid or label, is removed so that only
            // one view remains.
            parentControl.Controls.Clear();
            if (gridArrayRef.panelArray.Length > 0)
            {
                parentControl.Controls.Add(gridArrayRef);
            }
            else
            {
                Label noItemsAvailable = new Label { Font = new Font(new FontFamily(System.Drawing.Text.GenericFontFamilies.Serif), 20, FontStyle.Regular), AutoSize = true, Text = "No spikes in this file" };
                parentControl.Controls.Add(noItemsAvailable);
                return;
            }
            #endregion Add controls to parent
        }
        // Quasi-constructor 
        /// <summary>
        /// ControlClusters specialized version. Must set gridArray property before using this method.
        /// </summary>
        public void ReInit()
        {
            // The count is taken before gridArrayRef.ReInit, because only a grid that was empty
            // needs the one-time setup Init skipped: display mode, zoom, button state, panel
            // hookup, and replacing the "No spikes" label with the grid.
            int numberofpanelsbeforeinit = gridArrayRef.panelArray.Length;
            gridArrayRef.ReInit(gridArrayRef.GridInfo.PlxRef.DataArray.GetNumTrodes());
            if (numberofpanelsbeforeinit == 0)
            {
                gridArrayRef.SetFullScreenMode(PanelGenericPlot.PanelDisplayMode.SingleGroupDisplay);
                // The plx argument is not stored by Init, so the header is reached through
                // GridInfo.PlxRef instead.
                baseControl.SetZoomAmount((float)Math.Pow(2.0, gridArrayRef.GridInfo.PlxRef.CurrentReadHeader.WidebandScaleFactorBits));
                RefreshSortingButtons(new EphysDataArray.TrodeGroupID(0), 0);
                gridArrayRef.panelArray[0].SetControlObject(this);
                #region Add controls to parent
                parentControl.Controls.Clear();
                parentControl.Controls.Add(gridArrayRef);
                #endregion Add controls to parent
            }
        }
        #endregion Initialization quasi-constructors
        #endregion General methods
        #region Button control methods
        private void buttonClearDots_Click(object sender, EventArgs e)
        {
            if (gridArrayRef == null)
            {
                return;
            }
            int currentindex = gridArrayRef.GridInfo.FocusedPanelIndex;
            if (currentindex < 0)
            {
                return;
            }
            gridArrayRef.panelArray[currentindex].Invalidate();
        }
        private void buttonAdd_Click(object sender, EventArgs e)
        {
            // Only switches the grid into Add mode; no data changes in this handler.
            gridArrayRef.SetupMode(EventAggregator.UpdateType.Add);
        }
        private void buttonRemove_Click(object sender, EventArgs e)
        {
            gridArrayRef.SetupMode(EventAggregator.UpdateType.Remove);
        }
        private void buttonInvalidate_Click(object sender, EventArgs e)
        {
            gridArrayRef.SetupMode(EventAggregator.UpdateType.Invalidate);
        }
        private void buttonRevalidate_Click(object sender, EventArgs e)
        {
            // Revalidation targets the channel selected through EventAggregator, not the focused
            // panel, and does nothing when none is selected.
            if (EventAggregator.CurrentlySelectedChannelIndex == null)
            {
                return;
            }
            // With the checkbox checked only the track-bar time range is revalidated; otherwise
            // null is passed for the range.
            gridArrayRef.GridInfo.PlxRef.ReclassifyAndUpdateHeaderCounts(EventAggregator.CurrentlySelectedChannelIndex, 0, EventAggregator.UpdateType.Revalidate, checkBoxShowInRange.Checked ? EventAggregator.SelectedFileRegionTrackBarRange : null);
            EventAggregator.TriggerRefreshVisiblePlots();
        }
        private void buttonResetMagnification_Click(object sender, EventArgs e)
        {
            AutoZoom();
        }
        /// <summary>
        /// Triggered by "Auto zoom" button and when reinitializing control array
        /// </summary>
        public void AutoZoom()
        {
            if (gridArrayRef == null)
            {
                return;
            }
            // A MaxSortPoint1 still equal to double.MinValue marks that no extent has been
            // recorded.
            if (gridArrayRef.GridInfo.MaxSortPoint1 > double.MinValue)
            {
                GridInformation clusterGridInfo = gridArrayRef.GridInfo;
                double xSize = Math.Abs(clusterGridInfo.MaxSortPoint1 - clusterGridInfo.MinSortPoint1);
                double ySize = Math.Abs(clusterGridInfo.MaxSortPoint2 - clusterGridInfo.MinSortPoint2);

                // Clamping spans below 1 prevents division by zero, and an extreme magnification,
                // when every point shares one coordinate.
                if (xSize < 1)
                {
                    xSize = 1;
                }
                if (ySize < 1)
                {
                    ySize = 1;
                }

                gridArrayRef.GridInfo.xMagnification = (float)(EphysDataArray.SORT_POINT_RANGE / xSize);
                gridArrayRef.GridInfo.yMagnification = (float)(EphysDataArray.SORT_POINT_RANGE / ySize);

                gridArrayRef.GridInfo.xOffset = -(clusterGridInfo.MinSortPoint1 + clusterGridInfo.MaxSortPoint1) / 2;
                gridArrayRef.GridInfo.yOffset = -(clusterGridInfo.MinSortPoint2 + clusterGridInfo.MaxSortPoint2) / 2;

                // The text box is updated before the redraw so that it shows the new
                // magnification.
                baseControl.SetZoomText();
                gridArrayRef.InvalidateEraseRedrawSelectedPanel();
            }
            else  // No data in window except 'off scale'
            {
                gridArrayRef.GridInfo.xOffset = 0.0;
                gridArrayRef.GridInfo.yOffset = 0.0;
                baseControl.SetDefaultZoom();
            }
        }
        private void checkBoxShowInRange_CheckedChanged(object sender, EventArgs e)
        {
            if (gridArrayRef == null)
            {
                return;
            }

            // The time-range choice takes effect only when the panel redraws, so the checkbox
            // forces a redraw of the selected panel.
            gridArrayRef.InvalidateEraseRedrawSelectedPanel();
        }
        private void buttonZoomIn_Click(object sender, EventArgs e)
        {
            // Zoom in and zoom out use equal and opposite log steps of 0.25.
            baseControl.ZoomLog(0.25);
        }
        private void buttonZoomOut_Click(object sender, EventArgs e)
        {
            baseControl.ZoomLog(-0.25);
        }
        #endregion Button control methods
        #region Slider and other public control methods
        public void SetZoomText(string s)
        {
            textBoxZoom.Text = s;
        }
        /// <summary>
        /// Forwards to the helper; when no invariant point is given, 0,0 is used.
        /// </summary>
        public void ZoomLog(double logFactor, double xInvariant=0.0, double yInvariant = 0)
        {
            baseControl.ZoomLog(logFactor, xInvariant, yInvariant);
        }
        private void buttonDeleteWire_Click(object sender, EventArgs e)
        {
            // The focused panel index is the trode group; DeleteSelectedChannel names it by the
            // group's first wire.
            DeleteSelectedChannel(gridArrayRef.GridInfo.FocusedPanelIndex);
        }
        /// <summary>
        /// channel is a trode-group index. The confirmation names the group by its first wire's
        /// header, at index channel × Trodalness; for example, Trodalness 4 and channel 2 read
        /// header 8. Cancel aborts. OK deletes the data, recalculates PCA for that group and
        /// refreshes the plots. The guard also requires a focused panel even though channel is
        /// passed in.
        /// </summary>
        public void DeleteSelectedChannel(int channel)
        {
            if (gridArrayRef == null || gridArrayRef.GridInfo.FocusedPanelIndex < 0 || channel < 0)
            {
                return;
            }
            if (MessageBox.Show($"Are you sure you want to delete all spike information for channel \"{gridArrayRef.GridInfo.PlxRef.SpikeHeaderArray[channel * gridArrayRef.GridInfo.PlxRef.CurrentReadHeader.Trodalness].Name}\"? (Original file on disk will not be altered.)", "Warning", MessageBoxButtons.OKCancel) == DialogResult.Cancel)
            {
                return;
            }
            EphysDataArray.TrodeGroupID tID = new EphysDataArray.TrodeGroupID(channel);
            gridArrayRef.GridInfo.PlxRef.ReclassifyAndUpdateHeaderCounts(tID, 0, EventAggregator.UpdateType.DeleteChannel, null);
            EventAggregator.TriggerRecalculatePCA(tID);
            EventAggregator.TriggerRefreshVisiblePlots();
        }
        /// <summary>
        /// Input zoom centered on middle of screen
        /// </summary>
        private void ParseUserTypedZoom()
        {
            // Text that does not parse as a number is ignored, leaving the zoom unchanged.
            if (Double.TryParse(textBoxZoom.Text, out double newInputZoom))
            {
                // Normalize zoom in case sort aspect ratio != unit aspect ratio
                // e.g., sort of amplitude * PCA is very "long" (0-2^16 vs. 23905 - 44621)
                baseControl.ZoomLinear(newInputZoom / Math.Sqrt(gridArrayRef.GridInfo.xMagnification * gridArrayRef.GridInfo.yMagnification));
            }
        }
        private void textBoxZoom_Leave(object sender, EventArgs e)
        {
            ParseUserTypedZoom();
        }
        private void textBoxZoom_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter applies the zoom without leaving the box; leaving it also applies the zoom.
            if (e.KeyCode == Keys.Enter)
            {
                ParseUserTypedZoom();
            }
        }
        #endregion Slider and other public control methods
        #region Panel variables
        // Event handlers
        #region Panel event handlers
        #region UI selection triggered methods
        private void buttonDeleteUnit_Click(object sender, EventArgs e)
        {
            DeleteSelectedUnit();
        }
        /// <summary>
        /// Reverts the unit selected in the interspike histograms to unsorted status for the
        /// focused trode group. A negative selection means no unit is selected, so the user is
        /// prompted instead. Unit 0 passes this check, though RefreshSortingButtons keeps the
        /// button disabled for it.
        /// </summary>
        public void DeleteSelectedUnit()
        {
            if (gridArrayRef == null || gridArrayRef.GridInfo.FocusedPanelIndex < 0)
            {
                return;
            }
            int selectedUnit = EventAggregator.SelectedInterspikePanel;
            if (selectedUnit < 0)
            {
                MessageBox.Show("Please select a sort unit by clicking on one of the interspike interval histograms at the top right");
                return;
            }
            EphysDataArray.TrodeGroupID tID = new EphysDataArray.TrodeGroupID(gridArrayRef.GridInfo.FocusedPanelIndex);
            gridArrayRef.GridInfo.PlxRef.ReclassifyAndUpdateHeaderCounts(tID, (short)selectedUnit, EventAggregator.UpdateType.DeleteUnit, null);
            EventAggregator.TriggerRefreshVisiblePlots();
        }
        #endregion UI selection triggered methods
        #endregion Panel event handlers
        private void buttonRecalculate_Click(object sender, EventArgs e)
        {
            // Raises the recalculation event without a group argument, whereas
            // DeleteSelectedChannel passes the group it changed.
            EventAggregator.TriggerRecalculatePCA();
        }
        #endregion Panel variables
    }
}
