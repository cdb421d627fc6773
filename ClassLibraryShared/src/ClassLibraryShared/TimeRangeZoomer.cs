/*
 * A control that picks a range of a loaded file, in sample ticks, using a range trackbar, zoom
 * buttons and step buttons, and shows the range's start and end as times. The constructor gives
 * the trackbar and progress bar to EventAggregator and subscribes Init to its file-loaded event.
 * Init then sets the trackbar bounds from the file header. Each selection change made here ends
 * with EventAggregator.OnChangedTrackbarSelection so listeners can re-read the range. A seconds
 * value is a trackbar index divided by the header's ADFrequency.
 */
using System;
using System.Windows.Forms;
using ClassLibraryShared;
using System.Security.Cryptography;

namespace ClassLibraryShared
{
public partial class TimeRangeZoomer : UserControl
{
    ToolTip toolTipZoom = new ToolTip();
    char[] unitName = new char[] { 'a', 'b', 'c', 'd', 'e', 'f', 'g', 'h' };

    /// <summary>
    /// Stays null until Init runs; GetRangeFromTrackbar then reports a zero range.
    /// </summary>
    public DataStructuresBase plx;
    public double startSeconds;
    public double endSeconds;
    public Int64 startSample;
    public Int64 endSample;

        public TimeRangeZoomer()
        {
            InitializeComponent();
            EventAggregator.SelectedFileRegionTrackBarRange = trackbarFileSelection;
            // The control must exist before a file load raises the event, or Init never runs.
            EventAggregator.LoadedPlxFile += new EventAggregator.LoadedPlxFileHandler(Init);
            EventAggregator.progressBar = progressBar1;

            toolTipZoom.SetToolTip(buttonZoomIn, "Zoom in (smaller time range)");
            toolTipZoom.SetToolTip(buttonZoomOut, "Zoom out (larger time range)");
            toolTipZoom.SetToolTip(buttonLeft, "Earlier");
            toolTipZoom.SetToolTip(buttonRight, "Later");

            toolTipZoom.InitialDelay = 500;
            toolTipZoom.Active = true;
        }

        public void Init(DataStructuresBase plx)
        {
            EventAggregator.timeRangeZoomer = this;
            this.plx = plx;

            this.Text = plx.CurrentReadFilename;
            // The file's last timestamp becomes the trackbar's full range; a value of 0 falls back
            // to 10000 ticks after a warning.
            long maxSamples = (long)plx.CurrentReadHeader.LastTimestampTicks;
            if (maxSamples == 0)
            {
                maxSamples = 10000;
                MessageBox.Show("Warning: max timestamp in this file is 0.  There may not be any data, or header may be corrupted.");
            }
            trackbarFileSelection.MaxIndex = maxSamples;
            trackbarFileSelection.SelectedMinIndex = 0;
            // The first selection spans ADFrequency * 10 ticks, which is 10 seconds; for example,
            // at 40000 Hz it is 400000 ticks.
            trackbarFileSelection.SelectedMaxIndex = plx.CurrentReadHeader.ADFrequency * 10; // 10 seconds
        }


        string FormatTime(TimeSpan t)
        {
            // TimeSpan.Hours runs from 0 to 23, so a time of 25 hours shows as 01h.
            return string.Format("{0:D2}h:{1:D2}m:{2:D2}s:{3:D3}ms",
                t.Hours,
                t.Minutes,
                t.Seconds,
                t.Milliseconds);
        }

        void GetRangeFromTrackbar()
        {
            if (plx == null)
            {
                startSeconds = endSeconds = 0;
                return;
            }
            // The cast to double avoids integer division; for example, index 120000 at 40000 Hz
            // gives 3.0 seconds.
            startSeconds = (double)trackbarFileSelection.SelectedMinIndex / plx.CurrentReadHeader.ADFrequency;
            endSeconds = (double)trackbarFileSelection.SelectedMaxIndex / plx.CurrentReadHeader.ADFrequency;
            startSample = trackbarFileSelection.SelectedMinIndex;
            endSample = trackbarFileSelection.SelectedMaxIndex;
        }

