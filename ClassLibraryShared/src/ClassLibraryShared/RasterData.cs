namespace ClassLibraryShared
{
    public class RasterData
    {
        public const int NUM_ISI_BINS = 400;
        public const int NUM_ISI_MILLISECONDS = 100;

        /// <summary>
        /// Cross-correlation covers -1000 to +1000 ms in 4000 bins, giving 0.5 ms per bin.
        /// </summary>
        public const int NUM_CROSS_CORR_BINS = 4000;
        public const int NUM_CROSS_CORR_MILLISECONDS = 1000;

        /// <summary>
        /// One histogram per unit, and one per pair of units.
        /// </summary>
        public ISIhistogram[] isiHistogram = new ISIhistogram[SharedConstants.MAX_SPIKE_SORT_CATEGORIES];
        public Histogram[,] crossCorrHistogram = new Histogram[SharedConstants.MAX_SPIKE_SORT_CATEGORIES, SharedConstants.MAX_SPIKE_SORT_CATEGORIES];

        public RasterData()
        {
            // interspike interval histograms
            for (int unit = 0; unit < isiHistogram.Length; unit++)
            {
                isiHistogram[unit] = new ISIhistogram(NUM_ISI_BINS, NUM_ISI_MILLISECONDS);
            }

            for (int unit1 = 0; unit1 < crossCorrHistogram.GetLength(0); unit1++)
            {
                for (int unit2 = 0; unit2 < crossCorrHistogram.GetLength(1); unit2++)
                {
                    crossCorrHistogram[unit1, unit2] = new Histogram(NUM_CROSS_CORR_BINS, -NUM_CROSS_CORR_MILLISECONDS, NUM_CROSS_CORR_MILLISECONDS);
                }
            }
        }


        /// <summary>
        /// This function adds a note of an intercept between two units to the cross-correlation matrix.
        /// This function is called whenever the two units intercept one another.
        /// </summary>
        /// <param name="unit1"></param>
        /// <param name="unit2"></param>
        /// <param name="interspikeInterval"></param>
        public bool AddCrossCorr(int unit1, int unit2, double interspikeInterval)
        {
            // Out-of-range unit numbers are ignored and reported with false.
            if (unit1 < 0 || unit2 < 0 || unit1 >= SharedConstants.MAX_SPIKE_SORT_CATEGORIES || unit2 >= SharedConstants.MAX_SPIKE_SORT_CATEGORIES)
                return false;
            crossCorrHistogram[unit1, unit2].AddValue(interspikeInterval, HistogramMode.LeftJustify);
            // Each event is stored twice: [unit1, unit2] at +t and [unit2, unit1] at -t, so every
            // cell holds lags seen from its row unit. With unit1 == unit2, one histogram receives
            // both +t and -t.
            crossCorrHistogram[unit2, unit1].AddValue(-interspikeInterval, HistogramMode.LeftJustify); // another time through for opposite time shift

            return true;
        }

        public void ClearAllHistograms()
        {
            for (int unit = 0; unit < isiHistogram.Length; unit++)
            {
                isiHistogram[unit].Clear();
            }

            for (int unit1 = 0; unit1 < crossCorrHistogram.GetLength(0); unit1++)
            {
                for (int unit2 = 0; unit2 < crossCorrHistogram.GetLength(1); unit2++)
                {
                    crossCorrHistogram[unit1, unit2].Clear();
                }
            }
        }
    }
}
