/*
 * A WinForms panel that can keep its drawing in a persistent off-screen bitmap (overlay mode), and
 * can show a resize grip and a small check box. In overlay mode, OnPaintBackground builds the
 * bitmap and buffers lazily and erases only when an erase was requested. OnPaint then runs the
 * Paint handlers against the bitmap, and FinalizePaint copies it to the screen, so drawing
 * accumulates from one paint to the next. ScrollUp and ScrollLeft shift that kept image to make
 * room for new data. A size change disposes the buffers and requests an erase, and the next paint
 * rebuilds them.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace ClassLibraryShared
{
    public class SizeablePanel : Panel
    {
        /// <summary>
        /// The grip is drawn and draggable only while Dock is None.
        /// </summary>
        public bool ShowSizeGrip = false;
        public bool ShowCheckBox = false;
        /// <summary>
        /// Toggled by clicks inside the box; drawn as an X while ShowCheckBox is set.
        /// </summary>
        public bool IsChecked = false;

        readonly static Pen CheckBoxBorderPenThinGray = new Pen(Color.LightGray);
        /// <summary>
        /// With these values the check box spans x 18 to 30 and y 3 to 15 in client pixels, as
        /// computed in IsInCheckBox and DrawCheckBoxOnPanel.
        /// </summary>
        readonly static int CheckBoxSize = 15;
        readonly static int CheckBoxBorder = 3;
        readonly static int CheckBoxOffset = 15;

        private bool _overlay;


        readonly IntPtr windowHandle;

        /// <summary>
        /// Set when the next OnPaintBackground must clear the background; in overlay mode the kept
        /// bitmap is otherwise left untouched. Cleared after an erase and at the end of every
        /// OnPaint.
        /// </summary>
        private bool _triggerErase;

        public EventHandler OnCheckStateChangedEvent;

        public SizeablePanel()
            : base()
        {
            Overlay = false;
            DoubleBuffered = true;
            // ResizeRedraw repaints the whole panel on every resize instead of only the newly
            // exposed area.
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetPanelBackColor(Color.Black);
            _triggerErase = true;
            // Reading Handle forces the window handle to be created here, in the constructor.
            windowHandle = Handle;
        }

        public bool Overlay
        {
            get { return _overlay; }
            // Overlay mode does its own buffering through the bitmap and BufferedGraphics, so
            // WinForms double buffering is switched off while it is on.
            set { _overlay = value; DoubleBuffered = !value; }
        }

        /// <summary>
        /// PaintBackground occurs before Paint, so this event
        /// deterministically indicates a new backbuffer in Paint.
        /// </summary>
        protected bool backgroundJustErased;
        
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (_overlay)
            {
                // Buffers are built lazily on the first paint and after every size change, because
                // OnSizeChanged disposes them.
                if (_overlayBitmap == null)
                {
                    CreateOverlayObjects();
                }
                // Without a pending erase, overlay mode skips the background entirely so earlier
                // drawing in the bitmap survives.
                if (_triggerErase)
                {
                    backgroundJustErased = true;
                    // When the buffer exists the erase clears the bitmap rather than the screen;
                    // if creation did nothing because the client area was empty, the screen is
                    // erased instead.
                    if (graphicsOverlayBuffer != null)
                        base.OnPaintBackground(new PaintEventArgs(graphicsOverlayBuffer, e.ClipRectangle));
                    else
                        base.OnPaintBackground(e);

                    _triggerErase = false;
                    return;
                }                
            }
            else
            {
                // Non-overlay mode erases on every paint, like a normal panel.
                backgroundJustErased = true;
                base.OnPaintBackground(e);
                _triggerErase = false;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (_overlay)
            {
                if (_overlayBitmap == null)
                {
                    CreateOverlayObjects();
                }
            }

            if (Dock == DockStyle.None && ShowSizeGrip)
            {
                // use graphicsOverlayBuffer if it exists, because we'll overwrite it later with the backbuffer
                ControlPaint.DrawSizeGrip(graphicsOverlayBuffer != null ? graphicsOverlayBuffer : e.Graphics,
                    BackColor, new Rectangle(ClientSize.Width - cGripSize, ClientSize.Height - cGripSize, cGripSize, cGripSize));
            }

            if (_overlay && graphicsOverlayBuffer != null)
            {
                // do the work on the back buffer, then draw it to the real screen in FinalizePaint
                base.OnPaint(new PaintEventArgs(graphicsOverlayBuffer, e.ClipRectangle));
                // The check box goes into the bitmap after the Paint handlers, so it stays on top
                // of the plot.
                DrawCheckBoxOnPanel(graphicsOverlayBuffer);
                FinalizePaint(e);
            }
            else
            {
                base.OnPaint(e); // (The one and only) plot goes here.
                DrawCheckBoxOnPanel(e.Graphics);
            }

            checkBoxAlreadyDrawn = false; // prep for next time through
            // Paint handlers can read backgroundJustErased during base.OnPaint; resetting it here
            // makes it hold for one paint only.
            if (backgroundJustErased)
                backgroundJustErased = false;
            // This also drops any erase requested from inside the Paint handlers themselves.
            _triggerErase = false;
        }
        /// <summary>
        /// Copies the whole overlay bitmap into the allocated BufferedGraphics and renders that to
        /// the screen in one step; nearest-neighbour interpolation avoids smoothing pixels if the
        /// image is scaled. Does nothing until the bitmap exists.
        /// </summary>
        protected virtual void FinalizePaint(PaintEventArgs e)
        {
            if (_overlayBitmap != null)
            {
                Graphics bbGraph = bufferedGraphics.Graphics;
                bbGraph.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                bbGraph.DrawImage(_overlayBitmap, 0, 0);
                bufferedGraphics.Render(e.Graphics);
            }
        }
        /// <summary>
        /// Lets code outside the panel raise OnCheckStateChangedEvent, as a click in the box does.
        /// </summary>
        public void CheckStateChanged()
        {
            OnCheckStateChanged();
        }
        private void OnCheckStateChanged()
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot leave a null handler.
            EventHandler handler = OnCheckStateChangedEvent;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        protected object graphicsLock = new Object();
        private SolidBrush backgroundBrush = new SolidBrush(Color.Black);

        /// <summary>
        /// Lets callers see whether the next paint will clear the background.
        /// </summary>
        public bool ErasePending()
        {
            return _triggerErase;
        }

        /// <summary>
		/// To get a graphics handle when in overlay mode, you need to first reference the window.  On an overlay,
		/// you get a panel object and use GetBackBufferGraphics() to draw things.  In all other cases, just call GetGraphics.
		/// </summary>
		/// <returns></returns>
		public System.Drawing.Graphics GetBackBufferGraphics()
        {
            // Null before the first overlay paint, after a size change, and whenever the client
            // area is empty.
            return graphicsOverlayBuffer;
        }
        /// <summary>
        /// Always true here; derived panels may override it.
        /// </summary>
        public virtual bool NeedPlot()
        {
            return true;
        }

        public System.Drawing.Graphics ScrollUp(int numPixels, int bottomPixelsToIgnore)
        {
            // Returns null outside overlay mode; in overlay mode it needs the bitmap, which exists
            // only after a paint with a non-empty client area.
            if (!_overlay)
            {
                return null;
            }
            // A new bitmap replaces the old one, so the shifted image is copied from the old
            // bitmap instead of being drawn over itself.
            Bitmap overlayScrollBitmap = new Bitmap(Width, Height);
            Graphics overlayScrollGraphics = Graphics.FromImage(overlayScrollBitmap);
            overlayScrollGraphics.Clear(BackColor);
            int extraSpace = ShowSizeGrip ? cGripSize : 0;
            // Example: Height 100, numPixels 10 and bottomPixelsToIgnore 20 copy source rows 10 to
            // 79 to rows 0 to 69, and rows 70 to 99 stay BackColor. If numPixels reaches Height
            // minus bottomPixelsToIgnore, nothing is copied and the panel comes out blank.
            if (numPixels < Height - bottomPixelsToIgnore)
            {
                // Grip columns on the right are left out of the copy so the old grip is not
                // scrolled up with the image.
                overlayScrollGraphics.DrawImage(_overlayBitmap, 0, 0, new Rectangle(0, numPixels, Width - extraSpace, Height - bottomPixelsToIgnore - numPixels), GraphicsUnit.Pixel);
            }
            if (ShowSizeGrip)
            {
                ControlPaint.DrawSizeGrip(overlayScrollGraphics, BackColor, new Rectangle(ClientSize.Width - cGripSize, ClientSize.Height - cGripSize, cGripSize, cGripSize));
            }

            // The old buffer and bitmap are disposed and replaced, so a Graphics obtained earlier
            // from GetBackBufferGraphics must not be used afterwards; use the returned one.
            graphicsOverlayBuffer.Dispose();
            graphicsOverlayBuffer = overlayScrollGraphics;
            _overlayBitmap.Dispose();
            _overlayBitmap = overlayScrollBitmap;
            return overlayScrollGraphics;
        }

        public SolidBrush BackgroundBrush
        {
            get { return backgroundBrush; }
            set { backgroundBrush = value; }
        }

        /// <summary>
        /// Keeps the brush ScrollLeft fills with in the same colour as BackColor, which the erase
        /// and ScrollUp use.
        /// </summary>
        public void SetPanelBackColor(Color c)
        {
            BackColor = c;
            backgroundBrush = new SolidBrush(c);
        }

        /// <summary>
        /// Draws the kept bitmap onto g shifted left by shiftAmount pixels, then fills the freed
        /// strip on the right with backgroundBrush. Example: Width 200, rightPixelsToIgnore 30 and
        /// shiftAmount 10 copy source columns 10 to 169 to columns 0 to 159 and fill from x 160
        /// rightward. A shift of 170 or more copies nothing, is clamped to 170 and fills from x 0.
        /// </summary>
        public Graphics ScrollLeft(Graphics g, int shiftAmount, int rightPixelsToIgnore)
        {
            if (!_overlay)
            {
                return null;
            }
            int extraSpace = ShowSizeGrip ? cGripSize : 0;
            if (shiftAmount < Width - rightPixelsToIgnore)
            {
                // The bottom grip rows are left out so the grip is not shifted left with the
                // image.
                g.DrawImage(_overlayBitmap, 0, 0, new Rectangle(shiftAmount, 0, Width - rightPixelsToIgnore - shiftAmount, Height - extraSpace), GraphicsUnit.Pixel);
            }
            if (shiftAmount >= Width - rightPixelsToIgnore)
            {
                shiftAmount = Width - rightPixelsToIgnore;
            }
            // The fill runs to the panel's right edge, so the rightPixelsToIgnore strip is cleared
            // as well.
            g.FillRectangle(backgroundBrush, Width - rightPixelsToIgnore - shiftAmount, 0, Width, Height);

            if (ShowSizeGrip)
                ControlPaint.DrawSizeGrip(g, BackColor, new Rectangle(ClientSize.Width - cGripSize, ClientSize.Height - cGripSize, cGripSize, cGripSize));
            return g;
        }
        /// <summary>
        /// Only sets the flag; the erase happens at whatever paint comes next.
        /// </summary>
        public void TriggerErase() { _triggerErase = true; }
        
        public void InvalidateEraseRedraw()
        {
            _triggerErase = true;
            Invalidate();
        }
        /// <summary>
        /// Repaints without requesting an erase, so in overlay mode new drawing lands on top of the
        /// kept bitmap.
        /// </summary>
        public void Append()
        {
            Invalidate();
        }

        public new void Invalidate()
        {
            base.Invalidate();
        }


        #region Check Box Helpers

        private bool IsOnGrip(Point pos)
        {
            // The grip is the 20 by 20 pixel square in the bottom-right corner of the client area,
            // and it counts only when the panel is undocked and the grip is shown.
            if (Dock != DockStyle.None || !ShowSizeGrip) return false;
            return pos.X >= ClientSize.Width - cGripSize && pos.Y >= ClientSize.Height - cGripSize;
        }

        protected bool IsInCheckBox(Point pos)
        {
            // Bounds are inclusive; Min and Max make the test work whichever of each pair is
            // larger.
            int x1 = SizeablePanel.CheckBoxOffset + SizeablePanel.CheckBoxSize;
            int x2 = SizeablePanel.CheckBoxOffset + SizeablePanel.CheckBoxBorder;
            int y1 = SizeablePanel.CheckBoxBorder;
            int y2 = SizeablePanel.CheckBoxSize;

            if (pos.X < Math.Min(x1, x2) || pos.X > Math.Max(x1, x2)) return false;
            if (pos.Y < Math.Min(y1, y2) || pos.Y > Math.Max(y1, y2)) return false;

            return true;
        }
        #endregion
        #region Overlay Helpers


        /// <summary>
        /// Builds the bitmap that keeps the drawing, its Graphics, and a BufferedGraphics tied to
        /// the screen for FinalizePaint. With an empty client area nothing is created,
        /// _overlayBitmap stays null and each later paint tries again.
        /// </summary>
        private void CreateOverlayObjects()
        {
            // The way this works is that we are drawing over top of the entire screen.
            // The result is stored in an in-memory variable, BufferedGraphics.
            // OnPaint draws to the overlay graphic, and then draws the overlay back on the screen.

            if (ClientSize.Height == 0 || ClientSize.Width == 0) return;

            _overlayBitmap = new Bitmap(ClientSize.Width, ClientSize.Height);
            graphicsOverlayBuffer = Graphics.FromImage(_overlayBitmap);

            // A new Bitmap starts fully transparent, so it is filled with BackColor first.
            graphicsOverlayBuffer.Clear(BackColor);
            overlayTargetGraphics = CreateGraphics();
            // The screen buffer uses the control's outer size, while the bitmap uses the client
            // size.
            bufferedGraphics = BufferedGraphicsManager.Current.Allocate(overlayTargetGraphics, new Rectangle(0, 0, Width, Height));
        }
        /// <summary>
        /// Disposes in reverse order of creation and nulls each field, so the next paint recreates
        /// them.
        /// </summary>
        private void DisposeOverlayObjects()
        {
            if (bufferedGraphics != null) { bufferedGraphics.Dispose(); bufferedGraphics = null; }
            if (overlayTargetGraphics != null) { overlayTargetGraphics.Dispose(); overlayTargetGraphics = null; }
            if (graphicsOverlayBuffer != null) { graphicsOverlayBuffer.Dispose(); graphicsOverlayBuffer = null; }
            if (_overlayBitmap != null) { _overlayBitmap.Dispose(); _overlayBitmap = null; }
        }
        /// <summary>
        /// In overlay mode this returns the back buffer, so derived paint code draws into the kept
        /// image; otherwise it returns the paint Graphics.
        /// </summary>
        protected Graphics GetLocalGraphics(PaintEventArgs e)
        {
            Graphics g = Overlay ? GetBackBufferGraphics() : e.Graphics;
            if (g == null) g = e.Graphics; // first time through paint when background was erased.
            return g;
        }

        protected void DrawCheckBoxOnPanel(Graphics g)
        {
            // The flag is reset at the end of each OnPaint, so if a derived class draws the box
            // during Paint, OnPaint does not draw it a second time.
            if (checkBoxAlreadyDrawn)
                return;
            checkBoxAlreadyDrawn = true; // we only want to draw it once per paint call.

            if (!ShowCheckBox) return;
            int x1 = SizeablePanel.CheckBoxOffset + SizeablePanel.CheckBoxSize; 
            int x2 = SizeablePanel.CheckBoxOffset + SizeablePanel.CheckBoxBorder; 
            int y1 = SizeablePanel.CheckBoxBorder;
            int y2 = SizeablePanel.CheckBoxSize;
            // With the current constants x1 is 30 and x2 is 18, so they are swapped to run left to
            // right; the y values are already in order.
            if (x1 > x2){ int t = x1; x1 = x2; x2 = t;}
            if (y1 > y2) { int t = y1; y1 = y2; y2 = t; } 
            g.DrawLine(CheckBoxBorderPenThinGray, x1, y1, x1, y2);
            g.DrawLine(CheckBoxBorderPenThinGray, x1, y2, x2, y2);
            g.DrawLine(CheckBoxBorderPenThinGray, x2, y1, x2, y2);
            g.DrawLine(CheckBoxBorderPenThinGray, x1, y1, x2, y1);
            // A checked box gets both diagonals, forming an X.
            if (IsChecked)
            {
                g.DrawLine(CheckBoxBorderPenThinGray, x1, y1, x2, y2);
                g.DrawLine(CheckBoxBorderPenThinGray, x2, y1, x1, y2);
            }
        }

        #endregion

        #region Other event overrides




        protected override void OnSizeChanged(EventArgs e)
        {
            // Buffers sized for the old size are dropped; the next paint recreates them at the new
            // size, and the erase clears the new bitmap.
            DisposeOverlayObjects();
            _triggerErase = true;
            base.OnSizeChanged(e);
        }

        private const int cGripSize = 20;
        private bool mDragging;
        private Point mDragPos;

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // A click in the box toggles it and raises the event without passing the press to
            // base, so MouseDown subscribers do not see it.
            if (ShowCheckBox && IsInCheckBox(e.Location))
            {
                IsChecked = !IsChecked;
                OnCheckStateChanged();
            }
            else
            {
                mDragging = IsOnGrip(e.Location); // drag selection corner to resize
                mDragPos = e.Location;
                // Presses on the grip are not passed on either, so MouseDown subscribers only see
                // presses elsewhere.
                if (!mDragging) base.OnMouseDown(e);
            }
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            mDragging = false;
            base.OnMouseUp(e);
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (mDragging)
            {
                // e.Location is relative to the panel's top-left corner, which stays put when
                // resizing from the bottom-right, so each move adds its own delta. Example: Width
                // 300, mDragPos.X 290 and e.X 295 give Width 305 and a new mDragPos.X of 295.
                Size = new Size(Width + e.X - mDragPos.X, Height + e.Y - mDragPos.Y);
                mDragPos = e.Location;
                // Keeps the panel being resized above overlapping siblings.
                BringToFront();
            }
            else if (IsOnGrip(e.Location)) Cursor = Cursors.SizeNWSE;
            else
            {
                Cursor = Cursors.Default;
                base.OnMouseMove(e);
            }
        }
        #endregion
        /// <summary>
        /// Holds everything drawn in overlay mode; null means the overlay objects do not exist yet.
        /// </summary>
        private Bitmap _overlayBitmap;
        private BufferedGraphics bufferedGraphics;
        private Graphics overlayTargetGraphics;
        protected bool checkBoxAlreadyDrawn;
        private Graphics graphicsOverlayBuffer;
    }
}
