/*
 * Builds small synthetic recordings for tests. Callers fill the public channel lists and add data
 * blocks through the chaining Spike, Event and Continuous methods, or start from the prepared
 * Sample. WritePlx or WriteCsv then turns that one block list into a binary or a text file,
 * writing blocks in the order they were added, so keeping them in time order is up to the caller.
 * WriteDat uses none of the instance state and builds every sample with DatSample, so a test can
 * recompute any expected value. Each writer returns the path it wrote, which by default is a new
 * uniquely named temp file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClassLibraryShared;

namespace MiteVex.Tests
{
    /// <summary>
    /// Writes small recordings in the layouts the readers read: a .plx or a .csv from the channels
    /// and data blocks added here, and a JAGA .dat of continuous channels (WriteDat). Timestamps are
    /// ticks at ADFrequency; the paths returned are new files in the temp folder.
    /// </summary>
    internal sealed class RecordingWriter
    {
        /// <summary>
        /// One data record as both writers emit it. Words holds the waveform or the continuous
        /// samples and is empty for events. Unit stays 0 for events and continuous blocks, since
        /// only Spike sets it.
        /// </summary>
        public class Block
        {
            public DataStructuresBase.DataType Type;
            public int Channel;
            public long Timestamp;
            public short Unit;
            public short[] Words;
        }

        /// <summary>
        /// These settings are only written into the headers, so waveforms passed to Spike are not
        /// checked against PointsPerWave or PointsPreThreshold.
        /// </summary>
        public int ADFrequency = 40000, ContinuousFrequency = 1000, PointsPerWave = 32, PointsPreThreshold = 8;
        public byte Trodalness = 1, BitsPerSample = 12;
        public ushort SpikeMaxMV = 3000, SlowMaxMV = 5000, PreAmpGain = 1000;
        /// <summary>When false the .plx header's count tables stay zero, so the counts must come from the scan.</summary>
        public bool WriteCounts = true;
        /// <summary>
        /// Channel ids declared in the headers, kept apart from Blocks. The .plx count tables are
        /// indexed by channel directly, so a spike channel must be below 130, an event channel
        /// below 512 and a continuous channel below 212.
        /// </summary>
        public readonly List<int> SpikeChannels = new List<int>(), EventChannels = new List<int>(), ContinuousChannels = new List<int>();
        public readonly List<Block> Blocks = new List<Block>();

        /// <summary>
        /// Each adder appends one block and returns this, so calls chain.
        /// </summary>
        public RecordingWriter Spike(int channel, long timestamp, short unit, short[] waveform)
        {
            Blocks.Add(new Block { Type = DataStructuresBase.DataType.SpikeWaveform, Channel = channel, Timestamp = timestamp, Unit = unit, Words = waveform });
            return this;
        }

        public RecordingWriter Event(int channel, long timestamp)
        {
            // Events carry no samples. WritePlx writes them with a zero word count, and WriteCsv
            // writes the channel name in place of values.
            Blocks.Add(new Block { Type = DataStructuresBase.DataType.Event, Channel = channel, Timestamp = timestamp, Words = new short[0] });
            return this;
        }

        public RecordingWriter Continuous(int channel, long timestamp, short[] samples)
        {
            Blocks.Add(new Block { Type = DataStructuresBase.DataType.ContinuousWaveform, Channel = channel, Timestamp = timestamp, Words = samples });
            return this;
        }

        /// <summary>Shape 0 is a negative dip at the threshold sample, shape 1 a positive then negative swing.</summary>
        public static short[] Shape(int shape, int amplitude = 400, int points = 32, int preThreshold = 8)
        {
            var w = new short[points];
            for (int i = 0; i < points; i++)
            {
                // t counts thirds of a sample from the threshold sample. With 32 points and 8
                // pre-threshold, shape 0 at i = 8 gives t = 0 and -400, and at i = 11 gives t = 1
                // and -400·e^-1 ≈ -147.
                double t = (i - preThreshold) / 3.0;
                // Any shape other than 0 gives the swing, Sin(t) under a wider Gaussian, which is
                // zero at the threshold sample. The cast truncates toward zero.
                w[i] = (short)(shape == 0 ? -amplitude * Math.Exp(-t * t) : amplitude * Math.Sin(t) * Math.Exp(-t * t / 8));
            }
            return w;
        }

        /// <summary>
        /// Units of the eight spikes per channel in Sample. The -1 is written as a spike but falls
        /// outside units 0 to 4, so WritePlx leaves it out of the count tables.
        /// </summary>
        public static readonly short[] SampleUnits = { 0, 1, 2, -1, 1, 2, 0, 2 };

        /// <summary>
        /// Spike channels 1 and 2 with 8 spikes each at the same times (40000 + 4000·i), units
        /// SampleUnits (unit 2 has shape 1, the others shape 0), event channel 7 with two events and
        /// continuous channel 0 with two blocks of 10 samples.
        /// </summary>
        public static RecordingWriter Sample()
        {
            var r = new RecordingWriter();
            r.SpikeChannels.AddRange(new[] { 1, 2 });
            r.EventChannels.Add(7);
            r.ContinuousChannels.Add(0);
            // First continuous block at tick 0, holding -50, -40, up to 40.
            r.Continuous(0, 0, Enumerable.Range(0, 10).Select(i => (short)(i * 10 - 50)).ToArray());
            for (int i = 0; i < SampleUnits.Length; i++)
            {
                for (int ch = 1; ch <= 2; ch++)
                    r.Spike(ch, 40000 + 4000 * i, SampleUnits[i], Shape(SampleUnits[i] == 2 ? 1 : 0, ch == 1 ? 400 : 300));
                // For i = 2 and 5 the events fall at ticks 49000 and 61000, each 1000 ticks after
                // that spike pair.
                if (i == 2 || i == 5) r.Event(7, 41000 + 4000 * i);
            }
            // The second block holds 100 down to 91 at tick 80000. The last spike is at 68000, so
            // all blocks stay in ascending time order.
            r.Continuous(0, 80000, Enumerable.Range(0, 10).Select(i => (short)(100 - i)).ToArray());
            return r;
        }

        static string TempPath(string ext)
        {
            // The GUID in "N" format gives each call its own file name.
            return Path.Combine(Path.GetTempPath(), "mitevex-" + Guid.NewGuid().ToString("N") + ext);
        }

        static void Fixed(BinaryWriter bw, string s, int length)
        {
            // Writes s as a zero-padded field of exactly length bytes, cutting longer strings and
            // keeping only the low byte of each char.
            var b = new byte[length];
            for (int i = 0; i < s.Length && i < length; i++) b[i] = (byte)s[i];
            bw.Write(b);
        }

        static string Name(string prefix, int id)
        {
            // Pads the id to three digits: Name("sig", 1) gives "sig001".
            return prefix + id.ToString("D3");
        }

        public string WritePlx(string path = null)
        {
            path = path ?? TempPath(".plx");
            using (var bw = new BinaryWriter(File.Create(path)))
            {
                // The fixed header begins with a magic value and the integer 200, then the comment
                // in a 128-byte field.
                bw.Write(1480936528u); bw.Write(200); Fixed(bw, "MiteVex test recording", 128);
                // Header integers in order: the tick rate, the three channel counts, the waveform
                // length and pre-threshold points, the recording date and time fields matching the
                // CSV, a zero, and ADFrequency again.
                foreach (int v in new[] { ADFrequency, SpikeChannels.Count, EventChannels.Count, ContinuousChannels.Count, PointsPerWave, PointsPreThreshold,
                    2026, 12, 14, 1, 2, 3, 0, ADFrequency })
                    bw.Write(v);
                bw.Write(0.0); // last timestamp: left to the scan
                // Trodalness and bits per sample are each written twice, then the two maximum
                // voltages and the gain.
                bw.Write(Trodalness); bw.Write(Trodalness); bw.Write(BitsPerSample); bw.Write(BitsPerSample);
                bw.Write(SpikeMaxMV); bw.Write(SlowMaxMV); bw.Write(PreAmpGain);
                // A zero byte, the tick rate as a double, a zero ushort and 35 bytes of padding
                // end the fixed header.
                bw.Write((byte)0); bw.Write((double)ADFrequency); bw.Write((ushort)0); bw.Write(new byte[35]);
                // Count tables. For each spike channel 0 to 129 and unit 0 to 4 they hold
                // timestamp and waveform counts. They also hold 512 event counts, where continuous
                // channel c's sample total goes at index 300 + c.
                int[,] ts = new int[130, 5], wf = new int[130, 5];
                int[] ev = new int[512];
                // With WriteCounts false an empty list is iterated, so every table is written as
                // zeros.
                foreach (Block b in WriteCounts ? Blocks : new List<Block>())
                {
                    if (b.Type == DataStructuresBase.DataType.Event) ev[b.Channel]++;
                    else if (b.Type == DataStructuresBase.DataType.ContinuousWaveform) ev[300 + b.Channel] += b.Words.Length;
                    else if (b.Unit >= 0 && b.Unit < 5) { ts[b.Channel, b.Unit]++; if (b.Words.Length > 0) wf[b.Channel, b.Unit]++; }
                }
                // Each table is written channel by channel, 650 ints, both of them before the 512
                // event counts.
                foreach (int[,] t in new[] { ts, wf })
                    for (int i = 0; i < 130; i++)
                        for (int j = 0; j < 5; j++) bw.Write(t[i, j]);
                foreach (int c in ev) bw.Write(c);
                foreach (int id in SpikeChannels)
                {
                    // Spike channel header: the name twice in 32-byte fields and nine ints make
                    // 100 bytes, and zeros pad the record to 1020 bytes.
                    Fixed(bw, Name("sig", id), 32); Fixed(bw, Name("sig", id), 32);
                    foreach (int v in new[] { id, ADFrequency, id, 0, 1, 0, -100, 1, 5 }) bw.Write(v);
                    bw.Write(new byte[1020 - 100]);
                }
                foreach (int id in EventChannels)
                {
                    // Event channel header: a 32-byte name, the id, then 260 bytes of padding.
                    Fixed(bw, Name("Event", id), 32); bw.Write(id); bw.Write(new byte[260]);
                }
                foreach (int id in ContinuousChannels)
                {
                    // Continuous channel header: a 32-byte name and six ints holding the id, rate
                    // and gain, then padding around the rate written again as a double.
                    Fixed(bw, Name("AD", id), 32);
                    foreach (int v in new[] { id, ContinuousFrequency, 1, 1, (int)PreAmpGain, 0 }) bw.Write(v);
                    bw.Write(new byte[128]); bw.Write((double)ContinuousFrequency); bw.Write(new byte[104]);
                }
                foreach (Block b in Blocks)
                {
                    // The timestamp is split into its high 16 and low 32 bits, so only its low 48
                    // bits survive. Tick 80000 is written as 0 and 80000.
                    bw.Write((short)b.Type); bw.Write((ushort)(b.Timestamp >> 32)); bw.Write((uint)b.Timestamp);
                    bw.Write((short)b.Channel); bw.Write(b.Unit);
                    // Non-events are marked with a 1 and events with a 0. The word count follows,
                    // then the words.
                    bw.Write((short)(b.Type == DataStructuresBase.DataType.Event ? 0 : 1)); bw.Write((short)b.Words.Length);
                    foreach (short w in b.Words) bw.Write(w);
                }
            }
            return path;
        }

        public string WriteCsv(string path = null)
        {
            path = path ?? TempPath(".csv");
            // Header rows follow the .plx header. The maximum voltages are divided by PreAmpGain,
            // so the defaults give 3 and 5.
            var lines = new List<string> { "=====", "MiteVex test recording", "=====",
                "Sample rate (Hz)," + ADFrequency, "Number of spike channels," + SpikeChannels.Count, "Number of event channels," + EventChannels.Count,
                "Number of EEG/LFP channels," + ContinuousChannels.Count, "Points per spike waveform," + PointsPerWave,
                "Spike wave points pre-threshold," + PointsPreThreshold, "Recording Date,2026/12/14", "Recording Time,1/2/3",
                "Bits per sample (spikes)," + BitsPerSample, "Bits per sample (EEG/LFP)," + BitsPerSample,
                "Max voltage for spikes (mV)," + SpikeMaxMV / (double)PreAmpGain, "Max voltage for EEG/LFP (mV)," + SlowMaxMV / (double)PreAmpGain,
                "Trodalness," + Trodalness, "=====" };
            // Channel rows use the same names, ids and -100 threshold as the .plx channel headers.
            lines.AddRange(SpikeChannels.Select(id => "Spike channel name," + Name("sig", id) + ",channel ID," + id + ",reference ID,0,threshold,-100"));
            lines.AddRange(EventChannels.Select(id => "Event channel name," + Name("Event", id) + ",channel ID," + id));
            lines.AddRange(ContinuousChannels.Select(id => "EEG/LFP channel name," + Name("AD", id) + ",channel ID," + id + ",sample rate," + ContinuousFrequency + ",exact sample rate," + ContinuousFrequency));
            lines.Add("=====");
            lines.Add("Data type,timestamp,channel ID,values");
            // Event rows name the channel, continuous rows list their samples, and spike rows put
            // the unit before the waveform.
            foreach (Block b in Blocks)
            {
                string values = string.Join(",", b.Words);
                if (b.Type == DataStructuresBase.DataType.Event) lines.Add("Event," + b.Timestamp + "," + b.Channel + "," + Name("Event", b.Channel));
                else if (b.Type == DataStructuresBase.DataType.ContinuousWaveform) lines.Add("EEG/LFP," + b.Timestamp + "," + b.Channel + "," + values);
                else lines.Add("Spike," + b.Timestamp + "," + b.Channel + "," + b.Unit + "," + values);
            }
            File.WriteAllLines(path, lines);
            return path;
        }

        /// <summary>The value WriteDat stores for a channel's sample.</summary>
        public static short DatSample(int channel, long sample)
        {
            // Channel 2, sample 760 gives 2000 + 260 - 250 = 2010. For non-negative samples the
            // values repeat every 500 samples and stay within channel·1000 - 250 to channel·1000 +
            // 249.
            return (short)(channel * 1000 + sample % 500 - 250);
        }

        /// <summary>
        /// A JAGA .dat (format 0) of the given channels (1, 2, 4, 8 or 16) in consecutive packets
        /// of the samples per channel the reader expects; the packet numbered skippedPacket is left
        /// out, which makes a data gap (-1: none). With ttlAndCrc each packet has the TTL mode bit and
        /// its TTL bytes, and a CRC packet follows it.
        /// </summary>
        public static string WriteDat(int channels, int samplesPerSecond, int packets, int skippedPacket = -1, string path = null, bool ttlAndCrc = false)
        {
            path = path ?? TempPath(".dat");
            // n, the samples per channel in each packet, comes from the reader's own table keyed
            // by channel count, so the packets match what the reader expects.
            int n = DataJAGA_Dat.NSAMPLES_PER_CHAN_LUT[(ushort)channels];
            using (var bw = new BinaryWriter(File.Create(path)))
            {
                for (int k = 0; k < packets; k++)
                {
                    // Skipping a packet leaves later stamps at k·n, so the reader sees a jump of
                    // 2n samples across the gap.
                    if (k == skippedPacket) continue;
                    long stamp = (long)k * n;
                    // Packet header: the time in seconds as a double, then six 16-bit fields.
                    // These are zero, the channel count, the mode flags (0x8010 adds the TTL bit
                    // to 0x10), the rate, and the stamp's whole seconds and leftover samples.
                    // Stamp 2500 at 1000 per second gives 2.5, 2 and 500.
                    bw.Write(stamp / (double)samplesPerSecond);
                    foreach (int v in new[] { 0, channels, ttlAndCrc ? 0x8010 : 0x10, samplesPerSecond, (int)(stamp / samplesPerSecond), (int)(stamp % samplesPerSecond) })
                        bw.Write((ushort)v);
                    for (long s = stamp; s < stamp + n; s++)
                        for (int ch = 0; ch < channels; ch++)
                        {
                            short v = DatSample(ch, s);
                            // Samples are interleaved by channel, low byte first, with the high
                            // byte's top bit flipped. 2010 = 0x07DA is written as 0xDA then 0x87.
                            bw.Write((byte)(v & 0xFF)); bw.Write((byte)(((v >> 8) & 0xFF) ^ 0x80));
                        }
                    if (!ttlAndCrc) continue;
                    // With TTL, n/8 + 1 zero bytes of TTL data follow. Then comes a CRC packet
                    // with the same time, a header holding one channel and 0x4000, and a zeroed
                    // payload of channels·n·2 bytes.
                    bw.Write(new byte[n / 8 + 1]);
                    bw.Write(stamp / (double)samplesPerSecond);
                    foreach (int v in new[] { 0, 1, 0x4000, 0, 0, 0 }) // CRC period 1
                        bw.Write((ushort)v);
                    bw.Write(new byte[channels * n * 2]);
                }
            }
            return path;
        }
    }
}
