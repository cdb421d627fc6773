using System;

namespace ClassLibraryShared
{
    partial class EphysDataArray
    {
        public class SortPoint
        {
            public double Sort1;
            public double Sort2;
        }

        public void RecalculateClusters(TrodeGroupID group, bool recalculatePCA, DataStructuresBase.SortType sortType1, DataStructuresBase.SortType sortType2, bool useAllWaveformsPCA)
        {
            throw new NotImplementedException();
        }

        partial class TrodalGroup
        {
            public TrodalGroup(TrodalGroup other)
            {
                throw new NotImplementedException();
            }

            public void CopyDataFrom(TrodalGroup other)
            {
                throw new NotImplementedException();
            }

            public void Reclassify(int unit, EventAggregator.UpdateType updateType, EventAggregator.WaveformIdentificationMethod method, TrackbarRange range, int element)
            {
                throw new NotImplementedException();
            }

            public ulong GetSize()
            {
                throw new NotImplementedException();
            }

            public int GetHighestSortUnit()
            {
                throw new NotImplementedException();
            }
        }
    }
}
