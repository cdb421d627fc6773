/*
 * Drives the real main window through its controls. WithOpenRecording shows a MainForm inside a
 * DialogDriver scope, selects the sorter tab, sets the trodal detect mode by menu and opens a
 * written .plx. It then hands the form and the sorter control to the test body, checks the driver
 * is done and clicks auto mode again. Private controls and fields are fetched by name through
 * DialogDriver.Get, and Raise calls the protected mouse handlers through reflection, so tests
 * simulate input directly. Most tests choose list index 1 first, since entry 0 is the prompt.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ClassLibraryShared;
using Xunit;

namespace MiteVex.Tests
{
    /// <summary>
    /// The spike sorter and cross-correlogram views of the main window, on recordings written by
    /// RecordingWriter.
    /// </summary>
    public class SpikeSorterViewTests
    {
        /// <summary>
        /// Channel 1: unit 1 (shape 0) every 50 ms and unit 2 (shape 1) 5 ms after each of them.
        /// </summary>
        static string TwoUnitsAtAFixedLag()
        {
            var w = new RecordingWriter();
            w.SpikeChannels.Add(1);
            for (int k = 0; k < 20; k++)
            {
                // Unit 1 fires every 2000 ticks (50 ms) from 40000 and unit 2 fires 200 ticks (5
                // ms) after each, 20 spikes of each.
                w.Spike(1, 40000 + 2000 * k, 1, RecordingWriter.Shape(0));
                w.Spike(1, 40200 + 2000 * k, 2, RecordingWriter.Shape(1));
            }
            return w.WritePlx();
        }

        static void WithOpenRecording(string path, Action<MainForm, ControlSpikeSorter> act, EventAggregator.TrodalDetectModeEnum mode = EventAggregator.TrodalDetectModeEnum.Auto)
        {
            using (var driver = new DialogDriver())
            using (var form = new MainForm(null))
            {
                form.Show();
                DialogDriver.Get<TabControl>(form, "tabControlViews").SelectedIndex = 2;
                // Any mode other than ForceStereotrode clicks the auto item.
                Menu(form, mode == EventAggregator.TrodalDetectModeEnum.ForceStereotrode ? "stereotrodeToolStripMenuItem" : "autoToolStripMenuItem");
                Assert.True(form.OpenFile(path, new FileBase.SelectiveLoadParameters()));
                act(form, DialogDriver.Get<ControlSpikeSorter>(form, "controlSpikeSorter1"));
                Assert.True(driver.Done);
                // Leaves the mode on auto, whichever mode the test forced.
                Menu(form, "autoToolStripMenuItem");
            }
        }

        static void Menu(MainForm form, string item)
        {
            DialogDriver.Get<ToolStripMenuItem>(form, item).PerformClick();
        }

        static GridOfPanels<T> Grid<T>(object owner, string field) where T : PanelGenericPlot, new()
        {
            return DialogDriver.Get<GridOfPanels<T>>(owner, field);
        }

        static void Raise(Control c, string method, EventArgs e)
        {
            // Finds the non-public instance method on Control, such as OnMouseMove, and invokes it
            // with e. The call runs the panel's override.
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });
        }

        [Fact]
        public void OpeningARecording_ListsItsChannelsWithTheirWaveformCounts()
        {
            // Sample's 8 spikes per channel include one with unit -1, which is not counted, so
            // each channel lists 7 waveforms.
            WithOpenRecording(RecordingWriter.Sample().WritePlx(), (form, sorter) =>
                Assert.Equal(new[] { "Choose channel to analyze", "Single channel 1, (7 waveforms)", "Single channel 2, (7 waveforms)" },
                    sorter.listBoxAvailableChannels.Items.Cast<string>()));
        }

        [Fact]
        public void ChoosingAChannel_FillsTheSpikeClusterAndIntervalPanels()
        {
            WithOpenRecording(TwoUnitsAtAFixedLag(), (form, sorter) =>
            {
                // Index 1 is channel 1, the entry after the prompt.
                sorter.listBoxAvailableChannels.SelectedIndex = 1;
                var plx = DialogDriver.Get<DataStructuresBase>(form, "plx");
                var wire = plx.DataArray.SingleWireArray[0];

                Assert.True(wire.HaveStoredSpikeWaveforms);
                Assert.Single(Grid<PanelSpikePlot>(sorter, "spikePlotGridArray").panelArray, p => p.Visible && p.ChannelIndex == 0);
                // Choosing a channel defaults the two sort types to PCA1 and PCA2 and gives every
                // spike a sort point.
                Assert.Equal(new[] { "PCA1", "PCA2" }, new[] { sorter.comboBoxSortType1.SelectedItem, sorter.comboBoxSortType2.SelectedItem });
                Assert.All(wire.Spikes, s => Assert.NotNull(s.SpikeSortPoint));
                // Unit 1's 19 intervals of 50 ms, in the 0.25 ms bin that starts at 50 ms.
                var isi = Grid<PanelInterspikePlot>(sorter, "interspikePlotGridArray");
                Assert.Equal(0, isi.GridInfo.IsiChannelNumber.TrodalGroupIndex);
                // 50 / 0.25 = 200, and 20 unit 1 spikes give 19 intervals.
                Assert.Equal(19, wire.ChannelRasterData.isiHistogram[1][200]);
            });
        }

        [Fact]
        public void ChangingASortFactor_RecomputesTheClusterPlot()
        {
            WithOpenRecording(TwoUnitsAtAFixedLag(), (form, sorter) =>
            {
                sorter.listBoxAvailableChannels.SelectedIndex = 1;
                var plx = DialogDriver.Get<DataStructuresBase>(form, "plx");
                var spikes = plx.DataArray.SingleWireArray[0].Spikes;

                // Setting the selection runs the combo's change handler, which stores the type and
                // recomputes Sort1.
                sorter.comboBoxSortType1.SelectedItem = "Time";

                // Time is stored as ByPrerecordedSpikeData.
                Assert.Equal(DataStructuresBase.SortType.ByPrerecordedSpikeData, plx.DataArray.SingleWireArray[0].SortType1);
                Assert.All(spikes, s => Assert.Equal(s.TimestampTicks / plx.CurrentReadHeader.LastTimestampTicks * 65536, s.SpikeSortPoint.Sort1, 6));
            });
        }

        [Fact]
        public void TooltipsItem_SwitchesTheViewsTooltips()
        {
            WithOpenRecording(TwoUnitsAtAFixedLag(), (form, sorter) =>
            {
                var listTip = DialogDriver.Get<ToolTip>(sorter, "toolTipListBox");
                // The panel's tooltip is a private field of PanelGenericPlot, read by reflection
                // from the first cluster panel.
                var panelTip = (ToolTip)typeof(PanelGenericPlot).GetField("toolTipEntireWindow", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(Grid<PanelClusterPlot>(sorter, "clusterPlotGridArray").panelArray[0]);

                // The item toggles: the first click turns both tooltips off and the second turns
                // them back on.
                Menu(form, "toolTipsToolStripMenuItem");
                Assert.False(listTip.Active || panelTip.Active);
                Menu(form, "toolTipsToolStripMenuItem");
                Assert.True(listTip.Active && panelTip.Active);
            });
        }

        [Fact]
        public void ForcedStereotrodeMode_ListsAndShowsTheWirePairs()
        {
            var w = RecordingWriter.Sample();
            w.SpikeChannels.AddRange(new[] { 3, 4 });
            // ToList takes a snapshot before the loop appends copies to Blocks. Channels 3 and 4
            // get the spikes of 1 and 2, and the appended copies are then sorted back into time
            // order.
            foreach (var b in w.Blocks.Where(b => b.Channel <= 2 && b.Type == DataStructuresBase.DataType.SpikeWaveform).ToList())
                w.Spike(b.Channel + 2, b.Timestamp, b.Unit, b.Words);
            w.Blocks.Sort((a, b) => a.Timestamp.CompareTo(b.Timestamp));

            WithOpenRecording(w.WritePlx(), (form, sorter) =>
            {
                // Forced stereotrode mode lists one entry per wire pair, named by the pair's first
                // channel.
                Assert.Equal(new[] { "Choose channel to analyze", "Stereotrode channel 1, (7 waveforms)", "Stereotrode channel 3, (7 waveforms)" },
                    sorter.listBoxAvailableChannels.Items.Cast<string>());
                // Group g holds wires 2g and 2g + 1, the same objects as the single wires.
                var data = DialogDriver.Get<DataStructuresBase>(form, "plx").DataArray;
                Assert.Equal(2, data.TrodeArray.Length);
                Assert.Equal(data.SingleWireArray.Skip(2), data.TrodeArray[1].WireList);
                // Index 2 is the second pair, channels 3 and 4, shown as spike panels 2 and 3.
                sorter.listBoxAvailableChannels.SelectedIndex = 2;
                Assert.Equal(new[] { 2, 3 }, Grid<PanelSpikePlot>(sorter, "spikePlotGridArray").panelArray.Where(p => p.Visible).Select(p => p.ChannelIndex));
            }, EventAggregator.TrodalDetectModeEnum.ForceStereotrode);
        }

        [Fact]
        public void EditUndoAndRedo_StepThroughASortingChange()
        {
            WithOpenRecording(TwoUnitsAtAFixedLag(), (form, sorter) =>
            {
                sorter.listBoxAvailableChannels.SelectedIndex = 1;
                var plx = DialogDriver.Get<DataStructuresBase>(form, "plx");
                // DeleteUnit moves unit 1's 20 spikes to unit 0, and unit 2 keeps its 20.
                plx.ReclassifyAndUpdateHeaderCounts(new EphysDataArray.TrodeGroupID(0), 1, EventAggregator.UpdateType.DeleteUnit, null);
                Func<int[]> counts = () => plx.DataArray.SingleWireArray[0].NumCountedSpikes.Take(3).ToArray();
                Assert.Equal(new[] { 20, 0, 20 }, counts());

                // The menu undo brings unit 1 back, and the menu redo deletes it again.
                Menu(form, "undoToolStripMenuItem");
                Assert.Equal(new[] { 0, 20, 20 }, counts());
                Menu(form, "redoToolStripMenuItem");
                Assert.Equal(new[] { 20, 0, 20 }, counts());
            });
        }

        [Fact]
        public void HoveringACrossCorrelogramBar_ShowsItsCount()
        {
            WithOpenRecording(TwoUnitsAtAFixedLag(), (form, sorter) =>
            {
                sorter.listBoxAvailableChannels.SelectedIndex = 1;
                // Tab 3 holds the cross-correlogram view.
                DialogDriver.Get<TabControl>(form, "tabControlViews").SelectedIndex = 3;
                var view = DialogDriver.Get<ControlCrossCorrelograms>(form, "controlCrossCorrelograms1");
                var panel = Grid<PanelCrossCorrPlot>(view, "crossCorrPlotGridArray").panelArray[0];
                panel.Size = new System.Drawing.Size(800, 400);
                // The wheel zooms to 40x: 4 pixels per 0.5 ms bin in each of the 2 x 2 cells.
                Raise(panel, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 0, 0, 39 * 120));

                // Cell [1, 2] is centred at x = 600; +5 ms is 10 bins to its right.
                Raise(panel, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 642, 150, 0));

                // x = 642 is 42 pixels right of 600, that is 10 bins of 4 pixels plus 2, which
                // lands in the bin starting at 5 ms.
                var h = DialogDriver.Get<DataStructuresBase>(form, "plx").DataArray.SingleWireArray[0].ChannelRasterData.crossCorrHistogram[1, 2];
                // Every unit 2 spike falls 5 ms after a unit 1 spike, so that bin holds all 20.
                Assert.Equal(20, h.MaxElementsInBin);
                Assert.Equal("bin time: 5.0 to 5.5ms\r\n20 spikes", view.textBoxStatus.Text);
            });
        }

        [Fact]
        public void ChoosingAnIntervalPanel_WithNoClusterPanelFocused_LeavesRemoveDisabled()
        {
            WithOpenRecording(TwoUnitsAtAFixedLag(), (form, sorter) =>
            {
                sorter.listBoxAvailableChannels.SelectedIndex = 1;
                // With the focus index at -1, no cluster panel has focus.
                Grid<PanelClusterPlot>(sorter, "clusterPlotGridArray").GridInfo.FocusedPanelIndex = -1;

                Raise(Grid<PanelInterspikePlot>(sorter, "interspikePlotGridArray").panelArray[1], "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));

                Assert.False(DialogDriver.Get<Button>(DialogDriver.Get<ControlClusters>(sorter, "controlClusters1"), "buttonRemove").Enabled);
            });
        }

        [Fact]
        public void OpeningAnotherFile_TheOldGridsNoLongerFollowTheChosenChannel()
        {
            string path = RecordingWriter.Sample().WritePlx();
            WithOpenRecording(path, (form, sorter) =>
            {
                // Holds the grid that was built before the second open.
                var old = Grid<PanelSpikePlot>(sorter, "spikePlotGridArray");
                Assert.True(form.OpenFile(path, new FileBase.SelectiveLoadParameters()));
                sorter.listBoxAvailableChannels.SelectedIndex = 2;
                // The old grid's focus stays at 0 even though index 2 is chosen, so the choice
                // reaches only the grids of the new file.
                Assert.Equal(0, old.GridInfo.FocusedPanelIndex);
            });
        }

        [Fact]
        public void AfterAPan_APolygonIsFoundWhereItIsDrawn()
        {
            WithOpenRecording(TwoUnitsAtAFixedLag(), (form, sorter) =>
            {
                sorter.listBoxAvailableChannels.SelectedIndex = 1;
                var panel = Grid<PanelClusterPlot>(sorter, "clusterPlotGridArray").panelArray[0];
                panel.Size = new System.Drawing.Size(400, 400);
                Action<string, MouseButtons, int, int> mouse = (m, b, x, y) => Raise(panel, m, new MouseEventArgs(b, 1, x, y, 0));
                // A right drag pans 100 pixels; then a 20-pixel square is drawn (its last point,
                // the rubber band, is dropped when the double-click closes it) and hovered.
                mouse("OnMouseDown", MouseButtons.Right, 100, 100);
                mouse("OnMouseMove", MouseButtons.Right, 200, 100);
                mouse("OnMouseUp", MouseButtons.Right, 200, 100);
                // Add makes the left-button gestures draw a polygon. It is static state, so it is
                // set back to None afterwards.
                EventAggregator.mouseStatusUpdateType = EventAggregator.UpdateType.Add;
                mouse("OnMouseDown", MouseButtons.Left, 250, 150);
                foreach (var (x, y) in new[] { (270, 150), (270, 170), (250, 170), (255, 165) })
                    mouse("OnMouseMove", MouseButtons.Left, x, y);
                mouse("OnMouseDoubleClick", MouseButtons.Left, 255, 165);
                mouse("OnMouseMove", MouseButtons.None, 260, 160);
                EventAggregator.mouseStatusUpdateType = EventAggregator.UpdateType.None;

                // The hover at (260, 160) lies inside the square drawn after the pan, so a nearby
                // box must be reported.
                Assert.True(panel.IsCurrentCursorPositionNearBox(out int box, out bool justOutside));
            });
        }

        [Fact]
        public void MovingOverAnAnalysisPanel_BeforeAFileIsRead_IsIgnored()
        {
            // A grid on a reader that has read no file, and the test passes if the mouse move
            // throws nothing.
            using (var grid = new GridOfPanels<PanelAnalysisPlot>(1, new DataFilesPlexon(new RichTextBox()), null, null, true))
                Raise(grid.panelArray[0], "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 10, 10, 0));
        }
    }
}
