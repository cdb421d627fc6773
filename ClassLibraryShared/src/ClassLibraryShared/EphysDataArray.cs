using System;
using System.Collections.Generic;
using System.Linq;

namespace ClassLibraryShared
{
    /// <summary>
    /// The recording's data in memory: spike channels and their trodal groups, events and
    /// continuous channels.
    /// </summary>
    public partial class EphysDataArray
    {
        /// <summary>
        /// Shown while a recalculation runs; the program creates it at start.
        /// </summary>
        public static WaitForCalculation WaitRecalculateForm;

        /// <summary>
        /// Identifies a trodal group by its index in TrodeArray.
        /// </summary>
        public class TrodeGroupID
        {
            public readonly int TrodalGroupIndex;

            public TrodeGroupID(int index)
            {
                TrodalGroupIndex = index;
            }
        }

        /// <summary>
        /// Identifies one wire (index in SingleWireArray) and the group it belongs to.
        /// </summary>
        public class WireID : TrodeGroupID
        {
            readonly int wireIndex;

            public WireID(int wireIndex, int trodalness) : base(wireIndex / Math.Max(1, trodalness))
            {
                this.wireIndex = wireIndex;
            }

            public int GetWireIndex()
            {
                return wireIndex;
            }
        }

        /// <summary>
        /// Event and continuous counts gathered by the first scan; valid once that scan is done.
        /// </summary>
        public class ScanCounts
        {
            public bool EventCountsValid;
            public bool ContinuousCountsValid;
            public int[] NumCountedEvents = new int[0];
            public long[] NumContinuousSamples = new long[0];

            /// <summary>
            /// Counts a block's samples for the continuous channel at index, until the counts are valid.
            /// </summary>
            public void AddContinuousBlockCount(int index, int numSamples)
            {
                if (ContinuousCountsValid || index < 0 || index >= NumContinuousSamples.Length) return;
                NumContinuousSamples[index] += numSamples;
            }
        }

        /// <summary>
        /// One spike: its timestamp (ticks at ADFrequency), unit and, if loaded, its waveform.
        /// </summary>
        public class Spike
        {
            public long TimestampTicks;
            public int SortUnitID;
            public short[] RawWaveform;
            public SortPoint SpikeSortPoint;
        }

        /// <summary>
        /// One wire's spikes, in file order.
        /// </summary>
        public class SpikeChannel
        {
            public int ChannelID;
            public int Trodalness = 1;
            public Spike[] Spikes;
            public int NumTotalReadSpikes;
            // Spikes (timestamps) and waveforms counted by unit 0-7.
            public int[] NumCountedSpikes = new int[SharedConstants.MAX_SPIKE_SORT_CATEGORIES];
            public int[] NumCountedWaveforms = new int[SharedConstants.MAX_SPIKE_SORT_CATEGORIES];
            public bool HaveCountedSpikes;
            public bool HaveStoredSpikeTimestamps;
            public bool HaveStoredSpikeWaveforms;
            public double ElectrodeVoltsPerQuantum;
            public RasterData ChannelRasterData;
            public DataStructuresBase.SortType SortType1 = DataStructuresBase.SortType.PCA1;
            public DataStructuresBase.SortType SortType2 = DataStructuresBase.SortType.PCA2;
            // Whether spikes are kept at all (selective load), whether the running scan keeps
            // waveforms, and the spike the next waveform of the running scan belongs to.
            internal bool storeTimestamps = true;
            internal bool storeWaveforms;
            internal int waveformIndex;

            public SpikeChannel(int channelID)
            {
                ChannelID = channelID;
            }

            /// <summary>
            /// Counts the spike by unit (an invalidated spike, unit below 0, is not counted) and,
            /// unless left out by the selective load, keeps it. Spikes grows as needed, so a header
            /// count that is too low loses nothing.
            /// </summary>
            public void StoreSpikeTimestamp(int unit, long timestamp, bool hasWaveform)
            {
                if (unit >= 0)
                {
                    NumCountedSpikes[unit]++;
                    if (hasWaveform) NumCountedWaveforms[unit]++;
                }
                if (!storeTimestamps) return;
                if (Spikes == null) Spikes = new Spike[0];
                if (NumTotalReadSpikes == Spikes.Length) Array.Resize(ref Spikes, Math.Max(16, Spikes.Length * 2));
                Spikes[NumTotalReadSpikes++] = new Spike { TimestampTicks = timestamp, SortUnitID = unit };
            }

