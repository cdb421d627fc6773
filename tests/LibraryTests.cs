/*
 * Exercises GraphAudio and ChannelManager directly. The audio tests put samples into GraphAudio's
 * circular buffer. One drives a WaveOutPlayer with the buffer's fill method and reads back the
 * first buffer it produces; the other lets GraphAudio play the samples and added silence out to
 * the end. The channel manager test builds a checked tree of spike, event and LFP nodes and checks
 * the list, plotted channels and continuous selection flags derived from it.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using ClassLibraryShared;
using WaveLib;
using Xunit;

namespace MiteVex.Tests
{
    /// <summary>
    /// The shared library's classes that the program does not call: audio output and the channel manager.
    /// </summary>
    public class LibraryTests
    {
        [Fact]
        public void Audio_TheFillHandlerGetsTheResampledSamples_ThenSilence()
        {
            var audio = new GraphAudio();
            audio.CreateResetCircularBuffer(4096);
            // Ratio 2 writes each input sample twice; scale 4 is divided by 4 inside, so values stay.
            audio.CopySamplesFromEphys(2.0, 3, new short[] { 1000, -2000, 3000 }, 4f, 0);

            // Binds the audio object's waveFiller method by name, so the test's own fill handler
            // can call it and then read what it wrote.
            var filler = (BufferFillEventHandler)Delegate.CreateDelegate(typeof(BufferFillEventHandler), audio, "waveFiller");
            short[] firstBuffer = null;
            var got = new ManualResetEventSlim();
            // Device -1 and 16-bit mono at the default rate. The player calls the handler for each
            // buffer until RequestStop, and calls it for the first NUM_AUDIO_BUFFERS buffers
            // without waiting.
            var player = new WaveOutPlayer(-1, new WaveFormat(GraphAudio.DEFAULT_AUDIO_RATE, 16, 1), GraphAudio.AUDIO_BUFFER_SIZE_IN_BYTES, GraphAudio.NUM_AUDIO_BUFFERS,
                (data, size) =>
                {
                    filler(data, size);
                    // Only the first buffer is kept; later calls still drain the audio buffer, but
                    // their output is ignored.
                    if (firstBuffer != null) return;
                    // size is in bytes and each 16-bit sample takes two, so a buffer holds size /
                    // 2 shorts.
                    var values = new short[size / 2];
                    Marshal.Copy(data, values, 0, values.Length);
                    firstBuffer = values;
                    got.Set();
                }, null);
            Assert.True(got.Wait(5000));
            player.RequestStop();

            Assert.Equal(new short[] { 1000, 1000, -2000, -2000, 3000, 3000 }, firstBuffer.Take(6));
            // The circular buffer held only the six written samples, so the rest of the first
            // buffer comes out as zeros.
            Assert.All(firstBuffer.Skip(6), v => Assert.Equal(0, v));
        }

        [Fact]
        public void Audio_PlaysOutTheBufferAndTheSilence_ThenStops()
        {
            var audio = new GraphAudio();
            audio.CreateResetCircularBuffer(8192);
            bool playing = true;
            GraphAudio.DrawAudioCursorDelegate cursor = () => { };
            // Ratio 0.5 keeps half of the 4000 input samples: 2000 are written, leaving 8192 -
            // 2000 = 6192 free.
            audio.CopySamplesFromEphys(0.5, 4000, Enumerable.Range(0, 4000).Select(i => (short)(i % 200)).ToArray(), 4f, 0);
            Assert.Equal(8192 - 2000, audio.circularBuffer.RemainingCapacity);

            // Adding silence is what starts playback here; the cursor delegate does nothing
            // because no display is involved.
            audio.AddSilence(20000, 1.0, ref playing, cursor);
            Assert.True(audio.audioPlaybackStarted);
            Assert.True(audio.WaitEmpty(cursor, ref playing));
            audio.FinishPlaying(cursor, ref playing);

            Assert.False(playing);
            Assert.Null(audio.waveOutPlayer);
            // 2000 samples plus 20000 of silence give at least 22000 written.
            Assert.True(audio.samplesWritten >= 22000);
        }

        static TreeNode Node(string text, int channelIndex, int unit, bool check)
        {
            return new TreeNode(text) { Checked = check, Tag = new DataStructuresBase.ChanInfo { ChannelIndex = channelIndex, SortUnitID = unit, Description = text } };
        }

        [Fact]
        public void ChannelManager_ListsTheCheckedNodesInTreeOrder_AndSelectsContinuousChannels()
        {
            var tree = new TreeView();
            TreeNode spikes = tree.Nodes.Add("Spikes"), events = tree.Nodes.Add("Events"), lfp = tree.Nodes.Add("LFP");
            TreeNode wire0 = Node("sig001", 0, 0, false), wire1 = Node("sig002", 1, 0, false);
            spikes.Nodes.AddRange(new[] { wire0, wire1 });
            wire0.Nodes.AddRange(new[] { Node("sig001 unsorted", 0, 0, true), Node("sig001a", 0, 1, true), Node("sig001b", 0, 2, false) });
            wire1.Nodes.AddRange(new[] { Node("sig002 unsorted", 1, 0, true), Node("sig002a", 1, 1, false) });
            events.Nodes.AddRange(new[] { Node("Event001", 0, 0, false), Node("Strobed", 1, 0, true) });
            lfp.Nodes.AddRange(new[] { Node("AD01", 0, 0, true), Node("AD02", 1, 0, false) });
            var data = new EphysDataArray(new DataStructuresBase.FileHeader());
            data.ContinuousChanArray = new[] { new EphysDataArray.ContinuousChannel(1000), new EphysDataArray.ContinuousChannel(1000) { Selected = true } };
            var list = new ListBox();
            var manager = new ChannelManager(list);

            // With false, the list box leaves out both checked unsorted nodes and shows only the
            // checked sorted unit, event and LFP entries, in tree order.
            manager.CreateListFromTreeView(tree, false, data);
            Assert.Equal(new[] { "Spike: \tsig001a", "Event: \tStrobed", "LFP: \tAD01" }, list.Items.Cast<string>());
            // The continuous Selected flags follow the LFP checks: AD01 becomes true, and AD02
            // becomes false although it was selected before.
            Assert.Equal(new[] { true, false }, data.ContinuousChanArray.Select(c => c.Selected));
            Assert.True(manager.IsSpikeChanSelected(1));
            Assert.False(manager.IsContinuousChanSelected(1));

            // With true, the checked unsorted nodes of both wires join the plotted list. Unchecked
            // nodes such as sig001b, Event001 and AD02 appear in neither list.
            manager.CreateListFromTreeView(tree, true, data);
            Assert.Equal(new[] { "sig001 unsorted", "sig001a", "sig002 unsorted", "Strobed", "AD01" }, manager.PlottedChannelList.Select(c => c.Description));
        }
    }
}
