/*
 * Parses text to numbers, falling back to a given default when parsing fails, and holds the
 * channel and sort-category limits.
 */
namespace ClassLibraryShared
{
    public class SharedConstants
    {
        public static int GetInt(string s, int defaultVal = 0)
        {
            // TryParse leaves 0 on failure, so this assignment is what makes defaultVal the
            // result.
            if(!int.TryParse(s,out var i))
            {
                i = defaultVal;
            }
            return i;
        }

        public static double GetDouble(string s, double defaultVal = 0)
        {
            if (!double.TryParse(s, out var d))
            {
                d = defaultVal;
            }
            return d;
        }

        public const int MAX_CHANNELS = 256;

        public const int MAX_SPIKE_SORT_CATEGORIES = 8;
    }

}
