/*
 * Reads a JAGA .dat recording into the shared data structures of DataStructuresBase. The file is a
 * run of packets. Each packet is an 8-byte double, then a 12-byte little-endian header (14 bytes
 * for format 2), then samples interleaved by channel, then TTL bytes when that mode bit is set.
 * CRC packets sit between the data packets. ReadDisplayAllHeaders opens the file and has
 * DatFileHeader.ReadHeader sample the first five data packets to fix the channel count and rate.
 * It then builds one continuous channel header per channel plus two data-gap event channels, and
 * runs ScanData, which calls ReadDataBlockHeader once per packet. ReadDataBlockHeader leaves the
 * last data packet's channel count, sample count and mode word in fields, and both the TTL skip
 * and the size of the next CRC packet's skip depend on them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
namespace ClassLibraryShared
{
    public class DataJAGA_Dat : DataStructuresBase
    {
        /// <summary>
        /// Bit positions inside the 16-bit mode word, not masks; USING_TTL at 15 means mask 0x8000.
        /// </summary>
        enum ModeBit
        {
            USING_TTL = 15,
            IS_CRC = 14,
            HAS_BACKLOG_INFO = 13,
            HAS_DISCARDED_INFO = 12,
        };

        /// <summary>
        /// Tests a bit of the mode word from the packet ReadDataBlockHeader read last. The word is
        /// kept as a short, so 0x8000 is stored as -32768. Promoted to int it stays negative, and
        /// the result of &amp; 0x8000 is 0x8000, which is greater than 0, so bit 15 still reads as
        /// set.
        /// </summary>
        bool HasModeBit(ModeBit bit)
        {
            return (mostRecentDataBlockModeWord & (1 << (int)bit)) > 0;
        }

        /// <summary>
        /// Packet header model: parses a header buffer that starts at the format byte, not at the
        /// leading double, and can write one back in the same layouts.
        /// </summary>
        class DataGramHeader
        {
            public System.Byte format;
            public System.Byte channels;
            /// <summary>
            /// Offset 12 in format 2 and offset 2 in format 3. Zero for other formats.
            /// NumBackloggedSamples reads it.
            /// </summary>
            System.UInt16 diagnostic;
            public System.UInt16 mode_word;
            public System.UInt16 samples_per_second;
            System.UInt16 elapsed_seconds;
            System.UInt16 sequence_number;
            /// <summary>
            /// Samples per channel in one packet, filled by ReadDataGramHeader.
            /// </summary>
            public System.UInt16 NumSamplesPerPacket;

            public bool AcquiringTTL
            {
                get { return (mode_word & GetModeWord(ModeBit.USING_TTL)) > 0; }
            }
            public bool IsCRCpacket
            {
                get { return (mode_word & GetModeWord(ModeBit.IS_CRC)) > 0; }
            }
            public bool HaveBacklogCount
            {
                get { return (mode_word & GetModeWord(ModeBit.HAS_BACKLOG_INFO)) > 0; }
            }
            public bool HaveDiscardedCounter
            {
                get { return (mode_word & GetModeWord(ModeBit.HAS_DISCARDED_INFO)) > 0; }
            }
            /// <summary>
            /// Only format 0 carries a sample width, in the low byte of the mode word; a mode word
            /// of 0x0010 gives 16. The same low byte is read as a backlog count or a discard count
            /// by the properties below.
            /// </summary>
            public System.UInt16 BitsPerSample
            {
                get
                {
                    if(format == 0) return (System.UInt16)(mode_word & 0xFF);
                    else
                    {
                        throw new Exception("Packet does not have info about bits per sample");
                    }
                }
            }
            /// <summary>
            /// Result is in samples. Format 1: low byte of the mode word times samples per packet,
            /// so 3 with 86 samples gives 258. Format 2: the diagnostic word times samples per
            /// packet. Format 3: the diagnostic word as it stands. Any other format returns 0 even
            /// when the flag is set.
            /// </summary>
            public int NumBackloggedSamples
            {
                get
                {
                    if (HaveBacklogCount)
                    {
                        if (format == 1)
                        {
                            return (mode_word & 0xFF) * NumSamplesPerPacket;
                        }
                        else if (format == 2)
                        {
                            return diagnostic * NumSamplesPerPacket;
                        }
                        else if (format == 3)
                        {
                            return diagnostic;
                        }
                        return 0;

                    }
                    else throw new Exception("Packet does not have info about queued packets");
                }
            }
            public System.UInt16 NumDiscardedPackets
            {
                get
                {
                    if (HaveDiscardedCounter)
                    {
                        return (System.UInt16)(mode_word & 0xFF);
                    }
                    else throw new Exception("Packet does not have info about discarded packets");
                }
            }
            /// <summary>
            /// Formats below 3 count whole seconds plus a sample index, so 10 s at 500 Hz with
            /// sequence 250 gives 5250. Format 3 treats the two words as one 32-bit sample counter,
            /// elapsed_seconds as the low half and sequence_number as the high half.
            /// </summary>
            public Int64 TimeStampSamples
            {
                get
                {
                    if (format < 3)
                        return (elapsed_seconds * samples_per_second + sequence_number);
                    else
                        return elapsed_seconds + (sequence_number << 16);

                }
                // Inverse of the getter. With format below 3, 5250 at 500 Hz stores 10 and 250; a
                // rate of zero makes the Int64 division throw DivideByZeroException. With format
                // 3, 0x12345 stores 0x2345 and 1. Values too large for 16 bits are truncated by
                // the UInt16 casts.
                set
                {
                    if (format < 3)
                    {
                        elapsed_seconds = (UInt16)(value / samples_per_second);
                        sequence_number = (UInt16)(value % samples_per_second);
                    }
                    else
                    {
                        elapsed_seconds = (UInt16)(value & 0xFFFF);
                        sequence_number = (UInt16)(value >> 16);
                    }
                }
            }
            /// <summary>
            /// Largest value either encoding can hold. At 500 Hz the format-below-3 value is 65535
            /// * 500 + 65535 = 32,833,035.
            /// </summary>
            public Int64 MaxTimestamp
            {
                get
                {
                    if (format < 3)
                        return (0xFFFF * samples_per_second + 0xFFFF);
                    else
                        return 0xFFFFFFFF;
                }
            }

            /// <summary>
            /// In a CRC packet the channel byte does not count channels; it holds the CRC period.
            /// </summary>
            public int CRC_Period
            {
                get
                {
                    if (IsCRCpacket) return channels;
                    else throw new Exception("Attempted to read CRC Period from a non-CRC packet");
                }
            }
            /// <summary>
            /// Fills the fields from a header buffer. The channel count is at byte 2 for formats
            /// below 3 and at byte 1 for format 3. Format 2 also reads the diagnostic word at
            /// offset 12 and sets HEADER_SIZE to 14 for the payload calculation below.
            /// </summary>
            public void ReadDataGramHeader(byte[] buf)
            {
                format = buf[0];
                if (format < 3)
                    channels = buf[2];
                else
                    channels = buf[1];
                mode_word = GetUShort(buf, 4);
                samples_per_second = GetUShort(buf, 6);
                elapsed_seconds = GetUShort(buf, 8);
                sequence_number = GetUShort(buf, 10);
                if (format == JAGA_FORMAT_CRC_EXTENDED)
                {
                    diagnostic = GetUShort(buf, 12);
                    HEADER_SIZE = 14;
                }
                else if (format == 3)
                {
                    diagnostic = GetUShort(buf, 2);
                }
                else
                {
                    diagnostic = 0;
                }

                // Counts of 8 or more take the per-channel sample count from the buffer length.
                // With 16 channels and format 2, a 1390-byte buffer gives (1390 - 14) / 2 / 16 =
                // 43.
                int buflen = buf.Length;
                // Smaller counts use the table, and counts missing from it, such as 3, make the
                // Dictionary indexer throw KeyNotFoundException.
                if (channels < 8)
                    NumSamplesPerPacket = NSAMPLES_PER_CHAN_LUT[channels];
                else
                {
                    if (channels == 0)
                        NumSamplesPerPacket = 0;
                    else
                        NumSamplesPerPacket = (System.UInt16)((buflen - HEADER_SIZE) / 2 / channels);
                    
                }
            }
            /// <summary>
            /// Turns a bit position into its mask, e.g. IS_CRC (14) into 0x4000.
            /// </summary>
            public static ushort GetModeWord(ModeBit bit)
            {
                return (ushort)(1 << (int)bit);
            }
            /// <summary>
            /// Format 3 writes format, channels and diagnostic as single bytes at 0 and 1 and a
            /// word at 2. Other formats write format and channels as words at 0 and 2, so bytes 1
            /// and 3 become zero, and put diagnostic at 12. Those formats need a buffer of at least
            /// 14 bytes, format 3 only 12. The remaining words go to offsets 4 to 10 in either
            /// layout.
            /// </summary>
            public static void WriteDataGramHeader(byte[] buf, byte format, byte channels, ushort mode_word, ushort samples_per_second, ushort elapsed_seconds, ushort sequence_number, ushort diagnostic)
            {
                if (format == 3)
                {
                    buf[0] = format;
                    buf[1] = channels;
                    PutUShort(buf, 2, diagnostic);
                }
                else
                {
                    PutUShort(buf, 0, format);
                    PutUShort(buf, 2, channels);
                    PutUShort(buf, 12, diagnostic);
                }
                PutUShort(buf, 4, mode_word);
                PutUShort(buf, 6, samples_per_second);
                PutUShort(buf, 8, elapsed_seconds);
                PutUShort(buf, 10, sequence_number);
            }
            public static void CopyDataGramHeader(byte[] buf, DataGramHeader dgSource)
            {
                WriteDataGramHeader(buf, dgSource.format, dgSource.channels, dgSource.mode_word, dgSource.samples_per_second, dgSource.elapsed_seconds, dgSource.sequence_number, dgSource.diagnostic);
            }
            /// <summary>
            /// Little-endian read: bytes 0xF4 0x01 give 0x01F4 = 500.
            /// </summary>
            ushort GetUShort(byte[] buf, int index)
            {
                return (ushort)(buf[index] + (buf[index + 1] << 8));
            }
            /// <summary>
            /// Little-endian write, low byte first, matching GetUShort.
            /// </summary>
            static void PutUShort(byte[] buf, int index, ushort value)
            {
                buf[index++] = (byte)(value & 0xFF);
                buf[index] = (byte)(value >> 8);
            }
            /// <summary>
            /// Every field is a value type, so the shallow MemberwiseClone copy shares no state
            /// with the original.
            /// </summary>
            public DataGramHeader MakeCopy()
            {
                return (DataGramHeader)this.MemberwiseClone();
            }
            /// <summary>
            /// Bytes before the samples, counted from the format byte; the leading double is not
            /// included.
            /// </summary>
            public int HEADER_SIZE = 12;
        }
        public const double WIFI_DELAY_SECONDS = 0.0041;
        /// <summary>
        /// Values from the last data packet. The size of a following CRC packet's skip and the
        /// de-interleaving stride in ScanData come from them.
        /// </summary>
        short numChansMostRecentDataBlock, numSamplesMostRecentDataBlock;
        /// <summary>
        /// Mode word of the last packet read, CRC packets included; HasModeBit reads it.
        /// </summary>
        short mostRecentDataBlockModeWord;
        /// <summary>
        /// Only its mode_word is set, so IsCRCpacket can be tested on the packet just read.
        /// </summary>
        DataGramHeader dgh = new DataGramHeader();
        public const int JAGA_FORMAT_STANDARD = 0;
        public const int JAGA_FORMAT_CRC = 1;
        /// <summary>
        /// Format 3, the 32-bit timestamp layout, is tested as a literal 3 throughout.
        /// </summary>
        public const int JAGA_FORMAT_CRC_EXTENDED = 2;

        /// <summary>
        /// Samples per channel per packet by channel count. Each packet holds 500 samples in all
        /// for 1, 2 or 4 channels, and 688 for 8 or 16.
        /// </summary>
        public static readonly Dictionary<ushort, ushort> NSAMPLES_PER_CHAN_LUT = new Dictionary<ushort, ushort>{
            {1,500}, {2,250}, {4,125}, {8,86}, { 16, 43 }};

        /// <summary>
        /// Header containing all basic information about the .dat file
        /// </summary>
        public class DatFileHeader : DataStructuresBase.FileHeader
        {
            /// <summary>
            /// Only its mode_word is filled, so the CRC and TTL flags of each scanned packet can be
            /// read.
            /// </summary>
            DataGramHeader tmpDataGram = new DataGramHeader();
            public DatFileHeader()
                : base()
            {
                Init();
            }
            public DatFileHeader(double adfreq, int numSlowchans, System.UInt16 spikeMagnitudeMV, System.UInt16 slowMagnitudeMV, DateTime startTime)
                : base(adfreq, 0, 0, numSlowchans,
                16,
                spikeMagnitudeMV, slowMagnitudeMV, 1, 0, 1, "", startTime)
            {
            }
            /// <summary>
            /// Puts the version to the standard format before the base initialisation runs.
            /// </summary>
            protected override void Init()
            {
                Version = JAGA_FORMAT_STANDARD;
                base.Init();
            }
            /// <summary>
            /// Reads the first five packet headers to find the format, channel count and rate,
            /// skipping each payload with its TTL bytes, and skips the CRC packets between them. It
            /// then rewinds to the start, so the data scan reads from byte 0. The values kept are
            /// those of the fifth data packet.
            /// </summary>
            public override bool ReadHeader(BinaryReader br)
            {
                int dataGrams = 0;
                const int numRead = 5;
                try
                {

                    while (true)
                    {
                        int previousChannels = NumContinuousChannels, previousRate = ADFrequency;
                        // Every packet starts with this 8-byte double; its value is not used here.
                        br.ReadDouble();//timestamp
                        Comment = "";
                        // The format byte; it decides where the channel byte sits and whether a
                        // diagnostic word follows.
                        Version = br.ReadByte();
                        if (Version < 3)
                        {
                            br.ReadByte();
                            NumContinuousChannels = br.ReadByte();
                        }
                        else
                        {
                            NumContinuousChannels = br.ReadByte();
                            br.ReadByte();
                        }
                        // Header byte 3 is skipped, so the mode word is read from byte 4 and the
                        // rate from byte 6, as in ReadDataBlockHeader.
                        br.ReadByte();
                        tmpDataGram.mode_word = (System.UInt16)br.ReadInt16();
                        ADFrequency = br.ReadInt16();
                        ChangedCountsFlag = false;

                        // A CRC packet's channel byte holds its CRC period. Its payload is the
                        // size of the previous data packet's, as in ReadDataBlockHeader, so that
                        // packet's values are kept and the CRC packet is not counted.
                        if (tmpDataGram.IsCRCpacket)
                        {
                            NumContinuousChannels = previousChannels;
                            ADFrequency = previousRate;
                        }
                        else
                            dataGrams++;
                        // The loop ends right after the fifth data packet's header fields are
                        // read, before its body is skipped. That position does not matter because
                        // the stream is rewound below.
                        if (dataGrams >= numRead)
                            break;

                        // These bytes skip elapsed seconds and sequence number. Format 2 adds the
                        // diagnostic word.
                        br.ReadBytes(4);
                        if (Version == JAGA_FORMAT_CRC_EXTENDED)
                        {
                            br.ReadInt16();
                        }
                        int datagramNSamples;
                        // Same mapping as NSAMPLES_PER_CHAN_LUT. Any count other than 1, 2, 4 or 8
                        // uses 43, as 16 does.
                        switch (NumContinuousChannels)
                        {
                            case 8:
                                datagramNSamples = 86;
                                break;
                            case 4:
                                datagramNSamples = 125;
                                break;
                            case 2:
                                datagramNSamples = 250;
                                break;
                            case 1:
                                datagramNSamples = 500;
                                break;
                            default:
                                datagramNSamples = 43;
                                break;
                        }

                        // Skips the interleaved 16-bit samples; 8 channels give 8 * 86 * 2 = 1376
                        // bytes. For a CRC packet the restored channel count gives the previous
                        // data packet's size.
                        br.ReadBytes(NumContinuousChannels * datagramNSamples * 2);
                        // A data packet with the TTL mode bit carries one bit per sample after the
                        // samples, as ScanData reads them.
                        if (tmpDataGram.AcquiringTTL && !tmpDataGram.IsCRCpacket)
                            br.ReadBytes(datagramNSamples / 8 + 1);
                    }
                    // These values are fixed for every JAGA file, not read from packets.
                    PreAmpGain = 1000;
                    SpikeMaxMagnitudeMV_singleSided = 0; SlowMaxMagnitudeMV_singleSided = 6250;
                    BitsPerSpikeSample = 0; BitsPerSlowSample = 16;
                    Trodalness = 1;
                    ExactAdFrequency = ADFrequency;
                    br.BaseStream.Seek(0, SeekOrigin.Begin);
                    return true;
                }
                catch (Exception e)
                {
                    MessageBox.Show("Error: " + e.Message + "\r\nWhile reading PLX file header.");
                    return false;
                }
            }
        };

        /// <summary>
        /// The text box receives ScanData's per-packet listing when printing is asked for.
        /// </summary>
        public DataJAGA_Dat(RichTextBox rtbDataText)
        {
            rtbData = rtbDataText;
            CurrentReadHeader = new DatFileHeader();
        }

        /// <summary>
        /// Reads one packet header and leaves the stream at the start of that packet's samples. For
        /// a CRC packet it skips the whole packet and leaves the stream at the next packet.
        /// </summary>
        public override bool ReadDataBlockHeader()
        {
            try
            {
                byte[] buf;
                // 8-byte double plus 12-byte header, so each header offset here is 8 more than in
                // DataGramHeader. A short read at the end of the stream returns fewer bytes; the
                // indexing below then throws and the catch returns false.
                buf = br.ReadBytes(20);

                int format = buf[0x08];
                mostRecentDataBlockModeWord = (short)((buf[0x0D] << 8) + buf[0x0C]);
                dgh.mode_word = (ushort)mostRecentDataBlockModeWord;

                if (dgh.IsCRCpacket)
                {
                    // A CRC packet's payload is sized from the last data packet, e.g. 8 channels *
                    // 86 samples = 688 words = 1376 bytes, plus the 2-byte diagnostic word in
                    // format 2. A CRC packet before any data packet has n = 0, so only its header
                    // bytes are consumed.
                    int n = numChansMostRecentDataBlock * numSamplesMostRecentDataBlock;
                    int CRCheadersize = (format == JAGA_FORMAT_CRC_EXTENDED) ? 2 : 0;
                    br.ReadBytes(n * 2 + CRCheadersize);
                    // Returns without updating tmpReadDataBlockHeader or the channel count.
                    // ScanData checks dgh to skip this packet.
                    return true;
                }

                if (format < 3)
                    numChansMostRecentDataBlock = buf[0x0A];
                else
                    numChansMostRecentDataBlock = buf[0x09];
                int SamplesPerSec = (buf[0x0F] << 8) + buf[0x0E];
                int elapsedsec = (buf[0x11] << 8) + buf[0x10];
                int seqnum = (buf[0x13] << 8) + buf[0x12];
                // Consumes the format 2 diagnostic word so the stream lands on the first sample.
                if (format == JAGA_FORMAT_CRC_EXTENDED)
                    br.ReadInt16();
				Int64 timestamp;
                // For formats below 3, elapsed 10, rate 500 and sequence 250 give 5250 samples.
                // Format 3 joins the two words into one 32-bit counter.
                if (format < 3)
                    timestamp = elapsedsec * SamplesPerSec + seqnum;
                else
                    timestamp = elapsedsec + (seqnum << 16);

                // Same mapping as the table and as ReadHeader. Unknown counts fall to 43.
                switch (numChansMostRecentDataBlock)
                {
                    case 16:
                        numSamplesMostRecentDataBlock = 43;
                        break;
                    case 8:
                        numSamplesMostRecentDataBlock = 86;
                        break;
                    case 4:
                        numSamplesMostRecentDataBlock = 125;
                        break;
                    case 2:
                        numSamplesMostRecentDataBlock = 250;
                        break;
                    case 1:
                        numSamplesMostRecentDataBlock = 500;
                        break;
                    default:
                        numSamplesMostRecentDataBlock = 43;
                        break;

                }

                tmpReadDataBlockHeader.Type = DataType.ContinuousWaveform;
                tmpReadDataBlockHeader.SetTimestamp(timestamp);
                // Values from all channels arrive in one block, so no single channel is named.
                tmpReadDataBlockHeader.ChannelID = -1;
                tmpReadDataBlockHeader.Unit = -1;
                // Total samples over all channels, e.g. 8 * 86 = 688. ScanData divides it back by
                // the channel count.
                tmpReadDataBlockHeader.NumberOfWaveforms = (short)(numSamplesMostRecentDataBlock * numChansMostRecentDataBlock);
                tmpReadDataBlockHeader.NumberOfWordsInWaveform = 1;

                // Each data packet must match the channel count and rate that ReadHeader found.
                // Returning false makes ScanData stop and keep what it already read.
                if (numChansMostRecentDataBlock != CurrentReadHeader.NumContinuousChannels)
                {
                    MessageBox.Show("Found data packet with wrong number of channels: " + numChansMostRecentDataBlock.ToString() +
                        " instead of " + CurrentReadHeader.NumContinuousChannels);
                    return false;
                }
                if (SamplesPerSec != CurrentReadHeader.ADFrequency)
                {
                    MessageBox.Show("Found data packet with wrong AD frequency: " + SamplesPerSec.ToString() + " instead of " + CurrentReadHeader.ADFrequency.ToString());
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: \"" + ex.Message + "\"\r\nwhile reading data block header");
                return false;
            }
        }

        /// <summary>
        /// Count of ScanData calls in progress; ScanData reads it to refuse a nested scan.
        /// </summary>
        int entries = 0;

        public override bool ReadDisplayAllHeaders(ListBox availableChannels, RichTextBox rtbHeaderText, string filename, FileBase.SelectiveLoadParameters contents)
        {
            // Any open file is closed before the new one is opened.
            CloseFile();

            if (!OpenForReading(filename, false)) return false;

            // A fresh header, so values from a previous file do not carry over.
            CurrentReadHeader = new DatFileHeader();
            EventAggregator.FileChanged = false;

            if (availableChannels != null)
                availableChannels.Items.Clear();
            rtbHeaderText.Clear();
            if (rtbData != null)
                rtbData.Clear();

            ReasonForStop rfs = ReasonForStop.NotStopped;

            try
            {
                if (!CurrentReadHeader.ReadHeader(br))
                    return false;

                SpikeHeaderArray = null;
                // The two event channels take IDs 200 and 201, so EVCounts needs 202 entries for
                // those indices to exist.
                CurrentReadHeader.NumEventChannels = 2;
                EventHeaderArray = new EventHeader[2];
                EventHeaderArray[0] = new EventHeader("DataGapStart", 200);
                EventHeaderArray[1] = new EventHeader("DataGapEnd", 201);
                CurrentReadHeader.EVCounts = new int[202];
                ContinuousHeaderArray = new DataStructuresBase.ContinuousChannelHeader[CurrentReadHeader.NumContinuousChannels];
                // Channels are named from "1" while their index starts at 0.
                for (short i = 0; i < CurrentReadHeader.NumContinuousChannels; i++)
                    ContinuousHeaderArray[i] = new ContinuousChannelHeader(  (i+1).ToString(), i, CurrentReadHeader.ADFrequency, 1, CurrentReadHeader.PreAmpGain);

                DataArray = new EphysDataArray(CurrentReadHeader);
                if (!DataArray.Init(contents, CurrentReadHeader, null, EventHeaderArray, ContinuousHeaderArray))
                    return false;

                // ReadHeader left the stream rewound. ScanData seeks here before reading packets,
                // on this and every later scan.
                dataStart = br.BaseStream.Position;



                PrintAllHeaders(true, rtbHeaderText);

                try
                {

                    // Lets the window repaint before the long scan starts.
                    Application.DoEvents();

                    rfs = ScanData(false, false, false, false, ScanMode.StoreEverythingAllowedBySelectiveLoadParameters, null, null);
                    if (rfs == ReasonForStop.UserQuit)
                        return false;
                    if (rfs == ReasonForStop.Error)
                    {
                        MessageBox.Show("Failed to fully read datablocks for file: \"" + filename + "\"" +
                            "\r\nFile may be in use, corrupted, or inaccessible.");

                        return false;
                    }
                }
                catch (Exception ex)
                {
                    if (MessageBox.Show("Error: " + ex.Message + "\r\nwhile scanning datablocks in file: \"" + filename +
                        "\"\r\n\r\nAttempt to work with file? (This is not guaranteed to work)", "Error", MessageBoxButtons.YesNo) == DialogResult.No)
                    {
                        return false;
                    }
                    rtbHeaderText.AppendText("Error reading data blocks : " + ex.Message + "\n");
                }
            }
            catch (Exception ex)
            {
                try
                {
                    rtbHeaderText.AppendText("Error reading headers : " + ex.Message + "\n");
                }
                catch
                { }

                return false;
            }
            finally
            {
                // Runs on every exit, including the early returns, and scrolls the header text
                // back to the top.
                rtbHeaderText.SelectionStart = 0;
                rtbHeaderText.ScrollToCaret();
            }



            // Reached only when the headers were read and the scan either ended or the user chose
            // to continue.
            EventAggregator.TriggerUpdateMemoryReport();
            EventAggregator.OnLoadedPlxFile(this);

            return true;
        }

        public void PrintAllHeaders(bool clearOldInfo, RichTextBox rtb)
        {
            // Clears here and passes false, so the base class adds its lines without clearing them
            // a second time.
            if (clearOldInfo)
                rtb.Clear();

            base.PrintAllHeaders(false, rtb);
        }
        /// <summary>
        /// Walks every packet from dataStart. It counts samples per channel, decodes samples into
        /// per-channel blocks when they are wanted, records data gaps as event pairs, and can list
        /// each packet in the text box.
        /// </summary>
        public override ReasonForStop ScanData(bool printText, bool printWaveformValues, bool printUnsortedUnits, bool printInvalidatedUnits, ScanMode scanMode, FileBase.SelectiveLoadParameters sl, EphysDataArray.TrodeGroupID group = null)
        {
            // Application.DoEvents below can start another scan on the same thread, which
            // lock(this) does not block since Monitor locks are reentrant. This counter makes that
            // nested call return at once.
            if (entries > 0)
            {
                return ReasonForStop.ScanUnnecessary;

            }
            // Returns here without touching the counter, so the finally below only undoes
            // increments that were made.
            ReasonForStop rfs = PreScan(scanMode, group);
            if(rfs != ReasonForStop.NotStopped)
            {
                return rfs;
            }
            
            entries++;
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            Int64 lostSamples = 0; // All counters begin at zero
            try
            {
                lock (this)
                {
                    if (br == null)
                    {
                        MessageBox.Show("No JAGA .DAT file has been selected");
                        return ReasonForStop.UserQuit;
                    }
                    // Denominator of the progress fraction.
                    readFileLength = br.BaseStream.Length;
                    if (printText)
                        rtbData.BeginInvoke(new Clear(rtbData.Clear));
                    StopReadFlag = false;

                    if (printText)
                    {
                        int[] Tabs = new int[]
                        {
                            0,
                            50,
                            125,
                            200,
                            250,
                            300,
                            350
                        };
                        rtbData.Invoke(new MethodInvoker(() => rtbData.SelectionTabs = Tabs));
                        rtbData.BeginInvoke(new Action<string>(rtbData.AppendText), "Index\tticks\tsecs\tType\tID\tunit\tName\n");
                    }

                    br.BaseStream.Position = dataStart; //go back to beginning of data!

                    System.Text.StringBuilder Line = new System.Text.StringBuilder("");

                    bool unknownEventTypeWarningShown = false;

                    int numEntries = 0;
                    Int64 endPreviousEntry = 0;
                    // Storing everything rebuilds the channel arrays from scratch instead of
                    // adding to the previous scan's blocks.
                    if (scanMode == ScanMode.StoreEverythingAllowedBySelectiveLoadParameters)
                        DataArray.ContinuousChanArray = null;

                    // -1 means not yet set. Stamps are counted from the first data packet, so the
                    // first one is 0.
                    Int64 firstTimestamp = -1;
                    
                    try
                    {
                        int j = 0;
                        while (true)
                        {
                            if (StopReadFlag)
                            {
                                rfs = ReasonForStop.UserQuit;
                                MessageBox.Show("Quitting file read.");
                                break;
                            }

                            if (br.BaseStream.Position == br.BaseStream.Length)
                            {
                                rfs = ReasonForStop.EndOfFile;
                                break; //end of file
                            }


                            if (ReadDataBlockHeader() == false)
                            {
                                MessageBox.Show("File may be corrupted.  Will not continue reading datablocks, but some data may still be readable.");
                                rfs = ReasonForStop.EndOfFile;
                                break;
                            }

                            // CRC packets advance the packet index j but skip the progress update,
                            // the sample counts and the listing.
                            if (dgh.IsCRCpacket)
                            {
                                j++;
                                continue;//skip
                            }

                            if (firstTimestamp < 0)
                                firstTimestamp = tmpReadDataBlockHeader.GetEntireTimestamp();

                            Int64 stamp = tmpReadDataBlockHeader.GetEntireTimestamp() - firstTimestamp;
                            if(stamp < 0)
                            {
                                stamp++;
                            }
                            // If this packet starts later than one past the end of the previous
                            // one (endPreviousEntry), the missing range is recorded as a
                            // DataGapStart/DataGapEnd event pair and counted as lost samples.
                            if (stamp > endPreviousEntry)
                            {
                                DataArray.EventAndContinuousCounts.NumCountedEvents[0]++;
                                DataArray.EventAndContinuousCounts.NumCountedEvents[1]++;
                                DataArray.StoreEventTimestamp(0, endPreviousEntry);
                                DataArray.StoreEventTimestamp(1, stamp);
                                lostSamples += (stamp - endPreviousEntry);
                            }
                            int numWaveforms = tmpReadDataBlockHeader.NumberOfWaveforms;
                            // 688 samples across 8 channels give 86 per channel.
                            int numSamplesPerChannel = numWaveforms / numChansMostRecentDataBlock;

                            // A packet starting before the current end leaves the end as it is, so
                            // later gaps are measured from the furthest point reached.
                            if(stamp >= endPreviousEntry)
                                endPreviousEntry = stamp + numSamplesPerChannel;

                            // Text is sent to the box in chunks every 5000 printed packets. The
                            // short sleep applies only when running off the UI thread, where the
                            // queued BeginInvoke calls pile up.
                            if (numEntries%5000 == 0 & printText)
                            {
                                rtbData.BeginInvoke(new Action<string>(rtbData.AppendText), Line.ToString());
                                Line.Length = 0;

                                if (rtbData.InvokeRequired)
                                    System.Threading.Thread.Sleep(5);
                            }
                            // j starts at 0, so the first packet also triggers an update. Progress
                            // is refreshed every 5000 packets, and the memory report every 20000.
                            if (j%5000 == 0)//update timestamp and gui so I can abort if it takes too long
                            {
                                EventAggregator.UpdateProgressBar((double)br.BaseStream.Position / readFileLength);
                                Application.DoEvents();
                                if(j%20000 == 0)
                                    EventAggregator.TriggerUpdateMemoryReport();
                            }
                            bool allDataWanted = true;

                            bool wantThisData;
                            int chan = tmpReadDataBlockHeader.ChannelID;
                            if (tmpReadDataBlockHeader.Type == DataType.ContinuousWaveform)
                            {
                                // File offset of this packet's samples, stored in each block built
                                // from it.
                                long preReadPosition = br.BaseStream.Position;
                                // Counts are added for every data packet whether or not its
                                // samples are decoded.
                                for (short ch = 0; ch < numChansMostRecentDataBlock; ch++)
                                {
                                    if (ch >= 0 && ch < 1024)
                                        DataArray.EventAndContinuousCounts.AddContinuousBlockCount(ch, numSamplesPerChannel);
                                }
                                // Always load if we haven't established how many samples per block
                                wantThisData = (!DataArray.EventAndContinuousCounts.ContinuousCountsValid) || (printText & allDataWanted);

                                #region local data recording

                                if (numWaveforms > 0)
                                {
                                    if (wantThisData)
                                    {
                                        if (DataArray.ContinuousChanArray == null)
                                            DataArray.ContinuousChanArray = new EphysDataArray.ContinuousChannel[CurrentReadHeader.NumContinuousChannels];
                                        // Samples are interleaved: channel 0 low and high byte,
                                        // then channel 1, and so on. ReadBytes returns fewer bytes
                                        // at the end of the stream.
                                        byte[] rawdata = br.ReadBytes(numWaveforms * 2);// Each channel will have numWaveforms read*byte[2]
                                        // After a sample's two bytes are read the pointer rests on
                                        // the high byte, so adding 2 * channels - 1 reaches the
                                        // same channel's next sample. With 8 channels, channel 3
                                        // reads bytes 6 and 7, then moves from 7 to 22.
                                        int skipIndexBytes = (2 * numChansMostRecentDataBlock) - 1;
                                        for (int i = 0; i < numChansMostRecentDataBlock; i++)
                                        {
                                            EphysDataArray.ContinuousChannel channelData;
                                            if (DataArray.ContinuousChanArray[i] == null)
                                            {
                                                channelData = DataArray.ContinuousChanArray[i] = new EphysDataArray.ContinuousChannel(CurrentReadHeader.ADFrequency);
                                            }
                                            else
                                                channelData = DataArray.ContinuousChanArray[i];
                                            if (channelData.blockArray == null)
                                                channelData.blockArray = new List<EphysDataArray.ContinuousBlockInfo>();
                                            // One block per channel per packet, numbered from 1.
                                            // Blocks are appended in file order.
                                            var newBlock = new EphysDataArray.ContinuousBlockInfo(i + 1, stamp, numSamplesPerChannel,
                                                preReadPosition, CurrentReadHeader.ExactAdFrequency, null, Int16.MinValue, Int16.MaxValue);
                                            channelData.blockArray.Add(newBlock);
                                            newBlock.RawQuantizedValues = new short[numSamplesMostRecentDataBlock];
                                            unsafe
                                            {
                                                fixed (short* dataPointr = newBlock.RawQuantizedValues)//our arraies
                                                fixed (byte* rawDataPtr = rawdata)//raw byte data
                                                fixed (double* maxptr = &(newBlock.MaxSampleValueInBlock), minptr = &(newBlock.MinSampleValueInBlock))
                                                {
                                                    byte* rawDataReadPtr = rawDataPtr + (i << 1);
                                                    short* outPtr = dataPointr;
                                                    // Capped at the bytes actually read, so a short read
                                                    // at the end of the file stops decoding early.
                                                    byte* rawDataEndPtr = rawDataPtr + Math.Min(numWaveforms << 1, rawdata.Length);
                                                    short* outEndPtr = dataPointr + newBlock.RawQuantizedValues.Length;
                                                    // Stops when the raw bytes run out or the block
                                                    // array is full, whichever comes first.
                                                    while (rawDataReadPtr + 1 < rawDataEndPtr && outPtr < outEndPtr)
                                                    {
                                                        // Flipping the top bit turns offset binary into
                                                        // two's complement: 0x00 0x80 gives 0, 0xFF 0x7F
                                                        // gives -1, 0x00 0x00 gives -32768.
                                                        short sample = (short)((*rawDataReadPtr++) + ((*rawDataReadPtr ^ 0x80) << 8));
                                                        *outPtr++ = sample;
                                                        // The block's max and min are updated in place
                                                        // through the pinned pointers as each sample is
                                                        // decoded.
                                                        if (sample > *maxptr)
                                                            *maxptr = sample;
                                                        if (sample < *minptr)
                                                            *minptr = sample;
                                                        rawDataReadPtr += skipIndexBytes;

                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Samples not wanted are read and dropped so the stream
                                        // stays aligned on the next packet.
                                        br.ReadBytes(/*byte array*/2 * numWaveforms);
                                    }
                                }
                                #endregion
                            }
                            else
                            {

                                // The warning is shown once per scan.
                                if (!unknownEventTypeWarningShown)
                                    MessageBox.Show("Warning: found unrecognized event type " + tmpReadDataBlockHeader.Type.ToString());
                                unknownEventTypeWarningShown = true;
                                wantThisData = false;
                            }
                            // Uses the mode word of this packet. The TTL bytes hold one bit per
                            // sample plus one byte, e.g. 86 / 8 + 1 = 11, and are skipped so the
                            // stream stays aligned.
                            if (HasModeBit(ModeBit.USING_TTL))
                            {
                                br.ReadBytes(numSamplesMostRecentDataBlock / 8 + 1);

                            }
                            if (printText & allDataWanted)
                            {
                                numEntries++;
                                // Uses the file's own timestamp, not the stamp counted from the
                                // first packet. 5250 at 500 Hz prints 10.50000.
                                double time = (double)tmpReadDataBlockHeader.GetEntireTimestamp() / CurrentReadHeader.ADFrequency;

                                Line.Append(j + "\t" + tmpReadDataBlockHeader.GetEntireTimestamp() + "\t" + time.ToString("F5") + "\t");
                                if (tmpReadDataBlockHeader.Type == DataType.ContinuousWaveform)
                                {
                                    Line.Append("waveform\t" + chan.ToString() + "\t");
                                    if (tmpReadDataBlockHeader.Unit > 0)
                                        Line.Append(tmpReadDataBlockHeader.Unit.ToString());
                                }

                                if (numWaveforms > 0 & allDataWanted)
                                    Line.Append("\t(" + numWaveforms + " samples): ");

                                Line.Append("\n");
                            }
                            if(rfs == ReasonForStop.Error)
                            {
                                break;
                            }
                            j++;
                        }
                        EventAggregator.UpdateProgressBar(0.0);
                        // A stop on a bad packet header also arrives as EndOfFile, so the counts
                        // from the packets already read are still kept.
                        if (rfs == ReasonForStop.EndOfFile)
                        {
                            CurrentReadHeader.UpdateHeaderCountsFromDataArray(DataArray, true);
                        }
                        else
                        {
                            // A user stop returns here, before PostScan and before the lost-sample
                            // report.
                            return rfs;
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error: \"" + ex.Message + "\" while reading data blocks. Cannot load file.");
                        EventAggregator.UpdateProgressBar(0.0);
                        return ReasonForStop.Error;
                    }
                    stopWatch.Stop();
                    // endPreviousEntry is the span of the recording in samples, counted from the
                    // first packet.
                    PostScan(scanMode, group, endPreviousEntry, stopWatch.ElapsedMilliseconds);
                    #region Put text into textbox
                    if (Line.Length > 0 & printText)
                        rtbData.BeginInvoke(new Action<string>(rtbData.AppendText), Line.ToString());//print rest
                    if (rtbData != null)
                        rtbData.BeginInvoke(new MethodInvoker(() => rtbData.Refresh()));//update screen
                    CurrentReadHeader.LostSamples = lostSamples;
                    if(lostSamples > 0)
                    {
                        // Share of lost samples in that span: 86 lost out of 8600 prints 1.000.
                        MessageBox.Show("There are some data gaps corresonding to " + (lostSamples / (double)endPreviousEntry * 100.0).ToString(".000") + "% of all samples.");
                    }
                    StopReadFlag = false;
                    #endregion
                }
                EventAggregator.TriggerUpdateMemoryReport();

                return rfs;
            }
            finally
            {
                // Undoes the increment made before the try, whichever way the scan ended.
                entries--;
                EventAggregator.TriggerSetStatusText("");
            }
        }
    }
}
