using System;
using System.Windows.Forms;
using ClassLibraryShared;

namespace MiteVex
{
    /// <summary>
    /// The spike panels' counterpart of ControlClusters: creates the grid of spike panels (one per
    /// wire), zooms them and shows their status.
    /// </summary>
    partial class ControlSpikes : UserControl, IControlGeneric
    {
        /// Reference to UserControlWithZoom object used to zoom the spike panels
        UserControlWithZoom<PanelSpikePlot> baseControl;
        GridOfPanels<PanelSpikePlot> gridArrayRef;
        Control parentControl;

        public ControlSpikes()
        {
            InitializeComponent();
            // Hovering a dot in the cluster plot (searched on a worker thread) redraws the waveforms
            // with that spike highlighted.
            EventAggregator.DrawHighlightedSpike += EventAggregator_DrawHighlightedSpike;
        }

        public void Init(out GridOfPanels<PanelSpikePlot> gridArray, DataStructuresBase plx, Control parentControl)
        {
            baseControl = new UserControlWithZoom<PanelSpikePlot>(this);
            gridArrayRef = new GridOfPanels<PanelSpikePlot>(plx.DataArray.SingleWireArray.Length, plx, null, null, true);
            gridArray = gridArrayRef;
            baseControl.gridArrayRef = gridArrayRef;
            this.parentControl = parentControl;
            baseControl.SetZoomText();
            AttachGrid();
        }

        public void ReInit()
        {
            gridArrayRef.ReInit(gridArrayRef.GridInfo.PlxRef.DataArray.SingleWireArray.Length);
            AttachGrid();
        }

        private void AttachGrid()
        {
            if (gridArrayRef.panelArray.Length > 0)
            {
                gridArrayRef.panelArray[0].SetControlObject(this);
            }
            parentControl.Controls.Clear();
            parentControl.Controls.Add(gridArrayRef);
        }

        public void SetZoomText(string s)
        {
            textBoxZoom.Text = s;
        }

        public void ZoomLog(double logFactor, double xInvariant, double yInvariant)
        {
            baseControl.ZoomLog(logFactor, xInvariant, yInvariant);
        }

        private void EventAggregator_DrawHighlightedSpike(int trodalIndex)
        {
            if (gridArrayRef != null && IsHandleCreated)
            {
                BeginInvoke((MethodInvoker)(() => gridArrayRef?.InvalidateEraseRedrawAll()));
            }
        }

        private void checkBoxShowInRange_CheckedChanged(object sender, EventArgs e)
        {
            gridArrayRef?.InvalidateEraseRedrawAll();
        }
    }
}
