/*
 * Tests the sorting data layer without a window. Each test writes a recording with
 * RecordingWriter, reads it through DataFilesPlexon in Open, and then recalculates cluster
 * features or applies reclassification steps. It checks spike units, header counts, interval and
 * cross-correlation histograms, and undo and redo. Timestamps are ticks at 40000 per second, so 40
 * ticks make one millisecond and the millisecond figures below come from that.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ClassLibraryShared;
using Xunit;
using SortType = ClassLibraryShared.DataStructuresBase.SortType;
using Update = ClassLibraryShared.EventAggregator.UpdateType;
using Method = ClassLibraryShared.EventAggregator.WaveformIdentificationMethod;

namespace MiteVex.Tests
{
    /// <summary>
    /// Features, histograms and sorting changes on recordings written by RecordingWriter and read
    /// by DataFilesPlexon, as the spike sorter view uses them.
    /// </summary>
    public class SortingTests
    {
        /// <summary>
        /// N is the spike count in OpenShapes. Pre equals RecordingWriter's default
        /// PointsPreThreshold, the index of the threshold sample.
        /// </summary>
        const int N = 20, Pre = 8;
        /// <summary>
        /// Group 0 holds the first spike channel in these recordings.
        /// </summary>
        static readonly EphysDataArray.TrodeGroupID Group = new EphysDataArray.TrodeGroupID(0);

        static DataStructuresBase Open(RecordingWriter r)
        {
            // The feature-name dictionary is static state, so Open selects dictionary 1 before
            // every read.
            DataStructuresBase.SelectDictionary(1);
            var data = new RichTextBox();
            _ = data.Handle; // the reader writes to it through BeginInvoke
            var plx = new DataFilesPlexon(data);
            // Reads a freshly written .plx with default load parameters, and the test fails if the
            // read fails.
            Assert.True(plx.ReadDisplayAllHeaders(null, new RichTextBox(), r.WritePlx(), new FileBase.SelectiveLoadParameters()));
            return plx;
        }

        /// <summary>Channel 1: spike i at 40000 + 1000·i ticks, shape i % 2, amplitude a little different each time.</summary>
        static DataStructuresBase OpenShapes()
        {
            var r = new RecordingWriter();
            r.SpikeChannels.Add(1);
            // Shapes alternate while amplitudes cycle through 400, 410, up to 440, so even-indexed
            // spikes are shape 0 and odd ones shape 1.
            for (int i = 0; i < N; i++) r.Spike(1, 40000 + 1000 * i, 0, RecordingWriter.Shape(i % 2, 400 + 10 * (i % 5)));
            return Open(r);
        }

        static void Recalculate(DataStructuresBase plx, string name1, string name2, bool pca)
        {
            // Both feature types are looked up by name, and the sort points of group 0 are
            // recomputed.
            plx.DataArray.RecalculateClusters(Group, pca, DataStructuresBase.GetSortTypeByName(name1), DataStructuresBase.GetSortTypeByName(name2), false);
        }

        [Fact]
        public void FeaturesSeparateShapesAndFollowCursorAndTime()
        {
            DataStructuresBase.SelectDictionary(2);
            // Dictionary 2 lists two PCA features, two cursors on each of two wires, and time.
            Assert.Equal(new[] { "PCA1", "PCA2", "Wire 1, cursor 1", "Wire 1, cursor 2", "Wire 2, cursor 1", "Wire 2, cursor 2", "Time" }, DataStructuresBase.SortTypeDictionary.Values);
            var plx = OpenShapes();
            var spikes = plx.DataArray.TrodeArray[0].WireList[0].Spikes;

            Recalculate(plx, "PCA1", "PCA2", true);
            // The first principal component must split the two shapes with no overlap, in either
            // order.
            var pca0 = spikes.Where((s, i) => i % 2 == 0).Select(s => s.SpikeSortPoint.Sort1).ToArray();
            var pca1 = spikes.Where((s, i) => i % 2 == 1).Select(s => s.SpikeSortPoint.Sort1).ToArray();
            Assert.True(pca0.Max() < pca1.Min() || pca1.Max() < pca0.Min());

            // Moves cursor [0, 1] to sample 5 after threshold, so the cursor 2 feature must equal
            // the raw sample at 5 + Pre = 13.
            plx.DataArray.TrodeArray[0].ChannelSortInfo.TimeCursor[0, 1] = 5;
            Recalculate(plx, "Wire 1, cursor 2", "Time", false);
            foreach (var s in spikes)
            {
                Assert.Equal(s.RawWaveform[5 + Pre], s.SpikeSortPoint.Sort1);
                // Time scales the timestamp to 0 to 65536 of the last timestamp, so a spike at
                // half the last tick gives 32768.
                Assert.Equal(s.TimestampTicks / plx.CurrentReadHeader.LastTimestampTicks * 65536, s.SpikeSortPoint.Sort2, 6);
            }
        }

        /// <summary>
        /// Unit 3 at intervals of 2.1 and 5.6 ms; unit 1 every 1500 ms and unit 2 10 ms after each.
        /// </summary>
        static DataStructuresBase OpenTimed()
        {
            var r = new RecordingWriter();
            r.SpikeChannels.Add(1);
            short[] wave = RecordingWriter.Shape(0);
            // Unit 3 spikes are 84 and 224 ticks apart, which is 2.1 and 5.6 ms.
            foreach (long t in new long[] { 30000, 30084, 30308 }) r.Spike(1, t, 3, wave);
            for (int k = 1; k <= 4; k++)
            {
                // Unit 1 fires every 60000 ticks (1500 ms) and unit 2 fires 400 ticks (10 ms)
                // after each, giving four pairs at +10 ms.
                r.Spike(1, 60000 * k, 1, wave);
                r.Spike(1, 60000 * k + 400, 2, wave);
            }
            var plx = Open(r);
            Recalculate(plx, "PCA1", "PCA2", true);
            return plx;
        }

        [Fact]
        public void IntervalHistogramCountsEachIntervalInItsBin()
        {
            ISIhistogram[] isi = OpenTimed().DataArray.TrodeArray[0].WireList[0].ChannelRasterData.isiHistogram;
            // Three unit 3 spikes give two intervals.
            Assert.Equal(2, isi[3].TotalElements);
            Assert.Equal(1, isi[3][8]);  // 2.1 ms in 0.25 ms bins
            Assert.Equal(1, isi[3][22]); // 5.6 ms
            Assert.Equal(0, isi[1].TotalElements); // 1500 ms is past the histogram
        }

        [Fact]
        public void CrossCorrelogramPeaksAtTheLag()
        {
            var plx = OpenTimed();
            Histogram[,] cc = plx.DataArray.TrodeArray[0].WireList[0].ChannelRasterData.crossCorrHistogram;
            // Units 1 to 3 are in use, so 3 is the highest.
            Assert.Equal(3, plx.DataArray.TrodeArray[0].GetHighestSortUnit());
            Assert.Equal(4, cc[1, 2][2020]); // +10 ms: (10 + 1000) / 0.5
            Assert.Equal(4, cc[1, 2].MaxElementsInBin);
            Assert.Equal(4, cc[2, 1][1980]); // -10 ms
            Assert.Equal(4, cc[2, 1].MaxElementsInBin);
            // 10.2 ms falls in the bin that starts at 10 ms, bin 2020, which holds the four pairs.
            Assert.Equal(4, cc[1, 2].GetCountFromMillisecond(10.2, out double start, out int bin, HistogramMode.LeftJustify));
            Assert.Equal(2020, bin);
            Assert.Equal(10, start, 6);
        }

        static TrackbarRange Range(int first, int last)
        {
            // Index 40000 + 1000·i is OpenShapes' spike i, so Range(10, 19) spans spikes 10 to 19.
            var range = new TrackbarRange { MaxIndex = 100000 };
            range.SelectedMinIndex = 40000 + 1000 * first;
            range.SelectedMaxIndex = 40000 + 1000 * last;
            return range;
        }

        static string Units(DataStructuresBase plx, int wire = 0)
        {
            // One character per spike: the unit digit, or x for an invalidated spike, whose unit
            // id is negative.
            return new string(plx.DataArray.SingleWireArray[wire].Spikes.Select(s => s.SortUnitID < 0 ? 'x' : (char)('0' + s.SortUnitID)).ToArray());
        }

        static void AssertState(DataStructuresBase plx, string units)
        {
            // The unit string must agree with the wire's counted spikes and with the header's
            // timestamp and waveform counts for channel 1. The total must leave out invalidated
            // spikes, and each unit's interval histogram must hold one entry fewer than its
            // spikes.
            Assert.Equal(units, Units(plx));
            var wire = plx.DataArray.SingleWireArray[0];
            for (int u = 0; u < 5; u++)
            {
                Assert.Equal(units.Count(c => c == '0' + u), wire.NumCountedSpikes[u]);
                Assert.Equal(units.Count(c => c == '0' + u), plx.CurrentReadHeader.TSCounts[1, u]);
                Assert.Equal(units.Count(c => c == '0' + u), plx.CurrentReadHeader.WFCounts[1, u]);
            }
            Assert.Equal(units.Count(c => c != 'x'), plx.CurrentReadHeader.GetTotalSpikeCount(1));
            for (int u = 0; u < 8; u++)
                Assert.Equal(Math.Max(0, units.Count(c => c == '0' + u) - 1), wire.ChannelRasterData.isiHistogram[u].TotalElements);
        }

        [Fact]
        public void SortingChangesExactlyTheChosenSpikesAndUndoRedoRestoresEachState()
        {
            var plx = OpenShapes();
            var sortInfo = plx.DataArray.TrodeArray[0].ChannelSortInfo;
            // Time across, cursor 1 (sample 2 after threshold: shape 0 below zero, shape 1 above) up.
            Recalculate(plx, "Time", "Wire 1, cursor 1", true);
            // x0 and x1 are ticks 39500 and 49500 on the 0 to 65536 time axis, bracketing spikes 0
            // to 9 at ticks 40000 to 49000.
            double x0 = 65536.0 * 39500 / plx.CurrentReadHeader.LastTimestampTicks, x1 = 65536.0 * 49500 / plx.CurrentReadHeader.LastTimestampTicks;
            var poly = new SortInformationGeneric.Polygon(x0, 0);
            poly.AddVertex(x1, 0);
            poly.AddVertex(x1, 1000);
            poly.AddVertex(x0, 1000);
            poly.FinishPolygon();
            sortInfo.SortPolygonList.Add(poly); // spikes 0-9 of shape 1
            // A level segment at 0 from sample -1 to 1 around threshold. Shape 0 stays below zero
            // there, while shape 1 goes from negative to positive.
            sortInfo.IntersectionSegment = new SortInformationGeneric.WaveInvalidationSegment();
            sortInfo.IntersectionSegment.EndPoints[0] = new SortInformationGeneric.WaveformPoint(-1, 0);
            sortInfo.IntersectionSegment.EndPoints[1] = new SortInformationGeneric.WaveformPoint(1, 0); // crosses shape 1 only

            // The starting state is entry 0, so undo can walk back to it.
            var states = new[] { "00000000000000000000" }.ToList();
            Action<short, Update, TrackbarRange, Method, string> step = (unit, update, range, method, expected) =>
            {
                // Each step applies one change to group 0, checks the result and records it for
                // the undo and redo walks.
                plx.ReclassifyAndUpdateHeaderCounts(Group, unit, update, range, method, 0);
                AssertState(plx, expected);
                states.Add(expected);
            };
            // Region with no range lets the polygon pick the odd spikes 1 to 9.
            step(1, Update.Add, null, Method.Region, "01010101010000000000");
            step(2, Update.Add, Range(10, 19), Method.Intersect, "01010101010202020202");
            step(2, Update.Remove, Range(10, 14), Method.Intersect, "01010101010000020202");
            step(0, Update.Invalidate, Range(0, 4), Method.Region, "0x0x0101010000020202");
            step(3, Update.Add, Range(0, 4), Method.Region, "0x0x0101010000020202"); // invalid spikes stay invalid
            step(0, Update.Revalidate, Range(0, 2), Method.None, "000x0101010000020202");
            step(2, Update.DeleteUnit, Range(16, 19), Method.None, "000x0101010000020000");
            step(1, Update.DeleteUnit, null, Method.None, "000x0000000000020000");
            // DeleteChannel over a range resets spikes 0 to 9 to unit 0, including the invalidated
            // spike 3.
            step(0, Update.DeleteChannel, Range(0, 9), Method.None, "00000000000000020000");
            step(0, Update.DeleteChannel, null, Method.None, "00000000000000000000");

            // Walks undo back to the first state, then redo forward to the last, and each call
            // must report success.
            for (int i = states.Count - 2; i >= 0; i--)
            {
                Assert.True(plx.UndoRedo.Undo(ref plx.DataArray));
                AssertState(plx, states[i]);
            }
            for (int i = 1; i < states.Count; i++)
            {
                Assert.True(plx.UndoRedo.Redo(ref plx.DataArray));
                AssertState(plx, states[i]);
            }
        }

        [Fact]
        public void ASegmentAtTheLastSample_SortsTheSpikesThatCrossIt()
        {
            var plx = OpenShapes();
            var segment = plx.DataArray.TrodeArray[0].ChannelSortInfo.IntersectionSegment = new SortInformationGeneric.WaveInvalidationSegment();
            // A vertical segment at the last sample, from -100 to 100. Both shapes have decayed to
            // about 0 there, so every spike crosses it.
            segment.EndPoints[0] = new SortInformationGeneric.WaveformPoint(31 - Pre, -100);
            segment.EndPoints[1] = new SortInformationGeneric.WaveformPoint(31 - Pre, 100);
            plx.ReclassifyAndUpdateHeaderCounts(Group, 1, Update.Add, null, Method.Intersect, 0);
            AssertState(plx, new string('1', N));
        }

        [Fact]
        public void UndoAndRedoOfTwoChannelsInTurn_RestoreEachChannel()
        {
            var r = new RecordingWriter();
            r.SpikeChannels.AddRange(new[] { 1, 2 });
            for (int i = 0; i < 4; i++)
                for (int ch = 1; ch <= 2; ch++)
                    r.Spike(ch, 40000 + 1000 * i, (short)(ch == 1 ? 1 : i % 2 + 1), RecordingWriter.Shape(0));
            var plx = Open(r);
            Func<string> both = () => Units(plx, 0) + " " + Units(plx, 1);
            // Two deletions on different groups make two undo entries, the later one for channel
            // 2.
            plx.ReclassifyAndUpdateHeaderCounts(new EphysDataArray.TrodeGroupID(0), 1, Update.DeleteUnit, null, Method.None, 0);
            plx.ReclassifyAndUpdateHeaderCounts(new EphysDataArray.TrodeGroupID(1), 2, Update.DeleteUnit, null, Method.None, 0);
            Assert.Equal("0000 1010", both());
            // Undo restores channel 2 first, then channel 1.
            foreach (string expected in new[] { "0000 1212", "1111 1212" })
            {
                Assert.True(plx.UndoRedo.Undo(ref plx.DataArray));
                Assert.Equal(expected, both());
            }
            foreach (string expected in new[] { "0000 1212", "0000 1010" })
            {
                Assert.True(plx.UndoRedo.Redo(ref plx.DataArray));
                Assert.Equal(expected, both());
            }
            // After both redos, one more undo again reverts only channel 2's change.
            Assert.True(plx.UndoRedo.Undo(ref plx.DataArray));
            Assert.Equal("0000 1212", both());
        }
    }
}
