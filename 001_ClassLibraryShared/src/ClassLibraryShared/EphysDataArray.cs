using System;
using System.Collections.Generic;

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

            public void AddContinuousBlockCount(int index, int numSamples)
            {
                throw new NotImplementedException();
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
            public int[] NumCountedSpikes = new int[8];
            public int[] NumCountedWaveforms = new int[8];
            public bool HaveCountedSpikes;
            public bool HaveStoredSpikeTimestamps;
            public bool HaveStoredSpikeWaveforms;
            public double ElectrodeVoltsPerQuantum;
            public RasterData ChannelRasterData;
            public DataStructuresBase.SortType SortType1 = DataStructuresBase.SortType.PCA1;
            public DataStructuresBase.SortType SortType2 = DataStructuresBase.SortType.PCA2;

            public SpikeChannel(int channelID)
            {
                ChannelID = channelID;
            }

            public void StoreSpikeTimestamp(int unit, long timestamp, bool hasWaveform)
            {
                throw new NotImplementedException();
            }

            public void StoreSpikeWaveform(int unit, short[] data, int numWords)
            {
                throw new NotImplementedException();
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

        public EphysDataArray(DataStructuresBase.FileHeader fh)
        {
            throw new NotImplementedException();
        }

        public bool Init(FileBase.SelectiveLoadParameters sl, DataStructuresBase.FileHeader fh, DataStructuresBase.SpikeChanHeader[] s, DataStructuresBase.EventHeader[] e,
            DataStructuresBase.ContinuousChannelHeader[] c)
        {
            throw new NotImplementedException();
        }

        public void StoreContinuousBlock(int chanIndex, int channelID, int numSamples, long fileLocation, long timestamp, double adFrequency, short[] samples, short maxValue, short minValue)
        {
            throw new NotImplementedException();
        }

        public void StoreEventTimestamp(int eventIndex, long timestamp)
        {
            throw new NotImplementedException();
        }

        public int GetNumTrodes()
        {
            return TrodeArray.Length;
        }
    }
}
