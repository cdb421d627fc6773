/*
 * Draws a scatter plot in which each spike is a dot placed by its two sort-point values, and lets
 * the user pan, zoom, hover over dots and draw polygons that reassign spikes to units. Raw sort
 * values become pixels through the magnification and offset held in the GridInformation shared by
 * all panels of a grid: x = Width/2 + factor·(xOffset + raw) and y = Height/2 − factor·(yOffset +
 * raw). The mouse-handling code inverts this mapping. A full redraw goes through
 * OnPaintBackground, which erases the panel, draws the axes and plots unsorted and then sorted
 * dots; a plain Paint redraws only polygons and labels. Hovering starts a background search that
 * fills the static spikeClosestToCursor array, and mouse-up ends a polygon and reclassifies
 * spikes. SetControlObject must run before painting or mouse input, because the static
 * controlObject it sets is read without a null check in most methods.
 */
namespace MiteVex
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Text;
	using System.Threading.Tasks;
	using System.Windows.Forms;
	using ClassLibraryShared;
	using static ClassLibraryShared.DataStructuresBase;
	using static ClassLibraryShared.EphysDataArray;
	using static ClassLibraryShared.EventAggregator;
	using static ClassLibraryShared.SortInformationGeneric;

	internal class PanelClusterPlot : PanelGenericPlot
	{
		/// <summary>
		/// Count of dots drawn in the current redraw. It is reset by each erase and shown in the
		/// top-right label.
		/// </summary>
		private int numPointsShowing = 0;
		/// <summary>
		/// Distance in pixels within which the cursor counts as near a vertex or a value.
		/// </summary>
		private const int CAPTURE_ZONE = 5;
		/// <summary>
		/// Last cursor position seen by MouseMove. IsCurrentCursorPositionNearBox reads it when no
		/// mouse event is at hand.
		/// </summary>
		private int latestCursorX = 0;
		private int latestCursorY = 0;
		/// <summary>
		/// Guards reads and writes of dotSearchTask between the UI thread and the search task's
		/// finally block.
		/// </summary>
		private object lockObjectTask = new object();
		private bool isDefiningPolygon = false;
		private Point mouseDownLocation;
		/// <summary>
		/// Static, so one SetControlObject call serves every cluster panel; the in-range checkbox,
		/// status box, zoom and sort buttons all come through it.
		/// </summary>
		private static ControlClusters controlObject;
		/// <summary>
		/// Counts dot searches started; MouseMove writes the count to the status box.
		/// </summary>
		private int scanCount = 0;
		/// <summary>
		/// Newest hover position, taken up by a search that is already running or by the restart in
		/// its finally block.
		/// </summary>
		private int restartX;
		private int restartY;
		private bool panning = false;
		private int prevPolygonX = 0;
		private int prevPolygonY = 0;
		private double startOffsetX;
		private double startOffsetY;
		private Task dotSearchTask = null;
		/// <summary>
		/// Set by MouseMove to ask a running search to start over at restartX/restartY.
		/// </summary>
		private bool triggerRestartDotSearch = false;
		/// <summary>
		/// Hovered spike for each wire, at slot TrodalIndex × trodalness + wire offset, shared by
		/// all panels. For example, group 3 with four wires uses slots 12 to 15.
		/// </summary>
		public static Spike[] spikeClosestToCursor = new Spike[256];
		private StringBuilder statusTextBuilder = new StringBuilder(2048);

		//----------------------------------------
		public PanelClusterPlot() : base()
		{
			// Dots are plotted only on the erase path in OnPaintBackground; Paint adds polygons
			// and labels on top of them.
			Paint += PanelClusterPlot_Paint;
			MouseMove += PanelClusterPlot_MouseMove;
			MouseDown += PanelClusterPlot_MouseDown;
			MouseClick += PanelClusterPlot_MouseClick;
			MouseLeave += PanelClusterPlot_MouseLeave;
			// With Overlay set, a full redraw goes to the back buffer rather than to the
			// background Graphics.
			Overlay = true;
			toolTipEntireWindow.SetToolTip(this, "Cluster plot. Each dot = one spike.\r\n\r\nUse mouse scroll wheel to zoom.\r\n\r\nClick-drag right mouse button to pan entire window");
			toolTipEntireWindow.AutomaticDelay = 500;
			ShowSizeGrip = false;
		}

		public void SetControlObject(UserControl _controlObject)
		{
			// Throws InvalidCastException if the control is not a ControlClusters.
			controlObject = (ControlClusters)_controlObject;
		}

		///<summary>Redraws the plot when only in-range spikes are shown, or when one of the sort axes of this channel uses prerecorded spike data.</summary>
		///<seealso cref="PanelClusterPlot_Paint"/>
		public override void UpdateSelectedRange() // used for "show all times" or "show only in-range spikes" radio buttons
		{
			bool hasTimeAxis = false;
			// Every link from the shared grid info down to this group's entry is checked before
			// use, so a panel created before data is loaded just skips the time-axis test.
			if (gridInfoRef != null && gridInfoRef.PlxRef != null && gridInfoRef.PlxRef.DataArray != null && gridInfoRef.PlxRef.DataArray.TrodeArray != null && TrodalIndex < gridInfoRef.PlxRef.DataArray.TrodeArray.Length)
			{
				var trodeGroup = gridInfoRef.PlxRef.DataArray.TrodeArray[TrodalIndex];
				SpikeChannel spikeChannel = trodeGroup.WireList[0];
				// Only the group's first wire decides the axis sort types; the plot and the search
				// also read only wire 0.
				hasTimeAxis = (spikeChannel.SortType1 == SortType.ByPrerecordedSpikeData || spikeChannel.SortType2 == SortType.ByPrerecordedSpikeData);
			}
			// With neither condition set, the plot does not depend on the selected range, so no
			// redraw is needed.
			if (controlObject.checkBoxShowInRange.Checked || hasTimeAxis)
			{
				InvalidateEraseRedraw();
			}
		}

		///<summary>
		///Erases the plot and draws the axes, plus the selected-region lines on axes sorted by prerecorded spike data.</summary>
		///<seealso cref="PanelClusterPlot_Paint"/>
		///<seealso cref="DrawClusters"/>
		///<seealso cref="PanelClusterPlot_MouseMove"/>
		private void EraseResetAndPaintAxes(Graphics g)
		{
			g.Clear(Color.Black);
			double rawRange = SORT_POINT_RANGE; //  http://en.wikipedia.org/wiki/Word_%28computer_architecture%29
			double factorX = GetRaw2PixelFactor(Width, rawRange, gridInfoRef.xMagnification);
			double factorY = GetRaw2PixelFactor(Height, rawRange, gridInfoRef.yMagnification);

			// The axes cross where raw value 0 lands after panning. For example, with Width 400
			// and xOffset 0 the vertical axis is at x = 200.
			double screenx = (Width / 2) + ((gridInfoRef.xOffset) * factorX);
			double screeny = (Height / 2) - ((gridInfoRef.yOffset) * factorY);

			numPointsShowing = 0;

			g.DrawLine(PanelGenericPlot.AxesPen, (int)screenx, 0, (int)screenx, Height - 1); // upright
			g.DrawLine(PanelGenericPlot.AxesPen, 0, (int)screeny, Width, (int)screeny); // sideways

			var trodeGroup = gridInfoRef.PlxRef.DataArray.TrodeArray[TrodalIndex];
			SpikeChannel spikeChannel = trodeGroup.WireList[0];
			// An axis sorted by prerecorded spike data gets two extra lines marking the selected
			// file region's bounds. Each bound is divided by the last timestamp and multiplied by
			// the raw range, then placed like a data point.
			if (spikeChannel.SortType1 == SortType.ByPrerecordedSpikeData)
			{
				screenx = (Width / 2) + (factorX * (gridInfoRef.xOffset + SelectedFileRegionTrackBarRange.SelectedMinIndex / gridInfoRef.PlxRef.CurrentReadHeader.LastTimestampTicks * rawRange));
				g.DrawLine(PanelGenericPlot.AxesPen, (int)screenx, 0, (int)screenx, Height - 1); // upright
				screenx = (Width / 2) + (factorX * (gridInfoRef.xOffset + SelectedFileRegionTrackBarRange.SelectedMaxIndex / gridInfoRef.PlxRef.CurrentReadHeader.LastTimestampTicks * rawRange));
				g.DrawLine(PanelGenericPlot.AxesPen, (int)screenx, 0, (int)screenx, Height - 1); // upright
			}
			if (spikeChannel.SortType2 == SortType.ByPrerecordedSpikeData)
			{
				screeny = (Height / 2) - (factorY * (gridInfoRef.yOffset + SelectedFileRegionTrackBarRange.SelectedMinIndex / gridInfoRef.PlxRef.CurrentReadHeader.LastTimestampTicks * rawRange));
				g.DrawLine(PanelGenericPlot.AxesPen, 0, (int)screeny, Width - 1, (int)screeny); // sideways
				screeny = (Height / 2) - (factorY * (gridInfoRef.yOffset + SelectedFileRegionTrackBarRange.SelectedMaxIndex / gridInfoRef.PlxRef.CurrentReadHeader.LastTimestampTicks * rawRange));
				g.DrawLine(PanelGenericPlot.AxesPen, 0, (int)screeny, Width - 1, (int)screeny); // sideways
			}

			// A thin gray frame marks the focused panel.
			if (HaveFocus)
			{
				g.DrawRectangle(PanelGenericPlot.BorderPenThinGray, ClientRectangle);
			}
		}

		///<summary>Handles graphics.Paint events</summary>
		///<seealso cref="EraseResetAndPaintAxes"/>
		///<seealso cref="DrawClusters"/>
		///<seealso cref="PanelClusterPlot_MouseMove"/>
		private void PanelClusterPlot_Paint(object sender, PaintEventArgs e)
		{
			DrawClusters(e.Graphics, false);
		}

		///<summary>Handles graphics.PaintBackGround events</summary>
		///<seealso cref="EraseResetAndPaintAxes"/>
		///<seealso cref="DrawClusters"/>
		///<seealso cref="PanelClusterPlot_MouseMove"/>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// ErasePending is read before the base erase, and the full plot is drawn only when it
			// was set.
			bool redraw = ErasePending();
			base.OnPaintBackground(e);
			if (redraw)
			{
				// Overlay is set in the constructor, so the full plot goes to the back buffer.
				Graphics frontG = Overlay ? GetBackBufferGraphics() : e.Graphics;
				DrawClusters(frontG, true);
			}
		}

		///<summary>Handles KeyDown Events</summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				isDefiningPolygon = false;
				SortInfo.CancelSortPolygon();
				Invalidate();
				Cursor = Cursors.Arrow;
			}
			base.OnKeyDown(e);
		}

		///<summary>Draws Data. Called from Paint, OnPaintBackground</summary>
		///<param name="reDraw">whether to redraw axes and erase, vs just drawing data points</param>
		///<seealso cref="EraseResetAndPaintAxes"/>
		///<seealso cref="PanelClusterPlot_Paint"/>
		///<seealso cref="OnPaintBackground"/>
		///<seealso cref="PanelClusterPlot_MouseMove"/>
		private void DrawClusters(Graphics g, bool reDraw)
		{
			Rectangle rectangle = ClientRectangle;
			// The pen comes from a fixed table indexed by channel modulo its length, so colours
			// repeat once channels outnumber pens.
			Pen penColor = PanelGenericPlot.PenTable[ChannelIndex % PanelGenericPlot.PenTable.Length];
			Pen penToUse = penColor;

			var trodeGroup = gridInfoRef.PlxRef.DataArray.TrodeArray[TrodalIndex];
			SpikeChannel spikeChannel = trodeGroup.WireList[0];
			if (reDraw)
			{
				numPointsShowing = 0;
				EraseResetAndPaintAxes(g);
			}
			// Data and polygons are skipped only when the grid shows a single group and this panel
			// is hidden.
			if (!gridInfoRef.SingleGroupDisplay || Visible)
			{
				double rawRange = SORT_POINT_RANGE; //  http://en.wikipedia.org/wiki/Word_%28computer_architecture%29
				double rawToPixelX = GetRaw2PixelFactor(Width, rawRange, gridInfoRef.xMagnification);
				double rawToPixelY = GetRaw2PixelFactor(Height, rawRange, gridInfoRef.yMagnification);
				if (reDraw)
				{
					// Channels without stored waveforms get the axes and polygons but no dots.
					if (spikeChannel.HaveStoredSpikeWaveforms)
					{
						int maxNumSpikes = Preferences.Get(Preferences.PreferenceInteger.MaxDraw);
						int skipSpikesStep = 1;
						// Dots are thinned only when every time is shown. For example, 250000
						// spikes with MaxDraw 100000 gives a step of 2, so every other spike is
						// visited. With the in-range filter on, the step stays 1 and the limit
						// below caps the count.
						if ((spikeChannel.NumTotalReadSpikes > maxNumSpikes) && !controlObject.checkBoxShowInRange.Checked)
						{
							skipSpikesStep = spikeChannel.NumTotalReadSpikes / maxNumSpikes;
						}
						penToUse = GetPen(-1, false);
						// The sort-point bounds are reset to empty extremes and are widened only
						// by sorted spikes in the second loop, including those outside the
						// selected range. Spikes the loop never reaches do not count.
						gridInfoRef.MaxSortPoint1 = double.MinValue;
						gridInfoRef.MinSortPoint1 = double.MaxValue;
						gridInfoRef.MaxSortPoint2 = double.MinValue;
						gridInfoRef.MinSortPoint2 = double.MaxValue;
						// First pass: unsorted spikes (negative unit ID) drawn in the pen for unit
						// −1, so sorted dots are painted over them.
						for (int spikeIndex = 0; spikeIndex < spikeChannel.NumTotalReadSpikes; spikeIndex += skipSpikesStep)
						{
							Spike spike = spikeChannel.Spikes[spikeIndex];
							if (spike.SortUnitID < 0)
							{
								SortPoint sp = spike.SpikeSortPoint;
								if (sp == null) // This isn't that helpful of a test given that the array directs to a structure of all zeroes instead.
								{
									// A null sort point ends the pass; the spikes after it are not
									// drawn.
									break;
								}
								if (controlObject.checkBoxShowInRange.Checked)
								{
									if (spike.TimestampTicks < SelectedFileRegionTrackBarRange.SelectedMinIndex)
									{
										continue;
									}
									if (spike.TimestampTicks > SelectedFileRegionTrackBarRange.SelectedMaxIndex)
									{
										// The pass ends at the first spike past the selected
										// region, so spikes after it are not visited.
										break;
									}
								}

								float screenx = (float)((Width / 2) + (rawToPixelX * (gridInfoRef.xOffset + sp.Sort1)));
								float screeny = (float)((Height / 2) - (rawToPixelY * (gridInfoRef.yOffset + sp.Sort2)));
								// A one-pixel vertical line stands in for a dot.
								g.DrawLine(penToUse, screenx, screeny, screenx, screeny + 1);
								numPointsShowing++;
								// Stops the first pass once more than MaxDraw dots are drawn.
								if (numPointsShowing > maxNumSpikes)
								{
									break;
								}
							}
						}
						// Second pass: sorted spikes, each drawn in its unit's pen. It records the
						// sort-point bounds before applying the range filter.
						for (int spikeIndex = 0; spikeIndex < spikeChannel.NumTotalReadSpikes; spikeIndex += skipSpikesStep)
						{
							Spike spike = spikeChannel.Spikes[spikeIndex];
							SortPoint sp = spike.SpikeSortPoint;
							if (spike.SortUnitID >= 0)
							{
								if (sp == null) // This isn't that helpful of a test given that the array directs to a structure of all zeroes instead.
								{
									break;
								}

								if (sp.Sort1 > gridInfoRef.MaxSortPoint1)
								{
									gridInfoRef.MaxSortPoint1 = sp.Sort1;
								}

								if (sp.Sort1 < gridInfoRef.MinSortPoint1)
								{
									gridInfoRef.MinSortPoint1 = sp.Sort1;
								}

								if (sp.Sort2 > gridInfoRef.MaxSortPoint2)
								{
									gridInfoRef.MaxSortPoint2 = sp.Sort2;
								}

								if (sp.Sort2 < gridInfoRef.MinSortPoint2)
								{
									gridInfoRef.MinSortPoint2 = sp.Sort2;
								}

								if (controlObject.checkBoxShowInRange.Checked)
								{
									if (spike.TimestampTicks < SelectedFileRegionTrackBarRange.SelectedMinIndex)
									{
										continue;
									}
									if (spike.TimestampTicks > SelectedFileRegionTrackBarRange.SelectedMaxIndex)
									{
										break;
									}
								}

								float screenx = (float)((Width / 2) + (rawToPixelX * (gridInfoRef.xOffset + sp.Sort1)));
								float screeny = (float)((Height / 2) - (rawToPixelY * (gridInfoRef.yOffset + sp.Sort2)));
								penToUse = GetPen(spike.SortUnitID, false);
								g.DrawLine(penToUse, screenx, screeny, screenx, screeny + 1);
								numPointsShowing++;
								// The count includes the first pass's dots, so the two passes
								// together stop after about twice MaxDraw.
								if (numPointsShowing > (maxNumSpikes * 2))
								{
									break;
								}
							}
						}
					}
				}
				// Polygons are drawn on every paint, not only on full redraws, so a polygon being
				// dragged out shows without replotting the dots. All of them use the pen for the
				// selected interspike panel.
				for (int i = 0; i < SortInfo.SortPolygonList.Count; i++)
				{
					penToUse = GetPen(SelectedInterspikePanel, false);
					Polygon poly = SortInfo.SortPolygonList[i];
					Polygon.Vertex prevVert = null;
					// Seeding a closed polygon with its last vertex draws the closing edge back to
					// the first vertex; an open polygon draws only the edges between consecutive
					// vertices.
					if (poly.IsClosed)
					{
						prevVert = poly.LastVertex;
					}

					foreach (Polygon.Vertex currVert in poly.Vertices)
					{
						if (prevVert != null)
						{
							int prevX = Clipped((int)((Width / 2) + (rawToPixelX * (gridInfoRef.xOffset + prevVert.X))), Width);
							int currX = Clipped((int)((Width / 2) + (rawToPixelX * (gridInfoRef.xOffset + currVert.X))), Width);
							int prevY = Clipped((int)((Height / 2) - (rawToPixelY * (gridInfoRef.yOffset + prevVert.Y))), Height);
							int currY = Clipped((int)((Height / 2) - (rawToPixelY * (gridInfoRef.yOffset + currVert.Y))), Height);
							g.DrawLine(penToUse, prevX, prevY, currX, currY);
						}
						prevVert = currVert;
					}
				}
			}

			if (!gridInfoRef.SingleGroupDisplay)
			{
				g.DrawRectangle(HaveFocus ? Pens.Red : Pens.Gray, rectangle);
			}

			// The label's channel ID is looked up from the group index times the file's
			// trodalness.
			g.DrawString("Channel " + gridInfoRef.PlxRef.GetChannelIDfromIndex(ChannelIndex * gridInfoRef.PlxRef.CurrentReadHeader.Trodalness), textFont, WhiteTextBrush, 3, 2);
			string num_points_string = numPointsShowing + " points";
			SizeF size = g.MeasureString(num_points_string, textFont);
			g.DrawString(num_points_string, textFont, WhiteTextBrush, Width - size.Width - 5, 0);
		}

		/// <remarks>This method is slow - takes a bit to react and re-make the selected-mode disappear.  It wouldn't matter so much if it weren't blocking the cursor.</remarks>
		private Spike FindDotNearCursor(int cursorX, int cursorY)
		{
			// Runs on a worker task started by startThreadedDotSearch and scans spikes in order
			// for the first dot within about 3 pixels of the cursor.
			TrodalGroup trodeGroup = gridInfoRef.PlxRef.DataArray.TrodeArray[TrodalIndex];
			SpikeChannel spikeChannel = trodeGroup.WireList[0];

			double rawRange = SORT_POINT_RANGE; //  http://en.wikipedia.org/wiki/Word_%28computer_architecture%29

			scanCount++;

			try
			{
				for (int spikeIndex = 0; spikeIndex < spikeChannel.NumTotalReadSpikes; spikeIndex++)
				{
					// A newer hover position restarts the scan from the first spike with the new
					// coordinates, so stale searches are not finished.
					if (triggerRestartDotSearch)
					{
						spikeIndex = 0;
						cursorX = restartX;
						cursorY = restartY;
						triggerRestartDotSearch = false;
					}
					Spike spike = spikeChannel.Spikes[spikeIndex];
					SortPoint sp = spike.SpikeSortPoint;
					// A null sort point clears every hover slot and returns at once, without
					// asking for a highlight redraw.
					if (sp == null) // This isn't that helpful of a test given that the array directs to a structure of all zeroes instead.
					{
						for (int n = 0; n < spikeClosestToCursor.Length; n++)
						{
							spikeClosestToCursor[n] = null;
						}
						return null;
					}
					if (controlObject.checkBoxShowInRange.Checked)
					{
						if (spike.TimestampTicks < SelectedFileRegionTrackBarRange.SelectedMinIndex)
						{
							continue;
						}
						if (spike.TimestampTicks > SelectedFileRegionTrackBarRange.SelectedMaxIndex)
						{
							break;
						}
					}
					// Same raw-to-pixel mapping as the plot, so a hit matches a drawn dot.
					float xPos = (float)((Width / 2) + (GetRaw2PixelFactor(Width, rawRange, gridInfoRef.xMagnification) * (gridInfoRef.xOffset + sp.Sort1)));
					float yPos = (float)((Height / 2) - (GetRaw2PixelFactor(Height, rawRange, gridInfoRef.yMagnification) * (gridInfoRef.yOffset + sp.Sort2)));
					float xDist = xPos - cursorX;
					float yDist = yPos - cursorY;
					float distSqrd = (xDist * xDist) + (yDist * yDist);
					// Squared distance under 10 means within about 3.16 pixels; for example,
					// offsets of 2 and 2 give 8 and count as a hit.
					if (distSqrd < 10) // Won't bother with the sqrt c'z it can get thrown off by rounding error from the floats, and either way, it's roughly proportional.
					{
						int trodalness = gridInfoRef.PlxRef.DataArray.Trodalness;
						int array_index = TrodalIndex * trodalness;
						// Slots are rewritten and a highlight redraw is requested only when the
						// hovered spike changes, so small moves over the same dot cause no redraw.
						if (spikeClosestToCursor[array_index] != spike)
						{
							for (int chanOffset = 0; chanOffset < trodalness; chanOffset++)
							{
								// Each wire's spike at the same index is stored, provided that
								// wire and index exist.
								if (trodeGroup.WireList.Length > chanOffset && trodeGroup.WireList[chanOffset].Spikes.Length > spikeIndex)
								{
									spikeClosestToCursor[array_index + chanOffset] = trodeGroup.WireList[chanOffset].Spikes[spikeIndex];
								}
							}
							TriggerDrawHighlightedSpike(TrodalIndex);
						}
						return spike;
					}
				}
				// No hit clears all 256 slots, not just this group's, then requests a highlight
				// redraw so the old highlight goes away.
				for (int n = 0; n < spikeClosestToCursor.Length; n++)
				{
					spikeClosestToCursor[n] = null;
				}
				TriggerDrawHighlightedSpike(TrodalIndex);

				return null;
			}
			finally
			{
				// Clearing the task reference under the lock lets MouseMove start a new search
				// after this one returns or throws; a restart that came too late for the loop
				// starts that search here.
				lock (lockObjectTask)
				{
					dotSearchTask = null;
					if (triggerRestartDotSearch)
					{
						triggerRestartDotSearch = false;
						startThreadedDotSearch(restartX, restartY);
					}
				}
			}
		}


		private int Clipped(int pixels, int maxPlusOne)
		{
			return pixels;
		}

		/// <summary>
		/// True when val lies in the inclusive range between the bounds, widened by padding, with
		/// the bounds in either order. For example, IsBetween(5, 10, 2, 3) checks −1..13 and
		/// returns true.
		/// </summary>
		private bool IsBetween(int val, int bound1, int bound2, int padding)
		{
			if (bound1 < bound2)
			{
				if (val >= (bound1 - padding) && val <= (bound2 + padding))
				{
					return true;
				}
			}
			else
			{
				if (val >= (bound2 - padding) && val <= (bound1 + padding))
				{
					return true;
				}
			}
			return false;
		}

		private bool IsNear(int val, int target)
		{
			// Inclusive: a difference of exactly CAPTURE_ZONE counts as near.
			if (Math.Abs(val - target) <= CAPTURE_ZONE)
			{
				return true;
			}
			return false;
		}

		///<summary>Used to capture the mouse + changes cursor,
		///suggesting the user can drag</summary>
		public bool IsCurrentCursorPositionNearBox(out int _whichSortBoxIsNearbyZeroBased, out bool isJustOutsideVertex)
		{
			// Tests the last cursor position recorded by MouseMove and, as a side effect, sets the
			// cursor shape; the vertex index is discarded.
			return IsNearPolygon(latestCursorX, latestCursorY, out int whichVertexIsNearby, out _whichSortBoxIsNearbyZeroBased, out isJustOutsideVertex);
		}

		///<summary>Determines if a point is near a vertex of, or inside, a sort polygon</summary>
		///<param name="isJustOutsideVertex">True if the point is just outside the nearby vertex.</param>
		///<param name="whichSortBoxIsNearbyZeroBased">Identifies which polygon the point is near.</param>
		///<param name="whichVertexIsNearby">Identifies which vertex the point is near.</param>
		///<returns>True if the point is near or in a valid polygon, false otherwise.</returns>
		///<seealso cref="PanelClusterPlot_MouseDown"/>
		///<seealso cref="PanelClusterPlot_MouseMove"/>
		///<seealso cref="OnMouseUp"/>
		///<seealso cref="IsCurrentCursorPositionNearBox"/>
		private bool IsNearPolygon(int x, int y, out int whichVertexIsNearby, out int whichSortBoxIsNearbyZeroBased, out bool isJustOutsideVertex)
		{
			// Defaults mean nothing found, and are returned as they are when no polygon matches.
			whichVertexIsNearby = -1;
			whichSortBoxIsNearbyZeroBased = -1;
			isJustOutsideVertex = false;
			double rawRange = SORT_POINT_RANGE;
			// For each polygon, a vertex hit is tested first and the interior second, and the
			// first polygon that matches wins. Cursor positions are converted to raw units around
			// the panel centre, less the pan offset, as the vertices are stored.
			for (int nPoly = 0; nPoly < SortInfo.NumValidSortPolygons; nPoly++)
			{
				// The capture radius is CAPTURE_ZONE pixels converted with the x factor;
				// IsNearVertex receives that one radius for both axes.
				bool isNearVertex = SortInfo.SortPolygonList[nPoly].IsNearVertex(
					GetPixel2RawFactor(Width, rawRange, gridInfoRef.xMagnification) *
					(x - Width / 2) - gridInfoRef.xOffset,
					GetPixel2RawFactor(Height, rawRange, gridInfoRef.yMagnification) *
					((Height / 2) - y) - gridInfoRef.yOffset,
					GetPixel2RawFactor(Width, rawRange, gridInfoRef.xMagnification) *
					CAPTURE_ZONE,
					out int nearVertex,
					out bool justOutside
				);
				if (isNearVertex)
				{
					whichSortBoxIsNearbyZeroBased = nPoly;
					isJustOutsideVertex = justOutside;
					whichVertexIsNearby = nearVertex;
					break;
				}
				else if (whichVertexIsNearby >= 0)
				{
					whichSortBoxIsNearbyZeroBased = nPoly;
					break;
				}
				bool isInsidePolygon = SortInfo.SortPolygonList[nPoly].IsInsidePolygon(
					GetPixel2RawFactor(Width, rawRange, gridInfoRef.xMagnification) *
					(x - Width / 2) - gridInfoRef.xOffset,
					GetPixel2RawFactor(Height, rawRange, gridInfoRef.yMagnification) *
					((Height / 2) - y) - gridInfoRef.yOffset
				);
				if (isInsidePolygon)
				{
					whichSortBoxIsNearbyZeroBased = nPoly;
					break;
				}
			}

			// The cursor shows what a drag would do: NoMove2D just outside a vertex, Cross on a
			// vertex, SizeAll inside a polygon, and Arrow elsewhere.
			if (whichSortBoxIsNearbyZeroBased >= 0)
			{
				if (isJustOutsideVertex)
				{
					Cursor = Cursors.NoMove2D;
				}
				else if (whichVertexIsNearby >= 0)
				{
					Cursor = Cursors.Cross;
				}
				else
				{
					Cursor = Cursors.SizeAll;
				}
			}
			else
			{
				Cursor = Cursors.Arrow;
			}

			return (whichSortBoxIsNearbyZeroBased >= 0);
		}

		///<summary>Handles PanelClusterPlot_MouseDown events</summary>
		private void PanelClusterPlot_MouseDown(object sender, MouseEventArgs e)
		{
			switch (e.Button)
			{
			case MouseButtons.Left:
				// Both buttons bring the panel forward and are ignored while a polygon is being
				// drawn.
				BringToFront();

				if (isDefiningPolygon)
				{
					return;
				}

				// Start spike sorting mode
				if (mouseStatusUpdateType == UpdateType.Add || mouseStatusUpdateType == UpdateType.Remove || mouseStatusUpdateType == UpdateType.Invalidate)
				{
					mouseStatusWaveIdentificationMethod = WaveformIdentificationMethod.Region;
					mouseDownLocation = new Point(e.X, e.Y);
					SortInfo.DeleteAllSortPolygons();
					double rawRange = SORT_POINT_RANGE;
					double pixelToRawX = GetPixel2RawFactor(Width, rawRange, gridInfoRef.xMagnification);
					double pixelToRawY = GetPixel2RawFactor(Height, rawRange, gridInfoRef.yMagnification);
					// The first vertex is the click point converted to raw units about the panel
					// centre, less the pan offset, so it lines up with the dots.
					SortInfo.StartSortPolygon((pixelToRawX * (e.X - (Width / 2))) - gridInfoRef.xOffset, (pixelToRawY * ((Height / 2) - e.Y)) - gridInfoRef.yOffset, false);
					prevPolygonX = e.X;
					prevPolygonY = e.Y;
					Invalidate();
					isDefiningPolygon = true;
				}
				else
				{
					mouseDownLocation = new Point(e.X, e.Y);
					startOffsetX = gridInfoRef.xOffset;
					startOffsetY = gridInfoRef.yOffset;
					panning = true;
					Cursor = Cursors.SizeAll;
					StatusText(e.X, e.Y);
				}
				break;

			case MouseButtons.Right:
				BringToFront();

				if (isDefiningPolygon)
				{
					return;
				}

				mouseDownLocation = new Point(e.X, e.Y);
				startOffsetX = gridInfoRef.xOffset;
				startOffsetY = gridInfoRef.yOffset;
				panning = true;
				Cursor = Cursors.SizeAll;
				StatusText(e.X, e.Y);
				break;
			}
		}

		///<summary>Handles PanelClusterPlot_MouseClick events</summary>
		private void PanelClusterPlot_MouseClick(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left)
			{
				return;
			}

			StatusText(e.X, e.Y);
		}


		///<summary>Handles PanelClusterPlot_MouseMove events</summary>
		///<remarks>Updates window labels every time there is a mouse movement, if StatusText is enabled</remarks>
		private void PanelClusterPlot_MouseMove(object sender, MouseEventArgs e)
		{
			// Saved on every move for IsCurrentCursorPositionNearBox.
			latestCursorX = e.X;
			latestCursorY = e.Y;

			// While a sort mode is set and no polygon is under way, moving only updates the status
			// text. A right-drag started in that state does not pan.
			if (mouseStatusUpdateType != UpdateType.None && !isDefiningPolygon)
			{
				// cursor should be crossed arrows
				Cursor = Cursors.Cross;
				StatusText(e.X, e.Y);
			}
			else if (isDefiningPolygon)
			{
				double rawRange = SORT_POINT_RANGE;
				int deltaX = e.X - prevPolygonX;
				int deltaY = e.Y - prevPolygonY;
				// A vertex is added only after the cursor moves more than 2 pixels from the last
				// one. For example, a move from (100,100) to (101,101) is 1.41 and adds none,
				// while (103,100) is 3 and adds one.
				if (Math.Sqrt(deltaX * deltaX + deltaY * deltaY) > 2.0)
				{
					SortInfo.AddVertexToSortPolygon(Pixel2RawX(e.X, rawRange), Pixel2RawY(e.Y, rawRange));
					prevPolygonX = e.X;
					prevPolygonY = e.Y;
					Invalidate();
				}
			}
			else if (panning)
			{
				double rawRange = SORT_POINT_RANGE;
				// pan around the window, never zooming
				gridInfoRef.xOffset = startOffsetX + ((e.X - mouseDownLocation.X) * GetPixel2RawFactor(Width, rawRange, gridInfoRef.xMagnification));
				gridInfoRef.yOffset = startOffsetY + ((mouseDownLocation.Y - e.Y) * GetPixel2RawFactor(Height, rawRange, gridInfoRef.yMagnification));
				Cursor = Cursors.SizeAll;
				InvalidateEraseRedraw();
			}
			else
			{
				Cursor = Cursors.Arrow;
				// The position and restart flag are set before checking the task, so a search that
				// is already running picks up this position on its next spike.
				restartX = e.X;
				restartY = e.Y;
				triggerRestartDotSearch = true;
				try
				{
					bool startTask = false;
					lock (lockObjectTask)
					{
						// A new task starts only when none exists or the last one ran to
						// completion. Otherwise the running search handles the restart itself, or
						// its finally block starts one.
						startTask = (dotSearchTask == null || dotSearchTask.Status == TaskStatus.RanToCompletion);
					}
					if (startTask)
					{
						triggerRestartDotSearch = false;
						startThreadedDotSearch(e.X, e.Y);
					}
				}
				catch
				{
					// If the check throws, the search is started directly.
					triggerRestartDotSearch = false;
					startThreadedDotSearch(e.X, e.Y);
				}


			}
			// Replaces whatever StatusText wrote with the search count.
			controlObject.textBoxStatus.Text = scanCount.ToString();
		}

		private void startThreadedDotSearch(int cursorX, int cursorY)
		{
			// dotSearchTask is assigned here under the lock when called from FindDotNearCursor's
			// finally block, and without it when called from MouseMove.
			dotSearchTask = Task.Factory.StartNew(() =>
			{
				FindDotNearCursor(cursorX, cursorY);
			});
		}

		///<summary>Handles PanelClusterPlot_MouseUp events</summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (panning)
			{
				panning = false;
				Cursor = Cursors.Arrow;
			}

			// The sort mode is one-shot: releasing any button ends the polygon and, if a unit
			// panel is selected, reclassifies this channel's spikes inside it. The
			// reclassification is limited to the selected range when the in-range box is checked.
			// The mode then returns to None either way.
			if (mouseStatusUpdateType != UpdateType.None)
			{
				SortInfo.FinishSortPolygon();
				isDefiningPolygon = false;

				int selectedInterspikePanel = EventAggregator.SelectedInterspikePanel;
				if (selectedInterspikePanel >= 0)
				{
					gridInfoRef.PlxRef.ReclassifyAndUpdateHeaderCounts(
						new TrodeGroupID(ChannelIndex),
						(short)selectedInterspikePanel,
						mouseStatusUpdateType,
						controlObject.checkBoxShowInRange.Checked ? SelectedFileRegionTrackBarRange : null,
						mouseStatusWaveIdentificationMethod,
						0
					);

					// Polygons are deleted in both branches, so the sorting region never stays on
					// screen after release.
					SortInfo.DeleteAllSortPolygons(); // Remove the polygon from the cluster display that was used for sorting
					TriggerRefreshVisiblePlots();
				}
				else
				{
					SortInfo.DeleteAllSortPolygons();
				}
				mouseStatusUpdateType = UpdateType.None;
				mouseStatusWaveIdentificationMethod = WaveformIdentificationMethod.None;
				Cursor = Cursors.Arrow;
				controlObject.RefreshSortingButtons(new TrodeGroupID(ChannelIndex), selectedInterspikePanel);
			}

			// Reached in sort mode only after isDefiningPolygon has been cleared above, so this
			// finishes polygons drawn outside that path.
			if (e.Button == MouseButtons.Left)
			{
				if (isDefiningPolygon)
				{
					isDefiningPolygon = false;
					SortInfo.FinishSortPolygon();
					InvalidateEraseRedraw();
				}
			}

			if (e.Button == MouseButtons.Right)
			{
				// A right release cancels a polygon under way; otherwise it shows the context
				// menus. When both are set, both are shown.
				if (isDefiningPolygon)
				{
					isDefiningPolygon = false;
					SortInfo.CancelSortPolygon();
					Invalidate();
					Cursor = Cursors.Arrow;
				}
				else
				{
					Point pt = new Point(e.X, e.Y);
					if (gridInfoRef.SortBoxContextMenu != null)
					{
						gridInfoRef.SortBoxContextMenu.Show(this, pt);
					}
					if (gridInfoRef.RightClickMenu != null)
					{
						gridInfoRef.RightClickMenu.Show(this, pt);
					}
				}
			}

			base.OnMouseUp(e);
		}

		///<summary>Handles PanelClusterPlot_DoubleClick events</summary>
		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left)
			{
				return;
			}
			BringToFront();

			// A left double-click closes a polygon under way and redraws with it finished.
			if (isDefiningPolygon)
			{
				SortInfo.FinishSortPolygon();
				InvalidateEraseRedraw();
				isDefiningPolygon = false;
				return;
			}

			base.OnMouseDoubleClick(e);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			// The cursor is converted to raw units about the panel centre, without the pan offset,
			// and passed with a step of 0.25 to ZoomLog. Upward wheel motion zooms in and downward
			// zooms out.
			double x = (e.X - (Width / 2)) * GetPixel2RawFactor(Width, SORT_POINT_RANGE, gridInfoRef.xMagnification);
			double y = ((Height / 2) - e.Y) * GetPixel2RawFactor(Height, SORT_POINT_RANGE, gridInfoRef.yMagnification);
			if (e.Delta > 0)
			{
				controlObject.ZoomLog(0.25, x, y);
			}
			else
			{
				controlObject.ZoomLog(-0.25, x, y);
			}

			base.OnMouseWheel(e);
		}

		private void PanelClusterPlot_MouseLeave(object sender, EventArgs e)
		{
			Cursor = Cursors.Arrow;
		}

		///<summary>updates text box with status (channel and filter coordinates) for mouse click or movement
		///<seealso cref="PanelClusterPlot_MouseMove"/>
		///<seealso cref="PanelClusterPlot_MouseClick"/>
		///<seealso cref="PanelClusterPlot_MouseDown"/></summary>
		public override void StatusText(int x, int y)
		{
			// Only the focused, visible panel writes the status box, so panels do not overwrite
			// each other.
			if (!HaveFocus)
			{
				return;
			}
			if (Visible)
			{
				// Setting Length to 0 reuses the builder's buffer instead of allocating a new one
				// on each mouse move.
				statusTextBuilder.Length = 0;

				// The channel number shown is the zero-based index plus one.
				statusTextBuilder.Append("Channel " + (ChannelIndex + 1) + "\r\n\r\n");
				statusTextBuilder.Append("XOffset " + gridInfoRef.xOffset);
				if (controlObject != null)
					controlObject.textBoxStatus.Text = statusTextBuilder.ToString();
			}
		}
		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// PanelClusterPlot
			// 
			this.ResumeLayout(false);

		}
		#endregion
	}
}
