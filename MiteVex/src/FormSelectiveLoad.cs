/*
 * Reports which kinds of recording data the user ticked. All four boxes start checked, and OK and
 * Cancel close the form through their DialogResult.
 */
using System.Windows.Forms;
using ClassLibraryShared;

namespace MiteVex
{
    /// <summary>
    /// Asks which parts of a recording File > Load selective stores.
    /// </summary>
    public partial class FormSelectiveLoad : Form
    {
        public FormSelectiveLoad()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each read builds a fresh object from the current check boxes, so it should be read after
        /// ShowDialog returns.
        /// </summary>
        public FileBase.SelectiveLoadParameters Parameters
        {
            get
            {
                return new FileBase.SelectiveLoadParameters
                {
                    MakeSpikeTimestampsAvailable = checkBoxSpikeTimestamps.Checked,
                    MakeSpikeWaveformsAvailable = checkBoxSpikeWaveforms.Checked,
                    MakeEventDataAvailable = checkBoxEvents.Checked,
                    MakeContinuousDataAvailable = checkBoxContinuous.Checked,
                };
            }
        }
    }
}
