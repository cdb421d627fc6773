/*
 * Acts as one static hub through which forms and plots signal each other without holding
 * references to each other, and holds the global state they share: the selected channel, the
 * file-changed flag, the trackbar range, the channel manager, the progress bar and the undo and
 * redo menu items. Each On or Trigger method raises its event with ?.Invoke, so raising one with
 * no subscribers does nothing. Some of them also update state, and the order matters.
 * OnChangedSelectedChannel stores the new channel before handlers run, OnClosedFile resets state
 * only after handlers run, and OnChangedInterspikePanelFocus keeps the last non-negative panel
 * number.
 */
using ClassLibraryShared;
using QuaneTia;
using System;
using System.Reflection;
using System.Windows.Forms;

namespace ClassLibraryShared
{
	
    public static class EventAggregator
    {
        public delegate void DisplayTextFileHandler(System.Windows.Forms.Control sender, string filename);
        public delegate void DrawHighlightedSpikeHandler(int trodalIndex);
        public delegate void ChangedSelectedChannelHandler(EphysDataArray.TrodeGroupID chan);
        public delegate void ChangedInterspikePanelFocusHandler(EphysDataArray.TrodeGroupID newChannel, int newPanel);
        public delegate void ChangedTrackbarSelectionHandler();
        public delegate void ChooseNewSelectedChannelHandler(int chan);
        public delegate void RefreshVisiblePlotsHandler();
        public delegate void LoadedPlxFileHandler(DataStructuresBase plx);
        public delegate void DisplayPlxFileHandler(DataStructuresBase plx);
        public delegate void UpdateMemoryReportHandler(UInt64 availableMemory, UInt64 totalMemory);
        public delegate void ChangedEnabledToolTipHandler(bool enabled);
        public delegate void RecalculatePCAHandler(EphysDataArray.TrodeGroupID groupID);
        public delegate void SetStatusTextHandler(string text);
        public delegate void RecalculateClustersKeepPreviousPcaHandler();
        public delegate void ClosedFileHandler();
        public delegate void AddedNewChannelsHandler();
        public static TrackbarRange SelectedFileRegionTrackBarRange;
		public static ChannelManager channelManager;

        public static UpdateType mouseStatusUpdateType = UpdateType.None;

        public static WaveformIdentificationMethod mouseStatusWaveIdentificationMethod = WaveformIdentificationMethod.None;

        public enum TrodalDetectModeEnum
        { Auto, ForceSingle, ForceStereotrode, ForceTetrode };

        //User-selected intent, as opposed to auto detection from file.
        public static TrodalDetectModeEnum TrodalDetectMode = TrodalDetectModeEnum.Auto;

        public enum UpdateType
        {
            None, Add, Remove,

			Invalidate, //And then Revalidate the waveforms sorted by the spike sorting tool.

            DeleteUnit, DeleteChannel,

            Revalidate//Overwrite past with present: the old invalids spikes are now part of the set.

        }

        public enum WaveformIdentificationMethod
        {
            None, Region, Intersect
        }

        /// <summary>
        /// Only OnClosedFile resets this to false. Nothing here sets it to true.
        /// </summary>
        public static bool FileChanged = false;
        /// <summary>
        /// Set by OnChangedSelectedChannel and set to null by OnClosedFile, so readers must allow
        /// null.
        /// </summary>
        public static EphysDataArray.TrodeGroupID CurrentlySelectedChannelIndex;

        public static event ChangedTrackbarSelectionHandler ChangedTrackbarSelection;

        public static event ChangedInterspikePanelFocusHandler ChangedInterspikePanelFocus;

        public static event RefreshVisiblePlotsHandler RefreshVisiblePlotPanels;

        public static event DrawHighlightedSpikeHandler DrawHighlightedSpike;

        public static event RecalculatePCAHandler RecalculatePCA;

        public static event RecalculateClustersKeepPreviousPcaHandler RecalculateClustersKeepPreviousPCA;

        public static event LoadedPlxFileHandler LoadedPlxFile;

        public static event DisplayTextFileHandler DisplayTextFile;

        public static event DisplayPlxFileHandler DisplayPlxFile;

        public static event ChangedSelectedChannelHandler ChangedSelectedChannel;

        public static event ChooseNewSelectedChannelHandler ChooseNewSelectedChannel;

        public static event ClosedFileHandler ClosedFile;

        public static event ChangedEnabledToolTipHandler ChangedEnabledToolTip;

        public static event UpdateMemoryReportHandler UpdateMemoryReport;

        public static event SetStatusTextHandler SetStatusText;

        public static event AddedNewChannelsHandler AddedNewChannels;


        public static TimeRangeZoomer timeRangeZoomer;
        public static System.Windows.Forms.ProgressBar progressBar;

        /// <summary>
        /// Set through the write-only properties below. The SetEnable methods skip an item that was
        /// never assigned.
        /// </summary>
        static ToolStripMenuItem undoMenuItem;
        static ToolStripMenuItem redoMenuItem;

        public static ToolStripMenuItem UndoMenuItem { set => undoMenuItem = value; }
        public static ToolStripMenuItem RedoMenuItem { set => redoMenuItem = value; }

        public static CheckBox[] CheckBoxEvents;

        public static void SetEnableUndoMenuItem(bool enabled)
        {
            if (undoMenuItem != null)
                undoMenuItem.Enabled = enabled;
        }

