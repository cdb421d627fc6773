using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace ClassLibraryShared
{
    /// <summary>
    /// Very basic slider control with selection range.
    /// </summary>
    [Description("Very basic slider control with selection range.")]
    public class TrackbarRange : UserControl
    {
        private enum MovingMode { None, MovingValue, MovingSelectedMin, MovingSelectedMax, MovingSelectedRange }

        /// <summary>
        /// Mouse dragging keeps 0 &lt;= selectedMin &lt;= selectedMax &lt;= maxIndex unless
        /// AllowInvertedSelection is on. The setters enforce less: SelectedMinIndex takes any
        /// value, and SelectedMaxIndex only clamps above MaxIndex.
        /// </summary>
        long maxIndex = 100;
        long selectedMin = 0;
        long selectedMax = 100;
        long value = 0;
        bool showValue = true;
        bool allowInvertedSelection = false;

        /// <summary>
        /// A press within this many pixels of a marker grabs that marker.
        /// </summary>
        const int CaptureZonePixels = 4;

        int mouseDownX = -1;
        long startPanSelectedMin;
        long startPanSelectedMax;

        MovingMode movingMode = MovingMode.None;

        private System.ComponentModel.IContainer components;


        public TrackbarRange()
        {
            InitializeComponent();

            // prepare for smooth graphics
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

            Paint += new PaintEventHandler(TrackbarRange_Paint);
            MouseDown += new MouseEventHandler(TrackbarRange_MouseDown);
            MouseMove += new MouseEventHandler(TrackbarRange_MouseMove);

            Resize += new EventHandler(TrackbarRange_Resize);
        }

        private void TrackbarRange_Resize(object sender, EventArgs e)
        {
            Invalidate();
        }


        [Description("Fired when SelectedMin or SelectedMax changes.")]
        public event EventHandler SelectionChanged;

        [Description("Fired when Value changes.")]
        public event EventHandler ValueChanged;


        [Description("Maximum value of the slider.")]
        public long MaxIndex
        {
            set
            {
                maxIndex = value;
                Invalidate();
            }

            get
            {
                return maxIndex;
            }
        }

        [Description("Minimum value of the selection range.")]
        public long SelectedMinIndex
        {
            set
            {
                selectedMin = value;
                if (SelectionChanged != null)
                    SelectionChanged(this, null);

                Invalidate();
            }

            get
            {
                return selectedMin;
            }
        }

        [Description("Maximum value of the selection range.")]
        public long SelectedMaxIndex
        {
            set
            {
                selectedMax = value;
                if (selectedMax > MaxIndex)
                    selectedMax = MaxIndex;

                if (SelectionChanged != null)
                    SelectionChanged(this, null);

                Invalidate();
            }

            get
            {
                return selectedMax;
            }
        }

        [Description("Current value.")]
        public long Value
        {
            set
            {
                // While ShowValue is false, assignments to Value are ignored entirely.
                if (ShowValue)
                {
                    this.value = value;
                    if (ValueChanged != null) ValueChanged(this, null);
                    Invalidate();
                }
            }

            get
            {
                return value;
            }
        }

        /// <summary>
        /// Shift the selected Min-Max range by the specified number (may be negative);
        /// If indexShiftAmount causes a value maximum/minimum less than 0, it will be adjusted accordingly rather than returning an error
        /// </summary>
        /// <param name="indexShiftAmount"></param>
        public void ShiftSelectionIndex(long indexShiftAmount)
        {
            // A zero shift returns without firing SelectionChanged. Other shifts are clamped so
            // the width is kept. Example: min 10, max 30, MaxIndex 100: a shift of -15 gives
            // 0..20, and +80 gives 80..100.
            if (indexShiftAmount == 0) return;

            // limit shifting to make sure we do not move beyond range
            if (-indexShiftAmount > selectedMin)
                indexShiftAmount = -selectedMin;
            if (indexShiftAmount + selectedMax > MaxIndex)
                indexShiftAmount = MaxIndex - selectedMax;

            selectedMin += indexShiftAmount;
            selectedMax += indexShiftAmount;

            if (SelectionChanged != null)
                SelectionChanged(this, null);

            Invalidate();
        }
        /// <summary>
        /// Moves the selection to start at startIndex while keeping its width, clamped to [0,
        /// MaxIndex - width]. Example: width 20, MaxIndex 100, start 95 gives 80..100.
        /// SelectionChanged fires even if nothing moved.
        /// </summary>
        public void SetStartSelectionIndex(long startIndex)
        {
            long selectionWidth = SelectedMaxIndex - SelectedMinIndex;
            if (startIndex < 0)
                startIndex = 0;
            if (startIndex + selectionWidth > MaxIndex)
                startIndex = MaxIndex - selectionWidth;

            selectedMin = startIndex;
            selectedMax = startIndex + selectionWidth;

            if (SelectionChanged != null)
                SelectionChanged(this, null);

            Invalidate();
        }

        [Description("Setting this true allows user to select value in addition to range.")]
        public bool ShowValue
        {
            set
            {
                showValue = value;
                // if we currently were moving the value and we are trying to turn off the value selection, change to nothing at all
                if (!showValue && movingMode == MovingMode.MovingValue)
                    movingMode = MovingMode.None;

                Invalidate();
            }

            get
            {
                return showValue;
            }
        }

        [Description("Setting this true allows user to select value in addition to range.")]
        public bool AllowInvertedSelection
        {
            set
            {
                allowInvertedSelection = value;

                Invalidate();
            }

            get
            {
                return allowInvertedSelection;
            }
        }

        private void TrackbarRange_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // we do all our own painting so we can double buffer with graphics everywhere

            // make a blank background
            e.Graphics.FillRectangle(Brushes.Transparent, ClientRectangle);

            // Skipped when MaxIndex is 0 to avoid dividing by zero.
            if (MaxIndex > 0)
            {
                // Paint selected range
                int selMinShow = (int)((selectedMin * Width) / MaxIndex);
                int selMaxShow = (int)((selectedMax * Width) / MaxIndex);
                if (selMaxShow == selMinShow)
                    selMaxShow++; // to guarantee that there is an area to paint and something to grab
                // Min and Abs let an inverted selection still paint.
                Rectangle selectedArea = new Rectangle(Math.Min(selMinShow, selMaxShow), 0, Math.Abs(selMaxShow - selMinShow), Height);
                e.Graphics.FillRectangle(Brushes.DarkRed, selectedArea);
            }

            // Draw entire rectangle around
            e.Graphics.DrawRectangle(Pens.Black, 0, 0, Width - 1, Height - 1);

            // draw current value
            if (showValue && MaxIndex > 0)
                e.Graphics.DrawLine(Pens.Black, (float)((Value * (Width - 1)) / MaxIndex), 0, (float)((Value * (Width - 1)) / MaxIndex), Height);
        }


        void TrackbarRange_MouseDown(object sender, MouseEventArgs e)
        {
            // The mode is chosen once from the press position and kept for the whole drag. Pan
            // start values are stored so the drag offset is measured from the press, not
            // accumulated.
            mouseDownX = e.X;
            movingMode = GetMovingMode(e.X);
            if (movingMode == MovingMode.MovingSelectedRange)
            {
                startPanSelectedMin = SelectedMinIndex;
                startPanSelectedMax = SelectedMaxIndex;
            }

            // allow user to "drag" - i.e. mouse may not move, but user still initializes item on a click
            TrackbarRange_MouseMove(sender, e);
        }
        /// <summary>
        /// Priority is value marker, then min edge, then max edge, then inside the range. When the
        /// selection is under 12 pixels wide, edges can be grabbed only from outside, so the space
        /// between them still pans.
        /// </summary>
        private MovingMode GetMovingMode(int mouseX)
        {
            double selMinX = ((double)(selectedMin) / (double)(MaxIndex)) * (Width - 1);
            double valueX = ((double)(value) / (double)(MaxIndex)) * (Width - 1);
            double selMaxX = ((double)(selectedMax) / (double)(MaxIndex)) * (Width - 1);

            // special case for if slider is very small
            if (Math.Abs(selMaxX - selMinX) < CaptureZonePixels * 3)
            {
                if (ShowValue && Math.Abs(mouseX - valueX) < CaptureZonePixels)
                    return MovingMode.MovingValue;
                // don't try to determine if we are clicking near the edges too much - it is too small a region otherwise
                else if (mouseX < selMinX && selMinX - mouseX < CaptureZonePixels) return MovingMode.MovingSelectedMin;
                else if (mouseX >= selMaxX && mouseX - selMaxX < CaptureZonePixels) return MovingMode.MovingSelectedMax;
                else if (mouseX >= selMinX && mouseX < selMaxX) return MovingMode.MovingSelectedRange;
            }

            if (ShowValue && Math.Abs(mouseX - valueX) < CaptureZonePixels) return MovingMode.MovingValue;
            else if (Math.Abs(mouseX - selMinX) < CaptureZonePixels) return MovingMode.MovingSelectedMin;
            else if (Math.Abs(mouseX - selMaxX) < CaptureZonePixels) return MovingMode.MovingSelectedMax;
            else if (mouseX > selMinX && mouseX < selMaxX) return MovingMode.MovingSelectedRange;
            else return MovingMode.None;
        }
        private void ChooseCursor(MovingMode mode)
        {
            switch (mode)
            {
                case MovingMode.None:
                    Cursor = Cursors.Arrow;
                    break;
                case MovingMode.MovingSelectedRange:
                    Cursor = Cursors.Hand;
                    break;
                default:
                    Cursor = Cursors.VSplit;
                    break;
            }
        }
        private void TrackbarRange_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                ChooseCursor(GetMovingMode(e.X));
                return;
            }

            // Maps pixel back to index using the same Width - 1 scale as hit testing; e.g. Width
            // 201, MaxIndex 100, X 50 gives 25. The result is clamped because the pointer may
            // leave the control while dragging.
            long newValue = (e.X * MaxIndex) / (Width - 1);
            if (newValue < 0) newValue = 0;
            if (newValue > maxIndex) newValue = maxIndex;

            if (ShowValue && movingMode == MovingMode.MovingValue)
            {
                Value = newValue;
            }
            else if (movingMode == MovingMode.MovingSelectedMin)
            {
                // if we are not allowing inveted selection and we are moving the min past the max, then just disregard the command
                if (!allowInvertedSelection && newValue > selectedMax) return;

                SelectedMinIndex = newValue;
            }
            else if (movingMode == MovingMode.MovingSelectedMax)
            {
                // if we are not allowing inveted selection and we are moving the max past the min, then just disregard the command
                if (!allowInvertedSelection && newValue < selectedMin) return;

                SelectedMaxIndex = newValue;
            }
            else if (movingMode == MovingMode.MovingSelectedRange)
            {
                // determine amount shifted and apply that shift to keep selection size the same
                long valueShift = ((e.X - mouseDownX) * maxIndex) / (Width - 1);
                long newMin = startPanSelectedMin + valueShift;
                long newMax = startPanSelectedMax + valueShift;
                // limit movement within range - but don't allow the minimum to push off the end and change the size - instead shift it slightly
                if (newMin < 0)
                {
                    newMin = 0;
                    newMax = SelectedMaxIndex - SelectedMinIndex;
                }
                if (newMax > maxIndex)
                {
                    newMax = maxIndex;
                    newMin = maxIndex - (SelectedMaxIndex - SelectedMinIndex);
                }
                // selectedMin is set directly so SelectionChanged fires once, through the
                // SelectedMaxIndex setter.
                selectedMin = newMin;
                SelectedMaxIndex = newMax;
            }
            else
                ChooseCursor(GetMovingMode(e.X)); // while not moving, continuously update to make it clear which part to grab
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

    }
}
