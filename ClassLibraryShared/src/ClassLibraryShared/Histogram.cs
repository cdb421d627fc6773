/*
 * Counts values in a fixed number of equal-width bins spanning minBinMilliseconds to
 * maxBinMilliseconds, and tracks the total added and the largest bin count. A value maps to a bin
 * by truncation (LeftJustify) or rounding (CenterJustify). DiscardOutOfRange decides whether a
 * value outside the range is dropped or clamped into the first or last bin. ISIhistogram builds on
 * this and bins the gap between each timestamp and the one before.
 */
using System;

namespace ClassLibraryShared
{
    public class Histogram
    {
        private int[] histBins;
        private readonly double minBinMilliseconds;
        private readonly double maxBinMilliseconds;
        private int numValuesAdded = 0;
        private int maxNumberInBin = 0;

        public double MaxBinMilliseconds { get { return maxBinMilliseconds; } }
        public double MinBinMilliseconds { get { return minBinMilliseconds; } }
        public double BinRangeMilliseconds { get { return (maxBinMilliseconds - minBinMilliseconds); } }

        /// <summary>
        /// An index outside the bins reads as 0 and does not throw.
        /// </summary>
        public int this[int bin]
        {
            get
            {
                if ((bin < 0) || (bin >= histBins.Length))
                    return 0;
                else
                    return histBins[bin];
            }
        }

        /// <summary>
        /// Bin width is the range divided by the bin count. For example, 0 to 100 ms with 50 bins
        /// gives 2 ms bins.
        /// </summary>
        public Histogram(int _numBins, double _minBinMilliseconds, double _maxBinMilliseconds)
        {
            histBins = new int[_numBins];
            minBinMilliseconds = _minBinMilliseconds;
            maxBinMilliseconds = _maxBinMilliseconds;
        }

        /// <summary>
        /// Used by both AddValue and GetCountFromMillisecond.
        /// </summary>
        public bool DiscardOutOfRange = true;
        //If does not discard, will lump both the top and bottom timestamps with any out of range values.
        public int GetCountFromMillisecond(double milliseconds, out double nearestBinValue, out int binIndex, HistogramMode mode)
        {
            // Both out values stay 0 when there are no bins. nearestBinValue is the lower edge of
            // the chosen bin. For example, min 0 with 2 ms bins maps 5.3 ms (LeftJustify) to bin
            // 2, with a lower edge of 4 ms.
            nearestBinValue = 0;
            binIndex = 0;
            if (histBins.Length == 0) return 0;

            binIndex = GetBinIndexFromValue(milliseconds, mode);
            if ((binIndex < 0) || (binIndex >= histBins.Length))
            {
                if (DiscardOutOfRange)
                    return 0;
            }
            // This clamping only happens when out-of-range values are kept.
            if (binIndex < 0) binIndex = 0;
            if (binIndex >= histBins.Length) binIndex = histBins.Length - 1;
            nearestBinValue = (binIndex * BinWidthMilliseconds) + minBinMilliseconds;
            return histBins[binIndex];
        }

        /// <summary>
        /// LeftJustify truncates; CenterJustify rounds, so 2.9 ms with 2 ms bins gives bin 1 or
        /// 1. Any other mode maps every value to bin 0.
        /// </summary>
        int GetBinIndexFromValue(double val, HistogramMode mode)
        {
            switch (mode)
            {
                case HistogramMode.LeftJustify:
                    // The int cast truncates toward zero, so a value less than one bin width below
                    // the minimum gives bin 0 rather than a negative bin. With 2 ms bins, -1 ms
                    // lands in bin 0 even when out-of-range values are discarded.
                    return ((int)((val - minBinMilliseconds) / BinWidthMilliseconds));
                case HistogramMode.CenterJustify:
                    double value = (val - minBinMilliseconds) / BinWidthMilliseconds;
                    // Math.Round rounds halves to even by default. With 2 ms bins, 3 ms (1.5)
                    // gives bin 2 and 1 ms (0.5) gives bin 0.
                    return ((Int32)Math.Round(value));
                default:
                    return 0;
            }
        }

        public double BinWidthMilliseconds { get { return (maxBinMilliseconds - minBinMilliseconds) / histBins.Length; } }

        public double NumBins { get { return histBins.Length; } }

        public double TotalElements { get { return numValuesAdded; } }

        public double MaxElementsInBin { get { return maxNumberInBin; } }


        /// <summary>
        /// Keeps the bin count and range and zeroes only the counts.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < histBins.Length; i++)
                histBins[i] = 0;
            numValuesAdded = 0;
            maxNumberInBin = 0;
        }

        /// <summary>
        /// Returns false only when the value was dropped as out of range. A kept value also raises
        /// maxNumberInBin if its bin is now the fullest.
        /// </summary>
        public bool AddValue(double val, HistogramMode mode)
        {
            int whichBin = GetBinIndexFromValue(val, mode);
            if ((whichBin >= histBins.Length) || (whichBin < 0))
            {
                if (DiscardOutOfRange)
                    return false;
            }

            if (whichBin >= histBins.Length) whichBin = histBins.Length - 1;
            if (whichBin < 0) whichBin = 0;
            histBins[whichBin]++;
            if (histBins[whichBin] > maxNumberInBin) maxNumberInBin = histBins[whichBin];
            this.numValuesAdded++;
            return true;
        }//End AddValue
    }

    public class ISIhistogram : Histogram
    {
        /// <summary>
        /// -1 means no earlier timestamp has been seen.
        /// </summary>
        double previousTimestamp = -1;

        public ISIhistogram(int _numBins, double _maxBinMilliseconds) : base(_numBins, 0, _maxBinMilliseconds) { }

        /// <summary>
        /// This hides the base Clear rather than overriding it, so a call through a Histogram-typed
        /// reference runs only the base version and keeps previousTimestamp.
        /// </summary>
        public void Clear()
        {
            previousTimestamp = -1;
            base.Clear();
        }

        //Adds the duration between this timestamp and the previous one.  Returns TRUE if one was added to the bins.
        public bool AddTimestampMilliseconds(double TimestampMilliseconds)
        {
            if (TimestampMilliseconds < 0) return false; //Timestamp should always be positive.
            bool addedValue = false;

            if (previousTimestamp >= 0) //do not do this on the first timestamp
            {
                // For example, timestamps 10 then 13.5 ms add a gap of 3.5 ms.
                double dT = TimestampMilliseconds - previousTimestamp;
                addedValue = AddValue(dT, HistogramMode.LeftJustify);
            }

            // Updated even when the gap was discarded as out of range, so the next gap is measured
            // from this timestamp. A rejected negative timestamp never reaches this line.
            previousTimestamp = TimestampMilliseconds;
            return addedValue;
        }
    }
}
