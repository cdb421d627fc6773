/*
 * Loads Plexon .plx recordings by reading the fixed file header, then the spike, event and
 * continuous channel headers in that order, then walking every data block to count and store spike
 * timestamps and waveforms, event timestamps and continuous sample blocks into an EphysDataArray.
 * ReadDisplayAllHeaders drives the load, shows the headers in a RichTextBox and calls ScanData.
 * ScanData starts from dataStart, the stream position recorded right after the last channel
 * header. Every read goes through one BinaryReader moving forward through the file, so each header
 * reader must consume exactly its record's bytes for the next record to line up.
 * ReadContinuousChannelData later seeks back to a stored block location to reload samples, and
 * most problems are reported through message boxes rather than thrown.
 */
using System;
using System.Windows.Forms;
using System.IO;
using QuaneTia;
using System.Text;
using System.Diagnostics;
using static ClassLibraryShared.EphysDataArray;

namespace ClassLibraryShared
{
    /// <summary>
    /// Plexon-specific reader built on DataStructuresBase. The nested header classes carry the .plx
    /// layout, and the outer class reads the file through the inherited br reader, filling
    /// SpikeHeaderArray, EventHeaderArray, ContinuousHeaderArray and DataArray.
    /// </summary>
    public class DataFilesPlexon : DataStructuresBase
    {
        /// <summary>
        /// header for ".plx" type file
        /// </summary>
        public class PlxFileHeader : FileHeader
        {
            /// <summary>
            /// Constructor for reading
            /// </summary>
            public PlxFileHeader() : base() 
            {

            }

            /// <summary>
            /// Constructor for writing
            /// </summary>
            public PlxFileHeader(double adfreq, int numSpikeChans, int numEventchans, int numSlowchans, int numPointsWave, int numPointsPreThreshold, byte bitsPerData,
                            ushort spikeMagnitudeMV, ushort slowMagnitudeMV, ushort preAmpGain, byte widebandScaleFactorBits, byte trodalness, string comment, DateTime startTime)
                : base(adfreq, numSpikeChans, numEventchans, numSlowchans, bitsPerData, spikeMagnitudeMV, slowMagnitudeMV, preAmpGain, widebandScaleFactorBits, trodalness, comment, startTime)
            {
                // In .plx files the waveform length and pre-threshold point count sit in the file
                // header, not per channel, so they are kept here. When reading,
                // ReadDisplayAllHeaders copies them into every spike channel header.
                NumPointsPreThresholdAuxiliary = numPointsPreThreshold;
                NumPointsWaveAuxiliary = numPointsWave;

            }

            /// <summary>
            /// Initializes default values for Plexon (.plx) file
            /// </summary>
            protected override void Init()
            {
                // MagicNumber and Version are set before base.Init runs. Version 200 is the newest
                // layout ReadHeader understands, the one that includes wideband bits, exact
                // frequency and start milliseconds.
                MagicNumber = 1480936528;
                Version = 200;
                // The comment field is a fixed 128 characters, matching the 128 bytes ReadHeader
                // reads for it, so an empty comment becomes 128 pad characters.
                Comment = "".PadRight(128, DataStructuresBase.PlxGlobals.PadChar);
                base.Init();
            }

            /// <summary>
            /// Read header (which is at the head of the file) from open file
            /// </summary>
            /// <param name="br">BinaryReader already opened pointing at file to read header from</param>
            /// <returns></returns>
            public override bool ReadHeader(BinaryReader br)
            {
                // Fields are read in file order with no seeking until the end, and the trailing
                // numbers are running byte offsets after each read. Any read failure, such as a
                // file shorter than the header, lands in the catch and returns false.
                try
                {
                    MagicNumber = br.ReadUInt32();//4
                    Version = br.ReadInt32();//8
                    Comment = ReadString(br, 128);//136

                    ADFrequency = br.ReadInt32();//140
                    NumSpikeChannels = br.ReadInt32();//144
                    NumEventChannels = br.ReadInt32();//148
                    NumContinuousChannels = br.ReadInt32();//152


                    // Waveform length and pre-threshold points are file-wide in this format.
                    // ReadDisplayAllHeaders later copies them into each spike channel header.
                    NumPointsWaveAuxiliary = br.ReadInt32();
                    NumPointsPreThresholdAuxiliary = br.ReadInt32();

                    Year = br.ReadInt32();
                    Month = br.ReadInt32();
                    Day = br.ReadInt32();
                    Hour = br.ReadInt32();
                    Minute = br.ReadInt32();
                    Second = br.ReadInt32();
                    FastRead = br.ReadInt32();
                    WaveformFreq = br.ReadInt32();
                    LastTimestampTicks = br.ReadDouble();
                    // Cleared on every read. ReadDisplayAllHeaders checks it after scanning and,
                    // when it is set, prints the headers again with a note that the counts came
                    // from scanning.
                    ChangedCountsFlag = false;
                    // Files with version 200, dated 2014 or earlier, with no spike channels and a
                    // frequency that is a multiple of 44100 have the frequency forced to 10000.
                    // For example 44100 and 88200 both qualify, and so does 0, since 0 % 44100 is
                    // 0; 40000 does not qualify.
                    if (ADFrequency % 44100 == 0 && Version == 200 && Year <= 2014 && NumSpikeChannels == 0)
                    {
                        MessageBox.Show("Warning: AD frequency will be corrected from " + ADFrequency.ToString() + " to 10,000Hz");
                        ADFrequency = 10000;
                    }


                    // Defaults for older layouts. All five values hold whenever Version is below
                    // 103, and PreAmpGain also stays 1000 for versions 103 and 104.
                    PreAmpGain = 1000; //These aren't here unless version >= 103 or 105.
                    SpikeMaxMagnitudeMV_singleSided = 3000;
                    SlowMaxMagnitudeMV_singleSided = 5000;
                    BitsPerSpikeSample = 12;
                    BitsPerSlowSample = 12;
                    if (Version >= 103)
                    {
                        Trodalness = br.ReadByte();
                        // A stored trodalness of 0 is taken as 1, so the file is treated as at
                        // least single-wire.
                        if (Trodalness == 0) Trodalness = 1;
                        DataTrodalness = br.ReadByte();
                        BitsPerSpikeSample = br.ReadByte();
                        BitsPerSlowSample = br.ReadByte();
                        SpikeMaxMagnitudeMV_singleSided = br.ReadUInt16();
                        SlowMaxMagnitudeMV_singleSided = br.ReadUInt16();
                        if (Version >= 105)
                        {
                            PreAmpGain = br.ReadUInt16();
                            // Both branches end at the same offset. Starting at 210 after
                            // PreAmpGain, 1+8+2+35 bytes and 46 bytes each reach 256, so the count
                            // tables are read from the same position either way.
                            if (Version >= 200)
                            {
                                WidebandScaleFactorBits = br.ReadByte();
                                ExactAdFrequency = br.ReadDouble();
                                StartTimeMilliseconds = br.ReadUInt16();
                                ReadString(br, 35);
                                // An exact frequency more than 10 Hz away from the whole-number
                                // one is not used. With ADFrequency 40000, a value of 40000.5 is
                                // kept, while 20000 is replaced by 40000.
                                if (Math.Abs(ExactAdFrequency - ADFrequency) > 10)
                                {
                                    MessageBox.Show("Warning: exact frequency field value " + ExactAdFrequency.ToString() + " is not close to approximate value " + ADFrequency.ToString() + "\r\nWill discard exact value in favor of approximate");
                                    ExactAdFrequency = ADFrequency;
                                }
                            }
                            else
                            {
                                WidebandScaleFactorBits = 0;
                                ExactAdFrequency = ADFrequency;
                                ReadString(br, 46);
                            }

                            // Count tables are read only for version 105 and above; for older
                            // files TSCounts, WFCounts, EVCounts and ContinuousCounts keep their
                            // prior contents. Each spike row holds 5 per-unit counts.
                            for (int i = 0; i < TSCounts.GetLength(0); i++)
                            {
                                for (int j = 0; j < 5; j++) TSCounts[i, j] = br.ReadInt32();
                            }
                            for (int i = 0; i < WFCounts.GetLength(0); i++)
                            {
                                for (int j = 0; j < 5; j++) WFCounts[i, j] = br.ReadInt32();
                            }
                            // One flat table is split in two. Positions 0 to 299 are event counts
                            // and positions from 300 on are continuous counts, so position 305
                            // lands in ContinuousCounts[5]. The table's length is taken from
                            // EVCounts.
                            for (int i = 0; i < EVCounts.Length; i++)
                            {
                                if (i >= 300)
                                {
                                    ContinuousCounts[i - 300] = br.ReadInt32();
                                }
                                else
                                {
                                    EVCounts[i] = br.ReadInt32();
                                }
                            }
                        }
                    }

                    // Jumps to absolute offset 7504, where the channel headers are read next,
                    // whatever the version. Header bytes not read above, such as the count tables
                    // in files older than 105, are skipped this way.
                    br.BaseStream.Seek(7504, SeekOrigin.Begin);//At this point we really should have used up the entire header, but have we? 

                    return true;
                }
                catch(Exception e)
                {
                    // The header may be partly filled at this point. ReadDisplayAllHeaders closes
                    // the file when it gets false.
                    MessageBox.Show("Error: " + e.Message + "\r\nWhile reading PLX file header.");
                    return false;
                }
            }

        }

