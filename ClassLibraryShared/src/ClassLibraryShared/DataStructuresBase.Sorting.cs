using System;
using System.Collections.Generic;

namespace ClassLibraryShared
{
    partial class DataStructuresBase
    {
        /// <summary>
        /// The features a spike can be sorted by: the first two principal components of the
        /// group's waveforms, the waveform's value at each time cursor of each wire, and the
        /// spike's time.
        /// </summary>
        public enum SortType
        {
            PCA1, PCA2,
            Wire1Cursor1, Wire1Cursor2, Wire2Cursor1, Wire2Cursor2, Wire3Cursor1, Wire3Cursor2, Wire4Cursor1, Wire4Cursor2,
            ByPrerecordedSpikeData
        }

        /// <summary>
        /// The features offered for the current trodalness, with their names in the sort-factor
        /// lists (SelectDictionary fills it).
        /// </summary>
        public static Dictionary<SortType, string> SortTypeDictionary = new Dictionary<SortType, string>();

        /// <summary>
        /// Undo and redo of the sorting changes (ReclassifyAndUpdateHeaderCounts saves the group
        /// before each one).
        /// </summary>
        public UndoRedoInfo UndoRedo = new UndoRedoInfo();

        public static void SelectDictionary(int trodalness)
        {
            SortTypeDictionary.Clear();
            SortTypeDictionary[SortType.PCA1] = "PCA1";
            SortTypeDictionary[SortType.PCA2] = "PCA2";
            for (int wire = 0; wire < trodalness; wire++)
            {
                for (int cursor = 0; cursor < 2; cursor++)
                {
                    SortTypeDictionary[SortType.Wire1Cursor1 + wire * 2 + cursor] = "Wire " + (wire + 1) + ", cursor " + (cursor + 1);
                }
            }
            SortTypeDictionary[SortType.ByPrerecordedSpikeData] = "Time";
        }

        public static SortType GetSortTypeByName(string name)
        {
            foreach (var item in SortTypeDictionary)
            {
                if (item.Value == name) return item.Key;
            }
            return SortType.PCA1;
        }

        /// <summary>
        /// Saves the group for undo, changes its units (TrodalGroup.Reclassify) and updates the
        /// counts: each wire's, the header's count tables, and the interval histograms.
        /// </summary>
        public void ReclassifyAndUpdateHeaderCounts(EphysDataArray.TrodeGroupID group, short unit, EventAggregator.UpdateType updateType, TrackbarRange range,
            EventAggregator.WaveformIdentificationMethod method = EventAggregator.WaveformIdentificationMethod.None, int element = 0)
        {
            EphysDataArray.TrodalGroup tg = DataArray.TrodeArray[group.TrodalGroupIndex];
            UndoRedo.SaveUndo(group, DataArray);
            tg.Reclassify(unit, updateType, method, range, element);
        }
    }
}
