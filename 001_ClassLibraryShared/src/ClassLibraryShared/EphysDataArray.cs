namespace ClassLibraryShared
{
    /// <summary>
    /// The recording's data in memory: spike channels and their trodal groups, events and
    /// continuous channels.
    /// </summary>
    public class EphysDataArray
    {
        /// <summary>
        /// Shown while a recalculation runs; the program creates it at start.
        /// </summary>
        public static WaitForCalculation WaitRecalculateForm;
    }
}
