/*
 * Holds a group's sort settings with two time cursors for each of four channels, all starting at 2
 * and 32. Their bounds are checked the same way as the single-channel version.
 */
namespace ClassLibraryShared
{
    public class SortInformationTrodalGroup : SortInformationGeneric
    {
        public int[,] TimeCursor = new int[4,2];

        public SortInformationTrodalGroup()
        {
            for (int i = 0; i < TimeCursor.GetLength(0); i++)
            {
                TimeCursor[i,0] = 2;
                TimeCursor[i,1] = 32;
            }
        }

        /// <summary>
        /// Uses the header's auxiliary pre-threshold and wave point counts.
        /// </summary>
        public bool CheckCursorBounds(DataStructuresBase.FileHeader fh)
        {
            return CheckCursorBounds(fh.NumPointsPreThresholdAuxiliary, fh.NumPointsWaveAuxiliary);
        }

        /// <summary>
        /// Clamps all eight cursors and returns true when none moved. For example, with 8
        /// pre-threshold points and 32 wave points, a cursor at -10 (index -2) becomes -8.
        /// </summary>
        public bool CheckCursorBounds(int NumPointsPreThr, int NumPointsWave)
        {
            bool modified = true;

            for (int i = 0; i < TimeCursor.GetLength(0); i++)
            {
                for (int j = 0; j < TimeCursor.GetLength(1); j++)
                {
                    int CursorPosition = TimeCursor[i,j] + NumPointsPreThr;
                    if (CursorPosition < 0)
                    {
                        TimeCursor[i, j] = -NumPointsPreThr;
                        modified = false;
                    }

                    if (CursorPosition >= NumPointsWave)
                    {
                        TimeCursor[i, j] = NumPointsWave - 1 - NumPointsPreThr;
                        modified = false;
                    }
                }
            }

            return modified;
        }


    }
}
