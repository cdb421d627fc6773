using ClassLibraryShared;
using QuaneTia;
using System.Drawing;
using System.Windows.Forms;

namespace MiteVex {
  using static ClassLibraryShared.EphysDataArray;

  partial class PanelCrossCorrPlot : PanelGenericPlot {
    /// <summary>
    /// Upper bound for xMagnification on the wheel.
    /// </summary>
    private readonly int MAX_ZOOM = 40; // Really need an up to 100x still but glitched when last mutliple line plots in CrossCorrelograms drawn, probably out of memory 

    private ControlCrossCorrelograms controlObject;
    private int oldx, oldy;
    private readonly ToolTip toolTip = new ToolTip();
    private readonly System.Text.StringBuilder statusTextBuilder = new System.Text.StringBuilder(2048);

    public PanelCrossCorrPlot() {
      // Handler is static-event based and is removed again in Dispose so a disposed panel is not
      // kept alive or repainted.
      ClassLibraryShared.EventAggregator.ClosedFile += EventAggregator_ClosedFile;
      this.Paint += PanelCrossCorrPlot_Paint;
      this.MouseMove += PanelCrossCorrPlot_MouseMove;

      Overlay = true;
      ShowSizeGrip = false;

      toolTip.Active = true;
      toolTip.AutomaticDelay = 150;
      toolTip.AutoPopDelay = 5000;
    }

    protected override void Dispose(bool disposing) {
      ClassLibraryShared.EventAggregator.ClosedFile -= EventAggregator_ClosedFile;
      base.Dispose(disposing);
    }

    private void EventAggregator_ClosedFile() {
      // Request an erase so the next background paint redraws the grid after the file closes.
      TriggerErase();
      Refresh();
    }

    public void SetControlObject(UserControl _controlObject) {
      controlObject = (ControlCrossCorrelograms)_controlObject;
    }

    public override void UpdateSelectedRange() {
    }

    private void PanelCrossCorrPlot_Paint(object sender, PaintEventArgs e) {
      DrawHistograms(e.Graphics, false);
    }

    protected override void OnPaintBackground(PaintEventArgs e) {
      bool erasePending = ErasePending();
      base.OnPaintBackground(e);
      if (erasePending) {
        var g = (Overlay ? GetBackBufferGraphics() : e.Graphics);
        DrawHistograms(g, true);
      }
    }

    /// <summary>
    /// Draws one histogram into cell (row, col) of a maxRowCol-square grid, centred on the cell's
    /// midline so bin NumBins/2 sits at zero lag.
    /// </summary>
    protected void plotHistograms(ref Graphics g, int unit, ref Histogram h, int row, int col, int maxRowCol, bool fill) {

      // used to be XtoPixel
      double x0 = col * Width / maxRowCol;
      // Horizontal centre of the cell, the zero-lag position; integer division happens before the
      // double conversion.
      double mx = col * Width / maxRowCol + Width / maxRowCol / 2;
      double x1 = (col + 1) * Width / maxRowCol;

      // used to be YtoPixel
      var y1 = (row + 1) * (Height - 1) / maxRowCol;
      // The magnification and the bin count are doubles, so the pixels per bin keep their
      // fraction; with Width 350, magnification 4, 100 bins and 4 units it is 3.5.
      double pixelsPerBin = Width * gridInfoRef.xMagnification / h.NumBins / maxRowCol; // 350 * 1 / 100 / 4 = 0.875

      double oldX = -1;
      int oldY = 0;
      Pen pen = (unit != 0 ) ? GetPen(unit,false) : WhitePen;
      Brush fillBrush = fill ? (unit != 0 ? GetBrush(unit) : WhiteTextBrush ) : null;

      for (int binIndex = 0; binIndex < h.NumBins; ++binIndex) {
        // Bins are laid out from the centre outward; at higher magnification outer bins fall
        // outside the cell and are skipped or end the loop.
        double XL = (int)(mx + (binIndex - h.NumBins / 2.0) * pixelsPerBin);
        if (XL < x0) continue;
        if (XL >= x1) break;
        
        var y2 = GetYcoordFromBin(h, binIndex, row, maxRowCol);

        if (fill) {
          // Width from truncated edges, plus one below, so adjacent filled bars leave no gaps.
          var wi = (int)(XL + pixelsPerBin) - (int)XL;
          g.FillRectangle(fillBrush, (int)XL, y2, wi+1, y1 - y2);
        }
        else {
          // A vertical step joins each bin to the previous one, but not before the first drawn
          // bin.
          if (oldX >= 0) {
            g.DrawLine(pen, (int)XL, oldY, (int)XL, y2);
          }
          g.DrawLine(pen, (int)XL, y2, (int)(XL + pixelsPerBin), y2);
        }

        oldX = XL;
        oldY = y2;
      }
      // Zero-lag axis through the cell centre, from the top of the row to its bottom.
      g.DrawLine(AxesPen, (int)mx, row * (Height - 1) / maxRowCol, (int)mx, y1);

    }

    private int GetYcoordFromBin(Histogram h, int binIndex, int row, int maxColRow) {

      if(maxColRow == 0)
        return 0;

      // The tallest bin reaches nine tenths of this height; with a cell height of 100 and h[i]
      // equal to the maximum, y is y1 - 90.
      var maxColRowH = (Height - 1) / maxColRow; // histogram height
      var y1 = (row + 1) * (Height - 1) / maxColRow;
      // An empty histogram puts every bin on the baseline and avoids dividing by zero.
      if (h.MaxElementsInBin == 0)
        return y1;
      return y1 - h[binIndex] * maxColRowH * 9 / (int)h.MaxElementsInBin / 10;
    }

