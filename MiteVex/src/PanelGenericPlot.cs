/*
 * Draws the per-channel plot panels of a grid: the generic base supplies static pens and brushes
 * picked by sort ID, focus tracking through the shared GridInformation and sibling panel array, a
 * full-screen toggle, and pixel-to-raw conversions. Init must run right after construction,
 * because it sets gridInfoRef and builds the pen tables that painting and colour lookups use. The
 * interspike subclass paints an interval histogram for its unit, with bars drawn into the back
 * buffer on erase and text and border on each paint. Its mouse handlers show per-bin tooltips and
 * zoom the shared x magnification.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

using ClassLibraryShared;

namespace MiteVex {

    /// <summary>A class designed to hold a single 'panel' in the panel of panels.</summary>
    class PanelGenericPlot : SizeablePanel, InterfacePanel {
		/// <summary>
		/// Arguments for SetFullScreenState; Toggle flips the shared SingleGroupDisplay flag
		/// instead of setting it.
		/// </summary>
		public enum PanelDisplayMode { SingleGroupDisplay, ExitFullScreen, Toggle };

		/// <summary>
		/// Shared grid state (focus index, magnification, offsets, data source); Init assigns it
		/// and substitutes a new GridInformation when given null.
		/// </summary>
		protected GridInformation			gridInfoRef;
		/// <summary>
		/// Sibling panels indexed by SubpanelIndex; AcquireFocus uses it to redraw the panel that
		/// loses focus.
		/// </summary>
		private   SizeablePanel[]			panelArrayRef;
		
        /// <summary>
        /// Parallel to colorTable: InitPenTables indexes this table with colorTable's index, so
        /// both must keep the same length (six here).
        /// </summary>
        private static readonly Color[] darkColorTable =
	        new Color[] { Color.DarkRed, Color.DarkGoldenrod, Color.Green, Color.DarkCyan, Color.Blue, Color.DarkViolet };
		private static readonly Color[] colorTable = 
			new Color[] { Color.Red, Color.Yellow, Color.FromArgb(0, 255, 0), Color.Cyan, Color.FromArgb(64, 64, 255), Color.Violet };

		public const int	BORDER_THICKNESS = 3;
		
		// Trodal-grouping support...
		public int TrodalIndex   => ChannelIndex / gridInfoRef.Trodalness;
        /// <summary>
        /// Splits ChannelIndex into trode and position; with Trodalness 4, channel 9 gives trode 2
        /// and element 1.
        /// </summary>
        protected int ElementInTrode   => ChannelIndex % gridInfoRef.Trodalness;

        /// <summary>
        /// Null until the first InitPenTables call, which Init makes; GetPen and GetBrush
        /// dereference these tables, so they need Init to have run.
        /// </summary>
        protected static Pen[]  PenTable;
		protected static Pen[]  DashedPenTable;
		protected static Pen[]  ThickPenTable;
		
		private static Brush[]  darkBrushTable;
		private static Brush[]  brushTable;
		
		public static			Pen DiagnosticTracePen			= new Pen(Color.Red, 1.0f);
		
		public static			Pen DarkGrayPen					= new Pen(Color.FromArgb(48, 48, 48), 1.0f);
		public static			Pen GrayPen						= new Pen(Color.DarkGray, 1.0f);
		public static			Pen ThickWhitePen				= new Pen(Color.White, 2.0f);
		public static			Pen ThickLightGrayPen			= new Pen(Color.LightGray, 2.0f);
		public static			Pen ThickDarkGrayPen			= new Pen(Color.Gray, 2.0f);
		public static			Pen ThickGrayPen				= new Pen(Color.DarkGray, 2.0f);
		public static			Pen ThickRedPen					= new Pen(Color.Red, 2.0f);

		public static			Pen BorderPenThinGray			= new Pen(Color.Gray);
		/// <summary>
		/// Drawn at twice BORDER_THICKNESS, that is 6 pixels wide.
		/// </summary>
		public static			Pen BorderPenWarning			= new Pen(Color.Red, BORDER_THICKNESS*2);
		public static           Pen BorderPenAudioFocus         = new Pen(Color.White, BORDER_THICKNESS);
        public static           Pen BorderPenAudioFocusNotRunning = new Pen(Color.Gray, BORDER_THICKNESS*2);
        public static           Pen BorderPenThickBlack         = new Pen(Color.Black, BORDER_THICKNESS);

        public static			Pen WhitePen					= new Pen(Color.White, 1.0f);
		public static			Pen AxesPen						= new Pen(Color.DimGray, 1.0f);
		public static			Pen TracePen					= new Pen(Color.Green, 1.0f);
		/// <summary>
		/// Two threshold pens; InitPenTables switches both to dotted lines.
		/// </summary>
		public static			Pen[] ThresholdPens				= new Pen[] { new Pen(Color.DarkGoldenrod, 1.0f), new Pen(Color.Sienna, 1.0f) };

		/// <summary>
		/// Eight entries: the first three differ and the remaining five all reuse ThickGrayPen.
		/// </summary>
		public static			Pen[] TracePenArray				= new Pen[] { ThickWhitePen, ThickLightGrayPen, ThickDarkGrayPen, ThickGrayPen, ThickGrayPen, ThickGrayPen, ThickGrayPen, ThickGrayPen };

		public static			Font textFont 					= new Font("Arial", 10.0f, FontStyle.Regular);

		protected static Brush   DarkGrayBrush					= new SolidBrush(Color.FromArgb(48, 48, 48));
		protected static Brush   WhiteTextBrush					= new SolidBrush(Color.White);
		protected static Brush   LightGrayTextBrush				= new SolidBrush(Color.LightGray);
		protected static Brush   GrayTextBrush					= new SolidBrush(Color.Gray);

		/// <summary>
		/// Stays -1 until assigned; in the interspike subclass 0 means the unsorted units and
		/// higher values pick a sorted unit.
		/// </summary>
		public int ChannelIndex = -1;

        /// <summary>
        /// Its Active flag follows the global tooltip setting, and the interspike subclass also
        /// flips it while a bin tooltip is showing.
        /// </summary>
        protected ToolTip				toolTipEntireWindow = new ToolTip();
		public IntPtr					Hdc = IntPtr.Zero;
		public IntPtr					cPen;
		public IntPtr					oldPen;
        public int SubpanelIndex = -1;	// index # of panel; used if multidisplay

		#region Construction time initialization
		/// <summary>
		/// Selectable and TabStop let the Focus() call in AcquireFocus give this panel keyboard
		/// focus.
		/// </summary>
		public PanelGenericPlot() {
			SetStyle(ControlStyles.Selectable, true);
			TabStop = true;

			toolTipEntireWindow.Active			= true;
			toolTipEntireWindow.AutomaticDelay	= 1000; 
			toolTipEntireWindow.AutoPopDelay	= 5000; 

			// event listeners...
			EventAggregator.ChangedEnabledToolTip += EventAggregator_ChangedEnabledToolTip;
		}
		private void EventAggregator_ChangedEnabledToolTip(bool enabled) {
			toolTipEntireWindow.Active = enabled;
		}
		/// <summary>
		/// The aggregator event is static and holds a reference to this panel, so unsubscribing
		/// here lets a disposed panel be released.
		/// </summary>
		protected override void Dispose(bool disposing) {
			EventAggregator.ChangedEnabledToolTip -= EventAggregator_ChangedEnabledToolTip;
			base.Dispose(disposing);
		}

		#region Sort Info handling stuff; need to have one initialized remotely...
		/// <summary>
		/// Follows the data source to the trode that owns this channel, using TrodalIndex.
		/// </summary>
		public SortInformationTrodalGroup SortInfo {
			get {
				return gridInfoRef.PlxRef.DataArray.TrodeArray[TrodalIndex].ChannelSortInfo;
			}
		}
		#endregion

		/// <summary>Create a set of pens for drawing the waveforms, with each pen having a different color.</summary>
		private static void InitPenTables() {
			// The null check builds the colour tables once for all panels; the dash and alignment
			// settings below run again on every Init, which only reapplies the same values.
			if (PenTable == null) {
				// init pen tables...
				PenTable		= new Pen[colorTable.Length];
				DashedPenTable	= new Pen[colorTable.Length];
				ThickPenTable	= new Pen[colorTable.Length];

				darkBrushTable	= new Brush[colorTable.Length];
				brushTable		= new Brush[colorTable.Length];

				// init pen styles...
				AxesPen.DashStyle			= System.Drawing.Drawing2D.DashStyle.Dash;

				int i = 0;
				foreach (Color color in colorTable) {
					PenTable[i]					= new Pen(colorTable[i], 1.0f);
					
					DashedPenTable[i]			= new Pen(color, 1.0f);
					DashedPenTable[i].DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;

					darkBrushTable[i]			= new SolidBrush(darkColorTable[i]);
					brushTable[i]				= new SolidBrush(color);

					// The post-increment advances i only after the last table for this colour is
					// filled.
					ThickPenTable[i++]			= new Pen(color, 3.0f);
				}
			}

			for (int i=0; i<ThresholdPens.Length; i++) {
				ThresholdPens[i].DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
			}

			// border pen styles are all-inside
			BorderPenThinGray.Alignment			= System.Drawing.Drawing2D.PenAlignment.Inset;
			BorderPenWarning.Alignment			= System.Drawing.Drawing2D.PenAlignment.Inset;
			BorderPenAudioFocus.Alignment		= System.Drawing.Drawing2D.PenAlignment.Inset;
		}
		#endregion

		/// <summary>Get the pen for a given channel.</summary>
		public Pen GetPen(int sortID, bool highlighted=false) {
			// Negative IDs map to dark gray, 0 to gray or white, and positive IDs wrap round the
			// six colours: sortID 7 gives (7-1)%6=0, red.
			if (sortID<0)
				return highlighted ? ThickGrayPen : DarkGrayPen;
			if (sortID==0)
				return highlighted ? ThickWhitePen : GrayPen;
			int whichColor = (sortID-1) % PenTable.Length;
			return highlighted ? ThickPenTable[whichColor] : PenTable[whichColor];
		}

		/// <summary>Get the brush for a given channel.</summary>
		public Brush GetBrush(int sortID) {
			if (sortID<0)
				return DarkGrayBrush;
			if (sortID==0)
				return GrayTextBrush;
			// Same wrap as GetPen; PenTable.Length equals brushTable's length, so sortID 8 gives
			// index 1, the yellow brush.
			return brushTable[(sortID-1) % PenTable.Length];
		}
		
		/// <summary> Determine if this panel has focus. </summary>
		public bool HaveFocus => gridInfoRef == null ? false : (gridInfoRef.FocusedPanelIndex == SubpanelIndex);


		#region Initialization & Focus functions...
		/// <summary> Perform necessary operations to set up the panel.</summary>
		/// <remarks> This needs to occur right after the class is created because there is no constructor that allows arguments.</remarks>
		public virtual void Init(GridInformation gridInfo, SizeablePanel[] _panelArray, int _subpanelIndex) {
            // Stored before InitPenTables and SubpanelIndex so later calls can rely on gridInfoRef
            // being set.
            gridInfoRef				= gridInfo;
			panelArrayRef			= _panelArray;
			if (gridInfoRef == null)
				gridInfoRef = new GridInformation();
            InitPenTables();
			SubpanelIndex = _subpanelIndex;
		}

		/// <summary>
		/// Takes keyboard focus, then records this panel as the grid's focused panel; the old and
		/// new panels are redrawn only on a real change and only when asked.
		/// </summary>
		public void AcquireFocus(bool invalidateWhenChangingFocus) {
            Focus();
			if (gridInfoRef != null) {
				int oldPanelIndex = gridInfoRef.FocusedPanelIndex;
				// use !=, because intuitively, changing focus should re-draw the new and old foci...
				if (oldPanelIndex != SubpanelIndex		// only force a refresh when is an actual change in panel focus.
						&& invalidateWhenChangingFocus	// maybe the invalidate should not happen for some tricky refreshing-related reasons.
					) {
					// FocusedPanelIndex below 0 means no panel had focus, so there is no old panel
					// to redraw.
					if (oldPanelIndex >= 0)
						panelArrayRef[oldPanelIndex].InvalidateEraseRedraw();
					InvalidateEraseRedraw();
				}
				// Updated even when no redraw was requested, so HaveFocus is correct on the next
				// paint.
				gridInfoRef.FocusedPanelIndex = SubpanelIndex;
			}
        }
		#endregion



		/// <summary>Send a status string to the status bar, based on raster-popup info.</summary>
		/// <param name="x">x position.</param>
		/// <param name="y">y position integer.</param>
		public virtual void StatusText(int x, int y) { }


		public virtual void UpdateSelectedRange() { }



		#region Fullscreen mode support...
		/// <summary> Set the panel to fullscreen mode or not; overridable...</summary>
		/// <param name="s"> Current display mode for the panel.</param>
		public void SetFullScreenState(PanelDisplayMode s) {
			// Claims focus without a redraw, so the panel switched to or from full screen is the
			// focused one.
			AcquireFocus(false);
			switch(s) {
				case PanelDisplayMode.SingleGroupDisplay:
					gridInfoRef.SingleGroupDisplay = true;
					break;
				case PanelDisplayMode.ExitFullScreen:
					gridInfoRef.SingleGroupDisplay = false;
					break;
				case PanelDisplayMode.Toggle:
					gridInfoRef.SingleGroupDisplay = !gridInfoRef.SingleGroupDisplay;
					break;
			}
		}
		#endregion

		#region Keyboard...

		/// <summary>
		/// Explicit interface member that lets InterfacePanel callers reach the base-class erase
		/// trigger.
		/// </summary>
		void InterfacePanel.TriggerErase() {
			base.TriggerErase();
		}
		
		#endregion

		#region Event Handling...
		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
		}
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Any click focuses the panel and redraws the old and new focus borders.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e) {
			AcquireFocus(true);
			base.OnMouseDown(e);
		}
		protected override void OnMouseDoubleClick(MouseEventArgs e) {
			SetFullScreenState(PanelDisplayMode.Toggle);
			base.OnMouseDoubleClick(e);
		}

		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove(e);
		}

		protected override void OnMouseLeave(EventArgs e) {
			base.OnMouseLeave(e);
		}
		#endregion

		/// <summary>
		/// Pixels per raw unit: 200 pixels over a range of 10 at magnification 2 gives 40.
		/// </summary>
		protected double GetRaw2PixelFactor (int pixelRange, double voltageRange, double softwareMagnification) {
			return (double)pixelRange / voltageRange * softwareMagnification;
		}
		protected double GetPixel2RawFactor (int pixelRange, double voltageRange, double softwareMagnification) {
			return voltageRange / pixelRange / softwareMagnification;
		}
		/// <summary>
		/// The origin is the panel centre: Width 200, range 10, magnification 1, offset 0 and pixel
		/// 150 give 0.05*(150-100) = 2.5; Width/2 uses integer division.
		/// </summary>
		protected double Pixel2RawX (int pixels, double range) {
			return GetPixel2RawFactor(Width, range, gridInfoRef.xMagnification) * (pixels - Width/2) - gridInfoRef.xOffset;
		}
		/// <summary>
		/// Y is inverted so that values rise upward: Height 100 and pixel 25 give a positive
		/// (50-25)*factor before the offset is subtracted.
		/// </summary>
		protected double Pixel2RawY (int pixels, double range) {
			return GetPixel2RawFactor(Height, range, gridInfoRef.yMagnification) * (Height/2 - pixels) - gridInfoRef.yOffset;
		}
	}


	#region InterspikePlot...
	/// <summary>
	/// Shows one unit's interspike interval histogram; ChannelIndex selects the unit within the
	/// trode group named by gridInfoRef.IsiChannelNumber.
	/// </summary>
	class PanelInterspikePlot : PanelGenericPlot {
		public PanelInterspikePlot() {
			Paint		+= new PaintEventHandler(PanelInterspikePlot_Paint);
			MouseMove	+= new MouseEventHandler(PanelInterspikePlot_MouseMove);
			Overlay		= true;	// Don't ever set this to false, because "Overlay" is always true in the intended method of use.

            ShowSizeGrip = false;	// Looks kludgey.

			toolTipHistogramBin.Active			= true;
			toolTipHistogramBin.AutomaticDelay	= 150; 
			toolTipHistogramBin.AutoPopDelay	= 5000; 

			// Overrides the base's 1000 ms delay for the whole-window tooltip, so the 150 ms bin
			// tooltip appears first.
			toolTipEntireWindow.AutomaticDelay	= 1500; 
		}

		ToolTip toolTipHistogramBin = new ToolTip();

		/// <summary>
		/// Last mouse position, used to ignore move events at an unchanged point.
		/// </summary>
		int oldx=0, oldy=0;

		int STRING_PADDING = 3;

		/// <summary>
		/// Reused for every status update and cleared at the start of StatusText.
		/// </summary>
		System.Text.StringBuilder statusTextBuilder = new System.Text.StringBuilder(2048);


		#region Refreshing methods...

		public override void UpdateSelectedRange() {
		}

		/// <summary>
		/// Paint passes reDraw false, so it adds only the border and labels; the histogram bars
		/// come from the background pass.
		/// </summary>
		void PanelInterspikePlot_Paint(object sender, PaintEventArgs e) {
			DrawHistograms(e.Graphics, false);
		}


		protected override void OnPaintBackground(PaintEventArgs e) {
			// ErasePending is read before the base call, and when an erase is pending the bars are
			// drawn into the back buffer (Overlay is always true here).
			bool updateBackbuffer = ErasePending();
			base.OnPaintBackground(e);
			if (updateBackbuffer) {
				Graphics g = (Overlay ? GetBackBufferGraphics() : e.Graphics);
				DrawHistograms(g, true);
			}
		}

		protected override void OnSizeChanged(EventArgs e) {
			base.OnSizeChanged(e);
		}

		#region Drawing method...
		void DrawHistograms(Graphics g, bool reDraw) {
			ClassLibraryShared.ISIhistogram[]	isiHistos;
			Rectangle							bounds;

			// The offset and the 2-pixel shrink keep the rectangle from 1 to Width-1, inside the
			// client area.
			bounds = base.ClientRectangle;
			bounds.Offset(1,1);
			bounds.Width  -= 2;
			bounds.Height -= 2;

			if (ChannelIndex == 0)
				toolTipEntireWindow.SetToolTip(this, "Interspike interval histogram, unsorted units.\r\n\r\nUse mouse scroll wheel to zoom.");
			else
				toolTipEntireWindow.SetToolTip(this, "Interspike interval histogram, unit " + DataStructuresBase.GetUnitName(ChannelIndex, false).ToUpper() + "\r\n" + "\r\nUse mouse scroll wheel to zoom");

            // Skips all drawing while no trode data is loaded.
            if ((gridInfoRef.PlxRef.DataArray.TrodeArray != null) && (gridInfoRef.PlxRef.DataArray.TrodeArray.Length > 0)) {
				// The trode group comes from the shared IsiChannelNumber, not this panel's
				// TrodalIndex, and the histograms are read from its first wire.
				int trodalIndex = gridInfoRef.IsiChannelNumber.TrodalGroupIndex;
				
				if ((gridInfoRef.PlxRef.DataArray.TrodeArray[trodalIndex] != null)) {
					var wire = gridInfoRef.PlxRef.DataArray.TrodeArray[trodalIndex].WireList[0];
					isiHistos = wire.ChannelRasterData.isiHistogram;
					// Panels whose unit index has no histogram draw nothing beyond the tooltip.
					if (ChannelIndex < isiHistos.Length) {
						if (reDraw)
							plotHistograms(ref g, ChannelIndex, ref isiHistos[ChannelIndex], Preferences.Get(Preferences.PreferenceBoolean.FillHistograms));
						// The border is left out in single-group display; the focused panel gets
						// the thick white pen.
						if (!gridInfoRef.SingleGroupDisplay)
							g.DrawRectangle(HaveFocus ? ThickWhitePen : Pens.Gray, bounds);

						// Running y position; each label moves it down by the text height plus
						// STRING_PADDING.
						int yz = 2;
						Brush textBrush = (ChannelIndex == 0) ? WhiteTextBrush : GetBrush(ChannelIndex);
						String toDisplay;
						if (ChannelIndex > 0) {
							toDisplay = "ISI, unit " + DataStructuresBase.GetUnitName(ChannelIndex, false).ToUpper();
						} else {
							toDisplay = "ISI, unsorted units";
						}
						SizeF sz = g.MeasureString(toDisplay, textFont);
						DrawRightAlignedText(g, toDisplay, textBrush, yz);
						yz += (int)(sz.Height) + STRING_PADDING;

						toDisplay = "# spikes: " + wire.NumCountedSpikes[ChannelIndex].ToString();
						sz = g.MeasureString(toDisplay, textFont);
						DrawRightAlignedText(g, toDisplay, textBrush, yz);
						yz += (int)(sz.Height) + STRING_PADDING;

						// The visible span shrinks with zoom: MaxBinMilliseconds 100 at
						// magnification 4 shows "0 - 25.0 ms".
						double endMs = wire.ChannelRasterData.isiHistogram[0].MaxBinMilliseconds / gridInfoRef.xMagnification;
						toDisplay = "0 - " + endMs.ToString("0.0") + " ms";
						DrawRightAlignedText(g, toDisplay, textBrush, yz);
						// Reuses the height measured for the spike-count line, which uses the same
						// font.
						yz += (int)(sz.Height) + STRING_PADDING;
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Places the text so that it ends at the panel's right edge.
		/// </summary>
		void DrawRightAlignedText(Graphics g, String txt, Brush textBrush, int ycoord) {
			SizeF textSize = g.MeasureString(txt, textFont);
			g.DrawString(txt, textFont, textBrush, Width-textSize.Width, ycoord);
		}

		/// <summary>
		/// Bin i sits at i*Width*mag/NumBins, so with 100 bins, Width 200 and magnification 2 bin
		/// 50 reaches x=200 and later bins fall off the right. Each step draws from the previous
		/// bin's x to the current one; bin 0 only sets the start point.
		/// </summary>
		protected void plotHistograms(ref Graphics g, int unit, ref ISIhistogram h, bool fill) {
			int oldxpos = 0, oldypos = 0, xpos, ypos;
			Pen whichPen = (unit == 0) ? WhitePen : GetPen(unit);
			Brush whichBrush = null;

			if (fill)
				whichBrush = (unit == 0) ? WhiteTextBrush : GetBrush(unit);

			for (int i=0; i<h.NumBins; i++) {
				xpos = (int)((float)i * (float) this.Width * gridInfoRef.xMagnification / h.NumBins);
				ypos = GetYcoordFromBin(h, i);
				if (i>0) {
					if (fill)
						g.FillRectangle(whichBrush, oldxpos, ypos, xpos-oldxpos, this.Height - 1);
					else
						g.DrawLine(whichPen, oldxpos, oldypos, xpos, ypos);
				}
				oldxpos = xpos;
				oldypos = ypos;
			}
			// Marks 1 ms on the zoomed axis: Width 200, magnification 1 and MaxBinMilliseconds 50
			// give x=4.
			int vertX = (int)(1d * gridInfoRef.xMagnification * (float)(this.Width) / h.MaxBinMilliseconds);
			g.DrawLine(AxesPen, vertX, 0, vertX, this.Height - 1);
			return;
		}

		/// <summary>
		/// An empty histogram puts every bar on the bottom row; otherwise the fullest bin reaches
		/// 90% of the height. Height 101, max 20 and count 10 give 100-10*100*0.9/20 = 55.
		/// </summary>
		int GetYcoordFromBin(ISIhistogram h, int binIndex) {
			int maxYCoord = this.Height - 1;
			if (h.MaxElementsInBin == 0)
				return maxYCoord;
			return (int)((double)(maxYCoord) - (h[binIndex] * (double)(maxYCoord) * 0.9/h.MaxElementsInBin));
		}

		void PanelInterspikePlot_MouseMove(object sender, MouseEventArgs e) {
			ClassLibraryShared.ISIhistogram[] isiHistos;

			// Work is done only when the pointer actually moved.
			if ((e.X != oldx) || (e.Y != oldy)) {
				if ((gridInfoRef.PlxRef.DataArray.TrodeArray != null) && (gridInfoRef.PlxRef.DataArray.TrodeArray.Length > 0)) {
					isiHistos = gridInfoRef.PlxRef.DataArray.TrodeArray[gridInfoRef.IsiChannelNumber.TrodalGroupIndex].WireList[0].ChannelRasterData.isiHistogram;
					// Inverse of the drawing scale: x 100, MaxBinMilliseconds 50, magnification 1
					// and Width 200 give 25 ms.
					double ms = e.X * isiHistos[0].MaxBinMilliseconds / gridInfoRef.xMagnification / Width;
					double binStartMs;
					int binIndex;
					// The bin lookup indexes the histograms with SubpanelIndex.
					int count = isiHistos[SubpanelIndex].GetCountFromMillisecond(ms, out binStartMs, out binIndex, HistogramMode.LeftJustify);

					int isiYpos = GetYcoordFromBin(isiHistos[SubpanelIndex], binIndex);
					// Within 30 pixels of the bar top, a non-empty bin shows its own tooltip and
					// hides the window tooltip; with a zero count both are left as they were.
					if (Math.Abs(e.Y - isiYpos) < 30) {
						if (count > 0) {
							toolTipHistogramBin.Active = true;
							toolTipHistogramBin.SetToolTip(this, "bin " + QuaneTia.Tools.formatValue(binStartMs/1000, 2, false) + "s" + "\r\n" + count.ToString() + " spikes");
							toolTipEntireWindow.Active = false;
						}
					} else {
						toolTipHistogramBin.Active = false;
						toolTipEntireWindow.Active = true;
					}
					StatusText(e.X, e.Y);
				}
			}
			// Stored on every event so the next move is compared with this position.
			oldx = e.X;
			oldy = e.Y;
		}

		/// <summary>Send a status string to the status bar, based on raster-popup info.</summary>
		/// <param name="x">x position.</param>
		/// <param name="y">y position integer.</param>
		public override void StatusText(int x, int y) {
            // Only the focused, visible panel builds status text.
            if (!HaveFocus)
                return;
			if (!Visible)
				return;

			statusTextBuilder.Length = 0;
			statusTextBuilder.Append("Channel " + (this.ChannelIndex+1).ToString() + "\r\n\r\n");

			// Same pixel-to-millisecond mapping as the mouse-move handler, based on histogram 0's
			// range.
			double ms = x * gridInfoRef.PlxRef.DataArray.TrodeArray[gridInfoRef.IsiChannelNumber.TrodalGroupIndex].WireList[0].ChannelRasterData.isiHistogram[0].MaxBinMilliseconds / gridInfoRef.xMagnification / Width;
			statusTextBuilder.Append("X: " + QuaneTia.Tools.formatValue(ms/1000, 2, false) + "s\r\n");
		}

		#endregion

		#region Interactive Support...
		/// <summary>Move this subwindow to the top layer when it's clicked.</summary>
		protected override void OnMouseDoubleClick(MouseEventArgs e) {
			// Non-left double-clicks are ignored; a left double-click raises the panel, then the
			// base handler toggles full screen.
			if (e.Button != MouseButtons.Left)
				return;
			BringToFront();	// Bring the panel to the front of the display.
			base.OnMouseDoubleClick(e);
		}

		/// <summary>
		/// The aggregator is notified before AcquireFocus, while FocusedPanelIndex still holds the
		/// old panel, and only on an actual change.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e) {
            BringToFront(); // Bring the panel to the front of the display.
            if (gridInfoRef.FocusedPanelIndex != SubpanelIndex)
				EventAggregator.OnChangedInterspikePanelFocus(null, SubpanelIndex);
			AcquireFocus(true);
		}

		protected override void OnMouseWheel(MouseEventArgs e) {
			// One wheel notch (Delta 120) changes magnification by 1, clamped to 1..10; all panels
			// are redrawn because the magnification is shared through gridInfoRef.
			gridInfoRef.xMagnification += (double)e.Delta/120;
			if (gridInfoRef.xMagnification < 1)
				gridInfoRef.xMagnification = 1;
			if (gridInfoRef.xMagnification > 10)
				gridInfoRef.xMagnification = 10;
			((GridOfPanels<PanelInterspikePlot>)gridInfoRef.GridOfPanelsRef).InvalidateEraseRedrawAll();
			base.OnMouseWheel(e);
		}
		#endregion

		private void InitializeComponent() {
			SuspendLayout();

			MouseUp += new MouseEventHandler(PanelInterspikePlot_MouseUp);

			ResumeLayout(false);
		}

		void PanelInterspikePlot_MouseUp(object sender, MouseEventArgs e) {

		}

		/// <summary>
		/// A right click opens the shared context menu at the click point when one is set.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e) {
			System.Drawing.Point point = new System.Drawing.Point(e.X, e.Y);
			if ((e.Button == MouseButtons.Right) && (gridInfoRef.RightClickMenu != null))
				gridInfoRef.RightClickMenu.Show(this, point);
		}
	}
	#endregion
}
