namespace MiteVex
{
	using System.Windows.Forms;
	using ClassLibraryShared;
	using static ClassLibraryShared.EphysDataArray;

	///<summary>Settings shared by the panels within a GridOfPanels.
	///<para><seealso cref="GridOfPanels"/></para></summary>
	internal class GridInformation
	{
		public int FocusedPanelIndex = 0;
		public int Trodalness = 1;
		public bool SingleGroupDisplay = false;
		public bool UseWin32Graphics = false;
		public double xMagnification = 1.0;
		public double yMagnification = 1.0;
		/// <summary>
		/// Offsets are kept in raw feature units, not pixels, so a pan keeps its place when the
		/// magnification changes.
		/// </summary>
		public double xOffset = 0;
		public double yOffset = 0;
		public bool Paused = false;
		public TrodeGroupID IsiChannelNumber = new TrodeGroupID(0);
		/// <summary>
		/// These bounds hold the extent of sorted spikes' sort points and are reset on every full
		/// redraw of the cluster plot.
		/// </summary>
		public double MaxSortPoint1;
		public double MinSortPoint1;
		public double MaxSortPoint2;
		public double MinSortPoint2;
		public DataStructuresBase PlxRef;
		public object GridOfPanelsRef; // Because the panel needs to be able to find the others (e.g.for cluster zoom, and get redrawn after sorting)
		public ContextMenuStrip RightClickMenu;
		public ContextMenuStrip SortBoxContextMenu;
	}
}
