/*
 * Draws one channel's spike waveforms as a scope-style panel and lets the mouse edit that
 * channel's sort settings. Paint caches the channel header in sch, and every pixel/sample/voltage
 * conversion helper reads it, so those helpers use the header from the most recent paint. Mouse
 * down picks one of three gestures: drawing an intersection segment (only while a sort update mode
 * is pending), dragging the voltage threshold, or dragging one of the two time cursors. Mouse move
 * updates the active gesture and repaints. Mouse up commits it by reclassifying spikes or
 * triggering cluster recalculation, and mouse leave cancels it without committing.
 */
using ClassLibraryShared;
using QuaneTia;
using System;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace MiteVex
{
    class PanelSpikePlot : PanelGenericPlot
    {
        /// <summary>
        /// Upper bound on waveforms drawn per paint; larger spike sets are drawn with a stride
        /// instead.
        /// </summary>
        public const int MAX_SPIKES_DRAWN = 2500;
        /// <summary>
        /// Hit-test tolerance in pixels, inclusive on both sides, used by IsNear for the threshold
        /// line and the time cursors.
        /// </summary>
        private const int CAPTURE_ZONE = 5;

        /// <summary>
        /// Bit-flag values (powers of two), so several edges can be combined into one value.
        /// </summary>
        private enum edgeID
        {
            none = 0,
            verticalLeftEdge = 1,
            verticalRightEdge = 2,
            horizontalTopEdge = 4,
            horizontalBottomEdge = 8
        }

        /// <summary>
        /// Static, so every PanelSpikePlot instance shares one owning control, and the last
        /// SetControlObject call wins; the range checkbox, status box and zoom are all reached
        /// through it.
        /// </summary>
        private static ControlSpikes controlObject;

        /// <summary>
        /// Header of the channel last painted; NumPointsWaves and NumPointsPreThreshold from it
        /// drive every x-axis conversion below.
        /// </summary>
        private DataStructuresBase.SpikeChanHeader sch;
        /// <summary>
        /// Point buffers reused across waveforms and paints so no array is allocated per spike; one
        /// serves the GDI+ path, the other the Win32 path.
        /// </summary>
        private Point[] paintSpikesPointList;
        private GDI.POINT[] win32SpikesPointList;
        private readonly int count;
        /// <summary>
        /// One flag per time cursor, indexed 0 and 1 like SortInfo.TimeCursor's second dimension.
        /// </summary>
        private readonly bool[] isDraggingTimeCursor = new bool[2];
        private readonly ToolTip toolTip = new ToolTip();
        private readonly StringBuilder statusTextBuilder = new StringBuilder(2048);

        /// <summary>
        /// Last mouse position at which a drag tooltip was shown; -1 means none yet, so the first
        /// move of a drag always shows one.
        /// </summary>
        private int oldCursorX = -1, oldCursorY = -1;
        private bool isDraggingVoltageThreshold, isDrawingIntersectionLine;

        public PanelSpikePlot()
            : base()
        {
            Paint += new PaintEventHandler(PanelSpikePlot_Paint);
            MouseMove += new MouseEventHandler(PanelSpikePlot_MouseMove);
            MouseDown += new MouseEventHandler(PanelSpikePlot_MouseDown);
            MouseLeave += new EventHandler(PanelSpikePlot_MouseLeave);
            toolTip.BackColor = Color.DarkGray;
            Overlay = true;
            DoubleBuffered = false;
            toolTipEntireWindow.SetToolTip(this, "Spike waveform plots for selected channel");
            ShowSizeGrip = false;
        }

        public void SetControlObject(UserControl _controlObject)
        {
            controlObject = (ControlSpikes)_controlObject;
        }

        public override void UpdateSelectedRange()
        {
            if (controlObject.checkBoxShowInRange.Checked)
            {
                InvalidateEraseRedraw();
            }
        }

        private void PanelSpikePlot_Paint(object sender, PaintEventArgs e)
        {
            // In single-group display, a hidden panel skips all drawing.
            if (gridInfoRef.SingleGroupDisplay && (Visible == false))
            {
                return;
            }

            Graphics g = e.Graphics;

            Thread.CurrentThread.Priority = ThreadPriority.Lowest;
            EphysDataArray.SpikeChannel spikeChannel = gridInfoRef.PlxRef.DataArray.SingleWireArray[ChannelIndex];
            sch = gridInfoRef.PlxRef.SpikeHeaderArray[ChannelIndex];
            Rectangle r = ClientRectangle;
            // GDI+ DrawRectangle covers width+1 by height+1 pixels, so shrinking by one keeps the
            // right and bottom border inside the client area.
            r.Width -= 1;
            r.Height -= 1;

            // Height / 2 is integer division, so the zero-voltage axis sits on a whole pixel row,
            // matching the conversions below.
            float middleY = Height / 2;
            g.DrawLine(AxesPen, 0, middleY, Width, middleY);

            // Without a spike header only the horizontal axis is drawn: no waveforms, cursors,
            // border or channel label.
            if (sch == null)
            {
                return;
            }

            int sampleX;
            if (sch.NumPointsWaves == 0) { sampleX = 0; }
            else { sampleX = GetXPixelsFromSampleTime(0); }

            g.DrawLine(AxesPen, sampleX, 0, sampleX, Height);

            var voltageRangeAtElectrode = gridInfoRef.PlxRef.GetVoltageRangeAtElectrode(ChannelIndex);
            if (voltageRangeAtElectrode > 0 && sch.NumPointsWaves != 0)
            {
                if (spikeChannel.NumTotalReadSpikes > 0 && spikeChannel.HaveStoredSpikeTimestamps)
                {
                    plotSpikeWaves(g, ChannelIndex, spikeChannel.NumTotalReadSpikes, ref spikeChannel.Spikes, voltageRangeAtElectrode, gridInfoRef.yMagnification, (float)spikeChannel.ElectrodeVoltsPerQuantum);
                }

                // Clipped keeps the line at least 3 pixels inside the panel, so an off-scale
                // threshold stays visible and can still be grabbed; IsNearVoltageThreshold clips
                // the same way so the hit zone matches the drawn line.
                int thresholdPixels = Clipped(GetYPixelsFromVoltage(SortInfo.ThresholdVoltage, voltageRangeAtElectrode), Height);
                g.DrawLine(ThresholdPens[0], 0, thresholdPixels, Width, thresholdPixels);

                int i, timePixels;
                for (i = 0; i < 2; ++i)
                {
                    // Cursor bounds are checked against the current read header before each cursor
                    // is mapped to a pixel column.
                    SortInfo.CheckCursorBounds(gridInfoRef.PlxRef.CurrentReadHeader);
                    timePixels = GetXPixelsFromSampleTime(SortInfo.TimeCursor[ElementInTrode, i]);
                    g.DrawLine(ThresholdPens[i], timePixels, 0, timePixels, Height);
                }

                // The intersection segment stores its voltages in quanta, so it is mapped with the
                // maximum quanta as the range, the same way MouseDown and MouseMove convert the
                // mouse position.
                int numQuantaForPlotting = gridInfoRef.PlxRef.GetMaxQuanta();
                // The segment is shown only while the mouse is still dragging it.
                if (SortInfo.IntersectionSegment != null && isDrawingIntersectionLine)
                {
                    g.DrawLine(WhitePen,
                                GetXPixelsFromSampleTime(SortInfo.IntersectionSegment.EndPoints[0].SampleNum),
                                GetYPixelsFromVoltage(SortInfo.IntersectionSegment.EndPoints[0].VoltageQuanta, numQuantaForPlotting),
                                GetXPixelsFromSampleTime(SortInfo.IntersectionSegment.EndPoints[1].SampleNum),
                                GetYPixelsFromVoltage(SortInfo.IntersectionSegment.EndPoints[1].VoltageQuanta, numQuantaForPlotting));
                }
            }

            if (HaveFocus)
            {
                g.DrawRectangle(BorderPenAudioFocus, r);
            }
            else
            {
                g.DrawRectangle(BorderPenThinGray, r);
            }

            // The label uses the channel ID from the data source, whereas StatusText shows
            // ChannelIndex + 1.
            g.DrawString("Channel " + gridInfoRef.PlxRef.GetChannelIDfromIndex(ChannelIndex), textFont, WhiteTextBrush, 3, 2);
        }

        /// <summary>
        /// Draws up to MAX_SPIKES_DRAWN stored waveforms, then the cluster plot's closest-to-cursor
        /// spike on top, with either GDI+ or raw Win32 calls depending on
        /// gridInfoRef.UseWin32Graphics.
        /// </summary>
        private void plotSpikeWaves(Graphics g, int chanIndex, int numSpikes, ref EphysDataArray.Spike[] spikes, double voltageRange, double _softwareGain, float voltsPerQuantum)
        {
            if (spikes == null || spikes.Length == 0 || spikes[0].RawWaveform == null)
                return;

            // Every waveform is assumed to have sch.NumPointsWaves samples; that count sets both
            // the x scale and the point count.
            int nSampleX = sch.NumPointsWaves;

            int nMidY = Height / 2;
            // Raw samples are in quanta, so the voltage-to-pixel factor is multiplied by volts per
            // quantum to map a raw value straight to pixels.
            float fYScale = (float)GetRaw2PixelFactor(Height, voltageRange, _softwareGain) * voltsPerQuantum;
            float fXScale = (float)GetRaw2PixelFactor(Width, nSampleX, 1);

            int numTotalType0 = 0, numTotalType1 = 0;

            bool useWin32 = gridInfoRef.UseWin32Graphics;
            // Allocate array outside the loop:
            if (useWin32)
            {
                // Polyline is given the point count explicitly, so a larger buffer is fine here;
                // DrawLines below draws the whole array, so that buffer must have exactly nSampleX
                // entries.
                if ((win32SpikesPointList == null) || (win32SpikesPointList.Length < nSampleX))
                    win32SpikesPointList = new GDI.POINT[nSampleX];
            }
            else if ((paintSpikesPointList == null) || (paintSpikesPointList.Length != nSampleX))
                paintSpikesPointList = new Point[nSampleX];

            if (useWin32)
            {
                Hdc = g.GetHdc();
                cPen = IntPtr.Zero;
            }
            Color previousColor = Color.Transparent;
            // Stride through the spikes: for 6000 spikes, step = ceil(6000 / 2500) = 3, so indices
            // 0, 3, …, 5997 (2000 waves) are drawn; for 2500 or fewer, step is 1.
            int step = (int)Math.Ceiling((double)numSpikes / (double)MAX_SPIKES_DRAWN);

            // Running to numSpikes + step gives one extra pass after the array: with 6000 spikes
            // and step 3, i reaches 6000, draws the closest spike, then 6003 ends the loop.
            for (int i = 0; i < numSpikes + step; i += step)
            {
                EphysDataArray.Spike s;
                bool isClosestSpikeToCursor;

                // The extra pass draws the spike the cluster plot marked as closest to its cursor,
                // last, so it lies on top; if there is none, drawing ends.
                if (i >= numSpikes)
                {
                    s = PanelClusterPlot.spikeClosestToCursor[chanIndex];
                    if (s == null)
                        break;
                    isClosestSpikeToCursor = true;
                }
                else
                {
                    s = spikes[i];
                    isClosestSpikeToCursor = false;
                }

                // A spike without waveform data ends the whole loop, including the closest-spike
                // pass.
                if (s.RawWaveform == null)
                {
                    break;
                }

                int sortUnitID = s.SortUnitID;
                // Spikes with a negative sort unit ID are not drawn.
                if (sortUnitID >= 0)
                {
                    long timestampTicks;
                    if (!isClosestSpikeToCursor)
                    {
                        if (controlObject.checkBoxShowInRange.Checked)
                        {
                            timestampTicks = spikes[i].TimestampTicks;
                            // Range filtering applies only to stored spikes; the highlighted
                            // closest spike is always drawn.
                            if (timestampTicks < EventAggregator.SelectedFileRegionTrackBarRange.SelectedMinIndex)
                            {
                                continue;
                            }
                            else if (timestampTicks > EventAggregator.SelectedFileRegionTrackBarRange.SelectedMaxIndex)
                            {
                                // Past the selected range: i = numSpikes - step plus the loop's +=
                                // step lands exactly on numSpikes, so no later stored spike is
                                // examined and control goes straight to the closest-spike pass.
                                i = numSpikes - step;
                                continue;
                            }
                        }
                    }

                    if (sortUnitID == 0)
                        ++numTotalType0;
                    else
                        ++numTotalType1;

                    // The pen depends on the sort unit and on whether this is the highlighted
                    // spike.
                    Pen pen = GetPen(sortUnitID, isClosestSpikeToCursor);

                    if (useWin32)
                    {
                        // Win32 path: any custom pen already selected is swapped back out and
                        // deleted, then a geometric pen in the unit's color is created and
                        // selected. oldPen holds the DC's original pen for the restore at the end.
                        if (pen.Color != previousColor)
                        {
                            if (cPen != IntPtr.Zero)
                                GDI.DeleteObject(GDI.SelectObject(Hdc, oldPen));

                            cPen = GDI.CreatePen(GDI.PenStyle.PS_GEOMETRIC, (int)pen.Width, (uint)ColorTranslator.ToWin32(pen.Color));
                            oldPen = GDI.SelectObject(Hdc, cPen);
                        }
                    }
                    else
                    {
                        oldPen = IntPtr.Zero;
                    }

                    // Point j sits at x = fXScale / 5 + j * fXScale, a small offset from the left
                    // edge.
                    float pointX = fXScale / 5;
                    for (int j = 0; j < nSampleX; ++j)
                    {
                        // Positive voltages go up from the midline: larger raw values give smaller
                        // y.
                        float pointY = nMidY - (fYScale * s.RawWaveform[j]);
                        if (j > 0)
                        {
                            pointX += fXScale;
                        }

                        if (useWin32)
                        {
                            win32SpikesPointList[j].X = (int)pointX;
                            win32SpikesPointList[j].Y = (int)pointY;
                        }
                        else
                        {
                            paintSpikesPointList[j].X = (int)pointX;
                            paintSpikesPointList[j].Y = (int)pointY;
                        }
                    }

                    // Win32 path: Polyline uses the first nSampleX points of the shared buffer.
                    if (useWin32)
                    {
                        GDI.Polyline(Hdc, win32SpikesPointList, nSampleX);
                    }
                    else
                    {
                        if (paintSpikesPointList.Length >= 2)
                        {
                            g.DrawLines(pen, paintSpikesPointList);
                        }
                    }
                }
            }

            // The original pen is selected back and the last created pen deleted before the HDC is
            // released to GDI+.
            if (useWin32)
            {
                GDI.DeleteObject(GDI.SelectObject(Hdc, oldPen));
                g.ReleaseHdc();
            }
        }

        /// <summary>
        /// Writes channel, gain, axis ranges and the mouse position in seconds and volts to the
        /// control's status box; runs only when this panel has focus and is visible.
        /// </summary>
        public override void StatusText(int x, int y)
        {
            if (!HaveFocus)
                return;

            if (Visible)
            {
                // The builder is reused; clearing its length discards the previous text without
                // reallocating.
                statusTextBuilder.Length = 0;

                var voltageRangeAtElectrode = gridInfoRef.PlxRef.GetVoltageRangeAtElectrode(ChannelIndex);
                statusTextBuilder.Append("Channel " + (ChannelIndex + 1) + "\r\n");
                if (gridInfoRef.PlxRef.SpikeHeaderArray[ChannelIndex] != null)
                {
                    statusTextBuilder.Append("Gain " + Tools.formatValue((double)gridInfoRef.PlxRef.SpikeHeaderArray[ChannelIndex].ChannelSpecificGain, 0, false) + "\r\n\r\n");

                    // Get the min and max time of the waveform in seconds
                    double numSecondsBefore = -gridInfoRef.PlxRef.GetPreSpikeDurationSeconds(ChannelIndex);
                    // Time axis runs from -preSpike to duration - preSpike seconds, so 0 s is the
                    // threshold crossing.
                    double numSecondsAfter = gridInfoRef.PlxRef.GetSpikeDurationSeconds(ChannelIndex) - gridInfoRef.PlxRef.GetPreSpikeDurationSeconds(ChannelIndex);
                    statusTextBuilder.Append("Time range:\r\n " + Tools.formatValue(numSecondsBefore, 2, false) + "s to " + Tools.formatValue(numSecondsAfter, 2, false) + "s\r\n\r\n");

                    // Get the Y range (symmetrical around zero)
                    statusTextBuilder.Append("Voltage range:\r\n  " + Tools.formatValue(-voltageRangeAtElectrode / 2 / gridInfoRef.yMagnification, 2, false) + "V - " + Tools.formatValue(voltageRangeAtElectrode / 2 / gridInfoRef.yMagnification, 2, false) + "V\r\n\r\n");

                    statusTextBuilder.Append("X = " + Tools.formatValue(GetTimeSecondsFromXPixels(x), 2, false) + "s\r\n");
                    statusTextBuilder.Append("Y = " + Tools.formatValue(GetVoltageFromYPixels(y, voltageRangeAtElectrode), 2, false) + "V\r\n\r\n");
                }
                if (controlObject != null)
                {
                    controlObject.textBoxStatus.Text = statusTextBuilder.ToString();
                }
            }
        }

        /// <summary>
        /// Only the left button starts a gesture here; right clicks are handled in OnMouseUp.
        /// </summary>
        private void PanelSpikePlot_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;

            BringToFront();

            // With an Add, Remove or Invalidate sort update pending, a left click anchors the
            // start of an intersection segment at the click point, in samples and quanta.
            if ((EventAggregator.mouseStatusUpdateType == EventAggregator.UpdateType.Add) ||
                (EventAggregator.mouseStatusUpdateType == EventAggregator.UpdateType.Remove) ||
                (EventAggregator.mouseStatusUpdateType == EventAggregator.UpdateType.Invalidate))
            {
                EventAggregator.mouseStatusWaveIdentificationMethod = EventAggregator.WaveformIdentificationMethod.Intersect;
                isDrawingIntersectionLine = true;
                SortInfo.IntersectionSegment = new SortInformationGeneric.WaveInvalidationSegment();

                SortInfo.IntersectionSegment.EndPoints[0].SampleNum = GetTimeSamplesFromXPixels(e.X);
                SortInfo.IntersectionSegment.EndPoints[0].VoltageQuanta = GetVoltageFromYPixels(e.Y, gridInfoRef.PlxRef.GetMaxQuanta());

            }

            // Threshold hit-testing takes precedence over the time cursors. A threshold or cursor
            // drag can start alongside a segment, but MouseMove serves the segment first.
            if (IsNearVoltageThreshold(SortInfo, e.Y))
            {
                isDraggingVoltageThreshold = true;
                StatusText(e.X, e.Y);
            }
            else if (IsNearTimeThreshold(SortInfo, e.X, out int whichIndex))
            {
                isDraggingTimeCursor[whichIndex] = true;
                StatusText(e.X, e.Y);
            }
            else
            {
                StatusText(e.X, e.Y);
            }
        }

        /// <summary>
        /// True when a sort update mode (Add, Remove or Invalidate) is armed, the same test
        /// MouseDown uses to start a segment.
        /// </summary>
        private bool SortUpdatePending()
        {
            return (EventAggregator.mouseStatusUpdateType == EventAggregator.UpdateType.Add) ||
            (EventAggregator.mouseStatusUpdateType == EventAggregator.UpdateType.Remove) ||
            (EventAggregator.mouseStatusUpdateType == EventAggregator.UpdateType.Invalidate);
        }

        /// <summary>
        /// Serves one active gesture per move, in fixed priority: segment, threshold drag, cursor
        /// 1, cursor 2. Otherwise it only sets hover cursors and tooltips. The status text is
        /// refreshed on every move.
        /// </summary>
        private void PanelSpikePlot_MouseMove(object sender, MouseEventArgs e)
        {
            if (SortUpdatePending())
            {
                Cursor = Cursors.Cross;
            }

            var voltageRangeAtElectrode = gridInfoRef.PlxRef.GetVoltageRangeAtElectrode(ChannelIndex);
            if (isDrawingIntersectionLine)
            {
                // The segment's second endpoint follows the mouse until mouse up commits it.
                SortInfo.IntersectionSegment.EndPoints[1].SampleNum = GetTimeSamplesFromXPixels(e.X);
                SortInfo.IntersectionSegment.EndPoints[1].VoltageQuanta = GetVoltageFromYPixels(e.Y, gridInfoRef.PlxRef.GetMaxQuanta());
                InvalidateEraseRedraw();
            }
            else if (isDraggingVoltageThreshold)
            {
                SortInfo.ThresholdVoltage = GetVoltageFromYPixels(e.Y, voltageRangeAtElectrode);
                InvalidateEraseRedraw();
                // The tooltip is redrawn only when the row changes, which limits tooltip flicker
                // during the drag.
                if (e.Y != oldCursorY)
                {
                    toolTip.Show("Threshold voltage: " + Tools.formatValue(SortInfo.ThresholdVoltage, 3, false) + "V " + count.ToString(), this, e.X, e.Y);
                    oldCursorX = e.X;
                    oldCursorY = e.Y;
                }
            }
            else if (isDraggingTimeCursor[0])
            {
                int timeSamplesFromPixel = GetTimeSamplesFromXPixels(e.X);

                DataStructuresBase.SpikeChanHeader sch = gridInfoRef.PlxRef.SpikeHeaderArray[ChannelIndex];
                int numPointsWaves = sch.NumPointsWaves;
                int numPointsPreThreshold = sch.NumPointsPreThreshold;

                // The cursor is kept on the waveform: valid sample times run from
                // -NumPointsPreThreshold to NumPointsWaves - NumPointsPreThreshold - 1. Example:
                // 32 points with 8 pre-threshold gives -8 to 23.
                if (timeSamplesFromPixel + numPointsPreThreshold < 0)
                {
                    timeSamplesFromPixel = 0 - numPointsPreThreshold;
                }
                if (timeSamplesFromPixel + numPointsPreThreshold >= numPointsWaves)
                {
                    timeSamplesFromPixel = numPointsWaves - numPointsPreThreshold - 1;
                }

                SortInfo.TimeCursor[ElementInTrode, 0] = timeSamplesFromPixel;

                if (e.X != oldCursorX)
                {
                    // Sample offset divided by the A/D frequency gives seconds.
                    double dValue = (double)SortInfo.TimeCursor[ElementInTrode, 0] / (double)gridInfoRef.PlxRef.CurrentReadHeader.ADFrequency;
                    toolTip.Show("Cursor 1, " + Tools.formatValue(dValue, 0, false) + "s", this, e.X + 10, e.Y - 10, 1000);
                    oldCursorX = e.X;
                    oldCursorY = e.Y;
                }
                InvalidateEraseRedraw();
            }
            else if (isDraggingTimeCursor[1])
            {
                int timeSamplesFromPixel = GetTimeSamplesFromXPixels(e.X);

                DataStructuresBase.SpikeChanHeader sch = gridInfoRef.PlxRef.SpikeHeaderArray[ChannelIndex];
                int numPointsWaves = sch.NumPointsWaves;
                int numPointsPreThreshold = sch.NumPointsPreThreshold;

                // Same clamp as cursor 1, keeping the sample time inside the waveform.
                if (timeSamplesFromPixel + numPointsPreThreshold < 0)
                {
                    timeSamplesFromPixel = 0 - numPointsPreThreshold;
                }
                if (timeSamplesFromPixel + numPointsPreThreshold >= numPointsWaves)
                {
                    timeSamplesFromPixel = numPointsWaves - numPointsPreThreshold - 1;
                }
                SortInfo.TimeCursor[ElementInTrode, 1] = timeSamplesFromPixel;

                if (e.X != oldCursorX)
                {
                    double dValue = (double)SortInfo.TimeCursor[ElementInTrode, 1] / (double)gridInfoRef.PlxRef.CurrentReadHeader.ADFrequency;
                    toolTip.Show("Cursor 2, " + Tools.formatValue(dValue, 0, false) + "s", this, e.X + 10, e.Y - 10, 1000);
                    oldCursorX = e.X;
                    oldCursorY = e.Y;
                }
                InvalidateEraseRedraw();
            }
            else if (IsNearVoltageThreshold(SortInfo, e.Y) && (EventAggregator.mouseStatusUpdateType != EventAggregator.UpdateType.Add))
            {
                Cursor = Cursors.HSplit;

                if (string.IsNullOrEmpty(toolTip.GetToolTip(this)))
                {
                    toolTip.Show("Threshold voltage: " + Tools.formatValue(SortInfo.ThresholdVoltage, 2, false) + "V", this, e.X + 4, e.Y + 4);
                }
            }
            else if (IsNearTimeThreshold(SortInfo, e.X, out int whichIndex) && !SortUpdatePending())
            {
                Cursor = Cursors.VSplit;
                var time = (double)SortInfo.TimeCursor[ElementInTrode, whichIndex] / (double)gridInfoRef.PlxRef.CurrentReadHeader.ADFrequency;
                if (string.IsNullOrEmpty(toolTip.GetToolTip(this)))
                {
                    toolTip.Show("Cursor " + (whichIndex + 1) + ", " + Tools.formatValue(time, 0, false) + "s", this, e.X + 10, e.Y - 10);
                    controlObject.textBoxStatus.Text += "hey\r\n";
                }
            }
            else
            {
                // The cross cursor set at the top is kept while a sort update is pending.
                if (!SortUpdatePending())
                {
                    Cursor = Cursors.Arrow;
                }
                toolTip.Hide(this);
            }

            StatusText(e.X, e.Y);
        }

        /// <summary>
        /// Ends every gesture. A finished segment reclassifies the trode group's spikes and clears
        /// the global update mode, and a finished cursor drag triggers cluster recalculation with
        /// the previous PCA.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            isDraggingVoltageThreshold = false;

            if (isDrawingIntersectionLine)
            {
                isDrawingIntersectionLine = false;

                // The group is ChannelIndex / Trodalness, and the channel's element in it is the
                // remainder. Example: Trodalness 4 and ChannelIndex 6 give group 1, element 2.
                var trodeGroupID = new EphysDataArray.TrodeGroupID(ChannelIndex / gridInfoRef.Trodalness);
                gridInfoRef.PlxRef.ReclassifyAndUpdateHeaderCounts(trodeGroupID, (short)EventAggregator.SelectedInterspikePanel, EventAggregator.mouseStatusUpdateType, controlObject.checkBoxShowInRange.Checked ? EventAggregator.SelectedFileRegionTrackBarRange : null, EventAggregator.mouseStatusWaveIdentificationMethod, ChannelIndex - trodeGroupID.TrodalGroupIndex * gridInfoRef.Trodalness);

                if (Preferences.Get(Preferences.PreferenceBoolean.AutomaticallyRecalculcatePCA))
                {
                    EventAggregator.TriggerRecalculatePCA(null);
                }

                EventAggregator.TriggerRefreshVisiblePlots();

                // Clearing the global mode means the next left click starts a threshold or cursor
                // drag rather than another segment.
                EventAggregator.mouseStatusUpdateType = EventAggregator.UpdateType.None;
                EventAggregator.mouseStatusWaveIdentificationMethod = EventAggregator.WaveformIdentificationMethod.None;
            }

            if (isDraggingTimeCursor[0] || isDraggingTimeCursor[1])
            {
                EventAggregator.TriggerRecalculateClustersKeepPreviousPCA();
            }
            isDraggingTimeCursor[0] = isDraggingTimeCursor[1] = false;

            // Reset the cursor data for a new mouse up/mouse down sequence
            oldCursorX = oldCursorY = -1;
            Cursor = Cursors.Arrow;

            // Right-button release opens the shared context menu, if one is set, at the mouse
            // position.
            if (e.Button == MouseButtons.Right)
            {
                Point point = new Point(e.X, e.Y);
                if (gridInfoRef.RightClickMenu != null)
                    gridInfoRef.RightClickMenu.Show(this, point);
            }

            base.OnMouseUp(e);
        }

        /// <summary>
        /// Leaving the panel cancels every drag. A half-drawn segment is discarded without
        /// reclassifying, and the update mode is cleared, but the identification method is left as
        /// set.
        /// </summary>
        private void PanelSpikePlot_MouseLeave(object sender, EventArgs e)
        {
            isDraggingVoltageThreshold = false;
            isDraggingTimeCursor[0] = isDraggingTimeCursor[1] = false;

            oldCursorX = oldCursorY = -1;

            if (isDrawingIntersectionLine)
            {
                isDrawingIntersectionLine = false;
                EventAggregator.mouseStatusUpdateType = EventAggregator.UpdateType.None;
            }

            toolTip.Hide(this);
            Cursor = Cursors.Arrow;
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;

            BringToFront();
            // A left double click brings the panel forward and gives it focus.
            AcquireFocus(true);
            base.OnMouseDoubleClick(e);
        }

        /// <summary>
        /// Any upward wheel step zooms by +0.25 and any downward step by -0.25, whatever the
        /// delta's size.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (e.Delta > 0)
            {
                controlObject.ZoomLog(0.25, 0.0d, 0.0d);
            }
            else
            {
                controlObject.ZoomLog(-0.25, 0.0d, 0.0d);
            }

            base.OnMouseWheel(e);
        }

        /// <summary>
        /// Clamps to the inclusive range 3 … maxPlusOne - 4. Example: with Height 200 the result
        /// lies in 3 … 196.
        /// </summary>
        private int Clipped(int pixels, int maxPlusOne)
        {
            if (pixels < (3))
                return 3;
            if (pixels > (maxPlusOne - 3 - 1))
                return maxPlusOne - 3 - 1;

            return pixels;
        }

        /// <summary>
        /// Inclusive range test that accepts the bounds in either order and widens the range by
        /// padding on both sides.
        /// </summary>
        private bool IsBetween(int val, int bound1, int bound2, int padding)
        {
            if (bound1 < bound2)
            {
                return ((val >= (bound1 - padding)) && (val <= (bound2 + padding)));
            }
            else
            {
                return ((val >= (bound2 - padding)) && (val <= (bound1 + padding)));
            }
        }

        private bool IsNear(int val, int target)
        {
            return Math.Abs(val - target) <= CAPTURE_ZONE;
        }

        /// <summary>
        /// Same pixel formula as GetYPixelsFromVoltage, clipped like the drawn line, so the grab
        /// zone is ±5 pixels around where the threshold actually appears.
        /// </summary>
        private bool IsNearVoltageThreshold(SortInformationTrodalGroup sortInfo, int yCoord)
        {
            int pixels = (int)((Height / 2) - sortInfo.ThresholdVoltage * GetRaw2PixelFactor(Height, gridInfoRef.PlxRef.GetVoltageRangeAtElectrode(ChannelIndex), gridInfoRef.yMagnification));

            return IsNear(yCoord, Clipped(pixels, Height));
        }

        private int GetXPixelsFromSampleTime(int sampleTime)
        {
            // Sample times are relative to the threshold crossing; adding NumPointsPreThreshold
            // turns them into a waveform index before scaling to pixels.
            return (int)((sampleTime + sch.NumPointsPreThreshold) * GetRaw2PixelFactor(Width, sch.NumPointsWaves, 1));
        }

        private double GetTimeSecondsFromXPixels(int pixels)
        {
            double min = -gridInfoRef.PlxRef.GetPreSpikeDurationSeconds(ChannelIndex);
            double max = gridInfoRef.PlxRef.GetSpikeDurationSeconds(ChannelIndex) - gridInfoRef.PlxRef.GetPreSpikeDurationSeconds(ChannelIndex);
            // Maps 0 … Width onto the waveform's time span in seconds, starting at -preSpike.
            return ((double)pixels * GetPixel2RawFactor(Width, max - min, 1)) + min;
        }

        private int GetTimeSamplesFromXPixels(int pixels)
        {
            // Inverse of GetXPixelsFromSampleTime, rounded to the nearest sample and shifted back
            // so the threshold crossing is 0.
            return (int)Math.Round(((double)pixels * GetPixel2RawFactor(Width, sch.NumPointsWaves, 1)) - sch.NumPointsPreThreshold);
        }

        private double GetVoltageFromYPixels(int yPixels, double voltageRangeAtHeadstage)
        {
            // Midline is zero and up is positive. The result's unit follows the range passed in:
            // volts with the electrode range, quanta with GetMaxQuanta.
            return (((double)(Height / 2) - (double)yPixels) * GetPixel2RawFactor(Height, voltageRangeAtHeadstage, gridInfoRef.yMagnification));
        }

        private int GetYPixelsFromVoltage(double voltage, double voltageRange)
        {
            return (int)(Height / 2 - GetRaw2PixelFactor(Height, voltageRange, gridInfoRef.yMagnification) * voltage);
        }

        /// <summary>
        /// Checks cursor 0 before cursor 1 and reports the first within the capture zone; outputs
        /// -1 when neither is.
        /// </summary>
        private bool IsNearTimeThreshold(SortInformationTrodalGroup sortInfo, int xCoord, out int whichTimeCursor)
        {
            whichTimeCursor = 0;

            while (whichTimeCursor < 2)
            {
                int pixels = (int)((sortInfo.TimeCursor[ElementInTrode, whichTimeCursor] + sch.NumPointsPreThreshold) * GetRaw2PixelFactor(Width, sch.NumPointsWaves, 1));

                if (IsNear(xCoord, Clipped(pixels, Width)))
                {
                    return true;
                }

                ++whichTimeCursor;
            }

            whichTimeCursor = -1;
            return false;
        }
    }
}