            /// <summary>
            /// Keeps the waveform with the channel's next spike of this scan (spikes come in file
            /// order on every scan).
            /// </summary>
            public void StoreSpikeWaveform(int unit, short[] data, int numWords)
            {
                int i = waveformIndex++;
                if (!storeWaveforms || i >= NumTotalReadSpikes) return;
                Spikes[i].RawWaveform = new short[numWords];
                Array.Copy(data, Spikes[i].RawWaveform, numWords);
            }
        }

        /// <summary>
        /// The wires recorded together: group g holds wires g*T ... g*T+T-1 of SingleWireArray (the
        /// same SpikeChannel objects); spike i of one wire belongs with spike i of the others.
        /// </summary>
        public partial class TrodalGroup
        {
            public SpikeChannel[] WireList;
            public SortInformationTrodalGroup ChannelSortInfo = new SortInformationTrodalGroup();

            public TrodalGroup(SpikeChannel[] wires)
            {
                WireList = wires;
            }

            public bool ContainsWireID(int channelID)
            {
                foreach (SpikeChannel sc in WireList)
                {
                    if (sc.ChannelID == channelID) return true;
                }
                return false;
            }
        }

        /// <summary>
        /// One block of continuous samples: the samples when kept, otherwise only where they are in
        /// the file so that the reader's ReadContinuousChannelData can read them later.
        /// </summary>
        public class ContinuousBlockInfo
        {
            public int ChannelID;
            public long TimestampTicks;
            public int NumSamples;
            public long FileLocation;
            public double AdFrequency;
            public short[] RawQuantizedValues;
            public double MaxSampleValueInBlock;
            public double MinSampleValueInBlock;

            public ContinuousBlockInfo(int channelID, long timestamp, int numSamples, long fileLocation, double adFrequency, short[] samples, double maxValue, double minValue)
            {
                ChannelID = channelID;
                TimestampTicks = timestamp;
                NumSamples = numSamples;
                FileLocation = fileLocation;
                AdFrequency = adFrequency;
                RawQuantizedValues = samples;
                MaxSampleValueInBlock = maxValue;
                MinSampleValueInBlock = minValue;
            }
        }

        public class ContinuousChannel
        {
            public int ADFrequency;
            public List<ContinuousBlockInfo> blockArray;
            public bool Selected;

            public ContinuousChannel(int adFrequency)
            {
                ADFrequency = adFrequency;
            }
        }

        public TrodalGroup[] TrodeArray = new TrodalGroup[0];
        public SpikeChannel[] SingleWireArray = new SpikeChannel[0];
        public ContinuousChannel[] ContinuousChanArray = new ContinuousChannel[0];
        public ScanCounts EventAndContinuousCounts = new ScanCounts();
        // Stored event timestamps, by index in the event header array.
        public List<long>[] EventTimestamps = new List<long>[0];
        // Channel IDs of the event and continuous channels, by index.
        public int[] EventIDs = new int[0];
        public int[] ContinuousIDs = new int[0];
        public int Trodalness = 1;
        FileBase.SelectiveLoadParameters loadParameters = new FileBase.SelectiveLoadParameters();

        public EphysDataArray(DataStructuresBase.FileHeader fh)
        {
            Trodalness = Math.Max((byte)1, fh.Trodalness);
        }