        /// <summary>
        /// Spike channel header as stored in .plx files. The writing constructor pads the name to
        /// the 32 characters that ReadSpikeChannelHeader reads back.
        /// </summary>
        public class PlxSpikeChanHeader : SpikeChanHeader
        {
            /// <summary>
            /// Constructor for reading
            /// </summary>
            public PlxSpikeChanHeader() : base() { }

            /// <summary>
            /// Constructor for writing
            /// </summary>
            public PlxSpikeChanHeader(string name, int channelID, int channelSpecificGain, int threshold, PlxFileHeader fh, int referenceChannelID) 
                : base(name.PadRight(32, DataStructuresBase.PlxGlobals.PadChar), channelID, channelSpecificGain, threshold, referenceChannelID)
            {

            }
        }

        /// <summary>
        /// Continuous channel header. The reading constructor leaves all fields to
        /// ReadContinuousChannelHeader, and the writing one passes everything straight to the base
        /// class.
        /// </summary>
        public class PlxContinuousChannelHeader : ContinuousChannelHeader
        {
            /// <summary>
            /// Constructor for reading
            /// </summary>
            public PlxContinuousChannelHeader() : base() { }

            /// <summary>
            /// Constructor for writing
            /// </summary>
            public PlxContinuousChannelHeader(string name, int channelID, double adfreq, int gain, int preampgain) 
                : base(name, channelID, adfreq, gain, preampgain) { }
        }

        /// <summary>
        /// Reentrancy count for ScanData. It is raised once a scan passes PreScan and lowered in
        /// the scan's finally, so a call made while another scan is running returns
        /// ScanUnnecessary.
        /// </summary>
        int entries = 0;
        /// <summary>
        /// Keeps the data-text box that ScanData uses for printed block listings. CurrentReadHeader
        /// stays null until ReadDisplayAllHeaders reads a file.
        /// </summary>
        public DataFilesPlexon(RichTextBox rtbDataText) : base()
        {
            rtbData = rtbDataText;
            CurrentReadHeader = null;
        }

