using System;

namespace ClassLibraryShared
{
    partial class EphysDataArray
    {
        /// <summary>
        /// The two features of one spike, the coordinates of its dot in the cluster plot, in raw
        /// sample units on the plot's 65536-wide axis.
        /// </summary>
        public class SortPoint
        {
            public double Sort1;
            public double Sort2;
        }

        /// <summary>
        /// The cluster plot's axis spans 65536 raw units; the time feature spreads the recording
        /// over it.
        /// </summary>
        public const double SORT_POINT_RANGE = 65536;
        /// <summary>
        /// Unless all waveforms are asked for, PCA is fitted on at most this many spikes, spread
        /// evenly over the group.
        /// </summary>
        public const int PCA_FIT_SUBSET = 2000;
        const int PCA_ITERATIONS = 200;
        /// <summary>
        /// Computes both features of every spike of the group (PCA fitted anew when asked, or when
        /// the group has none yet) and refills the group's interval and cross-correlation
        /// histograms. WaitRecalculateForm is shown meanwhile.
        /// </summary>
        public void RecalculateClusters(TrodeGroupID group, bool recalculatePCA, DataStructuresBase.SortType sortType1, DataStructuresBase.SortType sortType2, bool useAllWaveformsPCA)
        {
            TrodalGroup tg = TrodeArray[group.TrodalGroupIndex];
            if (WaitRecalculateForm != null)
            {
                WaitRecalculateForm.Show();
                WaitRecalculateForm.Refresh();
            }
            try
            {
                foreach (SpikeChannel sc in tg.WireList)
                {
                    sc.SortType1 = sortType1;
                    sc.SortType2 = sortType2;
                }
                if (recalculatePCA || tg.PcaComponents == null)
                {
                    tg.FitPCA(useAllWaveformsPCA);
                }
                tg.ChannelSortInfo.CheckCursorBounds(tg.SortHeader);
                SpikeChannel first = tg.WireList[0];
                for (int i = 0; i < first.NumTotalReadSpikes; i++)
                {
                    SortPoint sp = first.Spikes[i].SpikeSortPoint;
                    if (sp == null)
                    {
                        sp = new SortPoint();
                    }
                    sp.Sort1 = tg.GetFeature(i, sortType1);
                    sp.Sort2 = tg.GetFeature(i, sortType2);
                    foreach (SpikeChannel sc in tg.WireList)
                    {
                        if (i < sc.Spikes.Length && sc.Spikes[i] != null) sc.Spikes[i].SpikeSortPoint = sp;
                    }
                }
                tg.FillHistograms();
            }
            finally
            {
                if (WaitRecalculateForm != null) WaitRecalculateForm.Hide();
            }
        }

        partial class TrodalGroup
        {
            /// <summary>
            /// The file header the group was made from (Init): its sample rate, pre-threshold
            /// length, recording length and count tables.
            /// </summary>
            internal DataStructuresBase.FileHeader SortHeader;
            /// <summary>
            /// The mean waveform (the group's wires one after another) and the first two principal
            /// components, from the last PCA fit.
            /// </summary>
            internal double[] PcaMean;
            internal double[][] PcaComponents;

            /// <summary>
            /// A copy for undo: new spike objects with the same units, timestamps, waveforms and
            /// sort points, and the same counts. Histograms are not copied: Reclassify refills them
            /// after CopyDataFrom.
            /// </summary>
            public TrodalGroup(TrodalGroup other)
            {
                WireList = new SpikeChannel[other.WireList.Length];
                for (int w = 0; w < WireList.Length; w++)
                {
                    SpikeChannel o = other.WireList[w];
                    SpikeChannel sc = new SpikeChannel(o.ChannelID)
                    {
                        Trodalness = o.Trodalness,
                        NumTotalReadSpikes = o.NumTotalReadSpikes,
                        NumCountedSpikes = (int[])o.NumCountedSpikes.Clone(),
                        NumCountedWaveforms = (int[])o.NumCountedWaveforms.Clone(),
                        HaveCountedSpikes = o.HaveCountedSpikes,
                        HaveStoredSpikeTimestamps = o.HaveStoredSpikeTimestamps,
                        HaveStoredSpikeWaveforms = o.HaveStoredSpikeWaveforms,
                        ElectrodeVoltsPerQuantum = o.ElectrodeVoltsPerQuantum,
                        SortType1 = o.SortType1,
                        SortType2 = o.SortType2,
                        ChannelRasterData = null
                    };
                    if (o.Spikes != null)
                    {
                        sc.Spikes = new Spike[o.Spikes.Length];
                        for (int i = 0; i < o.Spikes.Length; i++)
                        {
                            Spike s = o.Spikes[i];
                            if (s != null) sc.Spikes[i] = new Spike { TimestampTicks = s.TimestampTicks, SortUnitID = s.SortUnitID, RawWaveform = s.RawWaveform, SpikeSortPoint = s.SpikeSortPoint };
                        }
                    }
                    WireList[w] = sc;
                }
                SortHeader = other.SortHeader;
                PcaMean = other.PcaMean;
                PcaComponents = other.PcaComponents;
            }

