/*
 * A plot panel for one electrode's sorted units. A paint with an erase pending outlines a grid of
 * cells, one row and column per unit, on or above the diagonal, then draws the frame; an ordinary
 * paint draws only the frame. Pointer moves to a new position rebuild a status string from the
 * channel number and a time taken from the pointer's x. The mouse wheel steps the shared x
 * magnification between 1 and 10 and requests a full erase and redraw. A mouse press brings the
 * panel forward and takes focus.
 */
using ClassLibraryShared;
using QuaneTia;
using System.Drawing;
using System.Windows.Forms;

namespace MiteVex {
  using static ClassLibraryShared.EphysDataArray;

  class PanelAnalysisPlot : PanelGenericPlot {

    /// <summary>
    /// The last pointer position seen, so a move that lands on the same pixel does no work.
    /// </summary>
    private int oldx, oldy;
    private ToolTip toolTip = new ToolTip();
    /// <summary>
    /// Reused by StatusText, which empties it before each build.
    /// </summary>
    private readonly System.Text.StringBuilder statusTextBuilder = new System.Text.StringBuilder(2048);

    public PanelAnalysisPlot() {
      this.Paint += PanelAnalysisPlot_Paint;
      this.MouseMove += PanelAnalysisPlot_MouseMove;

      Overlay = true;
      ShowSizeGrip = false;

      toolTip.Active = true;
      toolTip.AutomaticDelay = 150;
      toolTip.AutoPopDelay = 5000;
    }

    public override void UpdateSelectedRange() {
    }

    private void PanelAnalysisPlot_Paint(object sender, PaintEventArgs e) {
      DrawSpectrograms(e.Graphics, false);
    }

    protected override void OnPaintBackground(PaintEventArgs e) {
      // The pending flag is read first, and the cell grid is drawn only when an erase was pending.
      bool erasePending = ErasePending();
      base.OnPaintBackground(e);
      if (erasePending) {
        var g = (Overlay ? GetBackBufferGraphics() : e.Graphics);
        DrawSpectrograms(g, true);
      }
    }

    private void DrawSpectrograms(Graphics g, bool reDraw) {
      var rc = ClientRectangle;
      if (gridInfoRef == null || gridInfoRef.PlxRef?.DataArray == null)
        return;

      // Pulls each edge in by one pixel, so a 400 by 300 client area gives a frame at (1,1) that
      // is 398 wide and 298 high.
      rc.Offset(1, 1);
      rc.Width -= 2;
      rc.Height -= 2;

      var dataArray = gridInfoRef.PlxRef.DataArray;
      var td = dataArray.TrodeArray[TrodalIndex];

      var maxNumOfUnits = td.GetHighestSortUnit();       // number of units 
      // With no sorted unit nothing is drawn, not even the frame, and the divisions by the unit
      // count below never see zero.
      if (maxNumOfUnits == 0)
        return;

      if (reDraw) {
        for (int row = 1; row <= maxNumOfUnits; row++) { 
          // Rows span Height - 1 and columns Width - 1 so the bottom and right edges of the last
          // cells stay on screen; with Height 401 and 4 units, row 2 spans 100 to 200.
          int Y0 = (row - 1) * (Height - 1) / maxNumOfUnits;
          int Y1 = row * (Height - 1) / maxNumOfUnits;
          for (int col = 1; col <= maxNumOfUnits; col++) {
            int X0 = (col - 1) * (Width - 1) / maxNumOfUnits;
            int X1 = col * (Width - 1) / maxNumOfUnits;
            // Outlines only cells on or above the diagonal, so 3 units give 6 of the 9 cells.
            if (col >= row)
              g.DrawRectangle(WhitePen, X0, Y0, X1 - X0, Y1 - Y0);
          }
        }
      }

      // The frame is thick white when the panel has focus and gray otherwise.
      if (!gridInfoRef.SingleGroupDisplay)
        g.DrawRectangle(HaveFocus ? ThickWhitePen : Pens.Gray, rc); // draw frame
    }

    protected void plotSpectrograms(ref Graphics g, int unit, ref Histogram h, int row, int col, int maxRowCol, bool fill) {
      // used to be XtoPixel
      var col0 = col * Width / maxRowCol;
      var col1 = col * Width / maxRowCol;
      var colCenter = Width / maxRowCol / 2;
      var col2 = (col + 1) * Width / maxRowCol;

      // used to be YtoPixel
      var row1 = (row + 1) * (Height - 1) / maxRowCol;
      // The magnification and the bin count are doubles: with Width 350, 100 bins and 4 units the
      // result is 0.875.
      var pixelsPerBin = Width * gridInfoRef.xMagnification / h.NumBins / maxRowCol; // 350 * 1 / 100 / 4 = 0.875

      var pen = unit != 0 ? GetPen(unit, false) : WhitePen;
      var fillBrush = fill ? (unit != 0 ? GetBrush(unit) : WhiteTextBrush) : null;
    }

    private void PanelAnalysisPlot_MouseMove(object sender, MouseEventArgs e) {
      if (gridInfoRef == null || gridInfoRef.PlxRef?.DataArray == null)
        return;

      // Only a move to a new position runs, whether it changes x, y or both.
      if (e.X != oldx || e.Y != oldy) {

        var td = gridInfoRef.PlxRef.DataArray.TrodeArray[TrodalIndex];
        var histogramList = td.WireList[0].ChannelRasterData.crossCorrHistogram;
        StatusText(e.X, e.Y);
      }

      oldx = e.X;
      oldy = e.Y;
    }

    public override void StatusText(int x, int y) {
      if (!HaveFocus) return;

      if (!Visible) return;

      statusTextBuilder.Length = 0;
      statusTextBuilder.Append("Channel " + (this.ChannelIndex + 1) + "\r\n\r\n");
      // Maps the pointer's x to milliseconds; with MaxBinMilliseconds 1000, magnification 2 and
      // Width 500, x 250 gives 250 ms, shown as 0.25 s.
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
      // The focus event is raised only when another subpanel holds focus, but AcquireFocus runs in
      // every case.
      if (gridInfoRef.FocusedPanelIndex != SubpanelIndex) {
        EventAggregator.OnChangedInterspikePanelFocus(null, SubpanelIndex);
      }
      AcquireFocus(true);
    }

    protected override void OnMouseWheel(MouseEventArgs e) {
      // Integer division by 120 means one notch adds 1, -240 subtracts 2, and a partial delta
      // under 120 adds nothing.
      gridInfoRef.xMagnification += (e.Delta / 120);
      if (gridInfoRef.xMagnification < 1)
        gridInfoRef.xMagnification = 1;
      if (gridInfoRef.xMagnification > 10)
        gridInfoRef.xMagnification = 10;
      InvalidateEraseRedraw();

      base.OnMouseWheel(e);
    }
  }
}
