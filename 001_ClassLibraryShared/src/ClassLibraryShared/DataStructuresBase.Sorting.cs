using System;
using System.Collections.Generic;

namespace ClassLibraryShared
{
    partial class DataStructuresBase
    {
        public enum SortType { PCA1, PCA2, ByPrerecordedSpikeData }

        public static Dictionary<SortType, string> SortTypeDictionary = new Dictionary<SortType, string>();

        public static void SelectDictionary(int trodalness)
        {
            throw new NotImplementedException();
        }

        public static SortType GetSortTypeByName(string name)
        {
            throw new NotImplementedException();
        }

        public void ReclassifyAndUpdateHeaderCounts(EphysDataArray.TrodeGroupID group, short unit, EventAggregator.UpdateType updateType, TrackbarRange range,
            EventAggregator.WaveformIdentificationMethod method = EventAggregator.WaveformIdentificationMethod.None, int element = 0)
        {
            throw new NotImplementedException();
        }
    }
}