        /// <summary>
        /// Full load sequence: open the file, read the file header, check the spike channel count,
        /// read every channel header, set up DataArray, remember where data blocks start, show the
        /// headers, then scan all data blocks. Returns true when the scan ends without a user quit
        /// or error, or when the user chooses to continue after a scan exception. On false the file
        /// is closed, except after a user quit.
        /// </summary>
        public override bool ReadDisplayAllHeaders(ListBox availableChannels, RichTextBox rtbHeaderText, string filename, FileBase.SelectiveLoadParameters selectiveLoad)
        {
            CloseFile();//Just in case one is left open from before
            if (!OpenForReading(filename, false) ) return false;
            CurrentReadHeader = new PlxFileHeader();

            ReasonForStop stopReason = ReasonForStop.NotStopped;
            EventAggregator.FileChanged = false;
            if (availableChannels != null) availableChannels.Items.Clear();
            rtbHeaderText.Clear();
            if (rtbData != null) rtbData.Clear(); 
            try
            {
                if (CurrentReadHeader.ReadHeader(br) == false)
                {
                    CloseFile();
                    return false;
                }



                // Negative counts and counts above 4095 are rejected before they are used to size
                // the arrays below.
                if (CurrentReadHeader.NumSpikeChannels < 0 || CurrentReadHeader.NumSpikeChannels > 4095)
                {
                    MessageBox.Show("Header has invalid number of spike channels " + CurrentReadHeader.NumSpikeChannels.ToString() + ", file may be corrupted. Will not read further.");
                    CloseFile();
                    return false;
                }

                // Arrays are sized from the header counts and then filled in file order: spike,
                // event, then continuous headers. The order matters because each reader pulls its
                // fields straight from br.
                SpikeHeaderArray = new PlxSpikeChanHeader[CurrentReadHeader.NumSpikeChannels];
                ContinuousHeaderArray = new PlxContinuousChannelHeader[CurrentReadHeader.NumContinuousChannels];
                EventHeaderArray = new EventHeader[CurrentReadHeader.NumEventChannels];

                DataArray = new EphysDataArray(CurrentReadHeader);

                for (short i = 0; i < CurrentReadHeader.NumSpikeChannels; i++)//Aux physical channels account for this
                {
                    // NumPointsWaves and NumPointsPreThreshold are set before reading because
                    // ReadSpikeChannelHeader does not set them. Every spike channel gets the
                    // file-wide values from the file header.
                    SpikeHeaderArray[i] = new PlxSpikeChanHeader() { NumPointsWaves = ((PlxFileHeader)CurrentReadHeader).NumPointsWaveAuxiliary, NumPointsPreThreshold = ((PlxFileHeader)CurrentReadHeader).NumPointsPreThresholdAuxiliary };
                    ReadSpikeChannelHeader(i);
                }
                for (short i = 0; i < CurrentReadHeader.NumEventChannels; i++)
                {
                    EventHeaderArray[i] = new EventHeader();
                    ReadEventHeader(i);
                }
                for (short i = 0; i < CurrentReadHeader.NumContinuousChannels; i++)
                {
                    ContinuousHeaderArray[i] = new PlxContinuousChannelHeader();
                    ReadContinuousChannelHeader(i);
                }
                // When DataArray.Init fails, the file is closed.
                if (!DataArray.Init(selectiveLoad, CurrentReadHeader, SpikeHeaderArray, EventHeaderArray, ContinuousHeaderArray))
                {
                    CloseFile();
                    return false;
                }

                // All channel headers have been consumed, so this is the position of the first
                // data block. ScanData seeks here at the start of every scan.
                dataStart = br.BaseStream.Position;
                PrintAllHeaders(true, rtbHeaderText);
                try
                {
                    Application.DoEvents();
                    // This first pass stores everything the selective-load settings allow.
                    // Printing is off, so only storage and counting happen.
                    stopReason = ScanData(false, false, false, false, ScanMode.StoreEverythingAllowedBySelectiveLoadParameters, selectiveLoad);

                    // When ChangedCountsFlag is set by the end of the scan, the headers are
                    // printed again below the first listing.
                    if (CurrentReadHeader.ChangedCountsFlag)
                    {
                        rtbHeaderText.AppendText("\r\n\r\nTimestamp/event counts in header are missing or inaccurate.  Counts shown below were obtained by scanning entire file.\n\n");
                        PrintAllHeaders(false, rtbHeaderText);
                    }
                    // A user quit returns false but leaves the file open, unlike the error path
                    // below.
                    if (stopReason == ReasonForStop.UserQuit)
                    {
                        return false;
                    }
                    else if (stopReason == ReasonForStop.Error)
                    {
                        MessageBox.Show("Failed to fully read datablocks for file: \"" + filename + "\"\r\nFile may be in use, corrupted, or inaccessible.");
                        CloseFile();

                        return false;
                    }


                }
                catch (Exception e)
                {
                    // Choosing Yes keeps the partly scanned data and still reaches the success
                    // return below.
                    if (MessageBox.Show("Error: " + e.Message + "\r\nwhile scanning datablocks in file: \"" + filename + "\"\r\n\r\nAttempt to work with file? (This is not guaranteed to work)", "Error", MessageBoxButtons.YesNo) == DialogResult.No)
                    {
                        CloseFile();
                        return false;
                    }
                    else
                    {
                        rtbHeaderText.AppendText("Error reading data blocks : " + e.Message + "\n");
                    }
                }

            }
            catch (Exception e)
            {
                // Header errors close the file and log the message to the header text. The inner
                // catch keeps a failure during that cleanup from escaping.
                try
                {
                    CloseFile();
                    rtbHeaderText.AppendText("Error reading headers : " + e.Message + "\n");
                }
                catch { }
                return false;
            }

            finally
            {
                // Runs on every exit, including the early false returns, so the header text is
                // scrolled back to the top unless the box has been disposed.
                if (!rtbHeaderText.IsDisposed)
                {
                    rtbHeaderText.SelectionStart = 0;
                    rtbHeaderText.ScrollToCaret();
                }
            }
            // Reached only on success, after the memory report, so listeners are told a .plx file
            // is loaded only when it loaded fully.
            EventAggregator.TriggerUpdateMemoryReport();
            EventAggregator.OnLoadedPlxFile(this);
            return true;
        }

        /// <summary>
        /// Writes the .plx magic number as eight hex digits and the version, then lets the base
        /// class append the remaining header text without clearing again, so these two lines stay
        /// on top.
        /// </summary>
        public void PrintAllHeaders(bool clearOldInfo, RichTextBox rtb)
        {
            if (clearOldInfo) rtb.Clear();
            rtb.AppendText("ID number      : 0x" + ((PlxFileHeader)CurrentReadHeader).MagicNumber.ToString("X8") + "\n");
            rtb.AppendText("Version        : " + ((PlxFileHeader)CurrentReadHeader).Version.ToString() + "\n");

            base.PrintAllHeaders(false, rtb);
        }

