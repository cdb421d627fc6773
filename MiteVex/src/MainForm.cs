/*
 * Code behind the main window: it opens a recording with the reader that matches its extension,
 * hands that reader to the spike sorter and the cross-correlogram views, and closes it again. The
 * reader lives in plx, which is null whenever no recording is open, so the handlers that touch
 * data check it first. Opening always closes the current recording first, and closing the form
 * closes it too. The status bar labels are filled by handlers that the constructor attaches to
 * EventAggregator events, and the undo and redo items are handed to EventAggregator to enable.
 */
using System;
using System.IO;
using System.Windows.Forms;
using ClassLibraryShared;

namespace MiteVex
{
    /// <summary>
    /// The main window: menu, time-range bar, the views of the open recording and the status bar.
    /// </summary>
    public partial class MainForm : Form
    {
        /// <summary>
        /// Reader of the open recording, or null when none is open; it is set to null again when
        /// loading fails or the file is closed.
        /// </summary>
        DataStructuresBase plx;

        public MainForm(string fileName)
        {
            // Preferences must be read before any control asks for one.
            Preferences.Init();
            InitializeComponent();

            EventAggregator.UndoMenuItem = undoToolStripMenuItem;
            EventAggregator.RedoMenuItem = redoToolStripMenuItem;
            EventAggregator.SetStatusText += text => toolStripStatusLabelText.Text = text;
            // Byte counts are shifted right by 20 bits to give MB; for example, 3221225472 >> 20
            // is 3072, which N0 shows with a group separator.
            EventAggregator.UpdateMemoryReport += (available, total) =>
                toolStripStatusLabelMemory.Text = "Memory available: " + (available >> 20).ToString("N0") + " MB of " + (total >> 20).ToString("N0") + " MB";
            EventAggregator.TriggerUpdateMemoryReport();
            // Ticks the menu item for the mode EventAggregator already holds, so the menu matches
            // it from the start.
            SetTrodalMode(EventAggregator.TrodalDetectMode);

            // Opening waits for the Shown event, so the form is already on screen when loading
            // starts.
            if (!string.IsNullOrEmpty(fileName))
                Shown += (s, e) => OpenFile(fileName, new FileBase.SelectiveLoadParameters());
        }

        /// <summary>
        /// Opens a recording with the reader of its kind, after closing the open one. Returns
        /// false when the extension is unknown or the reader could not read the file.
        /// </summary>
        public bool OpenFile(string fileName, FileBase.SelectiveLoadParameters selectiveLoad)
        {
            // The old reader is closed while plx still refers to it, because the switch below
            // replaces plx.
            CloseFile();
            // ToLowerInvariant makes the match ignore case, so "REC.PLX" still picks the Plexon
            // reader.
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".plx": plx = new DataFilesPlexon(richTextBoxData); break;
                case ".csv": plx = new DataFilesCSV(richTextBoxData); break;
                case ".dat": plx = new DataJAGA_Dat(richTextBoxData); break;
                default:
                    MessageBox.Show("Cannot open \"" + fileName + "\": the file type is not recognized. Choose a .plx, .csv or .dat recording.");
                    return false;
            }
            Cursor = Cursors.WaitCursor;
            // The spike sorter does the loading; the cross-correlogram view is set up only if that
            // load succeeds.
            bool opened = controlSpikeSorter1.Init(plx, richTextBoxHeader, fileName, selectiveLoad);
            Cursor = Cursors.Default;
            if (!opened)
            {
                // Reset so that later menu actions and CloseFile treat the form as having no file
                // open.
                plx = null;
                return false;
            }
            controlCrossCorrelograms1.Init(plx);
            // The new panels' tooltips follow Options > Tooltips.
            EventAggregator.OnChangedEnabledToolTip(toolTipsToolStripMenuItem.Checked);
            Text = "MiteVex - " + Path.GetFileName(fileName);
            // The next file dialog opens in this folder (see AskForRecordingFile).
            Preferences.MostRecentlyAccessedFolder = Path.GetDirectoryName(Path.GetFullPath(fileName));
            return true;
        }

        public void CloseFile()
        {
            // With no file open this returns at once, so a second call, such as the one when the
            // form closes, does nothing.
            if (plx == null)
                return;
            // Listeners and the spike sorter are told before the reader itself is closed.
            EventAggregator.OnClosedFile();
            controlSpikeSorter1.CloseFile();
            plx.CloseFile();
            EventAggregator.SetEnableUndoMenuItem(false);
            EventAggregator.SetEnableRedoMenuItem(false);
            plx = null;
            richTextBoxHeader.Clear();
            richTextBoxData.Clear();
            Text = "MiteVex";
            EventAggregator.TriggerUpdateMemoryReport();
        }

        string AskForRecordingFile()
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Filter = "Recordings (*.plx;*.csv;*.dat)|*.plx;*.csv;*.dat|All files (*.*)|*.*";
                ofd.InitialDirectory = Preferences.MostRecentlyAccessedFolder;
                // Returns null on cancel, and the callers then do nothing.
                return ofd.ShowDialog(this) == DialogResult.OK ? ofd.FileName : null;
            }
        }

        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string fileName = AskForRecordingFile();
            if (fileName != null)
                OpenFile(fileName, new FileBase.SelectiveLoadParameters());
        }

        private void loadSelectiveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (FormSelectiveLoad form = new FormSelectiveLoad())
            {
                // The parameters are chosen before the file, so cancelling this dialog skips the
                // file dialog as well.
                if (form.ShowDialog(this) != DialogResult.OK)
                    return;
                string fileName = AskForRecordingFile();
                if (fileName != null)
                    OpenFile(fileName, form.Parameters);
            }
        }

        private void closeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CloseFile();
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void undoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // DataArray is passed by ref so Undo can replace it; the plots are redrawn only when
            // Undo returns true.
            if (plx != null && plx.UndoRedo.Undo(ref plx.DataArray))
                EventAggregator.TriggerRefreshVisiblePlots();
        }

        private void redoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (plx != null && plx.UndoRedo.Redo(ref plx.DataArray))
                EventAggregator.TriggerRefreshVisiblePlots();
        }

        private void buttonListData_Click(object sender, EventArgs e)
        {
            if (plx == null)
                return;
            plx.ScanData(true, checkBoxWaveformValues.Checked, checkBoxUnsortedUnits.Checked, checkBoxInvalidatedUnits.Checked,
                DataStructuresBase.ScanMode.Simple, null);
        }

        private void trodalModeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Each trodal-mode item carries its mode in Tag, so one handler serves all four items.
            SetTrodalMode((EventAggregator.TrodalDetectModeEnum)((ToolStripMenuItem)sender).Tag);
        }

        void SetTrodalMode(EventAggregator.TrodalDetectModeEnum mode)
        {
            EventAggregator.TrodalDetectMode = mode;
            // Works like radio buttons: only the item whose Tag equals mode stays checked.
            foreach (ToolStripMenuItem item in trodalModeToolStripMenuItem.DropDownItems)
                item.Checked = (EventAggregator.TrodalDetectModeEnum)item.Tag == mode;
        }

        private void toolTipsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            EventAggregator.OnChangedEnabledToolTip(toolTipsToolStripMenuItem.Checked);
        }

        private void preferencesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (FormPreferences form = new FormPreferences())
                form.ShowDialog(this);
        }

        private void registrationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Program.mainLicenseForm.ShowDialog(this);
            // The dialog hides itself instead of closing, and Mono then leaves its owner disabled.
            Enabled = true;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Exiting the window closes the recording the same way the Close menu item does.
            CloseFile();
            base.OnFormClosed(e);
        }
    }
}