            /// <summary>
            /// Puts the other group's units and counts back into this group's own spikes, so that
            /// everything holding these spikes (the panels, SingleWireArray) sees the restored state.
            /// </summary>
            public void CopyDataFrom(TrodalGroup other)
            {
                for (int w = 0; w < WireList.Length && w < other.WireList.Length; w++)
                {
                    SpikeChannel sc = WireList[w], o = other.WireList[w];
                    for (int i = 0; i < sc.Spikes.Length && i < o.Spikes.Length; i++)
                    {
                        if (sc.Spikes[i] != null && o.Spikes[i] != null) sc.Spikes[i].SortUnitID = o.Spikes[i].SortUnitID;
                    }
                    Array.Copy(o.NumCountedSpikes, sc.NumCountedSpikes, sc.NumCountedSpikes.Length);
                    Array.Copy(o.NumCountedWaveforms, sc.NumCountedWaveforms, sc.NumCountedWaveforms.Length);
                }
            }

            /// <summary>
            /// Changes the units of the spikes that the update type picks (within range, when one is
            /// given), then recounts the units and refills the histograms. Add, Remove and
            /// Invalidate act on the spikes identified by the method: Region, the spikes whose sort
            /// points lie in a closed sort polygon; Intersect, the spikes whose waveform on wire
            /// element crosses IntersectionSegment. Add takes valid spikes into unit, Remove puts
            /// unit's spikes back to unsorted, Invalidate marks spikes invalid (-1). Revalidate
            /// makes invalid spikes unsorted, DeleteUnit makes unit's spikes unsorted, DeleteChannel
            /// makes every spike unsorted. None changes no unit.
            /// </summary>
            public void Reclassify(int unit, EventAggregator.UpdateType updateType, EventAggregator.WaveformIdentificationMethod method, TrackbarRange range, int element)
            {
                SpikeChannel first = WireList[0];
                for (int i = 0; i < first.NumTotalReadSpikes; i++)
                {
                    Spike s = first.Spikes[i];
                    if (range != null && (s.TimestampTicks < range.SelectedMinIndex || s.TimestampTicks > range.SelectedMaxIndex))
                    {
                        continue;
                    }
                    int newUnit = s.SortUnitID;
                    switch (updateType)
                    {
                        case EventAggregator.UpdateType.Add:
                            if (s.SortUnitID >= 0 && IsIdentified(i, method, element)) newUnit = unit;
                            break;
                        case EventAggregator.UpdateType.Remove:
                            if (s.SortUnitID == unit && IsIdentified(i, method, element)) newUnit = 0;
                            break;
                        case EventAggregator.UpdateType.Invalidate:
                            if (IsIdentified(i, method, element)) newUnit = -1;
                            break;
                        case EventAggregator.UpdateType.Revalidate:
                            if (s.SortUnitID < 0) newUnit = 0;
                            break;
                        case EventAggregator.UpdateType.DeleteUnit:
                            if (s.SortUnitID == unit) newUnit = 0;
                            break;
                        case EventAggregator.UpdateType.DeleteChannel:
                            newUnit = 0;
                            break;
                    }
                    foreach (SpikeChannel sc in WireList)
                    {
                        if (i < sc.Spikes.Length && sc.Spikes[i] != null) sc.Spikes[i].SortUnitID = newUnit;
                    }
                }
                Recount();
                FillHistograms();
            }

            bool IsIdentified(int spikeIndex, EventAggregator.WaveformIdentificationMethod method, int element)
            {
                switch (method)
                {
                    case EventAggregator.WaveformIdentificationMethod.Region:
                        SortPoint sp = WireList[0].Spikes[spikeIndex].SpikeSortPoint;
                        if (sp == null) return false;
                        foreach (SortInformationGeneric.Polygon p in ChannelSortInfo.SortPolygonList)
                        {
                            if (p.IsInsidePolygon(sp.Sort1, sp.Sort2)) return true;
                        }
                        return false;
                    case EventAggregator.WaveformIdentificationMethod.Intersect:
                        short[] wave = WireList[element].Spikes[spikeIndex].RawWaveform;
                        return wave != null && ChannelSortInfo.IntersectionSegment != null &&
                            ChannelSortInfo.IntersectionSegment.IntersectsWave(wave, SortHeader.NumPointsPreThresholdAuxiliary);
                    default:
                        return false;
                }
            }

