/*
 * Collects the channels checked in a three-branch TreeView into PlottedChannelList and shows each
 * one, labelled by kind, in a ListBox. Branch 0 holds spike channels with unit child nodes, branch
 * 1 holds event channels and branch 2 holds continuous (LFP) channels. CreateListFromTreeView
 * rebuilds the list and caches the tree. IsSpikeChanSelected and IsContinuousChanSelected read
 * that cached tree, so CreateListFromTreeView must have run since the last ClearAll, which drops
 * the cache.
 */
using ClassLibraryShared;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ClassLibraryShared
{
    public class ChannelManager
	{
		public List<DataStructuresBase.ChanInfo> PlottedChannelList;
		readonly ListBox ListBoxPlottedItems;
		TreeView treeCachedRef = null;

		public ChannelManager(ListBox listChannels)
		{
			ListBoxPlottedItems = listChannels;
			PlottedChannelList = new List<DataStructuresBase.ChanInfo>();

			ClearAll();
		}

		public void ClearAll()
		{
			if (ListBoxPlottedItems != null) ListBoxPlottedItems.Items.Clear();
			PlottedChannelList.Clear();
			treeCachedRef = null;
		}

        public bool IsSpikeChanSelected(int chan)
        {
            return IsNodeSelected(0, chan);
        }

        public bool IsContinuousChanSelected(int chan)
        {
            return IsNodeSelected(2, chan);
        }
        /// <summary>
        /// On the spike branch a channel counts as selected when any of its unit child nodes is
        /// checked. On the other branches the channel node's own check box decides, and the first
        /// node whose ChannelIndex matches gives the answer.
        /// </summary>
        bool IsNodeSelected(int toplevelNode, int chan)
        {
            // A tree with fewer branches than asked for reports nothing selected.
            if (toplevelNode >= treeCachedRef.Nodes.Count) return false;

            foreach (TreeNode n in treeCachedRef.Nodes[toplevelNode].Nodes)
            {
                if (((DataStructuresBase.ChanInfo)n.Tag).ChannelIndex == chan)
                {
                    if (toplevelNode > 0)
                    {
                        return n.Checked;
                    }
                    else
                    {
                        foreach (TreeNode s in n.Nodes)
                        {
                            if (s.Checked) return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Entries are added as spike units, then events, then LFP channels, so the list and the
        /// list box share one order and index. Without a list box the method returns after
        /// clearing, which leaves PlottedChannelList empty.
        /// </summary>
        public void CreateListFromTreeView(TreeView tree, bool includeUnsorted, EphysDataArray dataArray = null)
		{
			treeCachedRef = tree;
			PlottedChannelList.Clear();
			if (ListBoxPlottedItems == null) return;
			ListBoxPlottedItems.Items.Clear();

            if (tree.Nodes.Count < 1) return;

			foreach (TreeNode spikeChannelNode in tree.Nodes[0].Nodes)
			{
				foreach (TreeNode n in spikeChannelNode.Nodes)
				{
					if (n.Checked)
					{
						DataStructuresBase.ChanInfo ci = (DataStructuresBase.ChanInfo)n.Tag;
                        // A SortUnitID of 0 marks the unsorted unit, which is skipped unless
                        // includeUnsorted is set.
                        if (ci.SortUnitID == 0 && !includeUnsorted) continue;
                        PlottedChannelList.Add(ci);
						ListBoxPlottedItems.Items.Add("Spike: \t" + ci.Description);
					}
				}
			}

            // A tree with only the spike branch, or only spikes and events, ends here.
            if (tree.Nodes.Count < 2) return;
            foreach (TreeNode n in tree.Nodes[1].Nodes)
			{
				if (n.Checked)
				{
					DataStructuresBase.ChanInfo ci = (DataStructuresBase.ChanInfo)n.Tag;
					PlottedChannelList.Add(ci);
					ListBoxPlottedItems.Items.Add("Event: \t" + ci.Description);
				}
			}

            if (tree.Nodes.Count < 3) return;
            foreach (TreeNode n in tree.Nodes[2].Nodes)
			{
                DataStructuresBase.ChanInfo ci = (DataStructuresBase.ChanInfo)n.Tag;
                if (n.Checked)
				{
					PlottedChannelList.Add(ci);
					ListBoxPlottedItems.Items.Add("LFP: \t" + ci.Description);
				}
                // Every continuous node, checked or not, writes its state into the matching
                // data-array channel, so unchecking a node also clears Selected there.
                if (dataArray != null && dataArray.ContinuousChanArray[ci.ChannelIndex] != null)
                {
                    dataArray.ContinuousChanArray[ci.ChannelIndex].Selected = n.Checked;
                }
            }
		}

		/// <summary>
		/// Returns null for a node with no tag or an unchecked node, so callers get a ChanInfo only
		/// for a checked channel.
		/// </summary>
		public DataStructuresBase.ChanInfo GetChanInfoFromNode(TreeNode n)
		{
			if (n.Tag == null) return null;
			if (n.Checked == false) return null;
			else return ((DataStructuresBase.ChanInfo)n.Tag);
		}

	}
   
}
