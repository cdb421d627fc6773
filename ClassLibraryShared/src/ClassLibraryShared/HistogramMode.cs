namespace ClassLibraryShared
{
    /// <summary>
    /// Tells Histogram.AddValue how bins align with zero. Cross-correlation uses LeftJustify.
    /// </summary>
    public enum HistogramMode
    {
        LeftJustify,  // ensures 0 is part of the first bin (maintains 0 columns)
        CenterJustify // ensures one of the bins surrounds 0 (so we must have a bin size that is an odd number of columns)
    }
}