        void UpdateRangeTimeDisplay()
        {
            GetRangeFromTrackbar();
            textBoxStartTime.Text = FormatTime(TimeSpan.FromSeconds(startSeconds));
            textBoxEndTime.Text = FormatTime(TimeSpan.FromSeconds(endSeconds));
        }
        private void textBoxEndTime_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
                UpdateRangeTimeDisplay();
        }

        private void trackbarFileSelection_SelectionChanged(object sender, EventArgs e)
        {
            UpdateRangeTimeDisplay();
            EventAggregator.OnChangedTrackbarSelection();
        }

        private void buttonRight_Click(object sender, EventArgs e)
        {
            // The step is two thirds of the window width, so a third of the old view stays in
            // view; for example, a selection of 0 to 300 moves by 200 to 200 to 500.
            Int64 window = (trackbarFileSelection.SelectedMaxIndex - trackbarFileSelection.SelectedMinIndex) * 2 / 3;
            trackbarFileSelection.ShiftSelectionIndex(window);
            EventAggregator.OnChangedTrackbarSelection();
        }

        private void buttonLeft_Click(object sender, EventArgs e)
        {
            Int64 window = (trackbarFileSelection.SelectedMaxIndex - trackbarFileSelection.SelectedMinIndex) * 2 / 3;
            trackbarFileSelection.ShiftSelectionIndex(-window);
            EventAggregator.OnChangedTrackbarSelection();
        }

 
        private void buttonZoomIn_Click(object sender, EventArgs e)
        {
            ChangeZoom(true, 1.5, .5);
        }
        // zoom in the current window, keeping the percentage point fixed (e.g. if at 50%, keep current time in the middle)
        public void ChangeZoom(bool ZoomIn, double zoomDegree = 2, double positionInWindow = .5)
        {
            // Zooming out is a no-op once the whole file is already selected.
            if (!ZoomIn && trackbarFileSelection.SelectedMaxIndex == trackbarFileSelection.MaxIndex
                && trackbarFileSelection.SelectedMinIndex == 0)
                return; // some invalid values happen when we're in -> out mode

            Int64 currentWindowWidth = trackbarFileSelection.SelectedMaxIndex - trackbarFileSelection.SelectedMinIndex;
            // The anchor point sits positionInWindow of the way across the current window and
            // keeps the same relative position after the zoom.
            Int64 centerOfWindow = trackbarFileSelection.SelectedMinIndex + (Int64)(currentWindowWidth * positionInWindow);
            Int64 newWindowWidth;
            // 1.5x zoom makes for a reasonable setting; 2 is a bit faster

            if (ZoomIn)
            {
                // Zooming in stops below 4 ticks so the width cannot drop to zero.
                if (currentWindowWidth < 4)
                    return;
                // For example, a selection of 1000 to 4000 with factor 1.5 and position 0.5 gives
                // width 2000 around center 2500, so the new selection is 1500 to 3500.
                newWindowWidth = (Int64)(currentWindowWidth / zoomDegree);
            }
            else
            {
                // When zooming out, the width is capped at the file length.
                newWindowWidth = (Int64)(currentWindowWidth * zoomDegree);
                if (newWindowWidth > trackbarFileSelection.MaxIndex)
                    newWindowWidth = trackbarFileSelection.MaxIndex;
            }
            // Each edge is clamped on its own, so a window that crosses a file bound gets narrower
            // rather than moving back inside.
            Int64 newMinIndex = centerOfWindow - (Int64)(newWindowWidth * positionInWindow);
            Int64 newMaxIndex = newMinIndex + newWindowWidth;
            // if new window peeks out the right or left of the file, clamp it to the file bounds
            if (newMinIndex < 0)
                newMinIndex = 0;
            if (newMaxIndex > trackbarFileSelection.MaxIndex)
                newMaxIndex = trackbarFileSelection.MaxIndex;
            trackbarFileSelection.SelectedMinIndex = newMinIndex;
            trackbarFileSelection.SelectedMaxIndex = newMaxIndex;
            EventAggregator.OnChangedTrackbarSelection();
        }

        private void buttonZoomOut_Click(object sender, EventArgs e)
        {
            ChangeZoom(false, 1.5, .5);
        }

        private void textBoxStartTime_VisibleChanged(object sender, EventArgs e)
        {
            UpdateRangeTimeDisplay();
        }
    }


}
