using System.Collections.Generic;
using System.Windows.Forms;
using static ClassLibraryShared.EphysDataArray;
using QuaneTia;

namespace ClassLibraryShared
{
    /// <summary>
    /// Keeps bounded undo and redo stacks of full copies of one electrode group each, keyed by the
    /// group's ID. cachedCurrentState holds the snapshot most recently restored, of the group at
    /// cachedGroupIndex. The next undo or redo of that group can push that snapshot instead of
    /// copying the live group again.
    /// </summary>
    public class UndoRedoInfo
    {
        /// <summary>
        /// Both stacks are built with this limit.
        /// </summary>
        public const int UNDO_CAPACITY = 10;
        private LimitedStack<KeyValuePair<TrodeGroupID, EphysDataArray.TrodalGroup>> undoStack;
        private LimitedStack<KeyValuePair<TrodeGroupID, EphysDataArray.TrodalGroup>> redoStack;
        private TrodalGroup cachedCurrentState = null;
        private int cachedGroupIndex = -1;

        public UndoRedoInfo ()
        {
            undoStack = new LimitedStack<KeyValuePair<TrodeGroupID, TrodalGroup>>(UNDO_CAPACITY);
            redoStack = new LimitedStack<KeyValuePair<TrodeGroupID, TrodalGroup>>(UNDO_CAPACITY);
        }

        public void Clear()
        {
            undoStack.Clear();
            redoStack.Clear();
            EventAggregator.SetEnableRedoMenuItem(false);
            EventAggregator.SetEnableUndoMenuItem(false);
        }



        public bool SaveUndo(TrodeGroupID group, EphysDataArray dataArray)
        {
            // A snapshot is taken only if free virtual memory exceeds the group's size plus a
            // 100,000,000 margin. Otherwise it returns false and nothing is saved, so callers must
            // handle an unsaved change.
            if (Tools.GetAvailableVirtualMemory() < dataArray.TrodeArray[group.TrodalGroupIndex].GetSize() + 100000000)
            {
                return false; // Runing out of memory!!!
            }

            TrodalGroup trodeGroupClone = new TrodalGroup(dataArray.TrodeArray[group.TrodalGroupIndex]);
            undoStack.Push(new KeyValuePair<TrodeGroupID, TrodalGroup>(group, trodeGroupClone));
            // A new change makes redo history meaningless. The cache is cleared because the live
            // group is about to differ from it.
            redoStack.Clear();
            cachedCurrentState = null;
            EventAggregator.SetEnableUndoMenuItem(true);
            EventAggregator.SetEnableRedoMenuItem(false);

            return true;
        }

        public void DiscardLatestUndo()
        {
            if (undoStack.IsEmpty())
            {
                EventAggregator.SetEnableUndoMenuItem(false);
                return;
            }

            undoStack.Pop(); // remove the top item from the stack.  We don't need to save it for redo, because we just added it and haven't made any clusters changes yet
            
            if (undoStack.IsEmpty())
                EventAggregator.SetEnableUndoMenuItem(false);
        }

        /// <summary>
        /// The group at the popped ID is overwritten in place inside dataArray, and the old
        /// contents go to the redo stack.
        /// </summary>
        public bool Undo(ref EphysDataArray dataArray)
        {
            if (undoStack.IsEmpty())
            {
                System.Windows.Forms.MessageBox.Show("No undo information available.");
                EventAggregator.SetEnableUndoMenuItem(false);
                return false;
            }

            KeyValuePair<TrodeGroupID, TrodalGroup> item = undoStack.Pop();
            TrodeGroupID groupID = item.Key;
            // An entry whose group index no longer fits the array is dropped without restoring
            // anything, and the menu items are left unchanged.
            if (groupID.TrodalGroupIndex >= dataArray.TrodeArray.Length)
            {
                return false;
            }

            // save the current state for redo, if we have it
            if (cachedCurrentState != null && cachedGroupIndex == groupID.TrodalGroupIndex)
                redoStack.Push(new KeyValuePair<TrodeGroupID, TrodalGroup>(groupID, cachedCurrentState));
            // otherwise, we must copy the current state
            else
            {
                KeyValuePair<TrodeGroupID, TrodalGroup> currentGroupData = 
                    new KeyValuePair<TrodeGroupID, TrodalGroup>(groupID, new TrodalGroup(dataArray.TrodeArray[groupID.TrodalGroupIndex]));  // copy current group
                redoStack.Push(currentGroupData);
            }
            // overwrite the current group with the stored data
            dataArray.TrodeArray[groupID.TrodalGroupIndex].CopyDataFrom(item.Value);
            dataArray.TrodeArray[groupID.TrodalGroupIndex].Reclassify(0, EventAggregator.UpdateType.None, EventAggregator.WaveformIdentificationMethod.None, null, 0); // recalculate any undo information because we just overwrote that, it will be invalid
            // The restored snapshot becomes the cache. Any edit to the live group must go through
            // SaveUndo first, which clears the cache; otherwise a later undo or redo would push a
            // stale state.
            cachedCurrentState = item.Value;
            cachedGroupIndex = groupID.TrodalGroupIndex;

            // Select the restored group so the view shows what changed.
            EventAggregator.OnChooseNewSelectedChannel(groupID.TrodalGroupIndex);

            EventAggregator.SetEnableUndoMenuItem(!undoStack.IsEmpty());
            EventAggregator.SetEnableRedoMenuItem(!redoStack.IsEmpty());

            return true;
        }

        public bool Redo(ref EphysDataArray dataArray)
        {
            if (redoStack.IsEmpty())
            {
                System.Windows.Forms.MessageBox.Show("No redo information available.");
                return false;
            }

            // Only Undo fills the redo stack, and Undo always sets cachedCurrentState. So when
            // this stack is non-empty and the cache is of this group, the current state comes
            // from the cache rather than a fresh copy.
            KeyValuePair<TrodeGroupID, TrodalGroup> item = redoStack.Pop();
            TrodeGroupID groupID = item.Key;
            if (groupID.TrodalGroupIndex >= dataArray.TrodeArray.Length)
            {
                return false;
            }

            // save the cached current state for undo
            if (cachedCurrentState != null && cachedGroupIndex == groupID.TrodalGroupIndex)
                undoStack.Push(new KeyValuePair<TrodeGroupID, TrodalGroup>(groupID, cachedCurrentState));
            else
                undoStack.Push(new KeyValuePair<TrodeGroupID, TrodalGroup>(groupID, new TrodalGroup(dataArray.TrodeArray[groupID.TrodalGroupIndex])));

            // overwrite the current group with the stored data
            dataArray.TrodeArray[groupID.TrodalGroupIndex].CopyDataFrom(item.Value);
            dataArray.TrodeArray[groupID.TrodalGroupIndex].Reclassify(0, EventAggregator.UpdateType.None, EventAggregator.WaveformIdentificationMethod.None, null, 0); // recalculate any undo information because we just overwrote that, it will be invalid
            cachedCurrentState = item.Value;
            cachedGroupIndex = groupID.TrodalGroupIndex;

            EventAggregator.OnChooseNewSelectedChannel(groupID.TrodalGroupIndex);

            EventAggregator.SetEnableUndoMenuItem(!undoStack.IsEmpty());
            EventAggregator.SetEnableRedoMenuItem(!redoStack.IsEmpty());

            return true;
        }
    }
}
