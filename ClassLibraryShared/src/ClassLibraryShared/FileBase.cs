/*
 * Base class for file access, holding one read stream and one binary writer. A read file opens as
 * a FileStream wrapped by either a BinaryReader or a StreamReader. A write file opens as its own
 * FileStream wrapped by a BinaryWriter that WriteBinary, Flush, CloseForWriting and Delete share.
 * The writing methods and IsOpenForWriting run under lock(this), so threads that write and close
 * are serialized; the reading methods take no lock. Failures to open, close or delete are shown in
 * a MessageBox and reported as false, not thrown. The nested parameter classes carry save and load
 * options, and ReadDisplayAllHeaders is a virtual hook that returns false here.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;
using ClassLibraryShared;
using System.Security.Cryptography;
namespace ClassLibraryShared
{
    public class FileBase
    {
        // utility for reading strings with embedded 0 padding
        public static string ReadString(BinaryReader br, Int32 length)
        {
            // Reads exactly length bytes one at a time and keeps the characters only up to the
            // first zero byte, so the reader always ends just past the fixed-width field; for
            // example, length 8 with bytes 'a','b',0,'x',... gives "ab" and consumes 8 bytes.
            // Convert.ToChar maps each byte to the char with the same code.
            byte[] b = new byte[8];
            StringBuilder sbuf = new StringBuilder();
            bool foundEnd = false;
            for (Int32 i = 0; i < length; i++)
            {	// read character, ensure no embedded \0s in string
                // A read of 0 bytes means the stream ended inside the field, which throws instead
                // of returning a short string.
                if (br.Read(b, 0, 1) <= 0)
                {
                    throw new EndOfStreamException("Unexpected end of file");
                }
                if (!foundEnd && b[0] == 0)
                    foundEnd = true;
                if (!foundEnd)
                    sbuf.Append(Convert.ToChar(b[0]));
            }
            return sbuf.ToString();
        }

        /// <summary>
        /// Used in error messages and by Delete; Delete resets it to "".
        /// </summary>
        protected string currentWriteFilename = "";
        // buffer for reading files
        public string CurrentReadFilename { get; protected set; }
        /// <summary>
        /// Set false by each OpenForWriting and CloseForWriting, and set true by
        /// SignalHeadersFinished or by OpenForWriting when asked; WriteBinary does not check it.
        /// </summary>
        public bool allowDataWriting { get; private set; }
        public void SignalHeadersFinished() { allowDataWriting = true; }
        // set to size of output files
        public Int64 WriteFileSize = 0;

        protected Int64 dataStart = 0; // first byte of continuous values

        /// <summary>
        /// br or sr wraps fs, depending on the mode passed to OpenForReading; bw wraps its own
        /// separate stream.
        /// </summary>
        protected BinaryReader br;
        protected BinaryWriter bw;
        protected StreamReader sr;
        protected StreamWriter sw;
        protected FileStream fs;

        public bool IsOpenForWriting()
        {
            lock (this)
            {
                // Any exception while probing the writer counts as not open.
                try // race condition here because another thread could close the file while we're in here.  safest to do it all with a lock
                {
                    if (bw == null)
                        return false;
                    return bw.BaseStream.CanWrite;
                }
                catch
                {
                    return false;
                }
            }
        }

        public bool IsOpenForReading()
        {
            // True only in binary mode, because text mode leaves br null.
            return fs != null && br != null;
        }

        // open and retrieve general info about pl2 file

        public bool OpenForReading(string filename, bool isText = false)
        {
            // sr is nulled here because CloseFile does not touch it, so only the reader matching
            // isText is left set.
            CloseFile();
            br = null;
            sr = null;
            try
            {
                // FileShare.ReadWrite lets a file be opened while another handle is writing it.
                fs = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            }
            catch (Exception ex)
            {
                // On failure CurrentReadFilename keeps its previous value.
                MessageBox.Show("Error opening file " + filename + ": " + ex.Message + "\n");
                fs = null;
                return false;
            }
            CurrentReadFilename = filename;
            if (isText)
                sr = new StreamReader(fs);
            else
                br = new BinaryReader(fs);
            return true;
        }

        public Int64 GetFileSize()
        {
            // Returns -1 when no read file is set or it no longer exists; it asks the disk, not
            // the open stream, so it reflects a file that is still growing.
            if (CurrentReadFilename == null || CurrentReadFilename == "") return -1;
            if (!File.Exists(CurrentReadFilename)) return -1;
            FileInfo fi = new FileInfo(CurrentReadFilename);

            return fi.Length;
        }


        // close current pl2 file
        public virtual void CloseFile()
        {
            if (fs != null)
            {
                fs.Close();
                fs.Dispose();
                fs = null;
            }
            if (br != null)
            {
                br.Close();
                br = null;
            }
        }

        // open and prepare data structures for datafile
        // Will open to a newly created or cleared file
        // returns true iff success
        public bool OpenForWriting(string filepath, bool immediatelyAllowDataWriting, bool autoGenerateUniqueFilename)
        {
            lock (this)
            {
                allowDataWriting = false;
                // With autoGenerateUniqueFilename, an existing "run.pl2" leads to trying
                // "run_.pl2", then "run__.pl2", until an unused name is found.
                string baseName = Path.Combine(Path.GetDirectoryName(filepath), Path.GetFileNameWithoutExtension(filepath));
                string ext = Path.GetExtension(filepath);
                while (File.Exists(filepath) & autoGenerateUniqueFilename)
                {   // Late night hack: make a new filename if this one already exists.
                    baseName += '_';
                    filepath = baseName + ext;
                }
                // Any writer already open is closed before its replacement is created.
                if (bw != null)
                {
                    bw.Close();
                    bw = null;
                }
                try
                {
                    // FileMode.Create truncates an existing file, and FileShare.Read lets others
                    // read it during writing.
                    FileStream writeStream = new FileStream(filepath, FileMode.Create,
                        FileAccess.ReadWrite, FileShare.Read);
                    bw = new BinaryWriter(writeStream);
                    allowDataWriting = immediatelyAllowDataWriting;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error \"" + ex.Message + "\" encountered while opening file " + filepath +
                        " for writing");
                    // On failure bw stays null and WriteFileSize and currentWriteFilename keep
                    // their old values.
                    return false;
                }
                WriteFileSize = 0;
                currentWriteFilename = filepath;
                return bw != null;
            }
        }

        public bool WriteBinary(byte[] buf)
        {
            lock (this)
            {
                if (bw == null)
                    return false;
                try
                {
                    // WriteFileSize counts the bytes written since the last open; a failed write
                    // returns false without counting.
                    bw.Write(buf);
                    WriteFileSize += buf.Length;
                }
                catch
                {
                    return false;
                }
                return true;
            }
        }

        // finish file changes and close file
        public void CloseForWriting()
        {
            lock (this)
            {
                if (bw != null)
                {
                    try
                    {
                        // The finally block clears the writer state even when Flush or Close
                        // throws.
                        bw.Flush();
                        bw.Close();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error " + ex.Message + " trying to close file " + currentWriteFilename);
                    }
                    finally
                    {
                        bw = null;
                        WriteFileSize = 0;
                        allowDataWriting = false;
                    }
                }
            }
        }

        public void Flush()
        {
            lock (this)
            {
                if (bw != null)
                    bw.Flush();
            }
        }

        // close and delete file
        public void Delete()
        {
            // An open writer is closed first so the file can be deleted; the name is cleared
            // whether or not the delete succeeds.
            try
            {
                lock (this)
                {
                    if (bw != null)
                    {
                        this.CloseForWriting();
                    }
                    File.Delete(currentWriteFilename);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error " + ex.Message + " trying to delete file " + currentWriteFilename);
            }
            finally
            {
                currentWriteFilename = "";
            }
        }


        /// <summary>
        /// Reset restores every default except UseSecondsInsteadOfTicks, which Reset leaves
        /// unchanged.
        /// </summary>
        public class SelectiveSaveParameters
        {
            public SelectiveSaveParameters()
            {
                Reset();
            }
            public void Reset()
            {
                SkipInvalid = false;
                SkipUnsorted = false;
                SkipUnselectedItems = false;
                SaveSelectedTimeRangeOnly = false;
                UseRelativeTimestampsForSelectedTimeRange = true;
                SaveWaveforms = true;
            }

            public bool SkipInvalid;
            public bool SkipUnsorted;
            public bool SkipUnselectedItems;
            public bool SaveSelectedTimeRangeOnly;
            public bool UseRelativeTimestampsForSelectedTimeRange;
            public bool SaveWaveforms;
            public bool UseSecondsInsteadOfTicks;
        }

        /// <summary>
        /// Every kind of data is requested by default.
        /// </summary>
        public class SelectiveLoadParameters
        {
            public bool MakeSpikeTimestampsAvailable = true;
            public bool MakeSpikeWaveformsAvailable = true;
            public bool MakeEventDataAvailable = true;
            public bool MakeContinuousDataAvailable =true;  // will load continuous data, but only the 
                                                            // selected range (defined elsewhere)
            public SelectiveLoadParameters()
            {

            }

        }


        /// <summary>
        /// Returns false here; a derived class overrides it to read a file's headers and fill the
        /// list and text boxes.
        /// </summary>
        public virtual bool ReadDisplayAllHeaders(ListBox availableChannels, RichTextBox rtbHeaderText, string filename,
            SelectiveLoadParameters contents)
        {
            return false;
        }

    }

}
