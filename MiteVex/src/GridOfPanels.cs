using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ClassLibraryShared;

namespace MiteVex
{
    /// <summary>
    /// Holds the plot panels of one kind with their shared GridInformation, lays them out and
    /// redraws them. Panel i shows channel index i: a wire, a trodal group or a unit, as the panel
    /// type reads it.
    /// </summary>
    class GridOfPanels<T> : Control where T : PanelGenericPlot, new()
    {
        public enum LayoutStyle { Square, ConstrainRows }

        public readonly GridInformation GridInfo = new GridInformation();
        public T[] panelArray = new T[0];

        private LayoutStyle layoutStyle = LayoutStyle.Square;
        private int layoutRows;

        /// <param name="singleGroupDisplay">Show only the panels of the focused trodal group.</param>
        public GridOfPanels(int numPanels, DataStructuresBase plx, ContextMenuStrip rightClickMenu, ContextMenuStrip sortBoxMenu, bool singleGroupDisplay)
        {
            GridInfo.PlxRef = plx;
            GridInfo.RightClickMenu = rightClickMenu;
            GridInfo.SortBoxContextMenu = sortBoxMenu;
            GridInfo.SingleGroupDisplay = singleGroupDisplay;
            GridInfo.GridOfPanelsRef = this;
            Dock = DockStyle.Fill;
            // The panels create their windows when constructed; with the grid's window already
            // there, each one is placed in it (under Mono a hidden one is not moved there later).
            CreateHandle();
            CreatePanels(numPanels);

            EventAggregator.RefreshVisiblePlotPanels += RefreshVisiblePlotPanels;
            EventAggregator.ChangedTrackbarSelection += UpdateSelectedRange;
        }

        private void CreatePanels(int numPanels)
        {
            Controls.Clear();
            foreach (T panel in panelArray)
            {
                panel.Dispose();
            }
            panelArray = new T[numPanels];
            for (int i = 0; i < numPanels; i++)
            {
                panelArray[i] = new T();
                panelArray[i].ChannelIndex = i;
                panelArray[i].Init(GridInfo, panelArray, i);
            }
            Controls.AddRange(panelArray);
            if (GridInfo.FocusedPanelIndex >= numPanels)
            {
                GridInfo.FocusedPanelIndex = 0;
            }
            ArrangePanels();
        }

        /// <summary>Rebuilds the panels, for example after channels were added.</summary>
        public void ReInit(int numPanels)
        {
            CreatePanels(numPanels);
            InvalidateEraseRedrawAll();
        }

        /// <summary>With ConstrainRows, the panels are laid out in n rows.</summary>
        public void SetLayout(LayoutStyle style, int n)
        {
            layoutStyle = style;
            layoutRows = n;
            ArrangePanels();
        }

        /// <summary>
        /// Shows the panels (in single-group display only those of the focused group, one per wire
        /// at the grid's trodalness) in rows and columns that fill the grid.
        /// </summary>
        public void ArrangePanels()
        {
            var shown = new List<T>();
            int focusedGroup = panelArray.Length > 0 ? panelArray[GridInfo.FocusedPanelIndex].TrodalIndex : 0;
            foreach (T panel in panelArray)
            {
                if (!GridInfo.SingleGroupDisplay || panel.TrodalIndex == focusedGroup)
                {
                    shown.Add(panel);
                }
                else
                {
                    panel.Visible = false;
                }
            }
            // A panel is given its place before it is shown (a window can't have zero size).
            if (shown.Count > 0 && Width > 0 && Height > 0)
            {
                int rows = layoutStyle == LayoutStyle.ConstrainRows ? Math.Min(layoutRows, shown.Count) : (int)Math.Ceiling(Math.Sqrt(shown.Count));
                int columns = (shown.Count + rows - 1) / rows;
                for (int i = 0; i < shown.Count; i++)
                {
                    int row = i / columns, column = i % columns;
                    shown[i].Bounds = Rectangle.FromLTRB(column * Width / columns, row * Height / rows, (column + 1) * Width / columns, (row + 1) * Height / rows);
                    shown[i].Visible = true;
                }
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            ArrangePanels();
        }

        /// <summary>Focuses the first panel of the group (the group's panel where a panel is a group).</summary>
        public void ChooseFocus(EphysDataArray.TrodeGroupID id)
        {
            int index = id.TrodalGroupIndex * GridInfo.Trodalness;
            // A grid with fewer panels has nothing to show for this group.
            if (index >= panelArray.Length)
            {
                return;
            }
            GridInfo.FocusedPanelIndex = index;
            ArrangePanels();
            InvalidateEraseRedrawAll();
        }

        public void SetFullScreenMode(PanelGenericPlot.PanelDisplayMode mode)
        {
            if (panelArray.Length > 0)
            {
                panelArray[GridInfo.FocusedPanelIndex].SetFullScreenState(mode);
            }
            ArrangePanels();
        }

        /// <summary>Arms the sorting mode that the next polygon in a cluster plot or line across the waveforms applies.</summary>
        public void SetupMode(EventAggregator.UpdateType u)
        {
            EventAggregator.mouseStatusUpdateType = u;
        }

        public void InvalidateEraseRedrawAll()
        {
            foreach (T panel in panelArray)
            {
                panel.InvalidateEraseRedraw();
            }
        }

        public void InvalidateEraseRedrawSelectedPanel()
        {
            if (panelArray.Length > 0)
            {
                panelArray[GridInfo.FocusedPanelIndex].InvalidateEraseRedraw();
            }
        }

        public void UpdateStatusTextForSelectedPanel()
        {
            if (panelArray.Length > 0)
            {
                T panel = panelArray[GridInfo.FocusedPanelIndex];
                Point p = panel.IsHandleCreated ? panel.PointToClient(MousePosition) : Point.Empty;
                panel.StatusText(p.X, p.Y);
            }
        }

        /// <summary>
        /// Hidden panels get the erase too, so they show the new data when they are shown.
        /// </summary>
        public void RefreshVisiblePlotPanels()
        {
            InvalidateEraseRedrawAll();
        }

        private void UpdateSelectedRange()
        {
            foreach (T panel in panelArray)
            {
                panel.UpdateSelectedRange();
            }
        }

        protected override void Dispose(bool disposing)
        {
            EventAggregator.RefreshVisiblePlotPanels -= RefreshVisiblePlotPanels;
            EventAggregator.ChangedTrackbarSelection -= UpdateSelectedRange;
            EventAggregator.ChangedSelectedChannel -= ChooseFocus;
            base.Dispose(disposing);
        }
    }
}