        /// <summary>
        /// Builds the channels from the headers: the index tables by channel ID, one SpikeChannel
        /// per spike header and the trodal groups over them (the trodalness forced by
        /// EventAggregator.TrodalDetectMode, else the header's 1, 2 or 4), the event and
        /// continuous channels and their counts.
        /// </summary>
        public bool Init(FileBase.SelectiveLoadParameters sl, DataStructuresBase.FileHeader fh, DataStructuresBase.SpikeChanHeader[] spikeHeaders, DataStructuresBase.EventHeader[] eventHeaders,
            DataStructuresBase.ContinuousChannelHeader[] continuousHeaders)
        {
            if (sl != null) loadParameters = sl;
            spikeHeaders = spikeHeaders ?? new DataStructuresBase.SpikeChanHeader[0];
            eventHeaders = eventHeaders ?? new DataStructuresBase.EventHeader[0];
            continuousHeaders = continuousHeaders ?? new DataStructuresBase.ContinuousChannelHeader[0];
            switch (EventAggregator.TrodalDetectMode)
            {
                case EventAggregator.TrodalDetectModeEnum.ForceSingle: fh.Trodalness = 1; break;
                case EventAggregator.TrodalDetectModeEnum.ForceStereotrode: fh.Trodalness = 2; break;
                case EventAggregator.TrodalDetectModeEnum.ForceTetrode: fh.Trodalness = 4; break;
            }
            Trodalness = (fh.Trodalness == 2 || fh.Trodalness == 4) ? fh.Trodalness : 1;

            int[] spikeIDs = Array.ConvertAll(spikeHeaders, h => h == null ? -1 : h.ChannelID);
            EventIDs = Array.ConvertAll(eventHeaders, h => h == null ? -1 : h.EventID);
            ContinuousIDs = Array.ConvertAll(continuousHeaders, h => h == null ? -1 : h.ChannelID);
            fh.getIndexFromSpikeChannelID = IndexTable(spikeIDs, fh.TSCounts.GetLength(0));
            fh.getIndexFromEventChannelID = IndexTable(EventIDs, fh.EVCounts.Length);
            fh.getIndexFromSlowChannelID = IndexTable(ContinuousIDs, fh.ContinuousCounts.Length);

            SingleWireArray = new SpikeChannel[spikeHeaders.Length];
            for (int i = 0; i < spikeHeaders.Length; i++)
            {
                int gain = spikeHeaders[i] == null ? 1 : spikeHeaders[i].ChannelSpecificGain;
                SingleWireArray[i] = new SpikeChannel(spikeIDs[i])
                {
                    Trodalness = Trodalness,
                    // Full scale (both signs) at the electrode over the 2^bits quanta.
                    ElectrodeVoltsPerQuantum = 2.0 * fh.SpikeMaxMagnitudeMV_singleSided / 1000.0 / Math.Pow(2, fh.BitsPerSpikeSample) / ((double)fh.PreAmpGain * gain),
                    ChannelRasterData = new RasterData(),
                    storeTimestamps = loadParameters.MakeSpikeTimestampsAvailable
                };
            }
            TrodeArray = new TrodalGroup[(spikeHeaders.Length + Trodalness - 1) / Trodalness];
            for (int g = 0; g < TrodeArray.Length; g++)
            {
                var wires = new SpikeChannel[Math.Min(Trodalness, spikeHeaders.Length - g * Trodalness)];
                Array.Copy(SingleWireArray, g * Trodalness, wires, 0, wires.Length);
                TrodeArray[g] = new TrodalGroup(wires) { SortHeader = fh };
            }

            EventTimestamps = new List<long>[eventHeaders.Length];
            for (int i = 0; i < eventHeaders.Length; i++) EventTimestamps[i] = new List<long>();
            ContinuousChanArray = new ContinuousChannel[continuousHeaders.Length];
            for (int i = 0; i < continuousHeaders.Length; i++)
                ContinuousChanArray[i] = new ContinuousChannel(continuousHeaders[i] == null ? fh.ADFrequency : continuousHeaders[i].AdSampleRateApproximate) { blockArray = new List<ContinuousBlockInfo>() };
            EventAndContinuousCounts = new ScanCounts { NumCountedEvents = new int[eventHeaders.Length], NumContinuousSamples = new long[continuousHeaders.Length] };
            return true;
        }