                /// <summary>
                /// This field is private and never reset in this class. The exact-frequency
                /// mismatch message from ReadContinuousChannelHeader therefore appears at most once
                /// for the life of this object, even across files.
                /// </summary>
                bool warningShown = false;//for messagebox associated with ReadContinuousChannelHeader
        /// <summary>
        /// Reads data blocks from dataStart to the end of the stream. Each block is a 16-byte
        /// header followed by its words, and the block type selects spike, event or continuous
        /// handling, with an optional printed line in rtbData. scanMode and group decide which
        /// spike waveforms are stored, while spike and event timestamps are recorded whatever the
        /// mode until they have been counted once. Only a scan that stops with EndOfFile goes on to
        /// PostScan, which receives the largest block end time and the elapsed time; other stop
        /// reasons return straight away.
        /// </summary>
        public override unsafe ReasonForStop ScanData(bool printText, bool printWaveformValues, bool printUnsortedUnits, bool printInvalidatedUnits, ScanMode scanMode, FileBase.SelectiveLoadParameters sl, TrodeGroupID group = null)
        {
            
                // Event checkboxes only filter which event blocks are printed; a null array
                // filters nothing.
                CheckBox[] checkboxes = EventAggregator.CheckBoxEvents;
            ReasonForStop stopReason = ReasonForStop.NotStopped;
            // A scan already in progress makes this call return at once.
            if (entries > 0)
            {
                return DataStructuresBase.ReasonForStop.ScanUnnecessary;
            }

            // PreScan can veto the scan. Any reason other than NotStopped is returned before
            // entries is raised.
            stopReason = PreScan(scanMode, group);
            if (stopReason != ReasonForStop.NotStopped) return stopReason;
            entries++;
            bool waveformErrorWarningGiven = false;
            // Reused buffer for one spike block's words. It starts at 128 entries and grows when a
            // block needs more.
            short[] SpikeDataArray = new short[128];
            // Holds the most recently stored continuous block so PrintText can show its samples.
            short[] ContinuousSampleValues = null;
               if (br == null)
            {
                MessageBox.Show("No data file has been selected or opened");
                // This return is outside the try, so the finally block does not run and this line
                // undoes the increment.
                entries--;
                return ReasonForStop.UserQuit;
            }
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            try
            {
                // The lock is on this object, so scans of the same reader from different threads
                // run one after another.
                lock (this)
                {
                    if (scanMode == ScanMode.StoreTrodalGroup)
                    {
                        // A trodal-group request is widened to storing all spike channels not yet
                        // stored when the file is under 5e8 bytes or available virtual memory
                        // exceeds twice the file length. For example, a 1e9-byte file is widened
                        // only when more than 2e9 is available.
                        if (readFileLength < 5e8 || Tools.GetAvailableVirtualMemory() > (ulong)readFileLength*2)
                        {
                            scanMode = ScanMode.StoreUnstoredSpikeChannels;
                        }
                    }

                    if (printText)
                    {
                        // BeginInvoke queues the clear on the box's UI thread. The tab stops below
                        // use Invoke, so they are set before the column header line is queued.
                        rtbData.BeginInvoke((Clear)rtbData.Clear);
                    }
                    StopReadFlag = false;
                    if (printText) //Make columns line up
                    {
                        int[] tabs = { 0, 50, 125, 200, 250, 300, 350 };
                        rtbData.Invoke((MethodInvoker)delegate
                        {
                            rtbData.SelectionTabs = tabs;
                        });
                        rtbData.BeginInvoke((Action<string>)rtbData.AppendText, "Index\tticks\tsecs\tType\tID\tunit\tName\n");
                    }

                    // Each scan restarts at the first data block, so repeated scans reread the
                    // whole file.
                    br.BaseStream.Position = dataStart;

                    StringBuilder SwBuffer = new StringBuilder("");
                    bool badChanId = false;

                    // lastTS is built only from the block timestamps seen during the scan.
                    long lastTS = 0;

                    int updateRTB = 0;
                    int numSingleChannels = DataArray.SingleWireArray == null ? 0 : DataArray.SingleWireArray.Length;
                    StringBuilder dataTextLine = new StringBuilder();

                    try
                    {
                        // Open-ended loop that ends on a stop request, end of stream, a failed
                        // block header read, a No at the low-memory prompt, or an Error stop
                        // reason.
                        for (int index = 0; ; index++) 
                        {
                            if ( StopReadFlag )
                            {
                                stopReason = ReasonForStop.UserQuit;
                                MessageBox.Show("Quitting file read.");
                                break;
                            }
                            if (br.BaseStream.Position == br.BaseStream.Length)
                            {
                                stopReason = ReasonForStop.EndOfFile;
                                break;
                            }
                            // A failed header read is reported as EndOfFile, so whatever was read
                            // so far still goes through PostScan.
                            if (!ReadDataBlockHeader())
                            {
                                MessageBox.Show("File may be corrupted.  Will not continue reading datablocks, but some header data may still be present.");
                                stopReason = ReasonForStop.EndOfFile;
                                break;
                            }
                            // For ContinuousWaveform and SpikeWaveform blocks, the end time is the
                            // start plus the word count minus one. A block at 1000 with 1 waveform
                            // of 32 words gives 1031, and lastTS keeps the largest such value over
                            // the scan.
                            long thisTime = tmpReadDataBlockHeader.GetEntireTimestamp();
                            if (tmpReadDataBlockHeader.Type == DataType.ContinuousWaveform || tmpReadDataBlockHeader.Type == DataType.SpikeWaveform)
                            {
                                thisTime = (thisTime + tmpReadDataBlockHeader.NumberOfWaveforms * tmpReadDataBlockHeader.NumberOfWordsInWaveform - 1);
                            }
                            if (lastTS < thisTime)
                            {
                                lastTS = thisTime;
                            }

                            // Number of 16-bit words following the block header. A block with 2
                            // waveforms of 40 words has 80 words, which is 160 bytes.
                            int dataWords = tmpReadDataBlockHeader.NumberOfWaveforms * tmpReadDataBlockHeader.NumberOfWordsInWaveform;

                            // Flushes the buffered text whenever updateRTB is a multiple of 5000,
                            // which includes every block before the first line is printed. The
                            // short sleep when called off the UI thread gives the box time to
                            // process queued appends.
                            if ((updateRTB % 5000) == 0 & printText)
                            {
                                rtbData.BeginInvoke((Action<string>)rtbData.AppendText, SwBuffer.ToString());
                                SwBuffer.Length = 0;
                                if (rtbData.InvokeRequired) System.Threading.Thread.Sleep(5);
                            }
                            // Every 500 blocks the progress bar and message pump are updated.
                            // Every 5000 blocks, which is a multiple of 500, available memory is
                            // also checked, and the user can stop when it is below 50000000.
                            if ((index % 500) == 0)
                            {
                                EventAggregator.UpdateProgressBar(br.BaseStream.Position / (double)readFileLength);
                                Application.DoEvents();

                                if ((index % 5000) == 0)
                                {
                                    EventAggregator.TriggerUpdateMemoryReport();
                                    if (Tools.GetAvailableVirtualMemory() < 50000000)
                                    {
                                        if (MessageBox.Show("Available memory is getting low. Continue loading file? (This may fail, and it is recommended you use \"Load Selective\", which allows selective loading of some file components and not others.", "Warning", MessageBoxButtons.YesNo) == DialogResult.No)
                                        {
                                            stopReason = ReasonForStop.UserQuit;
                                            break;
                                        }
                                    }
                                }
                            }
                            bool canPrintIt = false;
                            bool canStoreIt = false;
                            switch (tmpReadDataBlockHeader.Type)
                            {
                                case DataType.SpikeWaveform:
                                case DataType.StereotrodeWaveform:
                                case DataType.TetrodeWaveform:
                                    {
                                        // A waveform count of 0 with a nonzero word count is
                                        // treated as one waveform, so the words after the header
                                        // are still read and stored.
                                        if (tmpReadDataBlockHeader.NumberOfWaveforms == 0 && tmpReadDataBlockHeader.NumberOfWordsInWaveform > 0)
                                        {
                                            tmpReadDataBlockHeader.NumberOfWaveforms = 1;    //to fix the plx file wave form reading problem for almost finished experiments
                                            dataWords = tmpReadDataBlockHeader.NumberOfWaveforms * tmpReadDataBlockHeader.NumberOfWordsInWaveform;
                                        }
                                        // With no spike channels in the header, the block's data
                                        // is skipped and the rest of this iteration, including
                                        // printing, is bypassed.
                                        if (CurrentReadHeader.NumSpikeChannels == 0)
                                        {
                                            if (dataWords > 0)
                                            {
                                                br.ReadBytes(dataWords * 2);
                                            }
                                            continue;
                                        }
                                        short j;
                                        // Channel IDs index a lookup table. IDs outside the table
                                        // map to -1, which is later treated as an unlisted
                                        // channel.
                                        if (tmpReadDataBlockHeader.ChannelID  < 0 || tmpReadDataBlockHeader.ChannelID >= CurrentReadHeader.getIndexFromSpikeChannelID.Length)
                                        {
                                            j = -1;
                                        }
                                        else
                                        {
                                            j = CurrentReadHeader.getIndexFromSpikeChannelID[tmpReadDataBlockHeader.ChannelID];
                                        }

                                        // Waveform storage depends on the mode: everything
                                        // allowed, the wires of the requested trodal group, the
                                        // single requested wire, or any spike channel. The group
                                        // argument is read only in the two group modes.
                                        canStoreIt = (
                                            scanMode == ScanMode.StoreEverythingAllowedBySelectiveLoadParameters ||//This is the same as StoreAllChannelsAndTrodalGroups and StoreUnstoredSpikeChannels
                                            (scanMode == ScanMode.StoreTrodalGroup && DataArray.TrodeArray[group.TrodalGroupIndex].ContainsWireID(tmpReadDataBlockHeader.ChannelID))||
                                            (scanMode == ScanMode.StoreSingleChannelSpikes && DataArray.SingleWireArray[((WireID)group).GetWireIndex()].ChannelID == tmpReadDataBlockHeader.ChannelID) ||
                                            (scanMode == ScanMode.StoreUnstoredSpikeChannels)
                                            );

                                        // A channel whose waveforms are already stored is not
                                        // stored again, whatever the mode.
                                        if (canStoreIt && j >= 0 && j < numSingleChannels && DataArray.SingleWireArray[j].HaveStoredSpikeWaveforms)
                                        {
                                            canStoreIt = false;//Can't both ScanMode.StoreUnStoredChannels and ScanMode.StoreTrodalGroup
                                        }
                                        
                                        if (dataWords > 0)
                                        {
                                            try
                                            {
                                                // The data must be consumed either way so the stream
                                                // sits on the next block header. It is copied into
                                                // SpikeDataArray only when it will be stored or
                                                // printed.
                                                if (canStoreIt || printWaveformValues)//Need to read until end of waveform data, even if don't store spike data.
                                                {
                                                    // The buffer is replaced whenever dataWords is at
                                                    // least its length. For example, 128 words gives a
                                                    // 128-entry buffer and 200 words a 200-entry one.
                                                    if (dataWords >= SpikeDataArray.Length)
                                                    {
                                                        SpikeDataArray = new short[dataWords];
                                                    }
                                                    for (int i = 0; i < dataWords; i++)
                                                    {
                                                        SpikeDataArray[i] = br.ReadInt16();
                                                    }
                                                }
                                                else
                                                {
                                                    br.ReadBytes(2 * dataWords);
                                                }
                                            }
                                            catch (System.IO.IOException ev)
                                            {
                                                // This break leaves only the switch. The loop then
                                                // continues to its end-of-stream and block-header
                                                // checks.
                                                MessageBox.Show("File appears to be truncated.\r\nError: \"" + ev.Message + "\"");
                                                stopReason = ReasonForStop.EndOfFile;
                                                break;
                                            }
                                        }
                                       
                                        // Blocks from unlisted channels warn once and are still
                                        // printed, but nothing is stored. The badChanId flag is
                                        // shared with the other block types.
                                        if (j < 0 || j >= numSingleChannels)
                                        {
                                            if (!badChanId) MessageBox.Show("Warning: Found spike data block with channel ID " + tmpReadDataBlockHeader.ChannelID.ToString() + ", which is not listed in header.");
                                            badChanId = true;
                                            canPrintIt = true;
                                        }
                                        else
                                        {
                                            // Units from -1 up to MAX_SPIKE_SORT_CATEGORIES minus
                                            // one are accepted; any other unit triggers the dialog
                                            // below.
                                            if (tmpReadDataBlockHeader.Unit >= -1 && tmpReadDataBlockHeader.Unit < SharedConstants.MAX_SPIKE_SORT_CATEGORIES)
                                            {
                                                SpikeChannel sc =DataArray.SingleWireArray[j];
                                                // Timestamps are stored only while the channel has
                                                // not yet been counted, so later scans that only add
                                                // waveforms do not duplicate them. The first spike
                                                // sets the channel's trodalness from the block type,
                                                // and the Spikes array is sized once from the
                                                // header's total count for this channel ID.
                                                if (!sc.HaveCountedSpikes)
                                                {
                                                    if (sc.NumTotalReadSpikes == 0)
                                                    {
                                                        sc.Trodalness = GetTrodalnessFromType(tmpReadDataBlockHeader.Type);
                                                    }

                                                    if (sc.Spikes == null) sc.Spikes = new Spike[CurrentReadHeader.GetTotalSpikeCount(tmpReadDataBlockHeader.ChannelID)];
                                                    // The last argument tells whether this spike carried
                                                    // any waveform words.
                                                    sc.StoreSpikeTimestamp(tmpReadDataBlockHeader.Unit, tmpReadDataBlockHeader.GetEntireTimestamp(), dataWords>0);
                                                }
                                                if (canStoreIt)
                                                {
                                                    sc.StoreSpikeWaveform(tmpReadDataBlockHeader.Unit, SpikeDataArray, dataWords);
                                                }
                                            }
                                            else
                                            {
                                                // Abort stops the scan after this block, and Ignore
                                                // suppresses the dialog for the rest of the scan.
                                                // Retry just continues and asks again at the next
                                                // bad unit.
                                                if (!waveformErrorWarningGiven)
                                                {
                                                    DialogResult response = MessageBox.Show("Warning: Found spike data block with unit ID " + tmpReadDataBlockHeader.Unit.ToString() + ", which is not listed in allowed range (0-7).  File may be corrupted. Stop, continue, or ignore error?", "Error", MessageBoxButtons.AbortRetryIgnore);
                                                    if (response == DialogResult.Abort)
                                                    {
                                                        stopReason = ReasonForStop.Error;
                                                    }
                                                    else if (response == DialogResult.Ignore)
                                                    {
                                                        waveformErrorWarningGiven = true;
                                                    }
                                                }
                                            }
                                            canPrintIt = true;
                                        }
                                        break;
                                    }
                                case DataType.Event:
                                    {
                                        // With no event channels declared, event blocks are
                                        // skipped without counting or printing.
                                        if (CurrentReadHeader.NumEventChannels == 0)
                                        {
                                            if (dataWords > 0)
                                            {
                                                br.ReadBytes(dataWords * 2);
                                            }
                                            continue;
                                        }

                                        short j;
                                        if (tmpReadDataBlockHeader.ChannelID < 0 || tmpReadDataBlockHeader.ChannelID >= CurrentReadHeader.getIndexFromEventChannelID.Length)
                                        {
                                            j = -1;
                                        }
                                        else
                                        {
                                            j = CurrentReadHeader.getIndexFromEventChannelID[tmpReadDataBlockHeader.ChannelID];
                                            // An ID inside the table that has no mapping gets a
                                            // new header entry. It is then looked up again so its
                                            // timestamp can be stored.
                                            if (j < 0)
                                            {
                                                MessageBox.Show("Warning: Found event ID " + tmpReadDataBlockHeader.ChannelID.ToString() + " not listed in header.  Will attempt to create new header entry. Resaving file should fix this.");
                                                AddEventHeader(tmpReadDataBlockHeader.ChannelID, "");
                                                j = CurrentReadHeader.getIndexFromEventChannelID[tmpReadDataBlockHeader.ChannelID];
                                                badChanId = true;
                                                canPrintIt = true;
                                            }
                                            else
                                            {
                                                canPrintIt = true;
                                            }

                                            // An unchecked event box only hides the event from
                                            // printing; counting and storing below still happen.
                                            if (j >= 0 && checkboxes != null && j < checkboxes.Length && !checkboxes[j].Checked) canPrintIt = false;
                                            // Event counts and timestamps are gathered only while
                                            // the counts are not yet valid, so a rescan does not
                                            // add them again.
                                            if (!DataArray.EventAndContinuousCounts.EventCountsValid)
                                            {
                                                if (j >= 0 && j < DataArray.EventAndContinuousCounts.NumCountedEvents.Length) DataArray.EventAndContinuousCounts.NumCountedEvents[j]++;
                                                DataArray.StoreEventTimestamp(j, tmpReadDataBlockHeader.GetEntireTimestamp());
                                            }
                                        }
                                        try
                                        {
                                            // Any words in an event block are skipped to keep the
                                            // stream aligned. A truncation here sets EndOfFile
                                            // but, unlike the other types, does not break out of
                                            // the switch.
                                            if (dataWords > 0)
                                            {
                                                br.ReadBytes(dataWords * 2);
                                            }
                                        }
                                        catch (System.IO.IOException ev)
                                        {
                                            MessageBox.Show("File appears to be truncated.\r\nError: \"" + ev.Message + "\"");
                                            stopReason = ReasonForStop.EndOfFile;
                                        }
                                        break;
                                    }
                                case DataType.ContinuousWaveform:
                                    {
                                        // Without continuous channels the samples are skipped and
                                        // the iteration ends through continue. A read error
                                        // instead breaks out of the switch with EndOfFile.
                                        if (CurrentReadHeader.NumContinuousChannels == 0)
                                        {
                                            try
                                            {
                                                if (dataWords > 0)
                                                {
                                                    br.ReadBytes(dataWords * 2);
                                                }
                                                continue;
                                            }
                                            catch (System.IO.IOException ev)
                                            {
                                                MessageBox.Show("File appears to be truncated.\r\nError: \"" + ev.Message + "\"");
                                                stopReason = ReasonForStop.EndOfFile;
                                                break;
                                            }

                                        }
                                        // Offset of the block's first sample word, just after its
                                        // header. It is passed to StoreContinuousBlock along with
                                        // the block's other details.
                                        long blockLocation = br.BaseStream.Position;
                                        // Channel IDs outside the lookup table, and indices outside
                                        // 0 to 1023, are treated as channels not listed in the
                                        // header.
                                        short j = tmpReadDataBlockHeader.ChannelID < 0 || tmpReadDataBlockHeader.ChannelID >= CurrentReadHeader.getIndexFromSlowChannelID.Length ? (short)-1 : CurrentReadHeader.getIndexFromSlowChannelID[tmpReadDataBlockHeader.ChannelID];
                                        if (j < 0 || j >= 1024)
                                        {
                                            if (!badChanId)
                                            {
                                                MessageBox.Show("Warning: Found slow data block with channel ID " + tmpReadDataBlockHeader.ChannelID.ToString() + " not listed in header.  Will not be displayed.");
                                            }
                                            badChanId = true;
                                        }
                                        else
                                        {
                                            canPrintIt = true;
                                            // Words are added to the channel's running count for
                                            // every listed block, even when the samples are not
                                            // kept.
                                            DataArray.EventAndContinuousCounts.AddContinuousBlockCount(j, dataWords);
                                            // These are sentinels: if no samples are read, max
                                            // stays Int16.MinValue and min stays Int16.MaxValue.
                                            // With samples 5, -3 and 12 they end as 12 and -3.
                                            short minValue = Int16.MaxValue;
                                            short maxValue = Int16.MinValue;
                                            // Samples are kept in memory only when loading
                                            // everything, or when printing.
                                            canStoreIt = (printText && canPrintIt) || scanMode == ScanMode.StoreEverythingAllowedBySelectiveLoadParameters;
                                            if (dataWords > 0)
                                            {
                                                //Added this try/catch if file trucated it crashes whole progam
                                                try
                                                {
                                                    if (canStoreIt)
                                                    {
                                                        // A new array is made for each stored block, so each
                                                        // block passed to StoreContinuousBlock keeps its own
                                                        // samples.
                                                        ContinuousSampleValues = new short[dataWords];
                                                        fixed (short* s = ContinuousSampleValues)
                                                        {
                                                            short* sp = s;
                                                            for (int i = 0; i < dataWords; i++)
                                                            {
                                                                short val = br.ReadInt16();
                                                                *sp++ = val;
                                                                if (val > maxValue) maxValue = val;
                                                                if (val < minValue) minValue = val;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        br.ReadBytes(2 * dataWords);
                                                    }
                                                }
                                                catch (System.IO.IOException ev)
                                                {
                                                    MessageBox.Show("File appears to be truncated.\r\nError: \"" + ev.Message + "\"");
                                                    stopReason = ReasonForStop.EndOfFile;
                                                    break;
                                                
                                                }
                                            }

                                            // Blocks are recorded only while continuous counts are
                                            // not yet valid. Samples are passed along only when
                                            // they were stored; otherwise null is passed with the
                                            // sentinel min and max.
                                            if (!DataArray.EventAndContinuousCounts.ContinuousCountsValid)
                                            {
                                                DataArray.StoreContinuousBlock(j, tmpReadDataBlockHeader.ChannelID, tmpReadDataBlockHeader.NumberOfWordsInWaveform, blockLocation, tmpReadDataBlockHeader.GetEntireTimestamp(), ContinuousHeaderArray[j].ExactAdFrequency, canStoreIt ? ContinuousSampleValues : null, maxValue, minValue);
                                            }

                                        }
                                        break;
                                     }
                                default:
                                    // Unknown block types produce one warning per scan, through
                                    // the same flag as the unlisted-channel warnings.
                                    if (!badChanId) MessageBox.Show("Warning: found unrecognized event type " + tmpReadDataBlockHeader.Type.ToString());
                                    badChanId = true;
                                    break;
                            }
                            // PrintText fills dataTextLine for this block. Only when it returns
                            // true is the line queued to rtbData and counted in updateRTB.
                            if (printText && canPrintIt)
                            {
                                if (PrintText(ref dataTextLine, index, SpikeDataArray, ContinuousSampleValues, printUnsortedUnits, printInvalidatedUnits, printWaveformValues))
                                {
                                    rtbData.BeginInvoke((Action<string>)rtbData.AppendText, dataTextLine.ToString());
                                    dataTextLine.Clear();
                                    updateRTB++;
                                }
                            }

                            // Only Error ends the loop here. An EndOfFile set by a truncated read
                            // waits for the loop's own checks.
                            if (stopReason == ReasonForStop.Error)
                            {
                                break;
                            }
                        }

                        EventAggregator.UpdateProgressBar(0);
                        // A user quit, an Error, or a low-memory stop returns here without
                        // PostScan; only EndOfFile goes on to the finishing work below.
                        if (stopReason != ReasonForStop.EndOfFile)
                        {
                            return stopReason;
                        }


                    }
                    catch (Exception e)
                    {
                        MessageBox.Show("Error: \"" + e.Message + "\" while reading data blocks. Cannot load file.");
                        EventAggregator.UpdateProgressBar(0);
                        return ReasonForStop.Error;
                    }
                    stopWatch.Stop();
                    PostScan(scanMode, group, lastTS, stopWatch.ElapsedMilliseconds);

                    if (SwBuffer.Length > 0 & printText)//Not necessary to make sure it exists.
                    {
                        rtbData.BeginInvoke((Action<string>)rtbData.AppendText, SwBuffer.ToString());
                    }
                    if (rtbData != null)
                    {
                        rtbData.BeginInvoke((MethodInvoker)delegate { rtbData.Refresh(); });
                    }

                    // Cleared so a stop request from this scan does not end the next one at once.
                    StopReadFlag = false;
                }


                EventAggregator.TriggerUpdateMemoryReport();
               return stopReason;
            }
            finally
            {
                // Runs for every return inside the try, keeping entries balanced after early
                // exits.
                entries--;
                EventAggregator.TriggerSetStatusText("");
            }
        }

        

        /// <summary>
        /// Reloads one continuous block's samples by seeking to its stored file location and
        /// reading NumSamples 16-bit values. The block's max and min are recomputed along the way,
        /// and any failure returns false after a message.
        /// </summary>
        public override unsafe bool ReadContinuousChannelData(ContinuousBlockInfo continuousBlockInfo)
        {
            try
            {
                br.BaseStream.Seek(continuousBlockInfo.FileLocation, SeekOrigin.Begin);
                // A fresh array is allocated when none exists. An existing array is overwritten,
                // and only in that case are max and min reset to sentinels so the loop can
                // recompute them.
                if (continuousBlockInfo.RawQuantizedValues == null)
                {
                    continuousBlockInfo.RawQuantizedValues = new short[continuousBlockInfo.NumSamples];
                }
                else
                {
                    continuousBlockInfo.MaxSampleValueInBlock = Int16.MinValue;
                    continuousBlockInfo.MinSampleValueInBlock = Int16.MaxValue;
                }
                // Pointers write the samples and update max and min in place. With samples 5, -3
                // and 12 and reset sentinels, the block ends with max 12 and min -3.
                fixed (short* s = continuousBlockInfo.RawQuantizedValues)
                {
                    fixed (double* maxs = &continuousBlockInfo.MaxSampleValueInBlock, mins = &continuousBlockInfo.MinSampleValueInBlock)
                    {
                        short* sp = s;
                        for (int i = 0; i < continuousBlockInfo.NumSamples; i++)
                        {
                            short val = br.ReadInt16();
                            *sp++ = val;
                            if (val > *maxs) *maxs = val;
                            if (val < *mins) *mins = val;
                        }
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show("Error " + e.Message + " reading sample data");
                return false;
            }
        }

        /// <summary>
        /// Reads one spike channel record in file order. Counting each ReadString(br, n) as n
        /// bytes, the record is 1020 bytes: 100 of names and fields, 640 of templates, 20 of fits,
        /// 4 of sort width, 80 of boxes, 4 of sort start, then 172 skipped.
        /// </summary>
        public override bool ReadSpikeChannelHeader(int chan)
        {
            SpikeChanHeader sh = SpikeHeaderArray[chan];
            sh.Name = ReadString(br, 32);
            sh.SigName = ReadString(br, 32);
            sh.ChannelID = br.ReadInt32();
            sh.WFRate = br.ReadInt32();
            sh.Sig = br.ReadInt32();
            sh.RefID = br.ReadInt32();
            sh.ChannelSpecificGain = br.ReadInt32();
            sh.Filter = br.ReadInt32();
            sh.Threshold = br.ReadInt32();
            sh.Method = br.ReadInt32();
            sh.NUnitTypes = br.ReadInt32();
            // A zero gain is replaced by 1, so every spike channel ends with a nonzero gain.
            if (sh.ChannelSpecificGain == 0)
            {
                sh.ChannelSpecificGain = 1;
            }
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 64; j++)
                {
                    sh.PLX_Template[i, j] = br.ReadInt16();
                }
            }
            for (int i = 0; i < 5; i++)
            {
                sh.PLX_Fit[i] = br.ReadInt32();
            }
            sh.SortWidth = br.ReadInt32();
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    for (int k = 0; k < 4; k++)
                    {
                        sh.PLX_Boxes[i, j, k] = br.ReadInt16();
                    }
                }
            }
            sh.SortBeg = br.ReadInt32();
            ReadString(br, 128);
            ReadString(br, 44);
            return true;
        }
        /// <summary>
        /// Reads one event channel record: a 32-byte name, the event ID, then 260 skipped bytes,
        /// 296 bytes in all.
        /// </summary>
        public override bool ReadEventHeader(int chan)
        {
            EventHeaderArray[chan].Name = ReadString(br, 32);
            EventHeaderArray[chan].EventID = br.ReadInt32();
            ReadString(br, 128);
            ReadString(br, 132);
            return true;
        }