            /// <summary>
            /// Each wire's spikes and waveforms by unit 0-7 (invalid spikes are not counted), and
            /// the header's count tables (units 0-4) for the group's channels.
            /// </summary>
            void Recount()
            {
                foreach (SpikeChannel sc in WireList)
                {
                    Array.Clear(sc.NumCountedSpikes, 0, sc.NumCountedSpikes.Length);
                    Array.Clear(sc.NumCountedWaveforms, 0, sc.NumCountedWaveforms.Length);
                    for (int i = 0; i < sc.NumTotalReadSpikes; i++)
                    {
                        int u = sc.Spikes[i].SortUnitID;
                        if (u < 0 || u >= sc.NumCountedSpikes.Length) continue;
                        sc.NumCountedSpikes[u]++;
                        if (sc.Spikes[i].RawWaveform != null) sc.NumCountedWaveforms[u]++;
                    }
                }
                UpdateHeaderCounts();
            }

            internal void UpdateHeaderCounts()
            {
                foreach (SpikeChannel sc in WireList)
                {
                    SortHeader.UpdateSpikeCounts(sc);
                }
            }

            /// <summary>
            /// The interval histogram of each unit 0-7 from its spike times in milliseconds, and the
            /// cross-correlation histograms of every pair of sorted units (lags within 1000 ms), in
            /// the first wire's ChannelRasterData.
            /// </summary>
            internal void FillHistograms()
            {
                SpikeChannel first = WireList[0];
                RasterData rd = first.ChannelRasterData;
                rd.ClearAllHistograms();
                double msPerTick = 1000.0 / SortHeader.ADFrequency;
                for (int i = 0; i < first.NumTotalReadSpikes; i++)
                {
                    Spike s = first.Spikes[i];
                    if (s.SortUnitID < 0 || s.SortUnitID >= rd.isiHistogram.Length) continue;
                    rd.isiHistogram[s.SortUnitID].AddTimestampMilliseconds(s.TimestampTicks * msPerTick);
                    if (s.SortUnitID == 0) continue;
                    for (int j = i + 1; j < first.NumTotalReadSpikes; j++)
                    {
                        Spike s2 = first.Spikes[j];
                        double lag = (s2.TimestampTicks - s.TimestampTicks) * msPerTick;
                        if (lag >= RasterData.NUM_CROSS_CORR_MILLISECONDS) break;
                        if (s2.SortUnitID > 0) rd.AddCrossCorr(s.SortUnitID, s2.SortUnitID, lag);
                    }
                }
            }

            /// <summary>
            /// Fits PCA on the group's valid spikes (each one's waveforms on all wires, one after
            /// another): on all of them, or on PCA_FIT_SUBSET spread evenly over the group.
            /// </summary>
            internal void FitPCA(bool useAllWaveforms)
            {
                SpikeChannel first = WireList[0];
                int n = first.NumTotalReadSpikes;
                int numValid = 0;
                for (int i = 0; i < n; i++)
                {
                    if (first.Spikes[i].SortUnitID >= 0 && GetWaveformLength(i) > 0) numValid++;
                }
                PcaMean = null;
                PcaComponents = new double[2][];
                if (numValid < 2) return;
                int step = (useAllWaveforms || numValid <= PCA_FIT_SUBSET) ? 1 : numValid / PCA_FIT_SUBSET;
                int dim = GetWaveformLength(FirstValidIndex());
                double[] mean = new double[dim];
                double[,] cov = new double[dim, dim];
                double[] x = new double[dim];
                int used = 0, validSeen = 0;
                for (int pass = 0; pass < 2; pass++)
                {
                    validSeen = 0;
                    for (int i = 0; i < n; i++)
                    {
                        if (first.Spikes[i].SortUnitID < 0 || GetWaveformLength(i) != dim) continue;
                        if (validSeen++ % step != 0) continue;
                        GetWaveform(i, x);
                        if (pass == 0)
                        {
                            for (int d = 0; d < dim; d++) mean[d] += x[d];
                            used++;
                            continue;
                        }
                        for (int d = 0; d < dim; d++) x[d] -= mean[d];
                        for (int a = 0; a < dim; a++)
                        {
                            for (int b = a; b < dim; b++) cov[a, b] += x[a] * x[b];
                        }
                    }
                    if (pass == 0)
                    {
                        for (int d = 0; d < dim; d++) mean[d] /= used;
                    }
                }
                for (int a = 0; a < dim; a++)
                {
                    for (int b = a; b < dim; b++) cov[b, a] = cov[a, b];
                }
                PcaMean = mean;
                PcaComponents[0] = LargestEigenvector(cov);
                double lambda = Rayleigh(cov, PcaComponents[0]);
                for (int a = 0; a < dim; a++)
                {
                    for (int b = 0; b < dim; b++) cov[a, b] -= lambda * PcaComponents[0][a] * PcaComponents[0][b];
                }
                PcaComponents[1] = LargestEigenvector(cov);
            }

