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
                    changed |= UpdateSpikeCounts(sc);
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

            /// <summary>
            /// Puts the channel's counts of units 0-4 into TSCounts/WFCounts; true if one changed.
            /// </summary>
            public bool UpdateSpikeCounts(EphysDataArray.SpikeChannel sc)
            {
                bool changed = false;
                if (sc == null || sc.ChannelID < 0 || sc.ChannelID >= TSCounts.GetLength(0)) return false;
                for (int unit = 0; unit < TSCounts.GetLength(1); unit++)
                {
                    changed |= SetCount(ref TSCounts[sc.ChannelID, unit], sc.NumCountedSpikes[unit]);
                    changed |= SetCount(ref WFCounts[sc.ChannelID, unit], sc.NumCountedWaveforms[unit]);
                }
                return changed;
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

        /// <summary>
        /// The file header's fields, then each spike, event and continuous channel with the
        /// header's counts for it.
        /// </summary>
        public void PrintAllHeaders(bool clearOldInfo, RichTextBox rtb)
        {
            if (clearOldInfo) rtb.Clear();
            FileHeader h = CurrentReadHeader;
            StringBuilder sb = new StringBuilder();
            sb.Append("File           : " + CurrentReadFilename + "\n");
            sb.Append("Comment        : " + h.Comment + "\n");
            sb.Append("Recorded       : " + h.Year + "/" + h.Month + "/" + h.Day + " " + h.Hour + ":" + h.Minute.ToString("D2") + ":" + h.Second.ToString("D2") + "\n");
            sb.Append("AD frequency   : " + h.ADFrequency + " Hz (exact " + h.ExactAdFrequency + " Hz), waveforms " + h.WaveformFreq + " Hz\n");
            sb.Append("Trodalness     : " + h.Trodalness + "\n");
            sb.Append("Points per wave: " + h.NumPointsWaveAuxiliary + ", " + h.NumPointsPreThresholdAuxiliary + " before threshold\n");
            sb.Append("Bits per sample: " + h.BitsPerSpikeSample + " spikes, " + h.BitsPerSlowSample + " continuous\n");
            sb.Append("Max magnitude  : " + h.SpikeMaxMagnitudeMV_singleSided + " mV spikes, " + h.SlowMaxMagnitudeMV_singleSided + " mV continuous, preamp gain " + h.PreAmpGain + "\n");
            sb.Append("Last timestamp : " + h.LastTimestampTicks + " ticks\n");
            if (h.LostSamples > 0) sb.Append("Lost samples   : " + h.LostSamples + "\n");
            sb.Append("Spike channels : " + h.NumSpikeChannels + "\n");
            for (int i = 0; SpikeHeaderArray != null && i < SpikeHeaderArray.Length; i++)
            {
                SpikeChanHeader s = SpikeHeaderArray[i];
                if (s == null) continue;
                sb.Append("  " + s.ChannelID + "\t" + s.Name + "\tgain " + s.ChannelSpecificGain + "\tthreshold " + s.Threshold + "\ttimestamps " + h.GetTotalSpikeCount(s.ChannelID) + " (");
                for (int unit = 0; unit < 5; unit++)
                {
                    sb.Append((unit > 0 ? ", " : "") + GetUnitName(unit, false) + " " + Count(h.TSCounts, s.ChannelID, unit));
                }
                int waveforms = 0;
                for (int unit = 0; unit < 5; unit++) waveforms += Count(h.WFCounts, s.ChannelID, unit);
                sb.Append("), waveforms " + waveforms + "\n");
            }
            sb.Append("Event channels : " + h.NumEventChannels + "\n");
            for (int i = 0; EventHeaderArray != null && i < EventHeaderArray.Length; i++)
            {
                if (EventHeaderArray[i] != null) sb.Append("  " + EventHeaderArray[i].EventID + "\t" + EventHeaderArray[i].Name + "\tevents " + Count(h.EVCounts, EventHeaderArray[i].EventID) + "\n");
            }
            sb.Append("Continuous channels: " + h.NumContinuousChannels + "\n");
            for (int i = 0; ContinuousHeaderArray != null && i < ContinuousHeaderArray.Length; i++)
            {
                ContinuousChannelHeader c = ContinuousHeaderArray[i];
                if (c != null) sb.Append("  " + c.ChannelID + "\t" + c.Name + "\t" + c.ExactAdFrequency + " Hz\tgain " + c.ChannelSpecificGain + "\tsamples " + Count(h.ContinuousCounts, c.ChannelID) + "\n");
            }
            rtb.AppendText(sb.ToString());
        }

        static int Count(int[] counts, int id)
        {
            return id >= 0 && id < counts.Length ? counts[id] : 0;
        }

        static int Count(int[,] counts, int id, int unit)
        {
            return id >= 0 && id < counts.GetLength(0) ? counts[id, unit] : 0;
        }

        /// <summary>
        /// Before a scan of the data blocks: a waveform load that finds everything it would load
        /// already stored is unnecessary; otherwise the progress starts at the file's length.
        /// </summary>
        protected ReasonForStop PreScan(ScanMode scanMode, EphysDataArray.TrodeGroupID group)
        {
            if (DataArray == null) return ReasonForStop.Error;
            bool unnecessary = scanMode != ScanMode.Simple && scanMode != ScanMode.StoreEverythingAllowedBySelectiveLoadParameters;
            for (int i = 0; i < DataArray.SingleWireArray.Length && unnecessary; i++)
            {
                bool wanted = scanMode == ScanMode.StoreUnstoredSpikeChannels || (scanMode == ScanMode.StoreTrodalGroup ? i / DataArray.Trodalness == group.TrodalGroupIndex
                    : i == ((EphysDataArray.WireID)group).GetWireIndex());
                if (wanted && !DataArray.SingleWireArray[i].HaveStoredSpikeWaveforms) unnecessary = false;
            }
            if (unnecessary) return ReasonForStop.ScanUnnecessary;
            if (fs != null) readFileLength = fs.Length;
            EventAggregator.UpdateProgressBar(0);
            EventAggregator.TriggerSetStatusText("Reading " + Path.GetFileName(CurrentReadFilename));
            DataArray.StartScan(scanMode);
            return ReasonForStop.NotStopped;
        }

        /// <summary>
        /// After a scan that reached the end of the file: the first scan's counts go into the
        /// header (ChangedCountsFlag set where they differ) and its last timestamp becomes the
        /// recording's length.
        /// </summary>
        protected void PostScan(ScanMode scanMode, EphysDataArray.TrodeGroupID group, long lastTimestamp, long elapsedMilliseconds)
        {
            bool firstScan = !DataArray.EventAndContinuousCounts.EventCountsValid;
            DataArray.EndScan(scanMode, group);
            if (firstScan)
            {
                CurrentReadHeader.UpdateHeaderCountsFromDataArray(DataArray, true);
                CurrentReadHeader.LastTimestampTicks = Math.Max(0, lastTimestamp);
            }
            EventAggregator.TriggerSetStatusText("Read " + Path.GetFileName(CurrentReadFilename) + " in " + elapsedMilliseconds + " ms");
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

        /// <summary>
        /// Adds an event channel found in the data but not in the header (channelID lies inside the
        /// header's index table).
        /// </summary>
        protected void AddEventHeader(int channelID, string name)
        {
            int n = EventHeaderArray.Length;
            Array.Resize(ref EventHeaderArray, n + 1);
            EventHeaderArray[n] = new EventHeader(name, channelID);
            CurrentReadHeader.NumEventChannels = n + 1;
            CurrentReadHeader.getIndexFromEventChannelID[channelID] = (short)n;
            Array.Resize(ref DataArray.EventIDs, n + 1);
            DataArray.EventIDs[n] = channelID;
            Array.Resize(ref DataArray.EventTimestamps, n + 1);
            DataArray.EventTimestamps[n] = new System.Collections.Generic.List<long>();
            Array.Resize(ref DataArray.EventAndContinuousCounts.NumCountedEvents, n + 1);
        }

        /// <summary>
        /// One line of the data listing for the data block just read, in the columns index,
        /// ticks, seconds, type, ID, unit, name, then the values if wanted. Returns false (nothing
        /// written) for a spike of a unit not to be listed: unsorted or invalidated.
        /// </summary>
        protected bool PrintText(ref StringBuilder sb, int index, short[] spikeData, short[] continuousData, bool printUnsortedUnits, bool printInvalidatedUnits, bool printWaveformValues)
        {
            DataBlockHeader b = tmpReadDataBlockHeader;
            long ticks = b.GetEntireTimestamp();
            sb.Append(index + "\t" + ticks + "\t" + (ticks / (double)CurrentReadHeader.ADFrequency).ToString("F5") + "\t");
            short[] values = null;
            int numValues = b.NumberOfWaveforms * b.NumberOfWordsInWaveform;
            switch (b.Type)
            {
                case DataType.Event:
                    int e = b.ChannelID >= 0 && b.ChannelID < CurrentReadHeader.getIndexFromEventChannelID.Length ? CurrentReadHeader.getIndexFromEventChannelID[b.ChannelID] : -1;
                    sb.Append("event\t" + b.ChannelID + "\t\t" + (e >= 0 ? EventHeaderArray[e].Name : ""));
                    break;
                case DataType.ContinuousWaveform:
                    int c = b.ChannelID >= 0 && b.ChannelID < CurrentReadHeader.getIndexFromSlowChannelID.Length ? CurrentReadHeader.getIndexFromSlowChannelID[b.ChannelID] : -1;
                    sb.Append("continuous\t" + b.ChannelID + "\t\t" + (c >= 0 ? ContinuousHeaderArray[c].Name : ""));
                    values = continuousData;
                    break;
                default:
                    if ((b.Unit == 0 && !printUnsortedUnits) || (b.Unit < 0 && !printInvalidatedUnits))
                    {
                        sb.Clear();
                        return false;
                    }
                    int s = b.ChannelID >= 0 && b.ChannelID < CurrentReadHeader.getIndexFromSpikeChannelID.Length ? CurrentReadHeader.getIndexFromSpikeChannelID[b.ChannelID] : -1;
                    sb.Append("spike\t" + b.ChannelID + "\t" + GetUnitName(b.Unit, false) + "\t" + (s >= 0 ? SpikeHeaderArray[s].Name : ""));
                    values = spikeData;
                    break;
            }
            if (printWaveformValues && values != null && numValues > 0)
            {
                sb.Append("\t(" + numValues + " values):");
                for (int i = 0; i < numValues && i < values.Length; i++) sb.Append(" " + values[i]);
            }
            sb.Append("\n");
            return true;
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

        /// <summary>
        /// Full scale of the spike channel at the electrode in volts (both signs): the quanta
        /// times the channel's volts per quantum, so raw waveforms, a threshold in volts and a
        /// line in quanta (over GetMaxQuanta) share one scale.
        /// </summary>
        public double GetVoltageRangeAtElectrode(int chan)
        {
            return GetMaxQuanta() * DataArray.SingleWireArray[chan].ElectrodeVoltsPerQuantum;
        }

        /// <summary>
        /// Number of quanta of a spike sample, 2^bits.
        /// </summary>
        public int GetMaxQuanta()
        {
            return 1 << CurrentReadHeader.BitsPerSpikeSample;
        }

        public int GetChannelIDfromIndex(int index)
        {
            return SpikeHeaderArray[index].ChannelID;
        }

        public double GetPreSpikeDurationSeconds(int chan)
        {
            return SpikeHeaderArray[chan].NumPointsPreThreshold / GetWaveformFrequency();
        }

        public double GetSpikeDurationSeconds(int chan)
        {
            return SpikeHeaderArray[chan].NumPointsWaves / GetWaveformFrequency();
        }

        double GetWaveformFrequency()
        {
            return CurrentReadHeader.WaveformFreq > 0 ? CurrentReadHeader.WaveformFreq : CurrentReadHeader.ADFrequency;
        }
    }
}