        /// <summary>
        /// Reads one continuous channel record. Both version branches consume the same total:
        /// version 200 and later read an 8-byte exact frequency plus 104 skipped bytes, while older
        /// versions skip 112 bytes. The next record lines up either way.
        /// </summary>
        public override bool ReadContinuousChannelHeader(int chan)
        {
            ContinuousChannelHeader ch = ContinuousHeaderArray[chan];
            ch.Name = ReadString(br, 32);
            ch.ChannelID = br.ReadInt32();
            ch.AdSampleRateApproximate = br.ReadInt32();
            ch.ChannelSpecificGain = br.ReadInt32();
            ch.Enabled = br.ReadInt32();
            ch.PreAmpGain = br.ReadInt32();
            ch.SpikeChannel = br.ReadInt32();
            ReadString(br, 128);
            if (((PlxFileHeader)CurrentReadHeader).Version >= 200)
            {
                ch.ExactAdFrequency = br.ReadDouble();//216
                if (Math.Abs(ch.ExactAdFrequency - ch.AdSampleRateApproximate) > 10) // Errors observed at low freq, e.g. 198.0000000001
                {
                    if (!warningShown)
                    {
                        MessageBox.Show("Warning: exact frequency field value " + ch.ExactAdFrequency.ToString() + " is not close to approximate value " + ch.AdSampleRateApproximate.ToString() + "\r\nWill discard exact value in favor of approximate");
                        warningShown = true;
                    }
                    // A mismatch of more than 10 Hz falls back to the whole-number rate. For
                    // example, 1000.5 against 1000 is kept, while 500 against 1000 is replaced by
                    // 1000.
                    ch.ExactAdFrequency = ch.AdSampleRateApproximate;
                }
                ReadString(br, 104);
            }
            else
            {
                ch.ExactAdFrequency = ch.AdSampleRateApproximate;
                ReadString(br, 112);
            }
            return true;
        }

