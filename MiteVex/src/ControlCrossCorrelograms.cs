/*
 * Builds two grids of panels, one cross-correlogram plot and one analysis plot per trodal group,
 * and places them in the two halves of a split container. The constructor subscribes to the
 * channel-change and file-close events of EventAggregator, and the designer's Dispose unsubscribes
 * them. A channel change then moves both grids to that group. Init calls CloseFile first, so
 * loading a new file replaces the grids instead of stacking them.
 */
using System.Windows.Forms;
using ClassLibraryShared;

namespace MiteVex
{
    /// <summary>
    /// The cross-correlograms of the chosen channel's sorted units, with the analysis grid of the
    /// same unit pairs beside them.
    /// </summary>
    partial class ControlCrossCorrelograms : UserControl
    {
        GridOfPanels<PanelCrossCorrPlot> crossCorrPlotGridArray;
        GridOfPanels<PanelAnalysisPlot> analysisPlotGridArray;

        public ControlCrossCorrelograms()
        {
            InitializeComponent();
            EventAggregator.ChangedSelectedChannel += EventAggregator_ChangedSelectedChannel;
            EventAggregator.ClosedFile += CloseFile;
        }

        /// <summary>One panel per trodal group in each grid; the chosen group's panel is shown.</summary>
        public void Init(DataStructuresBase plx)
        {
            CloseFile();
            crossCorrPlotGridArray = new GridOfPanels<PanelCrossCorrPlot>(plx.DataArray.GetNumTrodes(), plx, null, null, true);
            foreach (PanelCrossCorrPlot panel in crossCorrPlotGridArray.panelArray)
            {
                // Only the correlogram panels get this control as their control object; the
                // analysis panels are left without one.
                panel.SetControlObject(this);
            }
            analysisPlotGridArray = new GridOfPanels<PanelAnalysisPlot>(plx.DataArray.GetNumTrodes(), plx, null, null, true);
            splitContainerPlots.Panel1.Controls.Add(crossCorrPlotGridArray);
            splitContainerPlots.Panel2.Controls.Add(analysisPlotGridArray);
        }

        private void EventAggregator_ChangedSelectedChannel(EphysDataArray.TrodeGroupID chan)
        {
            // The null checks make a channel change that arrives before Init, or after CloseFile,
            // do nothing.
            crossCorrPlotGridArray?.ChooseFocus(chan);
            analysisPlotGridArray?.ChooseFocus(chan);
        }

        public void CloseFile()
        {
            // The grids are detached from the split panels before they are disposed, and the
            // fields are then nulled, so the channel handler skips until the next Init.
            splitContainerPlots.Panel1.Controls.Clear();
            splitContainerPlots.Panel2.Controls.Clear();
            crossCorrPlotGridArray?.Dispose();
            analysisPlotGridArray?.Dispose();
            crossCorrPlotGridArray = null;
            analysisPlotGridArray = null;
            textBoxStatus.Text = "";
        }
    }
}
