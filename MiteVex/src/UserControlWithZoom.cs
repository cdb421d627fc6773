/*
 * Zooms a grid of plot panels by keeping vertical magnification, and optionally horizontal
 * magnification, in the grid's shared GridInfo. Factor-based zooms are clamped to MINZOOM..MAXZOOM
 * and shift the offsets so that a chosen point stays fixed on screen. After each change, the zoom
 * text is refreshed through the control object and the panels are redrawn. gridArrayRef must be
 * assigned first, because ZoomLinear and SetZoomText use it without checking.
 */
using System;
using System.Windows.Forms;

namespace MiteVex
{
    class UserControlWithZoom<T> : UserControlWithToolTips where T : PanelGenericPlot, InterfacePanel, new()
    {
        public GridOfPanels<T> gridArrayRef;
        public bool zoomAffectsBothDimensions { get; set; }
        public double MAXZOOM = 1024, MINZOOM = 0.001;

        readonly IControlGeneric controlObj;
        public UserControlWithZoom(IControlGeneric _controlObj)
        {
            controlObj = _controlObj;
        }
        public void SetZoomText()
        {
            // With both axes zoomed, the geometric mean is shown, so y 4 and x 1 display "2.00".
            if (zoomAffectsBothDimensions)
                controlObj.SetZoomText(Math.Sqrt(gridArrayRef.GridInfo.yMagnification * gridArrayRef.GridInfo.xMagnification).ToString("0.00"));
            else
                controlObj.SetZoomText(gridArrayRef.GridInfo.yMagnification.ToString("0.00"));
        }
        /// <summary>
        /// Sets an absolute magnification without clamping and redraws only the selected panel.
        /// </summary>
        public void SetZoomAmount(double z)
        {
            if (gridArrayRef == null || gridArrayRef.GridInfo == null) return;
            gridArrayRef.GridInfo.yMagnification = z;
            if (zoomAffectsBothDimensions) gridArrayRef.GridInfo.xMagnification = z;
            gridArrayRef.UpdateStatusTextForSelectedPanel();
            gridArrayRef.InvalidateEraseRedrawSelectedPanel();
            SetZoomText();
        }
        public void ZoomLog(double logFactor, double xInvariant = 0, double yInvariant = 0)
        {
            // logFactor is a base-2 exponent: 1 doubles the zoom and -1 halves it.
            ZoomLinear(Math.Pow(2, logFactor), xInvariant, yInvariant);
        }
        public void ZoomLinear(double f, double xInvariant = 0, double yInvariant = 0)
        {
            if (zoomAffectsBothDimensions)
            {
                // Compute how the x offset must change to keep the xInvariant point invariant.
                double newXmag, oldXmag;
                newXmag = gridArrayRef.GridInfo.xMagnification * f;
                // The x value is clamped silently, with no message.
                if (newXmag > MAXZOOM) newXmag = MAXZOOM;
                if (newXmag < MINZOOM) newXmag = MINZOOM;
                oldXmag = gridArrayRef.GridInfo.xMagnification;
                gridArrayRef.GridInfo.xMagnification = newXmag;
                // Keeps xInvariant fixed; going from 1 to 2 with invariant 100 lowers the offset
                // by 50.
                gridArrayRef.GridInfo.xOffset -= (1 - oldXmag / newXmag) * xInvariant;
            }
            double newYmag, oldYmag;
            newYmag = gridArrayRef.GridInfo.yMagnification * f;
            if (newYmag > MAXZOOM)
            {
                newYmag = MAXZOOM;
                // The message appears only on the step that reaches the limit, not on later
                // attempts while already there.
                if (newYmag != gridArrayRef.GridInfo.yMagnification) MessageBox.Show("Reached maximum zoom");
            }
            if (newYmag < MINZOOM)
            {
                newYmag = MINZOOM;
                if (newYmag != gridArrayRef.GridInfo.yMagnification) MessageBox.Show("Reached minimum zoom");
            }
            oldYmag = gridArrayRef.GridInfo.yMagnification;
            gridArrayRef.GridInfo.yMagnification = newYmag;
            gridArrayRef.GridInfo.yOffset -= (1 - oldYmag / newYmag) * yInvariant;
            SetZoomText();
            gridArrayRef.InvalidateEraseRedrawAll();
        }
        public void SetDefaultZoom()
        {
            if (gridArrayRef == null) return;
            if (gridArrayRef.GridInfo.PlxRef.CurrentReadHeader == null) return;
            SetZoomAmount(Math.Pow(2, gridArrayRef.GridInfo.PlxRef.CurrentReadHeader.WidebandScaleFactorBits));
            gridArrayRef.InvalidateEraseRedrawAll();
        }
    }
}