        /// <summary>
        /// Reads the 16-byte block header (2+2+4+2+2+2+2) into tmpReadDataBlockHeader, which
        /// ScanData then inspects. Any failure, such as reaching the end of the stream midway,
        /// returns false after a message.
        /// </summary>
        public override bool ReadDataBlockHeader()
        {
            try
            {
                tmpReadDataBlockHeader.Type = (DataType)br.ReadInt16();
                tmpReadDataBlockHeader.UpperByteOf5ByteTimestamp = br.ReadUInt16();
                tmpReadDataBlockHeader.TimeStampLower4Bytes = br.ReadUInt32();
                tmpReadDataBlockHeader.ChannelID = br.ReadInt16();
                tmpReadDataBlockHeader.Unit = br.ReadInt16();
                tmpReadDataBlockHeader.NumberOfWaveforms = br.ReadInt16();
                tmpReadDataBlockHeader.NumberOfWordsInWaveform = br.ReadInt16();
            }
            catch (Exception e)
            {
                MessageBox.Show("Error: \"" + e.Message + "\"\r\nwhile reading data block header");
                
                return false;
            }


            return true;
        }
               
        /// <summary>
        /// Returns true as soon as any spike channel has a nonzero timestamp or waveform count
        /// among its first NUnitTypes units, or any event channel has a nonzero count. A file with
        /// no channels or all-zero counts returns false, and continuous counts are not checked.
        /// </summary>
        public bool HaveCounts()
        {
            for (int i = 0; i < CurrentReadHeader.NumSpikeChannels; i++)
            {
                for (int j = 0; j < SpikeHeaderArray[i].NUnitTypes; j++)
                {
                    if (CurrentReadHeader.TSCounts[i, j] > 0)
                    {
                        return true;
                    }
                    if (CurrentReadHeader.WFCounts[i, j] > 0)
                    {
                        return true;
                    }
                }
            }
            for (int i = 0; i < CurrentReadHeader.NumEventChannels; i++)
            {
                if (CurrentReadHeader.EVCounts[i] > 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
