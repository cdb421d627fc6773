namespace MiteVex
{
    /// <summary>
    /// Developer-only switches.
    /// </summary>
    class Constants
    {
        /// <summary>
        /// This setting is for developers only, it makes the whole app think it's running for the very first time every time.
        /// NEVER SET THIS FLAG TO TRUE IN DISTRIBUTED SOFTWARE
        /// </summary>
        public static bool SIMULATE_ALWAYS_FIRSTRUN = false;
    }
}
