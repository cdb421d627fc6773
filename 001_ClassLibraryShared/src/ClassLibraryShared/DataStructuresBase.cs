using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace ClassLibraryShared
{
    /// <summary>
    /// Wraps RichTextBox.Clear for BeginInvoke.
    /// </summary>
    public delegate void Clear();

    /// <summary>
    /// What the three readers (.plx, .csv, .dat) share: the headers, the data block being read,
    /// the data in memory (DataArray) and the steps before and after each scan of the data blocks.
    /// </summary>
    public abstract partial class DataStructuresBase : FileBase
    {
        public enum ReasonForStop { NotStopped, UserQuit, Error, EndOfFile, ScanUnnecessary }

        /// <summary>
        /// What a scan stores. Simple stores nothing new; StoreEverythingAllowedBySelectiveLoadParameters
        /// is the first scan of a file; the others load spike waveforms left out before.
        /// </summary>
        public enum ScanMode { Simple, StoreEverythingAllowedBySelectiveLoadParameters, StoreTrodalGroup, StoreUnstoredSpikeChannels, StoreSingleChannelSpikes }

        /// <summary>
        /// Data block types, with the numbers a .plx data block header carries.
        /// </summary>
        public enum DataType : short { SpikeWaveform = 1, StereotrodeWaveform = 2, TetrodeWaveform = 3, Event = 4, ContinuousWaveform = 5 }

        public static class PlxGlobals
        {
            // Fixed-width .plx strings are padded with zero bytes (ReadString stops at the first one).
            public const char PadChar = '\0';
        }

        /// <summary>
        /// The file header. Count tables follow the .plx layout: TSCounts/WFCounts by spike channel ID
        /// and unit 0-4, EVCounts by event ID, ContinuousCounts (samples) by continuous channel ID.
        /// </summary>
        public class FileHeader
        {
            public uint MagicNumber;
            public int Version;
            public string Comment;
            public int ADFrequency;
            public int NumSpikeChannels;
            public int NumEventChannels;
            public int NumContinuousChannels;
            public int NumPointsWaveAuxiliary;
            public int NumPointsPreThresholdAuxiliary;
            public int Year, Month, Day, Hour, Minute, Second;
            public int FastRead;
            public int WaveformFreq;
            public double LastTimestampTicks;
            public bool ChangedCountsFlag;
            public ushort PreAmpGain;
            public ushort SpikeMaxMagnitudeMV_singleSided;
            public ushort SlowMaxMagnitudeMV_singleSided;
            public byte BitsPerSpikeSample;
            public byte BitsPerSlowSample;
            public byte Trodalness;
            public byte DataTrodalness;
            public byte WidebandScaleFactorBits;
            public double ExactAdFrequency;
            public ushort StartTimeMilliseconds;
            public long LostSamples;
            public int[,] TSCounts;
            public int[,] WFCounts;
            public int[] EVCounts;
            public int[] ContinuousCounts;
            // Index into the channel header arrays by channel ID; -1 where no channel has that ID.
            public short[] getIndexFromSpikeChannelID = new short[0];
            public short[] getIndexFromEventChannelID = new short[0];
            public short[] getIndexFromSlowChannelID = new short[0];

            public FileHeader()
            {
                Init();
            }

            public FileHeader(double adfreq, int numSpikeChans, int numEventchans, int numSlowchans, byte bitsPerData, ushort spikeMagnitudeMV, ushort slowMagnitudeMV,
                ushort preAmpGain, byte widebandScaleFactorBits, byte trodalness, string comment, DateTime startTime)
            {
                Init();
                ExactAdFrequency = adfreq;
                WaveformFreq = ADFrequency = (int)Math.Round(adfreq);
                NumSpikeChannels = numSpikeChans;
                NumEventChannels = numEventchans;
                NumContinuousChannels = numSlowchans;
                BitsPerSpikeSample = BitsPerSlowSample = bitsPerData;
                SpikeMaxMagnitudeMV_singleSided = spikeMagnitudeMV;
                SlowMaxMagnitudeMV_singleSided = slowMagnitudeMV;
                PreAmpGain = preAmpGain;
                WidebandScaleFactorBits = widebandScaleFactorBits;
                Trodalness = DataTrodalness = trodalness;
                if (comment != null) Comment = comment;
                Year = startTime.Year; Month = startTime.Month; Day = startTime.Day;
                Hour = startTime.Hour; Minute = startTime.Minute; Second = startTime.Second;
                StartTimeMilliseconds = (ushort)startTime.Millisecond;
            }

            /// <summary>
            /// Everything not stored in the derived header's own Init starts at zero, with empty count tables.
            /// </summary>
            protected virtual void Init()
            {
                if (Comment == null) Comment = "";
                ADFrequency = NumSpikeChannels = NumEventChannels = NumContinuousChannels = 0;
                NumPointsWaveAuxiliary = NumPointsPreThresholdAuxiliary = 0;
                Year = Month = Day = Hour = Minute = Second = FastRead = WaveformFreq = 0;
                LastTimestampTicks = 0;
                ChangedCountsFlag = false;
                PreAmpGain = SpikeMaxMagnitudeMV_singleSided = SlowMaxMagnitudeMV_singleSided = 0;
                BitsPerSpikeSample = BitsPerSlowSample = Trodalness = DataTrodalness = WidebandScaleFactorBits = 0;
                ExactAdFrequency = 0;
                StartTimeMilliseconds = 0;
                LostSamples = 0;
                TSCounts = new int[130, 5];
                WFCounts = new int[130, 5];
                EVCounts = new int[512];
                ContinuousCounts = new int[212];
            }

            public virtual bool ReadHeader(BinaryReader br)
            {
                return false;
            }

            public virtual bool ReadHeader(StreamReader sr)
            {
                return false;
            }

            /// <summary>
            /// Timestamps of all units 0-4 the header counts for this channel ID.
            /// </summary>
            public int GetTotalSpikeCount(int channelID)
            {
                int total = 0;
                if (channelID >= 0 && channelID < TSCounts.GetLength(0))
                {
                    for (int unit = 0; unit < TSCounts.GetLength(1); unit++) total += TSCounts[channelID, unit];
                }
                return total;
            }

            /// <summary>
            /// Puts the counts found by scanning into the count tables. With flagChanges, a count that
            /// differs from the header's sets ChangedCountsFlag.
            /// </summary>
            public void UpdateHeaderCountsFromDataArray(EphysDataArray dataArray, bool flagChanges)
            {
                if (dataArray == null) return;
                bool changed = false;
                foreach (EphysDataArray.SpikeChannel sc in dataArray.SingleWireArray)
                {
                    if (sc == null || sc.ChannelID < 0 || sc.ChannelID >= TSCounts.GetLength(0)) continue;
                    for (int unit = 0; unit < TSCounts.GetLength(1); unit++)
                    {
                        changed |= SetCount(ref TSCounts[sc.ChannelID, unit], sc.NumCountedSpikes[unit]);
                        changed |= SetCount(ref WFCounts[sc.ChannelID, unit], sc.NumCountedWaveforms[unit]);
                    }
                }
                var counts = dataArray.EventAndContinuousCounts;
                for (int i = 0; i < dataArray.EventIDs.Length; i++)
                {
                    int id = dataArray.EventIDs[i];
                    if (id >= 0 && id < Math.Min(EVCounts.Length, 300)) changed |= SetCount(ref EVCounts[id], counts.NumCountedEvents[i]);
                }
                for (int i = 0; i < dataArray.ContinuousIDs.Length; i++)
                {
                    int id = dataArray.ContinuousIDs[i];
                    if (id >= 0 && id < ContinuousCounts.Length) changed |= SetCount(ref ContinuousCounts[id], (int)counts.NumContinuousSamples[i]);
                }
                if (changed && flagChanges) ChangedCountsFlag = true;
            }

            static bool SetCount(ref int headerCount, int scannedCount)
            {
                if (headerCount == scannedCount) return false;
                headerCount = scannedCount;
                return true;
            }
        }

        public class SpikeChanHeader
        {
            public string Name = "";
            public string SigName = "";
            public int ChannelID;
            public int WFRate;
            public int Sig;
            public int RefID;
            public int ChannelSpecificGain = 1;
            public int Filter;
            public int Threshold;
            public int Method;
            public int NUnitTypes;
            public short[,] PLX_Template = new short[5, 64];
            public int[] PLX_Fit = new int[5];
            public int SortWidth;
            public short[,,] PLX_Boxes = new short[5, 2, 4];
            public int SortBeg;
            public int NumPointsWaves;
            public int NumPointsPreThreshold;

            public SpikeChanHeader() { }

            public SpikeChanHeader(string name, int channelID, int channelSpecificGain, int threshold, int referenceChannelID)
            {
                Name = SigName = name;
                ChannelID = channelID;
                Sig = channelID;
                ChannelSpecificGain = channelSpecificGain;
                Threshold = threshold;
                RefID = referenceChannelID;
            }
        }

        public class ContinuousChannelHeader
        {
            public string Name = "";
            public int ChannelID;
            public int AdSampleRateApproximate;
            public int ChannelSpecificGain = 1;
            public int Enabled = 1;
            public int PreAmpGain = 1;
            public int SpikeChannel;
            public double ExactAdFrequency;

            public ContinuousChannelHeader() { }

            public ContinuousChannelHeader(string name, int channelID, double adfreq, int gain, int preampgain)
            {
                Name = name;
                ChannelID = channelID;
                ExactAdFrequency = adfreq;
                AdSampleRateApproximate = (int)Math.Round(adfreq);
                ChannelSpecificGain = gain;
                PreAmpGain = preampgain;
            }
        }

        public class EventHeader
        {
            public string Name = "";
            public int EventID;

            public EventHeader() { }

            public EventHeader(string name, int eventID)
            {
                Name = name;
                EventID = eventID;
            }
        }

        /// <summary>
        /// One item of the channel tree: a spike channel's unit, an event or a continuous channel.
        /// </summary>
        public class ChanInfo
        {
            public int ChannelIndex;
            public int SortUnitID;
            public string Description;
        }

        /// <summary>
        /// A .plx data block header (16 bytes); the other readers fill it from their own blocks.
        /// </summary>
        public class DataBlockHeader
        {
            public DataType Type;
            public ushort UpperByteOf5ByteTimestamp;
            public uint TimeStampLower4Bytes;
            public short ChannelID;
            public short Unit;
            public int NumberOfWaveforms;
            public int NumberOfWordsInWaveform;

            public long GetEntireTimestamp()
            {
                return ((long)UpperByteOf5ByteTimestamp << 32) | TimeStampLower4Bytes;
            }

            public void SetTimestamp(long ts)
            {
                UpperByteOf5ByteTimestamp = (ushort)(ts >> 32);
                TimeStampLower4Bytes = (uint)ts;
            }
        }

        protected RichTextBox rtbData;
        public FileHeader CurrentReadHeader;
        public SpikeChanHeader[] SpikeHeaderArray;
        public ContinuousChannelHeader[] ContinuousHeaderArray;
        public EventHeader[] EventHeaderArray;
        public EphysDataArray DataArray;
        protected long readFileLength;
        /// <summary>
        /// Set to stop a running scan; the scan resets it.
        /// </summary>
        public bool StopReadFlag;
        protected DataBlockHeader tmpReadDataBlockHeader = new DataBlockHeader();

        public abstract ReasonForStop ScanData(bool printText, bool printWaveformValues, bool printUnsortedUnits, bool printInvalidatedUnits, ScanMode scanMode,
            FileBase.SelectiveLoadParameters sl, EphysDataArray.TrodeGroupID group = null);

        public virtual bool ReadContinuousChannelData(EphysDataArray.ContinuousBlockInfo continuousBlockInfo)
        {
            return false;
        }

        public virtual bool ReadSpikeChannelHeader(int chan)
        {
            return false;
        }

        public virtual bool ReadEventHeader(int chan)
        {
            return false;
        }

        public virtual bool ReadContinuousChannelHeader(int chan)
        {
            return false;
        }

        public virtual bool ReadDataBlockHeader()
        {
            return false;
        }

        public void PrintAllHeaders(bool clearOldInfo, RichTextBox rtb)
        {
            throw new NotImplementedException();
        }

        protected ReasonForStop PreScan(ScanMode scanMode, EphysDataArray.TrodeGroupID group)
        {
            throw new NotImplementedException();
        }

        protected void PostScan(ScanMode scanMode, EphysDataArray.TrodeGroupID group, long lastTimestamp, long elapsedMilliseconds)
        {
            throw new NotImplementedException();
        }

        public static int GetTrodalnessFromType(DataType t)
        {
            switch (t)
            {
                case DataType.StereotrodeWaveform: return 2;
                case DataType.TetrodeWaveform: return 4;
                default: return 1;
            }
        }

        protected void AddEventHeader(int channelID, string name)
        {
            throw new NotImplementedException();
        }

        protected bool PrintText(ref StringBuilder sb, int index, short[] spikeData, short[] continuousData, bool printUnsortedUnits, bool printInvalidatedUnits, bool printWaveformValues)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Unit 0 is unsorted, 1-7 are the units a-g, a negative unit is invalidated. With
        /// withPrefix the letters read "unit a".
        /// </summary>
        public static string GetUnitName(int unit, bool withPrefix)
        {
            if (unit < 0) return "invalidated";
            if (unit == 0) return "unsorted";
            string letter = unit <= 7 ? ((char)('a' + unit - 1)).ToString() : unit.ToString();
            return withPrefix ? "unit " + letter : letter;
        }

        public double GetVoltageRangeAtElectrode(int chan)
        {
            throw new NotImplementedException();
        }

        public int GetMaxQuanta()
        {
            throw new NotImplementedException();
        }

        public int GetChannelIDfromIndex(int index)
        {
            throw new NotImplementedException();
        }

        public double GetPreSpikeDurationSeconds(int chan)
        {
            throw new NotImplementedException();
        }

        public double GetSpikeDurationSeconds(int chan)
        {
            throw new NotImplementedException();
        }
    }
}