    private void PanelCrossCorrPlot_MouseMove(object sender, MouseEventArgs e) {
      if (gridInfoRef == null || gridInfoRef.PlxRef?.DataArray == null)
        return;

      var td = gridInfoRef.PlxRef.DataArray.TrodeArray[TrodalIndex];

      if (e.X != oldx || e.Y != oldy) {

        var histogramList = td.WireList[0].ChannelRasterData.crossCorrHistogram;
        var nUnits = td.GetHighestSortUnit();       // number of units 
        if (nUnits == 0)
          return;

        // find which histogram this pixel corresponds to 
        int iTarget = e.X * nUnits / Width;
        int iReference = e.Y * nUnits / Height;
        // Only cells on or above the diagonal are drawn, so the hover ignores the rest.
        if (iReference <= iTarget) {
          // The histogram array is indexed from 1, matching unit numbers.
          Histogram h = histogramList[iReference+1, iTarget+1];

          double mx = iTarget * Width / nUnits + Width / nUnits / 2;
          double pixelsPerBin = Width * gridInfoRef.xMagnification / h.NumBins / nUnits; // 350 * 1 / 100 / 4 = 0.875
          
          // Signed lag of the pointer from the cell centre, negative to the left.
          double clickedXmilliseconds = (e.X - mx) / pixelsPerBin * h.BinWidthMilliseconds;

          // The bin under the pointer: its start, index and count.
          double hoveredBinStart;
          int hoveredBinIndex;
          int hoveredBinCount = h.GetCountFromMillisecond(clickedXmilliseconds, out hoveredBinStart, out hoveredBinIndex, HistogramMode.LeftJustify);
          double hoveredBinEnd = hoveredBinStart + h.BinWidthMilliseconds;

          // The y of that bin's bar top
          var binY = GetYcoordFromBin(h, hoveredBinIndex, iReference, nUnits);
          // Screen y grows downward, so e.Y > binY means the pointer is below the bar top, inside
          // the bar.
          if (e.Y > binY) {
            // Inside the bar the tooltip is active and shows the bin's centre in seconds
            toolTip.Active = true;
            toolTip.SetToolTip(this, "bin center " + Tools.formatValue((hoveredBinStart + h.BinWidthMilliseconds / 2.0) / 1000.0, 2) + "s\r\n" + hoveredBinCount + " spikes");
          } else {
            // Above the bar the tooltip is hidden
            toolTip.Active = false;
          }

          controlObject.textBoxStatus.Text = string.Format("bin time: {0:0.0} to {1:0.0}ms\r\n{2} spikes", hoveredBinStart, hoveredBinEnd, hoveredBinCount);
        }
      }

      oldx = e.X;
      oldy = e.Y;
    }

    public override void StatusText(int x, int y) {
      if (!HaveFocus) return;

      if (!Visible) return;

      statusTextBuilder.Length = 0;
      statusTextBuilder.Append("Channel " + (this.ChannelIndex + 1) + "\r\n\r\n");

      double ms = x * gridInfoRef.PlxRef.DataArray.TrodeArray[TrodalIndex].WireList[0].ChannelRasterData.isiHistogram[0].MaxBinMilliseconds / gridInfoRef.xMagnification / Width;
      statusTextBuilder.Append("X: " + Tools.formatValue(ms / 1000.0, 2) + "s\r\n");
    }

    protected override void OnMouseDoubleClick(MouseEventArgs e) {
      if (e.Button != MouseButtons.Left) return;
      BringToFront();
      base.OnMouseDoubleClick(e);
    }

    protected override void OnMouseDown(MouseEventArgs e) {
      BringToFront();
      if (gridInfoRef.FocusedPanelIndex != SubpanelIndex) {
        EventAggregator.OnChangedInterspikePanelFocus(null, SubpanelIndex);
      }
      AcquireFocus(true);
    }

    /// <summary>
    /// Magnification is capped at MAX_ZOOM, 40. The step per notch grows from 1 to 2 to 4 as zoom
    /// rises past 10 and 20, so one notch at 25 goes to 29.
    /// </summary>
    protected override void OnMouseWheel(MouseEventArgs e) {
      // Change sensitivity of xMagnification based on how close to ceiling the current xMagnification is

          int deltaModifier = e.Delta;
          // Allow them to get in closer to 100x if still have 10 multiple plots
          if (gridInfoRef.xMagnification > 20) {
            deltaModifier *= 4;
          }
          // Adjust sensitivity of controls the closer they are to 60x+ so that slight movement
          // of the mouse wheel does not make it jump straight to 100x because that can make the
          // application lose responsiveness until app actually closed (pulled from memory and CPU
          // because it is trying to draw so many lines) in extreme cases
          else if (gridInfoRef.xMagnification > 10) {
            deltaModifier *= 2;
          }

      gridInfoRef.xMagnification += (deltaModifier / 120);
      if (gridInfoRef.xMagnification < 1)
        gridInfoRef.xMagnification = 1;
      if (gridInfoRef.xMagnification > MAX_ZOOM) // Really need an up to 100x still but glitched when last multiple line plots in CrossCorrelograms drawn, probably out of memory 
        gridInfoRef.xMagnification = MAX_ZOOM;
      InvalidateEraseRedraw();

      base.OnMouseWheel(e);
    }
  }
}