            int FirstValidIndex()
            {
                for (int i = 0; ; i++)
                {
                    if (WireList[0].Spikes[i].SortUnitID >= 0 && GetWaveformLength(i) > 0) return i;
                }
            }

            /// <summary>
            /// Length of spike i's waveforms on all wires together; 0 when a wire lacks one.
            /// </summary>
            int GetWaveformLength(int spikeIndex)
            {
                int length = 0;
                foreach (SpikeChannel sc in WireList)
                {
                    if (spikeIndex >= sc.Spikes.Length || sc.Spikes[spikeIndex] == null || sc.Spikes[spikeIndex].RawWaveform == null) return 0;
                    length += sc.Spikes[spikeIndex].RawWaveform.Length;
                }
                return length;
            }

            void GetWaveform(int spikeIndex, double[] x)
            {
                int k = 0;
                foreach (SpikeChannel sc in WireList)
                {
                    foreach (short v in sc.Spikes[spikeIndex].RawWaveform) x[k++] = v;
                }
            }

            /// <summary>
            /// Power iteration, started from the column with the largest diagonal element.
            /// </summary>
            static double[] LargestEigenvector(double[,] m)
            {
                int dim = m.GetLength(0);
                int start = 0;
                for (int d = 1; d < dim; d++)
                {
                    if (m[d, d] > m[start, start]) start = d;
                }
                double[] v = new double[dim];
                for (int d = 0; d < dim; d++) v[d] = m[d, start];
                Normalize(v);
                double[] next = new double[dim];
                for (int iteration = 0; iteration < PCA_ITERATIONS; iteration++)
                {
                    for (int a = 0; a < dim; a++)
                    {
                        double sum = 0;
                        for (int b = 0; b < dim; b++) sum += m[a, b] * v[b];
                        next[a] = sum;
                    }
                    if (!Normalize(next)) break;
                    Array.Copy(next, v, dim);
                }
                return v;
            }

            static bool Normalize(double[] v)
            {
                double norm = 0;
                foreach (double d in v) norm += d * d;
                norm = Math.Sqrt(norm);
                if (norm == 0) return false;
                for (int d = 0; d < v.Length; d++) v[d] /= norm;
                return true;
            }

            static double Rayleigh(double[,] m, double[] v)
            {
                double sum = 0;
                for (int a = 0; a < v.Length; a++)
                {
                    for (int b = 0; b < v.Length; b++) sum += v[a] * m[a, b] * v[b];
                }
                return sum;
            }

            /// <summary>
            /// Spike i's feature: its PCA score, its waveform's value at a wire's time cursor, or
            /// its time on the 65536-wide axis.
            /// </summary>
            internal double GetFeature(int spikeIndex, DataStructuresBase.SortType sortType)
            {
                switch (sortType)
                {
                    case DataStructuresBase.SortType.PCA1:
                    case DataStructuresBase.SortType.PCA2:
                        double[] component = PcaComponents[sortType == DataStructuresBase.SortType.PCA1 ? 0 : 1];
                        if (component == null || GetWaveformLength(spikeIndex) != PcaMean.Length) return 0;
                        double score = 0;
                        int k = 0;
                        foreach (SpikeChannel sc in WireList)
                        {
                            foreach (short v in sc.Spikes[spikeIndex].RawWaveform)
                            {
                                score += (v - PcaMean[k]) * component[k];
                                k++;
                            }
                        }
                        return score;
                    case DataStructuresBase.SortType.ByPrerecordedSpikeData:
                        return WireList[0].Spikes[spikeIndex].TimestampTicks / SortHeader.LastTimestampTicks * SORT_POINT_RANGE;
                    default:
                        int cursorIndex = sortType - DataStructuresBase.SortType.Wire1Cursor1;
                        int wire = cursorIndex / 2;
                        short[] wave = WireList[wire].Spikes[spikeIndex].RawWaveform;
                        if (wave == null) return 0;
                        return wave[ChannelSortInfo.TimeCursor[wire, cursorIndex % 2] + SortHeader.NumPointsPreThresholdAuxiliary];
                }
            }

            /// <summary>
            /// Bytes taken by a copy made with the copy constructor (the spike objects and arrays;
            /// waveforms are shared).
            /// </summary>
            public ulong GetSize()
            {
                ulong size = 0;
                foreach (SpikeChannel sc in WireList)
                {
                    if (sc.Spikes != null) size += (ulong)sc.Spikes.Length * 56;
                }
                return size;
            }

            /// <summary>
            /// The highest unit 1-7 that has counted spikes on the first wire, 0 if none.
            /// </summary>
            public int GetHighestSortUnit()
            {
                int[] counts = WireList[0].NumCountedSpikes;
                for (int unit = counts.Length - 1; unit > 0; unit--)
                {
                    if (counts[unit] > 0) return unit;
                }
                return 0;
            }
        }
    }
}
