/*
 * Writes sample recordings with RecordingWriter as PLX, CSV or DAT files, opens them through the
 * main window or a CSV reader directly, and compares what was read with what was written.
 * WithMainWindow shows a MainForm and runs a test body against it while a DialogDriver answers the
 * message boxes the readers raise. Open reaches the loaded data through the form's non-public plx
 * field. Tests that expect message boxes queue one OnMessage step per box. WithMainWindow and the
 * CSV test assert that every queued step was used.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ClassLibraryShared;
using Xunit;

namespace MiteVex.Tests
{
    /// <summary>
    /// Recordings written by RecordingWriter, opened by the main window with the reader of their
    /// kind (File > Open, Load selective, the data listing, File > Close).
    /// </summary>
    public class RecordingFileTests
    {
        /// <summary>
        /// The using statements dispose the form first and the driver last. A driver passed in is
        /// disposed too, but its recorded Messages stay readable to the caller afterwards.
        /// </summary>
        static void WithMainWindow(Action<MainForm> act, DialogDriver driver = null)
        {
            using (driver = driver ?? new DialogDriver())
            using (var form = new MainForm(null))
            {
                form.Show();
                act(form);
                // Fails when a queued step never found its window, such as an expected message box
                // that did not appear.
                Assert.True(driver.Done);
            }
        }

        static DataStructuresBase Open(MainForm form, string path, FileBase.SelectiveLoadParameters sl = null)
        {
            // A failed open fails the test here; tests that expect a failure call form.OpenFile
            // themselves.
            Assert.True(form.OpenFile(path, sl ?? new FileBase.SelectiveLoadParameters()));
            // Get walks up the form's base types until it finds the non-public field.
            return DialogDriver.Get<DataStructuresBase>(form, "plx");
        }

        static string HeaderText(MainForm form)
        {
            return DialogDriver.Get<RichTextBox>(form, "richTextBoxHeader").Text;
        }

        [Theory]
        [InlineData(".plx")]
        [InlineData(".csv")]
        public void Open_ReadsWhatWasWritten(string ext)
        {
            var w = RecordingWriter.Sample();
            WithMainWindow(form =>
            {
                // The same sample recording is checked in both formats, so the PLX and CSV readers
                // must give identical results.
                var plx = Open(form, ext == ".plx" ? w.WritePlx() : w.WriteCsv());
                var wires = plx.DataArray.SingleWireArray;
                Assert.Equal(new[] { 1, 2 }, wires.Select(sc => sc.ChannelID));
                // Spike blocks are grouped per channel and matched to the wire at index channel -
                // 1, so channel 1 maps to wires[0]. Timestamps, units and waveforms must keep the
                // written order.
                foreach (var b in w.Blocks.Where(b => b.Type == DataStructuresBase.DataType.SpikeWaveform).GroupBy(b => b.Channel))
                {
                    var sc = wires[b.Key - 1];
                    Assert.Equal(b.Select(x => x.Timestamp), sc.Spikes.Select(s => s.TimestampTicks));
                    Assert.Equal(b.Select(x => (int)x.Unit), sc.Spikes.Select(s => s.SortUnitID));
                    Assert.Equal(b.Select(x => x.Words), sc.Spikes.Select(s => s.RawWaveform));
                    Assert.Equal(new[] { 2, 2, 3, 0, 0, 0, 0, 0 }, sc.NumCountedSpikes);
                }
                Assert.Equal(new long[] { 49000, 61000 }, plx.DataArray.EventTimestamps[0]);
                var blocks = plx.DataArray.ContinuousChanArray[0].blockArray;
                Assert.Equal(w.Blocks.Where(b => b.Type == DataStructuresBase.DataType.ContinuousWaveform).Select(b => b.Words), blocks.Select(b => b.RawQuantizedValues));
                Assert.Equal(new long[] { 0, 80000 }, blocks.Select(b => b.TimestampTicks));
                Assert.Equal(80009, plx.CurrentReadHeader.LastTimestampTicks);
                Assert.Equal(0.006, plx.GetVoltageRangeAtElectrode(1), 9);
                Assert.Equal(4096, plx.GetMaxQuanta());
                Assert.Contains("events 2", HeaderText(form));
                form.CloseFile();
                Assert.Equal("", HeaderText(form));
            });
        }

        [Fact]
        public void HeaderWithoutCounts_GetsThemFromTheScan()
        {
            var w = RecordingWriter.Sample();
            // Without counts in the header, the reader has to take them from a scan and sets
            // ChangedCountsFlag.
            w.WriteCounts = false;
            WithMainWindow(form =>
            {
                var plx = Open(form, w.WritePlx());
                Assert.True(plx.CurrentReadHeader.ChangedCountsFlag);
                // The second wire stores 8 spikes against a counted total of 7, which the header
                // text splits as 2 unsorted, 2 a and 3 b; so one stored spike is outside the unit
                // counts.
                Assert.Equal(8, plx.DataArray.SingleWireArray[1].Spikes.Length);
                Assert.Equal(7, plx.CurrentReadHeader.GetTotalSpikeCount(2));
                Assert.Equal(20, plx.CurrentReadHeader.ContinuousCounts[0]);
                string text = HeaderText(form);
                Assert.Contains("obtained by scanning", text);
                Assert.Contains("timestamps 7 (unsorted 2, a 2, b 3", text.Substring(text.IndexOf("obtained by scanning")));
            });
        }

        [Fact]
        public void DatWithGap_BecomesGapEventsAndLostSamples()
        {
            string path = RecordingWriter.WriteDat(2, 1000, 6, 3);
            // One OnMessage step answers the gap warning; its text is checked after the window has
            // closed.
            var driver = new DialogDriver().OnMessage();
            WithMainWindow(form =>
            {
                var plx = Open(form, path);
                Assert.Equal(new long[] { 1000 }, plx.DataArray.EventTimestamps[1]);
                Assert.Equal(250, plx.CurrentReadHeader.LostSamples);
                Assert.Equal(1500, plx.CurrentReadHeader.LastTimestampTicks);
                var block = plx.DataArray.ContinuousChanArray[1].blockArray[3];
                Assert.Equal(1000, block.TimestampTicks);
                // Range(1000, 250) yields sample numbers 1000 to 1249, so the block must hold
                // exactly the samples from the gap's tick onward.
                Assert.Equal(Enumerable.Range(1000, 250).Select(s => RecordingWriter.DatSample(1, s)), block.RawQuantizedValues);
                Assert.Equal(1250, plx.DataArray.EventAndContinuousCounts.NumContinuousSamples[0]);
            }, driver);
            Assert.StartsWith("There are some data gaps", driver.Messages[0]);
        }

        [Fact]
        public void DatWithTtlBitsAndCrcPackets_ReadsEveryPacket()
        {
            WithMainWindow(form =>
            {
                var plx = Open(form, RecordingWriter.WriteDat(2, 1000, 6, -1, null, true));
                Assert.Equal(2, plx.CurrentReadHeader.NumContinuousChannels);
                Assert.Equal(1000, plx.CurrentReadHeader.ADFrequency);
                var blocks = plx.DataArray.ContinuousChanArray[1].blockArray;
                Assert.Equal(6, blocks.Count);
                // blocks[5], the last of six, holds samples 1250 to 1499, so every packet up to
                // the end was read.
                Assert.Equal(Enumerable.Range(1250, 250).Select(s => RecordingWriter.DatSample(1, s)), blocks[5].RawQuantizedValues);
            });
        }

        [Fact]
        public void CsvReader_SkipsAnInformationLine_AndReadsAgainAfterAFailedOpenAndScan()
        {
            string path = RecordingWriter.Sample().WriteCsv();
            var lines = File.ReadAllLines(path).ToList();
            // The extra line goes right after the column header line, where the reader has to skip
            // it.
            lines.Insert(lines.IndexOf("Data type,timestamp,channel ID,values") + 1, "Exported by,the lab,on request,of the user");
            File.WriteAllLines(path, lines);
            var data = new RichTextBox();
            // Control.BeginInvoke throws when the control has no handle yet, so the handle is
            // created first.
            _ = data.Handle; // the reader writes to it through BeginInvoke
            var csv = new DataFilesCSV(data);
            // Two message boxes are expected during these calls; the second carries the
            // missing-file message.
            using (var driver = new DialogDriver().OnMessage().OnMessage())
            {
                Assert.True(csv.ReadDisplayAllHeaders(null, new RichTextBox(), path, new FileBase.SelectiveLoadParameters()));
                Assert.Equal(8, csv.DataArray.SingleWireArray[1].Spikes.Length);
                // Opening a path that does not exist fails, and a scan afterwards stops with
                // UserQuit instead of reading.
                Assert.False(csv.ReadDisplayAllHeaders(null, new RichTextBox(), path + ".gone", new FileBase.SelectiveLoadParameters()));
                Assert.Equal(DataStructuresBase.ReasonForStop.UserQuit, csv.ScanData(false, false, false, false, DataStructuresBase.ScanMode.Simple, null));
                // Reopening the original path must load it fully again, down to the third spike's
                // waveform on the second wire.
                Assert.True(csv.ReadDisplayAllHeaders(null, new RichTextBox(), path, new FileBase.SelectiveLoadParameters()));
                Assert.Equal(RecordingWriter.Shape(1, 300), csv.DataArray.SingleWireArray[1].Spikes[2].RawWaveform);
                Assert.True(driver.Done);
                Assert.StartsWith("No data file", driver.Messages[1]);
            }
        }

        [Fact]
        public void CutShortOrWrongFile_EndsInTheReadersMessage()
        {
            var w = RecordingWriter.Sample();
            // The CSV is written, then moved to a .plx name so the PLX reader is given CSV text.
            // Path.ChangeExtension recovers the original .csv path for the move.
            string plxPath = w.WritePlx(), csvAsPlx = Path.ChangeExtension(w.WriteCsv(), ".plx");
            File.Move(Path.ChangeExtension(csvAsPlx, ".csv"), csvAsPlx);
            // Shortening the stream by 10 bytes leaves a truncated PLX file.
            using (var f = File.OpenWrite(plxPath)) f.SetLength(f.Length - 10);
            // Three message boxes are expected; the second must end with the header-reading note,
            // and the third reports the truncation.
            var driver = new DialogDriver().OnMessage().OnMessage().OnMessage();
            WithMainWindow(form =>
            {
                // OpenFile is called directly because this open must fail.
                Assert.False(form.OpenFile(csvAsPlx, new FileBase.SelectiveLoadParameters()));
                var plx = Open(form, plxPath);
                // The truncated file still yields all 8 spikes of the second wire, but only one
                // continuous block where the complete file gives two.
                Assert.Equal(8, plx.DataArray.SingleWireArray[1].Spikes.Length);
                Assert.Single(plx.DataArray.ContinuousChanArray[0].blockArray);
            }, driver);
            Assert.EndsWith("While reading PLX file header.", driver.Messages[1]);
            Assert.StartsWith("File appears to be truncated", driver.Messages[2]);
        }

        [Fact]
        public void LoadSelective_LeavesOutWaveformsAndEvents_GroupLoadsWaveformsLater()
        {
            // Spike waveforms and event data are left out of the first load.
            var sl = new FileBase.SelectiveLoadParameters { MakeSpikeWaveformsAvailable = false, MakeEventDataAvailable = false };
            WithMainWindow(form =>
            {
                var plx = Open(form, RecordingWriter.Sample().WritePlx(), sl);
                var wires = plx.DataArray.SingleWireArray;
                Assert.All(wires, sc => Assert.False(sc.HaveStoredSpikeWaveforms));
                Assert.All(wires[0].Spikes, s => Assert.Null(s.RawWaveform));
                Assert.Empty(plx.DataArray.EventTimestamps[0]);
                // No event timestamps were stored, yet the header still counts 2 events at
                // EVCounts[7].
                Assert.Equal(2, plx.CurrentReadHeader.EVCounts[7]);
                // Scanning trodal group 0 in StoreTrodalGroup mode loads the waveforms afterwards,
                // here for both wires checked below.
                plx.ScanData(false, false, false, false, DataStructuresBase.ScanMode.StoreTrodalGroup, null, new EphysDataArray.TrodeGroupID(0));
                Assert.Equal(RecordingWriter.Shape(1, 300), wires[1].Spikes[2].RawWaveform);
                Assert.True(wires[0].HaveStoredSpikeWaveforms);
            });
        }

        [Theory]
        [InlineData(".plx")]
        [InlineData(".csv")]
        public void DataListing_ListsTheChosenBlocks(string ext)
        {
            var w = RecordingWriter.Sample();
            WithMainWindow(form =>
            {
                Open(form, ext == ".plx" ? w.WritePlx() : w.WriteCsv());
                DialogDriver.Get<CheckBox>(form, "checkBoxWaveformValues").Checked = true;
                DialogDriver.Get<CheckBox>(form, "checkBoxUnsortedUnits").Checked = false;
                // OnClick is protected, so it is invoked through reflection to act as a click on
                // the list button. DoEvents then processes pending messages before the text box is
                // read.
                typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(DialogDriver.Get<Button>(form, "buttonListData"), new object[] { EventArgs.Empty });
                Application.DoEvents();
                string[] lines = DialogDriver.Get<RichTextBox>(form, "richTextBoxData").Lines;
                // Field 5 of a spike line is the unit. With unsorted units off, only a, b and
                // invalidated spikes remain.
                Assert.Equal("a a b b invalidated invalidated a a b b b b", string.Join(" ", lines.Where(l => l.Contains("\tspike\t")).Select(l => l.Split('\t')[5])));
                Assert.Equal(2, lines.Count(l => l.Contains("\tevent\t7\t\tEvent007")));
                // Dropping the leading index makes the expected lines independent of their
                // position. 44000 ticks show as 1.10000 seconds, which is 40000 ticks per second
                // in this file.
                string[] blocks = lines.Select(l => l.Substring(l.IndexOf('\t') + 1)).ToArray(); // without the index
                Assert.Contains("44000\t1.10000\tspike\t1\ta\tsig001\t(32 values): " + string.Join(" ", RecordingWriter.Shape(0)), blocks);
                Assert.Contains("0\t0.00000\tcontinuous\t0\t\tAD000\t(10 values): -50 -40 -30 -20 -10 0 10 20 30 40", blocks);
            });
        }
    }
}
