/*
 * Loads a comma-separated electrophysiology recording into the shared structures of
 * DataStructuresBase, printing its headers and optionally its data lines into rich text boxes.
 * ReadDisplayAllHeaders drives loading: CSVFileHeader.ReadHeader parses key/value lines, then
 * spike, event and continuous channel-header lines are read in that order, with unparsedTextLine
 * passing a line one reader rejects on to the next. It then works out the byte offset where data
 * lines begin, initialises DataArray and calls ScanData. ScanData seeks back to that offset and
 * turns each "Spike", "Event" or "EEG/LFP" line into tmpReadDataBlockHeader before storing
 * timestamps, waveforms and continuous blocks. ReadContinuousChannelData later refills a
 * continuous block from the binary reader at the file position recorded during the scan.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using QuaneTia;
using System.Runtime.ExceptionServices;

namespace ClassLibraryShared
{
    /// <summary>
    /// Fills the header arrays and DataArray inherited from DataStructuresBase, reading text
    /// through the inherited reader sr and raw values through br; fs supplies the total file length
    /// used to locate the data lines.
    /// </summary>
    public class DataFilesCSV : DataStructuresBase
    {

        /// <summary>
        /// A channel-header line that was read but not consumed, because its first field named a
        /// different header kind. The next reader takes this line instead of reading a new one. A
        /// successful parse sets it back to null, and ReadDisplayAllHeaders clears it before the
        /// header loops.
        /// </summary>
        private string unparsedTextLine;
        /// <summary>
        /// Counts active ScanData calls past PreScan. While it is above zero, another call returns
        /// ScanUnnecessary at once instead of scanning.
        /// </summary>
        private int entries = 0;

        /// <summary>
        /// Keeps the box that ScanData prints data lines into. CurrentReadHeader stays null until
        /// ReadDisplayAllHeaders creates a CSVFileHeader.
        /// </summary>
        public DataFilesCSV(RichTextBox rtbDataText)
        {
            rtbData = rtbDataText;
            CurrentReadHeader = null; // leaves it up to inheriting class to set this to the right object
        }


        /// <summary>
        /// Returns true only when the key lines parse, the spike channel count is in range,
        /// DataArray.Init succeeds and the scan ends without UserQuit or Error (or the user chooses
        /// to keep a file whose scan threw). Most failure paths close the file first. A user quit
        /// returns false but leaves the file open.
        /// </summary>
        override public bool ReadDisplayAllHeaders(ListBox availableChannels, RichTextBox rtbHeaderText, string filename, SelectiveLoadParameters selectiveLoad)
        {
            // Closing first keeps state from a previously loaded file from mixing with this one.
            CloseFile();
            if (!OpenForReading(filename, true))
                return false;

            // ReadHeader consumes the key/value lines. It stops at the first "=" line found after
            // the fourth line read, so the channel-header readers start right after it.
            CurrentReadHeader = new CSVFileHeader();

            EventAggregator.FileChanged = false; // may get changed to true by checkbox set calls

            // read headers into an array
            if (availableChannels != null)
                availableChannels.Items.Clear();
            // This box is cleared without a null check, so callers must pass one, while
            // availableChannels and rtbData may be null.
            rtbHeaderText.Clear();
            if (rtbData != null)
                rtbData.Clear();

            ReasonForStop ReasonStopped = ReasonForStop.NotStopped;
            try
            {
                if (!CurrentReadHeader.ReadHeader(sr))
                {
                    CloseFile();
                    return false;
                }


                // Rejects a negative count, or one above 4095, before it is used to size
                // SpikeHeaderArray below.
                if (CurrentReadHeader.NumSpikeChannels < 0 || CurrentReadHeader.NumSpikeChannels > 4095)
                {
                    MessageBox.Show("Header has invalid number of spike channels " + CurrentReadHeader.NumSpikeChannels.ToString() + ", file may be corrupted. Will not read further.");
                    CloseFile();
                    return false;
                }

                DataArray = new EphysDataArray(CurrentReadHeader);

                // Each array is sized from the header counts. A reader that returns false ends its
                // loop early, so the remaining slots stay null.
                SpikeHeaderArray = new SpikeChanHeader[CurrentReadHeader.NumSpikeChannels];
                ContinuousHeaderArray = new ContinuousChannelHeader[CurrentReadHeader.NumContinuousChannels];
                EventHeaderArray = new EventHeader[CurrentReadHeader.NumEventChannels];

                // Cleared so that the first header reader reads a fresh line rather than one left
                // over from an earlier file.
                unparsedTextLine = null;
                        // Order matters. Each reader skips "=" lines and returns false on a line
                        // with another keyword, leaving it in unparsedTextLine for the next loop.
                        // For example, with 0 spike channels the spike loop never runs and the
                        // first event reader reads the line itself; with 2 spike channels but one
                        // spike line, the second spike call stops on the event line and the event
                        // loop reuses it.
                        for (short c = 0; c < CurrentReadHeader.NumSpikeChannels; c++)
                            if (!ReadSpikeChannelHeader(c))
                                break;
                        for (short c = 0; c < CurrentReadHeader.NumEventChannels; c++)
                            if (!ReadEventHeader(c))
                                break;
                        for (short c = 0; c < CurrentReadHeader.NumContinuousChannels; c++)
                            if (!ReadContinuousChannelHeader(c))
                                break;
                // The data lines start where the header readers stopped. The reader reads ahead,
                // so that place is found from the bytes of the text that remains. ScanData goes
                // back to it.
                long remainingBytes = 0;
                // Reads the rest of the file in 65536-char chunks, only to count its encoded size;
                // the text itself is thrown away.
                char[] remainingText = new char[65536];
                for (int n; (n = sr.Read(remainingText, 0, remainingText.Length)) > 0; )
                    remainingBytes += sr.CurrentEncoding.GetByteCount(remainingText, 0, n);
                // Example: a 10,000-byte file with 7,000 bytes of unread text gives dataStart
                // 3000. This only holds if the encoding's byte count matches how the text is
                // stored in the file.
                dataStart = fs.Length - remainingBytes;

                // Init receives the selective-load choices and all three header arrays; if it
                // fails the file is closed and nothing is scanned.
                if (!DataArray.Init(selectiveLoad, CurrentReadHeader, SpikeHeaderArray, EventHeaderArray, ContinuousHeaderArray))
                {
                    CloseFile();
                    return false;
                }

                // Headers are shown before scanning. If the scan marks the counts as changed, they
                // are printed again below a note.
                PrintAllHeaders(true, rtbHeaderText);
                try
                {
                    // Lets the UI repaint the header text before the long scan starts.
                    Application.DoEvents();
                    // A non-printing scan that stores whatever the selective-load parameters
                    // allow.
                    ReasonStopped = ScanData(false, false, false, false, ScanMode.StoreEverythingAllowedBySelectiveLoadParameters, selectiveLoad);
                    // ReadHeader leaves ChangedCountsFlag false, so this note appears only if
                    // something set it during the scan.
                    if (CurrentReadHeader.ChangedCountsFlag)
                    {
                        rtbHeaderText.AppendText("\r\n\r\nTimestamp/event counts in header are missing or inaccurate.  Counts shown below were obtained by scanning entire file.\n\n");
                        PrintAllHeaders(false, rtbHeaderText);
                    }

                    // Unlike the Error case below, a user quit returns without closing the file.
                    if (ReasonStopped == ReasonForStop.UserQuit)
                        return false;
                    if (ReasonStopped == ReasonForStop.Error)
                    {
                        MessageBox.Show("Failed to fully read datablocks for file: \"" + filename + "\"\r\nFile may be in use, corrupted, or inaccessible.");
                        CloseFile();
                        return false;
                    }
                }
                catch (Exception exc)
                {
                    // If the user answers Yes, loading continues to the success path with only an
                    // error line appended, so later code may see partially filled arrays.
                    if (MessageBox.Show("Error: " + exc.Message + "\r\nwhile scanning datablocks in file: \"" + filename + "\"\r\n\r\nAttempt to work with file? (This is not guaranteed to work)",
                            "Error", MessageBoxButtons.YesNo) == DialogResult.No)
                    {
                        CloseFile();
                        return false;
                    }
                    else
                        rtbHeaderText.AppendText("Error reading data blocks : " + exc.Message + "\n");
                }


            }
            catch (Exception exc)
            {
                // Header-stage exceptions, such as those the channel-header readers throw for
                // malformed lines, end here. The inner catch swallows failures of closing or
                // reporting itself.
                try
                {
                    CloseFile();
                    rtbHeaderText.AppendText("Error reading headers : " + exc.Message + "\n");
                }
                catch
                {
                }
                return false;
            }
            finally
            {
                // Runs on every exit path, so the header text is scrolled to its start whenever
                // the control still exists.
                if (!rtbHeaderText.IsDisposed)
                {
                    rtbHeaderText.SelectionStart = 0;
                    rtbHeaderText.ScrollToCaret();
                }
            }

            // Reached only when no branch above returned, so listeners are told of a loaded file
            // only on success or when the user chose to continue after a scan error.
            EventAggregator.TriggerUpdateMemoryReport();
            EventAggregator.OnLoadedPlxFile(this);
            return true;
        }



        /// <summary>
        /// Clears only when asked, then always passes false so the base printer never clears text
        /// this method already placed.
        /// </summary>
        public void PrintAllHeaders(bool clearOldInfo, RichTextBox rtb)
        {
            if (clearOldInfo)
                rtb.Clear();
            base.PrintAllHeaders(false, rtb);
        }


        /// <summary>
        /// Parses every data line from dataStart to the end of the file. Returns ScanUnnecessary
        /// while another scan is active, PreScan's reason if PreScan stops, UserQuit when no reader
        /// is open or the user quits, and Error on exceptions. Otherwise it returns the loop's stop
        /// reason, normally EndOfFile. Only an EndOfFile stop reaches PostScan.
        /// </summary>
        override public ReasonForStop ScanData(bool printText, bool printWaveformValues, bool printUnsortedUnits, bool printInvalidatedUnits, ScanMode scanMode, SelectiveLoadParameters sl, EphysDataArray.TrodeGroupID group = null)
        {
            CheckBox[] ChkBoxEvents = EventAggregator.CheckBoxEvents;
            // Continuous samples are not kept when selective loading turns continuous data off;
            // this may also be forced below for very large files.
            bool skipContinuousData = sl != null && !sl.MakeContinuousDataAvailable;

            ReasonForStop ReasonStopped = ReasonForStop.NotStopped;
            if (entries > 0)
                return ReasonForStop.ScanUnnecessary;
            ReasonStopped = PreScan(scanMode, group);
            if (ReasonStopped != ReasonForStop.NotStopped)
                return ReasonStopped;
            // The increment comes after PreScan so that an early PreScan stop leaves the count
            // unchanged. From here on, the finally block decrements it; the early return below,
            // outside the try, decrements it itself.
            entries++;
            bool printedInconsistentSpikeMessage = false;
            // Reused for each spike line and replaced by a larger array when a line has 128 or
            // more samples.
            short[] WaveformFragment = new short[128];
            // Allocated anew for each continuous line whose samples are kept; PrintText receives
            // the most recent one.
            short[] ContinuousBlock = null;
            if (sr == null)
            {
                entries--;
                MessageBox.Show("No data file has been selected or opened");
                return ReasonForStop.UserQuit;
            }
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            try
            {
                lock (this)  // do not want two calls to this function to overlap in time.  might cause problems with data array
                {
                    // A trodal-group request is downgraded when the file is under 5e8 bytes, or
                    // when available virtual memory exceeds twice the file length. For example, a
                    // 3e8-byte file is always downgraded.
                    if (scanMode == ScanMode.StoreTrodalGroup && (readFileLength < 5e8 || Tools.GetAvailableVirtualMemory() > (System.UInt64)(readFileLength * 2)))
                        scanMode = ScanMode.StoreUnstoredSpikeChannels;
                    // For such files, continuous blocks are still counted and stored, but with a
                    // null sample array.
                    if (scanMode == ScanMode.StoreEverythingAllowedBySelectiveLoadParameters && readFileLength > 2e9)
                        skipContinuousData = true; // file is too long to reasonably load in entirety
                    if (printText)
                        rtbData.BeginInvoke(new Clear(rtbData.Clear));
                    // Seeking the base stream alone is not enough: the reader still holds text it
                    // buffered at the end of the file. Discarding that buffer makes the next
                    // ReadLine start at the data lines.
                    StopReadFlag = false;
                    sr.BaseStream.Position = dataStart; //go back to beginning of data
                    sr.DiscardBufferedData();

                    if (printText)
                    {
                        // Tab stops for the seven columns of the heading line appended next.
                        int[] tabs = { 0, 50, 125, 200, 250, 300, 350 };
                        rtbData.Invoke((MethodInvoker)(() =>
                        {
                            rtbData.SelectionTabs = tabs;
                        }));
                        rtbData.BeginInvoke((MethodInvoker)(() => rtbData.AppendText("Index\tticks\tsecs\tType\tID\tunit\tName\n")));
                    }
                    StringBuilder outstr = new StringBuilder("");
                    bool unknownChannelIDFound = false;

                    // The largest timestamp is always recomputed from the data lines.
                    long largestTimestamp = 0;
                    int printCount = 0;
                    // Bounds for spike file indexes, which must be below the number of wire slots
                    // DataArray actually holds.
                    int numSpikeChannels = DataArray.SingleWireArray.Length;
                    StringBuilder sb = new StringBuilder();

                    try
                    {
                        int csvLineNumber = 0;
                        // Counts every line read, including skipped ones. The count is used in
                        // messages, for the progress and memory checks, and for the 2000-line
                        // limit on unknown types.
                        for (; ; csvLineNumber++)
                        {
                            if (StopReadFlag)
                            {
                                ReasonStopped = ReasonForStop.UserQuit;
                                MessageBox.Show("Quitting file read.");
                                break;
                            }
                            if (sr.EndOfStream)
                            {
                                ReasonStopped = ReasonForStop.EndOfFile;
                                break;
                            }
                            string lineOrig = sr.ReadLine();
                            if (lineOrig == null)
                            { ReasonStopped = ReasonForStop.EndOfFile; break; }
                            string line = lineOrig.Trim();
                            // Skips separator lines, blank lines and the "Data type" column
                            // heading.
                            if (line.StartsWith("=") || line == "" || line.StartsWith("Data type")) // header stuff, skip
                                continue;

                            string[] s = line.Split(new char[] { ',' });
                            if (s == null) break;
                            // Breaking here leaves ReasonStopped as NotStopped, and the check
                            // after the loop returns that value without running PostScan.
                            if (s.Length < 4)
                            {
                                MessageBox.Show("Error: data line " + csvLineNumber.ToString() + " needs at least 4 comma-separated items: \"" + line + "\"");
                                break;
                            }
                            // Field layout: s[0] type, s[1] timestamp, s[2] channel ID; for spikes
                            // s[3] is the unit and samples start at s[4], while for EEG/LFP
                            // samples start at s[3]. Example: "Spike,1000,5,1,10,20,30" is unit 1
                            // with 3 samples, and "EEG/LFP,2000,1,7,8" has 2 samples.
                            switch (s[0])
                            {
                                // If the unit does not parse, TryParse sets it to 0.
                                case "Spike": tmpReadDataBlockHeader.Type = DataType.SpikeWaveform; tmpReadDataBlockHeader.NumberOfWaveforms = 1; tmpReadDataBlockHeader.NumberOfWordsInWaveform = s.Length - 4; short.TryParse(s[3], out tmpReadDataBlockHeader.Unit); break;
                                case "Event": tmpReadDataBlockHeader.Type = DataType.Event; tmpReadDataBlockHeader.NumberOfWaveforms = 0; tmpReadDataBlockHeader.NumberOfWordsInWaveform = 0; break;
                                case "EEG/LFP": tmpReadDataBlockHeader.Type = DataType.ContinuousWaveform; tmpReadDataBlockHeader.NumberOfWaveforms = 1; tmpReadDataBlockHeader.NumberOfWordsInWaveform = s.Length - 3; break;
                                default:
                                    // Unknown types are skipped while csvLineNumber is at most
                                    // 2000. After that they throw, and the catch below ends the
                                    // scan with Error.
                                    if (csvLineNumber > 2000)
                                    {
                                        // csv files often have some info in a few lines at the start without those colon-denoted keywords
                                        throw new Exception("Error: unknown data type: " + s[0]);
                                    }
                                    continue;
                            }
                            // The ID and timestamp are parsed once the type is known, so an
                            // informational line of an unknown type is skipped above.
                            if (!short.TryParse(s[2], out tmpReadDataBlockHeader.ChannelID)) { throw new Exception("Error: data line has unparseable ID \"" + s[2] + "\""); }
                            if (!Int64.TryParse(s[1], out long longTimestamp)) { throw new Exception("Error: continuous channel header for channel " + tmpReadDataBlockHeader.ChannelID.ToString() + " has unparseable timestamp \"" + s[1] + "\""); }
                            tmpReadDataBlockHeader.SetTimestamp(longTimestamp);
                            // A block ends on its last sample's tick. A spike at 1000 with 3
                            // samples ends at 1000 + 1*3 - 1 = 1002, while an event ends on its
                            // own timestamp. The maximum goes to PostScan.
                            long blockEndTick = longTimestamp;
                            if (tmpReadDataBlockHeader.Type == DataType.ContinuousWaveform || tmpReadDataBlockHeader.Type == DataType.SpikeWaveform)
                                blockEndTick += tmpReadDataBlockHeader.NumberOfWaveforms * tmpReadDataBlockHeader.NumberOfWordsInWaveform - 1;

                            if (largestTimestamp < blockEndTick)
                                largestTimestamp = blockEndTick;
                            int dataWords = tmpReadDataBlockHeader.NumberOfWaveforms * tmpReadDataBlockHeader.NumberOfWordsInWaveform;

                            // Flushes outstr while printing whenever printCount is a multiple of
                            // 5000, so it also runs on each line until the first row is printed.
                            if (printCount % 5000 == 0 & printText)
                            {
                                //ok to use begininvoke because locking order (on rtb) is same as in invokes
                                rtbData.BeginInvoke(new Action<string>(rtbData.AppendText), outstr.ToString());
                                outstr.Length = 0;
                                if (rtbData.InvokeRequired)
                                {
                                    // we don't want to get too many actions ahead of the real ui thread, because then we use up a lot of memory
                                    // so if an invoke was required, we execute a brief sleep
                                    System.Threading.Thread.Sleep(5);  // ms
                                }
                            }
                            // Every 500 lines, progress is the base stream's byte position over
                            // readFileLength. Every 5000 lines, memory is checked against 50000000
                            // as reported by Tools.GetAvailableVirtualMemory, and a No answer
                            // stops the scan as UserQuit.
                            if (csvLineNumber % 500 == 0)
                            {
                                EventAggregator.UpdateProgressBar((double)sr.BaseStream.Position / readFileLength);
                                Application.DoEvents();
                                if (csvLineNumber % 5000 == 0)
                                {
                                    EventAggregator.TriggerUpdateMemoryReport();
                                    if (Tools.GetAvailableVirtualMemory() < 50000000 && MessageBox.Show("Available memory is getting low. Continue loading file? (This may fail, and it is recommended you use \"Load Selective\", which allows selective loading of some file components and not others.", "Warning", MessageBoxButtons.YesNo) == DialogResult.No)
                                    {
                                        ReasonStopped = ReasonForStop.UserQuit;
                                        break;
                                    }
                                }
                            }
                            // Per-line flags: print decides whether PrintText runs, and the two
                            // want flags decide whether sample values are parsed and kept.
                            bool print = false;
                            // hide spikes/events as per user request, or handle continuous wav data block
                            bool wantWaveformSaved = false;
                            bool wantContinuousBlockSaved = false;
                            short channelID = tmpReadDataBlockHeader.ChannelID;
                            switch (tmpReadDataBlockHeader.Type)
                            {
                                case DataType.SpikeWaveform:
                                case DataType.StereotrodeWaveform:
                                case DataType.TetrodeWaveform:
                                    if (tmpReadDataBlockHeader.NumberOfWaveforms == 0 && tmpReadDataBlockHeader.NumberOfWordsInWaveform > 0)
                                    {
                                        // if only number of bytes is read, assume there is 1 waveform read
                                        tmpReadDataBlockHeader.NumberOfWaveforms = 1;
                                        dataWords = tmpReadDataBlockHeader.NumberOfWordsInWaveform;
                                    }
                                    // Here continue skips the rest of this line, including
                                    // printing and the Error check, without storing anything.
                                    if (CurrentReadHeader.NumSpikeChannels == 0)
                                        continue;
                                    short fileIndex;
                                    // IDs outside the lookup table map to -1, which is handled as
                                    // a channel not listed in the header.
                                    if (channelID < 0 || channelID >= CurrentReadHeader.getIndexFromSpikeChannelID.Length)
                                        fileIndex = -1;
                                    else
                                        fileIndex = CurrentReadHeader.getIndexFromSpikeChannelID[channelID];
                                    // Waveforms are stored only once per channel; a channel whose
                                    // waveforms are already stored still has timestamps handled
                                    // below.
                                    wantWaveformSaved = true;
                                    if (wantWaveformSaved && fileIndex >= 0 && fileIndex < numSpikeChannels && DataArray.SingleWireArray[fileIndex].HaveStoredSpikeWaveforms)
                                        wantWaveformSaved = false;
                                    if (dataWords > 0)
                                        try
                                        {
                                            if (wantWaveformSaved || printWaveformValues)
                                            {
                                                // The buffer grows only when needed. A sample that
                                                // fails to parse is stored as 0.
                                                if (dataWords >= WaveformFragment.Length)
                                                    WaveformFragment = new short[dataWords];
                                                for (int i = 0; i < dataWords; i++)
                                                    short.TryParse(s[i + 4], out WaveformFragment[i]);
                                            }
                                        }
                                        catch (Exception exc)
                                        {
                                            // This break leaves only the switch. The Error check
                                            // at the end of the loop body then ends the scan.
                                            MessageBox.Show("Unparseable spike waveform at timestamp " + longTimestamp.ToString() + "\r\n\r\n" + exc.Message + "\"");
                                            ReasonStopped = ReasonForStop.Error;
                                            break;
                                        }
                                    // Spikes on an unlisted channel are warned about once, never
                                    // stored, but still printed.
                                    if (fileIndex < 0 || fileIndex >= numSpikeChannels)
                                    {
                                        if (!unknownChannelIDFound)
                                            MessageBox.Show("Warning: Found spike data block with channel ID " + channelID.ToString() + ", which is not listed in header.");
                                        unknownChannelIDFound = true;
                                        print = true;
                                        break;
                                    }
                                    // Units from -1 up to one below MAX_SPIKE_SORT_CATEGORIES are
                                    // accepted; others go to the dialog below.
                                    if (tmpReadDataBlockHeader.Unit >= -1 && tmpReadDataBlockHeader.Unit < SharedConstants.MAX_SPIKE_SORT_CATEGORIES)
                                    {
                                        EphysDataArray.SpikeChannel sc = DataArray.SingleWireArray[fileIndex];
                                        // Timestamps are stored only once per channel, so a rescan
                                        // does not add them twice.
                                        if (!sc.HaveCountedSpikes) // if spike timestamps already stored, do not store them again
                                        {
                                            // The channel's trodalness is taken from the type of
                                            // its first spike.
                                            if (sc.NumTotalReadSpikes == 0)
                                            {
                                                sc.Trodalness = GetTrodalnessFromType(tmpReadDataBlockHeader.Type);
                                            }
                                            if (sc.Spikes == null)
                                            {
                                                // The Spikes array is allocated on the first stored
                                                // spike, sized from the header's total spike count
                                                // for this channel ID.
                                                sc.Spikes = new EphysDataArray.Spike[CurrentReadHeader.GetTotalSpikeCount(channelID)];
                                            }
                                            // The last argument records whether this spike line
                                            // carried waveform samples.
                                            sc.StoreSpikeTimestamp(tmpReadDataBlockHeader.Unit, longTimestamp, dataWords > 0);
                                        }
                                        if (wantWaveformSaved)
                                            sc.StoreSpikeWaveform(tmpReadDataBlockHeader.Unit, WaveformFragment, dataWords);
                                    }
                                    else
                                    {
                                        // The dialog repeats for each bad unit until the user
                                        // picks Ignore. Abort sets Error, which ends the scan
                                        // after this line; Retry just continues.
                                        if (!printedInconsistentSpikeMessage)
                                        {
                                            DialogResult res = MessageBox.Show("Warning: Found spike data block with unit ID " + tmpReadDataBlockHeader.Unit.ToString() + ", which is not listed in allowed range (0-7).  File may be corrupted. Stop, continue, or ignore error?", "Error", MessageBoxButtons.AbortRetryIgnore);
                                            if (res == DialogResult.Abort)
                                                ReasonStopped = ReasonForStop.Error;
                                            else if (res == DialogResult.Ignore)
                                                printedInconsistentSpikeMessage = true;
                                        }
                                    }
                                    print = true;
                                    break;
                                case DataType.Event:
                                    if (CurrentReadHeader.NumEventChannels == 0)
                                        continue;
                                    // Event IDs outside the lookup table get fileIndex -1 and are
                                    // neither stored nor printed.
                                    if (channelID < 0 || channelID >= CurrentReadHeader.getIndexFromEventChannelID.Length)
                                        fileIndex = -1;
                                    else
                                    {
                                        fileIndex = CurrentReadHeader.getIndexFromEventChannelID[channelID];
                                        if (fileIndex < 0)
                                        {
                                            // An ID inside the table but not listed gets a new
                                            // header entry with an empty name, and then the lookup
                                            // is repeated.
                                            MessageBox.Show("Warning: Found event ID " + channelID.ToString() + " not listed in header.  Will attempt to create new header entry. Resaving file should fix this.");
                                            AddEventHeader(channelID, "");
                                            fileIndex = CurrentReadHeader.getIndexFromEventChannelID[channelID];
                                            unknownChannelIDFound = true;
                                            print = true;
                                        }
                                        else
                                            print = true;
                                        // An unchecked event box only hides the event from
                                        // printing; it is still counted and stored below.
                                        if (fileIndex >= 0 && ChkBoxEvents != null && fileIndex < ChkBoxEvents.Length && !ChkBoxEvents[fileIndex].Checked)  // user has selected to disable this event display
                                            print = false;
                                        // Events are counted and stored only while the array
                                        // reports its event counts as not yet valid.
                                        if (!DataArray.EventAndContinuousCounts.EventCountsValid)
                                        {
                                            if (fileIndex >= 0 && fileIndex < DataArray.EventAndContinuousCounts.NumCountedEvents.Length)
                                                DataArray.EventAndContinuousCounts.NumCountedEvents[fileIndex]++;
                                            DataArray.StoreEventTimestamp(fileIndex, longTimestamp);
                                        }
                                    }
                                    break;
                                case DataType.ContinuousWaveform:
                                    if (CurrentReadHeader.NumContinuousChannels == 0)
                                        continue;
                                    // Records the underlying stream's current position for this
                                    // block; ReadContinuousChannelData later seeks br to this
                                    // value.
                                    long blockFileLocation = sr.BaseStream.Position;
                                    // An ID outside the lookup table is treated as a channel not
                                    // listed in the header.
                                    fileIndex = channelID < 0 || channelID >= CurrentReadHeader.getIndexFromSlowChannelID.Length ? (short)-1 : CurrentReadHeader.getIndexFromSlowChannelID[channelID];

                                    // File indexes of 1024 or more are also treated as unlisted:
                                    // warned about once, never stored or printed.
                                    if (fileIndex < 0 || fileIndex >= 1024)
                                    {
                                        if (!unknownChannelIDFound)
                                            MessageBox.Show("Warning: Found slow data block with channel ID " + channelID.ToString() + " not listed in header.  Will not be displayed.");
                                        unknownChannelIDFound = true;
                                    }
                                    else
                                    {
                                        // Starting at the opposite extremes lets the first sample
                                        // set both. If samples are not parsed, these extremes are
                                        // what StoreContinuousBlock receives.
                                        short maxVoltage = short.MinValue;
                                        short minVoltage = short.MaxValue;
                                        print = true;
                                        // & binds tighter than ||. Since print was just set,
                                        // samples are kept when printing, or when storing
                                        // everything without skipping continuous data.
                                        wantContinuousBlockSaved = (printText & print || (scanMode == ScanMode.StoreEverythingAllowedBySelectiveLoadParameters && !skipContinuousData));
                                        if (dataWords > 0)
                                        {
                                            try
                                            {
                                                if (wantContinuousBlockSaved)  // print text, and we want to know data values OR selective load parameters say we want to know
                                                {
                                                    ContinuousBlock = new short[dataWords];
                                                    for (int i = 0; i < dataWords; i++)
                                                    {
                                                        // Example: "EEG/LFP,2000,1,7,8," splits into 6
                                                        // fields, so dataWords starts at 3. The empty field
                                                        // at i = 2 cuts it to 2, and the first two samples
                                                        // are copied into a shorter block.
                                                        if (s[3 + i].Length == 0)
                                                        {
                                                            // some CSV files apparently have a spurious comma at the end of a data line
                                                            // so the reported length is longer than the data length.  must correct for that now
                                                            short[] oldData = ContinuousBlock;
                                                            dataWords = i;
                                                            ContinuousBlock = new short[dataWords];
                                                            for (int j = 0; j < dataWords; j++)
                                                                ContinuousBlock[j] = oldData[j];
                                                            break;
                                                        }
                                                        // An unparseable sample becomes 0 and still counts
                                                        // toward the minimum and maximum.
                                                        short.TryParse(s[3 + i], out short val);

                                                        if (val > maxVoltage)
                                                            maxVoltage = val;
                                                        if (val < minVoltage)
                                                            minVoltage = val;
                                                        ContinuousBlock[i] = val;
                                                    }
                                                }
                                            }
                                            catch (Exception exc)
                                            {
                                                MessageBox.Show("Unparseable continuous waveform at timestamp " + longTimestamp.ToString() + "\r\n\r\n" + exc.Message + "\"");
                                                ReasonStopped = ReasonForStop.Error;
                                                break;
                                            }
                                        }

                                        // The sample count is added on every pass, but the block
                                        // is stored only while continuous counts are not yet
                                        // valid. The header entry at fileIndex must exist to
                                        // supply ExactAdFrequency.
                                        DataArray.EventAndContinuousCounts.AddContinuousBlockCount(fileIndex, dataWords);
                                        if (!DataArray.EventAndContinuousCounts.ContinuousCountsValid)
                                            DataArray.StoreContinuousBlock(fileIndex, channelID, dataWords, blockFileLocation, longTimestamp, ContinuousHeaderArray[fileIndex].ExactAdFrequency, (wantContinuousBlockSaved ? ContinuousBlock : null), maxVoltage, minVoltage);
                                    }
                                    break;

                                // Any other type is warned about once and is never printed or
                                // stored.
                                default:
                                    if (!unknownChannelIDFound)
                                        MessageBox.Show("Warning: found unrecognized event type " + tmpReadDataBlockHeader.Type.ToString());
                                    unknownChannelIDFound = true;

                                    fileIndex = 0;
                                    print = false;
                                    break;
                            }
                            if (printText && print)
                            {
                                // PrintText formats one row into sb. Each row it reports as ready
                                // is posted to the box asynchronously and counted in printCount.
                                if (PrintText(ref sb, csvLineNumber, WaveformFragment, ContinuousBlock, printUnsortedUnits, printInvalidatedUnits, printWaveformValues))
                                {
                                    rtbData.BeginInvoke(new Action<string>(rtbData.AppendText), sb.ToString());
                                    sb.Clear();
                                    printCount++;
                                }
                            }
                            // An Error set by any branch ends the scan after this line is handled.
                            if (ReasonStopped == ReasonForStop.Error)
                                break;
                        }

                        EventAggregator.UpdateProgressBar(0);
                        // Any stop other than EndOfFile returns here, so PostScan runs only after
                        // a complete read.
                        if (ReasonStopped != ReasonForStop.EndOfFile)
                            return ReasonStopped;
                    }
                    catch (Exception exc)
                    {
                        MessageBox.Show("Error: \"" + exc.Message + "\" while reading data. Cannot load file.");

                        EventAggregator.UpdateProgressBar(0);
                        return ReasonForStop.Error;
                    }
                    stopWatch.Stop();

                    // Hands over the largest block-end tick and the elapsed milliseconds measured
                    // since just before the lock.
                    PostScan(scanMode, group, largestTimestamp, stopWatch.ElapsedMilliseconds);
                    if (outstr.Length > 0 & printText)
                        rtbData.BeginInvoke(new Action<string>(rtbData.AppendText), outstr.ToString());
                    if (rtbData != null)
                        rtbData.BeginInvoke((MethodInvoker)(() => rtbData.Refresh()));
                    // Cleared again so that a stop request made near the end does not cancel the
                    // next scan.
                    StopReadFlag = false;

                }
                EventAggregator.TriggerUpdateMemoryReport();
                return ReasonStopped;
            }
            finally
            {
                // Runs for every return inside the try, including early ones, keeping entries
                // balanced with the increment above.
                entries--;
                EventAggregator.TriggerSetStatusText("");
            }
        }


        /// <summary>
        /// Seeks br to the block's recorded position and reads NumSamples 16-bit values, which
        /// BinaryReader decodes as little-endian. An existing sample array is reused and its
        /// min/max reset. A freshly allocated one keeps the block's earlier min/max, which are only
        /// widened. Any exception, such as running past the end of the stream, shows a message and
        /// returns false.
        /// </summary>
        unsafe public override bool ReadContinuousChannelData(EphysDataArray.ContinuousBlockInfo continuousBlockInfo)
        {
            try
            {
                br.BaseStream.Seek(continuousBlockInfo.FileLocation, SeekOrigin.Begin);
                if (continuousBlockInfo.RawQuantizedValues == null)
                    continuousBlockInfo.RawQuantizedValues = new short[continuousBlockInfo.NumSamples];
                else
                {
                    continuousBlockInfo.MaxSampleValueInBlock = short.MinValue;
                    continuousBlockInfo.MinSampleValueInBlock = short.MaxValue;
                }
                // Pins the sample array and the two min/max fields so the raw pointers stay valid
                // while values are written through them.
                fixed (short* tmpDataPtr = continuousBlockInfo.RawQuantizedValues)
                fixed (double* tmpMaxPtr = &continuousBlockInfo.MaxSampleValueInBlock, tmpMinPtr = &continuousBlockInfo.MinSampleValueInBlock)
                {
                    short* tmpPtr = tmpDataPtr;
                    for (int i = 0; i < continuousBlockInfo.NumSamples; i++)
                    {
                        short val = br.ReadInt16();
                        *tmpPtr++ = val;
                        if (val > *tmpMaxPtr)
                            *tmpMaxPtr = val;
                        if (val < *tmpMinPtr)
                            *tmpMinPtr = val;
                    }
                }
                return true;
            }
            catch (Exception exc)
            {
                MessageBox.Show("Error " + exc.Message + " reading sample data");
                return false;
            }
        }

        /// <summary>
        /// Expects exactly 8 fields: [1] name, [3] channel ID, [5] reference ID and [7] threshold.
        /// Returns false at end of file or on a line with another keyword, leaving that line in
        /// unparsedTextLine. Throws on a wrong field count or a non-integer value.
        /// </summary>
        override public bool ReadSpikeChannelHeader(int chan)
        {
            string line;
            string[] words;
            // True only for the first pass, so a saved line is offered once. Any "=" lines after
            // it are read from the stream and also saved.
            bool lineAlreadyRead = true;
            do
            {
                if (lineAlreadyRead && unparsedTextLine != null)
                    line = unparsedTextLine;
                else
                {
                    line = sr.ReadLine();
                    unparsedTextLine = line;
                    lineAlreadyRead = false;
                }
                if (line == null) return false;
                line = line.Trim();
            } while (line.StartsWith("="));
            words = line.Split(new char[] { ',' });
            if (!words[0].StartsWith("Spike channel name"))
                return false;
            if (words.Length != 8)
                throw new Exception("Error: spike channel header has " + words.Length.ToString() + " elements instead of 8");
            if (!int.TryParse(words[3], out int sID)) throw new Exception("Error: spike channel header has non-integer channel ID \"" + words[3] + "\"");

            if (SpikeHeaderArray[chan] == null)
            { // if we prescanned and already set these values, our data structure populting has completed
                // A new entry takes its point counts from the auxiliary values ReadHeader parsed;
                // an existing entry keeps its own.
                SpikeHeaderArray[chan] = new SpikeChanHeader() { NumPointsWaves = ((CSVFileHeader)CurrentReadHeader).NumPointsWaveAuxiliary, NumPointsPreThreshold = ((CSVFileHeader)CurrentReadHeader).NumPointsPreThresholdAuxiliary };
            }
            var shdr = SpikeHeaderArray[chan];
            shdr.Name = words[1];
            shdr.ChannelID = sID;

            if (!int.TryParse(words[5], out shdr.RefID))
                throw new Exception("Error: spike channel header for channel " + sID.ToString() + " has non-integer reference ID \"" + words[5] + "\"");
            // CSV headers carry no per-channel gain, so it is fixed at 1.
            shdr.ChannelSpecificGain = 1;
            if (!int.TryParse(words[7], out shdr.Threshold))
                throw new Exception("Error: spike channel header for channel " + sID.ToString() + " has non-integer threshold \"" + words[7] + "\"");


            // Marks the line as consumed, so the next reader reads a fresh one.
            unparsedTextLine = null;

            return true;
        }

        /// <summary>
        /// Expects exactly 4 fields: [1] name and [3] event ID. The entry is always replaced with a
        /// new EventHeader. The return and throw behaviour, and the use of unparsedTextLine, follow
        /// the spike reader.
        /// </summary>
        override public bool ReadEventHeader(int chan)
        {
            string line;
            string[] words;
            bool lineAlreadyRead = true;
            do
            {
                if (lineAlreadyRead && unparsedTextLine != null)
                    line = unparsedTextLine;
                else
                {
                    line = sr.ReadLine();
                    unparsedTextLine = line;
                    lineAlreadyRead = false;
                }
                if (line == null) return false;
                line = line.Trim();
            } while (line.StartsWith("="));
            words = line.Split(new char[] { ',' });
            if (!words[0].StartsWith("Event channel name"))
                return false;
            if (words.Length != 4)
                throw new Exception("Error: event channel header has " + words.Length.ToString() + " elements instead of 4");
            if (!int.TryParse(words[3], out int eID)) throw new Exception("Error: event channel header has non-integer channel ID \"" + words[3] + "\"");
            EventHeaderArray[chan] = new EventHeader();
            var ehdr = EventHeaderArray[chan];
            ehdr.Name = words[1];
            ehdr.EventID = eID;

            unparsedTextLine = null;

            return true;
        }

        /// <summary>
        /// Expects at least 8 fields: [1] name, [3] channel ID, [5] integer sample rate and [7]
        /// exact rate. The exact rate is parsed by double.TryParse with the current culture's
        /// number format. Every channel read here is marked enabled with gain 1.
        /// </summary>
        override public bool ReadContinuousChannelHeader(int chan)
        {
            string line;
            string[] words;
            bool lineAlreadyRead = true;
            do
            {
                if (lineAlreadyRead && unparsedTextLine != null)
                    line = unparsedTextLine;
                else
                {
                    line = sr.ReadLine();
                    unparsedTextLine = line;
                    lineAlreadyRead = false;
                }
                if (line == null) return false;
                line = line.Trim();
            } while (line.StartsWith("="));
            words = line.Split(new char[] { ',' });
            if (!words[0].StartsWith("EEG/LFP channel name"))
                return false;
            if (words.Length < 8)
                throw new Exception("Error: continuous channel header has " + words.Length.ToString() + " elements instead of 8");
            if (!int.TryParse(words[3], out int cID)) throw new Exception("Error: continuous channel header has non-integer channel ID \"" + words[3] + "\"");
            var chdr = ContinuousHeaderArray[chan] = new ContinuousChannelHeader();
            chdr.Name = words[1];
            chdr.ChannelID = cID;
            chdr.Enabled = 1;
            if (!int.TryParse(words[5], out chdr.AdSampleRateApproximate))
                throw new Exception("Error: continuous channel header for channel " + cID.ToString() + " has non-integer sample rate \"" + words[5] + "\"");
            chdr.ChannelSpecificGain = 1;
            if (!double.TryParse(words[7], out chdr.ExactAdFrequency))
                throw new Exception("Error: continuous channel header for channel " + cID.ToString() + " has non-numeric sample rate \"" + words[7] + "\"");
            unparsedTextLine = null;
            return true;
        }

        /// <summary>
        /// Parses the key/value lines at the top of the CSV into the shared FileHeader fields,
        /// keeping spike wave point counts in auxiliary fields that spike channel headers copy
        /// later.
        /// </summary>
        public class CSVFileHeader : DataStructuresBase.FileHeader
        {
            // primitive cast operations required because Int32 native operators do not assume null values if string is not in a parseable format
            private static int GetInt(string s, int defaultVal = 0) { if (!int.TryParse(s, out int ret)) ret = defaultVal;      return ret; }
            private static double GetDouble(string s, double defaultVal = 0) { if (!double.TryParse(s, out double ret)) ret = defaultVal;  return ret; }

            public CSVFileHeader() : base()
            {
            }
            /// <summary>
            /// Forwards the shared settings to the base constructor and keeps the two wave point
            /// counts, which the base constructor does not take.
            /// </summary>
            public CSVFileHeader(double adfreq,
                                int numSpikeChans,
                                int numEventchans,
                                int numSlowchans,
                                int numPointsWave,
                                int numPointsPreThreshold,
                                byte bitsPerData,
                                ushort spikeMagnitudeMV,
                                ushort slowMagnitudeMV,
                                ushort preAmpGain,
                                byte widebandOverheadBits,
                                byte trodalness,
                                string comment,
                                DateTime startTime)
            : base(adfreq, numSpikeChans, numEventchans, numSlowchans, bitsPerData, spikeMagnitudeMV, slowMagnitudeMV, preAmpGain, widebandOverheadBits, trodalness, comment, startTime)
            {
                NumPointsWaveAuxiliary = numPointsWave;
                NumPointsPreThresholdAuxiliary = numPointsPreThreshold;

            }

            protected override void Init()
            {
                // this values are NOT stored in a spike historian file

                MagicNumber = 0;
                Version = 0;
                Comment = "";

                base.Init(); // all the rest of these are saved within the file, so they can be initialized to zero
            }

            /// <summary>
            /// Reads lines until end of file, or until an "=" line after the fourth line. Each line
            /// is split on commas into a key and a value, and keys are matched by prefix, so
            /// "Sample rate (Hz) exact" must be tested before "Sample rate". Unknown keys are
            /// ignored. End of file still returns true; only an exception returns false.
            /// </summary>
            public override bool ReadHeader(StreamReader sr)
            {
                try
                {
                    string line;
                    int lineNumber = -1;
                    if (Trodalness == 0)
                    {
                        // spike historian CSV files do not contain trodalness.  Defaults to stereotrode, or at least very new
                        // multi-trodal spike historian CSV files would be manually changed to indicate correct trodalness.
                        // this has to be set to 1 for this condition to apply when making CSV files with spike historian
                        Trodalness = 1;
                    }
                    for (; ; )
                    {
                        line = sr.ReadLine();
                        if (line == null) return true;
                        lineNumber++;
                        line = line.Trim();
                        if (line.StartsWith("="))
                        {
                            // "=" lines among the first four (lineNumber 0 to 3) are skipped; the
                            // first one at lineNumber 4 or later ends the header.
                            if (lineNumber > 3) break;
                            continue;
                        }
                        string[] s = line.Split(new char[] { ',' });
                        if (s == null) continue;
                        // Lines without at least a key and a value are ignored.
                        if (s.Length < 2) continue;

                        string sub, data;
                        sub = s[0].Trim();
                        data = s[1].Trim();

                        // sub now is the subject of the data, and data is the actual data for that subject

                        if (sub.StartsWith("Sample rate (Hz) exact"))
                        {
                            ExactAdFrequency = GetDouble(data);
                        }
                        else if (sub.StartsWith("Sample rate"))
                        {
                            if (data.StartsWith("exact"))
                            {
                                // Example: "exact 40000.5" becomes "40000.5".
                                data = data.Remove(0, 6); // skip the first 6 characters, which is now blank
                                ExactAdFrequency = GetDouble(data);
                            }
                            else
                            {
                                // An integer rate sets all three frequencies. A value such as
                                // "40000.5" fails GetInt and sets them to 0, and a later
                                // exact-rate line can override ExactAdFrequency.
                                ExactAdFrequency = WaveformFreq = ADFrequency = GetInt(data);
                            }
                        }
                        else if (sub.StartsWith("Number of spike channels"))
                        {
                            NumSpikeChannels = GetInt(data);
                        }
                        else if (sub.StartsWith("Number of event channels"))
                        {
                            NumEventChannels = GetInt(data);
                        }
                        else if (sub.StartsWith("Number of EEG"))
                        {
                            NumContinuousChannels = GetInt(data);
                        }
                        else if (sub.StartsWith("Points per spike waveform"))
                        {
                            NumPointsWaveAuxiliary = GetInt(data);
                        }
                        else if (sub.StartsWith("Spike wave points pre-threshold"))
                        {
                            NumPointsPreThresholdAuxiliary = GetInt(data);
                        }
                        else if (sub.StartsWith("Recording Date"))
                        {
                            // The date is split on '/' as year/month/day and needs exactly three
                            // parts. Each part that fails to parse falls back to 1900, 1 or 1.
                            string[] o = data.Split(new char[] { '/' });
                            if (o.Length == 3)
                            {
                                Year = GetInt(o[0], 1900);
                                Month = GetInt(o[1], 1);
                                Day = GetInt(o[2], 1);
                            }
                        }
                        else if (sub.StartsWith("Recording Time"))
                        {
                            // The time is also split on '/', needing at least hour/minute/second,
                            // with milliseconds optional as a fourth part; "13/45/10/250" sets all
                            // four.
                            string[] o = data.Split(new char[] { '/' });
                            if (o.Length >= 3)
                            {
                                Hour = GetInt(o[0], 0);
                                Minute = GetInt(o[1], 0);
                                Second = GetInt(o[2], 0);
                                if (o.Length >= 4)
                                    StartTimeMilliseconds = (ushort)GetInt(o[3], 0);
                            }
                        }
                        else if (sub.StartsWith("Last timestamp in ticks"))
                        {
                            LastTimestampTicks = GetDouble(data);
                        }
                        else if (sub.StartsWith("Bits per sample (spikes)"))
                        {
                            BitsPerSpikeSample = (byte)GetInt(data);
                        }
                        else if (sub.StartsWith("Bits per sample (EEG"))
                        {
                            BitsPerSlowSample = (byte)GetInt(data);
                        }
                        else if (sub.StartsWith("Max voltage for spikes"))
                        {
                            double tmp = GetDouble(data);
                            // A whole number is stored as is with gain 1. Otherwise it is scaled
                            // by 1000 if the result is under 65535, else by 10. For example, 2.5
                            // becomes 2500 with gain 1000, and 70.25 becomes 702 with gain 10
                            // after the cast truncates. The EEG key below also writes PreAmpGain,
                            // so whichever of the two lines comes last sets the gain.
                            if (tmp == Math.Round(tmp))
                            {
                                SpikeMaxMagnitudeMV_singleSided = (ushort)tmp;
                                PreAmpGain = 1;
                            }
                            else if (tmp * 1000 < 65535)
                            {
                                PreAmpGain = 1000;
                                SpikeMaxMagnitudeMV_singleSided = (ushort)(tmp * 1000);
                            }
                            else if (tmp * 10 < 65535)
                            {
                                PreAmpGain = 10;
                                SpikeMaxMagnitudeMV_singleSided = (ushort)(tmp * 10);
                            }
                            else
                                SpikeMaxMagnitudeMV_singleSided = (ushort)tmp;
                        }
                        else if (sub.StartsWith("Max voltage for EEG"))
                        {
                            double tmp = GetDouble(data);
                            // Same scaling as for spikes, stored in the slow-channel magnitude.
                            if (tmp == Math.Round(tmp))
                            {
                                SlowMaxMagnitudeMV_singleSided = (ushort)tmp;
                                PreAmpGain = 1;
                            }
                            else if (tmp * 1000 < 65535)
                            {
                                PreAmpGain = 1000;
                                SlowMaxMagnitudeMV_singleSided = (ushort)(tmp * 1000);
                            }
                            else if (tmp * 10 < 65535)
                            {
                                PreAmpGain = 10;
                                SlowMaxMagnitudeMV_singleSided = (ushort)(tmp * 10);
                            }
                            else
                                SlowMaxMagnitudeMV_singleSided = (ushort)tmp;
                        }
                        else if (sub.StartsWith("Trodalness"))
                        {
                            // Sets both trodalness fields; an unparseable value falls back to 1.
                            Trodalness = DataTrodalness = (byte)GetInt(data, 1);
                        }

                    }

                    // Falls back to the integer rate when no exact rate was given, or when the
                    // exact rate did not parse.
                    if (ExactAdFrequency == 0)
                        ExactAdFrequency = ADFrequency;
                    // Starts the counts as matching the file; ReadDisplayAllHeaders checks this
                    // flag after scanning.
                    ChangedCountsFlag = false;
                    return true;
                }
                catch (Exception exc)
                {
                    MessageBox.Show("Error while reading CSV file header:\r\n\r\n" + exc.Message);
                    return false;
                }
            }

        } // end CSVFileHeader class

    }
}
