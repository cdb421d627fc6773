using System.Drawing;

namespace MiteVex {

  partial class PanelCrossCorrPlot {
    /// <summary>
    /// Draws the focused group's cross-correlograms: row and column n stand for unit n + 1, and
    /// only the cells on and above the diagonal get a histogram (the autocorrelograms on the
    /// diagonal in their unit's colour), then the focus frame.
    /// </summary>
    void DrawHistograms(Graphics g, bool reDraw) {
      var rc = ClientRectangle;
      if (gridInfoRef == null || gridInfoRef.PlxRef?.DataArray == null)
        return;

      rc.Offset(1, 1);
      rc.Width -= 2;
      rc.Height -= 2;

      var td = gridInfoRef.PlxRef.DataArray.TrodeArray[TrodalIndex];
      var nUnits = td.GetHighestSortUnit();       // number of units 
      if (nUnits == 0)
        return;

      if (reDraw) {
        var histogramList = td.WireList[0].ChannelRasterData.crossCorrHistogram;
        bool fill = Preferences.Get(Preferences.PreferenceBoolean.FillHistograms);
        for (int row = 0; row < nUnits; row++) {
          for (int col = row; col < nUnits; col++) {
            var h = histogramList[row + 1, col + 1];
            plotHistograms(ref g, row == col ? row + 1 : 0, ref h, row, col, nUnits, fill);
          }
        }
      }

      if (!gridInfoRef.SingleGroupDisplay)
        g.DrawRectangle(HaveFocus ? ThickWhitePen : Pens.Gray, rc); // draw frame
    }
  }
}