        /// <summary>
        /// Index by channel ID (0 up to the larger of minLength and the highest ID); -1 where no
        /// channel has the ID.
        /// </summary>
        static short[] IndexTable(int[] ids, int minLength)
        {
            var table = new short[Math.Max(minLength, ids.Length == 0 ? 0 : ids.Max() + 1)];
            for (int i = 0; i < table.Length; i++) table[i] = -1;
            for (int i = ids.Length - 1; i >= 0; i--)
            {
                if (ids[i] >= 0) table[ids[i]] = (short)i;
            }
            return table;
        }

        /// <summary>
        /// Keeps a continuous block: its samples when given and continuous data is wanted,
        /// otherwise only its place in the file for the reader's ReadContinuousChannelData.
        /// </summary>
        public void StoreContinuousBlock(int chanIndex, int channelID, int numSamples, long fileLocation, long timestamp, double adFrequency, short[] samples, short maxValue, short minValue)
        {
            if (!loadParameters.MakeContinuousDataAvailable) samples = null;
            ContinuousChanArray[chanIndex].blockArray.Add(new ContinuousBlockInfo(channelID, timestamp, numSamples, fileLocation, adFrequency, samples, maxValue, minValue));
        }

        /// <summary>
        /// Keeps an event's timestamp, unless events are left out or the events were already kept
        /// by an earlier scan.
        /// </summary>
        public void StoreEventTimestamp(int eventIndex, long timestamp)
        {
            if (eventIndex < 0 || eventIndex >= EventTimestamps.Length || EventAndContinuousCounts.EventCountsValid || !loadParameters.MakeEventDataAvailable) return;
            EventTimestamps[eventIndex].Add(timestamp);
        }

        /// <summary>
        /// Before a scan: each channel's waveforms go to its spikes from the first one again; the
        /// first scan keeps them only if the selective load wants them, a Simple scan never.
        /// </summary>
        internal void StartScan(DataStructuresBase.ScanMode scanMode)
        {
            foreach (SpikeChannel sc in SingleWireArray)
            {
                sc.waveformIndex = 0;
                sc.storeWaveforms = scanMode == DataStructuresBase.ScanMode.StoreEverythingAllowedBySelectiveLoadParameters ? loadParameters.MakeSpikeWaveformsAvailable
                    : scanMode != DataStructuresBase.ScanMode.Simple;
            }
        }

        /// <summary>
        /// After a scan that reached the end of the file: the counts are complete, and the channels
        /// whose waveforms the scan mode loaded have them stored.
        /// </summary>
        internal void EndScan(DataStructuresBase.ScanMode scanMode, TrodeGroupID group)
        {
            for (int i = 0; i < SingleWireArray.Length; i++)
            {
                SpikeChannel sc = SingleWireArray[i];
                if (!sc.HaveCountedSpikes)
                {
                    Array.Resize(ref sc.Spikes, sc.NumTotalReadSpikes);
                    sc.HaveCountedSpikes = true;
                    sc.HaveStoredSpikeTimestamps = sc.storeTimestamps;
                }
                switch (scanMode)
                {
                    case DataStructuresBase.ScanMode.StoreEverythingAllowedBySelectiveLoadParameters:
                    case DataStructuresBase.ScanMode.StoreUnstoredSpikeChannels:
                        sc.HaveStoredSpikeWaveforms |= sc.storeWaveforms;
                        break;
                    case DataStructuresBase.ScanMode.StoreTrodalGroup:
                        sc.HaveStoredSpikeWaveforms |= i / Trodalness == group.TrodalGroupIndex;
                        break;
                    case DataStructuresBase.ScanMode.StoreSingleChannelSpikes:
                        sc.HaveStoredSpikeWaveforms |= i == ((WireID)group).GetWireIndex();
                        break;
                }
            }
            EventAndContinuousCounts.EventCountsValid = EventAndContinuousCounts.ContinuousCountsValid = true;
        }

        public int GetNumTrodes()
        {
            return TrodeArray.Length;
        }
    }
}
