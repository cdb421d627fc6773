/*
 * Holds one channel's sort settings with two time cursors, as sample offsets from the threshold
 * crossing that start at 2 and 32.
 */
namespace ClassLibraryShared
{
    public class SortInformationChannel : SortInformationGeneric
    {
        public int[] TimeCursor = new int[2];

        public SortInformationChannel()
        {
            TimeCursor[0] = 2;
            TimeCursor[1] = 32;          
        }

        /// <summary>
        /// Adds the pre-threshold count to get an array index and clamps each cursor into
        /// 0..NumPointsWave-1. It returns true when nothing moved and false when any cursor was
        /// clamped. For example, with 8 pre-threshold points and 32 wave points, cursor 32 (index
        /// 40) becomes 23 (index 31).
        /// </summary>
        public bool CheckCursorBounds(int NumPointsPreThr, int NumPointsWave)
        {
            bool modified = true;

            for (int i = 0; i < TimeCursor.Length; i++)
            {
                int CursorPosition = TimeCursor[i] + NumPointsPreThr;
                if (CursorPosition < 0)
                {
                    TimeCursor[i] = -NumPointsPreThr;
                    modified = false;
                }

                if (CursorPosition >= NumPointsWave)
                {
                    TimeCursor[i] = NumPointsWave - 1 - NumPointsPreThr;
                    modified = false;
                }
            }

            return modified;
        }
    }
}