        public static void SetEnableRedoMenuItem(bool enabled)
        {
            if (redoMenuItem != null)
                redoMenuItem.Enabled = enabled;
        }

        /// <summary>
        /// Forwarded to the zoomer when one is assigned. Otherwise the call does nothing.
        /// </summary>
        public static void TriggerZoom(bool ZoomIn, double zoomAmount, double positionInWindow)
        {
            if (timeRangeZoomer != null)
                timeRangeZoomer.ChangeZoom(ZoomIn, zoomAmount, positionInWindow);
        }

        public static void OnChangedTrackbarSelection()
        {
            ChangedTrackbarSelection?.Invoke();
        }

        /// <summary>
        /// Read by handlers through SelectedInterspikePanel. Changed only by
        /// OnChangedInterspikePanelFocus.
        /// </summary>
        static int selectedInterspikePanel = 0;
        public static int SelectedInterspikePanel { get { return selectedInterspikePanel; } }

        /// <summary>
        /// Takes position as a fraction, clamps it to 0..1 and scales it by the bar's Maximum. For
        /// example, 0.25 with Maximum 100 gives 25, and 1.7 gives 100. From a worker thread the
        /// update is queued to the UI thread with BeginInvoke and is not waited for.
        /// </summary>
        public static void UpdateProgressBar(double position)
        {
            if (progressBar != null)
            {
                if (progressBar.InvokeRequired)
                {
                    progressBar.BeginInvoke((MethodInvoker)(() =>
                    {

                        if (position > 1) position = 1;
                        if (position < 0) position = 0;

                        progressBar.Value = (int)(position * progressBar.Maximum);

                    }));
                    // Gives up the rest of this thread's time slice after queuing the update.
                    System.Threading.Thread.Sleep(0);
                }
                else
                {
                    if (position > 1) position = 1;
                    if (position < 0) position = 0;

                    progressBar.Value = (int)(position * progressBar.Maximum);
                }
            }
        }

        /// <summary>
        /// A negative panel keeps the stored one, and handlers always receive the stored value.
        /// After panel 2 is chosen, a call with -1 passes 2 on.
        /// </summary>
        public static void OnChangedInterspikePanelFocus(EphysDataArray.TrodeGroupID newChannel, int newPanel)
        {
            if (newPanel >= 0)
                selectedInterspikePanel = newPanel;
            ChangedInterspikePanelFocus?.Invoke(newChannel, selectedInterspikePanel);
        }

        public static void OnLoadedPlxFile(DataStructuresBase plx)
        {
            LoadedPlxFile?.Invoke(plx);
        }

        public static void TriggerDisplayTextFileContents(System.Windows.Forms.Control sender, string filename)
        {
            DisplayTextFile?.Invoke(sender, filename);
        }
        public static void TriggerDisplayPlxFileContents(DataStructuresBase plx)
        {
            DisplayPlxFile?.Invoke(plx);
        }

        /// <summary>
        /// Handlers run before the reset, so they still see the old FileChanged value and selected
        /// channel.
        /// </summary>
        public static void OnClosedFile()
        {
            ClosedFile?.Invoke();
            FileChanged = false;
            CurrentlySelectedChannelIndex = null;
        }

        /// <summary>
        /// Stored first, so a handler that reads CurrentlySelectedChannelIndex already sees the new
        /// channel.
        /// </summary>
        public static void OnChangedSelectedChannel(EphysDataArray.TrodeGroupID chanIndex)
        {
            CurrentlySelectedChannelIndex = chanIndex;
            ChangedSelectedChannel?.Invoke(chanIndex);
        }

        public static void OnChooseNewSelectedChannel(int chanIndex)
        {
            ChooseNewSelectedChannel?.Invoke(chanIndex);
        }

        public static void TriggerRefreshVisiblePlots()
        {
            RefreshVisiblePlotPanels?.Invoke();
        }

        public static void TriggerDrawHighlightedSpike(int TrodalIndex)
        {
            DrawHighlightedSpike?.Invoke(TrodalIndex);
        }

        /// <summary>
        /// With no argument, handlers receive a null group ID.
        /// </summary>
        public static void TriggerRecalculatePCA(EphysDataArray.TrodeGroupID groupID = null)
        {
            RecalculatePCA?.Invoke(groupID);
        }

        public static void TriggerRecalculateClustersKeepPreviousPCA()
        {
            RecalculateClustersKeepPreviousPCA?.Invoke();
        }

        public static void OnChangedEnabledToolTip(bool enabled)
        {
            ChangedEnabledToolTip?.Invoke(enabled);
        }

        /// <summary>
        /// Reads the current virtual-memory figures from Tools and passes them to the overload
        /// below.
        /// </summary>
        public static void TriggerUpdateMemoryReport()
        {
            UInt64 availMem = Tools.GetAvailableVirtualMemory();
            UInt64 totalMem = Tools.GetTotalVirtualMemory();
            TriggerUpdateMemoryReport(availMem, totalMem);
        }
        public static void TriggerUpdateMemoryReport(UInt64 availMem, UInt64 totalMem)
        {
            UpdateMemoryReport?.Invoke(availMem, totalMem);
        }

        /// <summary>
        /// Every status text gets twelve leading spaces.
        /// </summary>
        public static void TriggerSetStatusText(string t)
        {
            SetStatusText?.Invoke("            " + t);
        }

        public static void OnAddedNewChannels()
        {
            AddedNewChannels?.Invoke();
        }
    }
	
}
