// STAND-IN: replaces the sound-card output player of namespace WaveLib, since no sound device can be
// had here. It is compiled into ClassLibraryShared (whose WaveLib delegates it uses). A playback thread
// asks the fill handler for each buffer at the pace the wave format sets and hands the bytes to no
// device, until RequestStop; then it ends and reports through the ThreadFinishedHandler when one is given.
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace WaveLib
{
    public class WaveFormat
    {
        public readonly int SamplesPerSecond;
        public readonly int BitsPerSample;
        public readonly int Channels;

        public WaveFormat(int rate, int bits, int channels)
        {
            SamplesPerSecond = rate;
            BitsPerSample = bits;
            Channels = channels;
        }

        public int BytesPerSecond { get { return SamplesPerSecond * Channels * BitsPerSample / 8; } }
    }

    public class WaveOutPlayer
    {
        private readonly Thread thread;
        private volatile bool stopRequested;

        public WaveOutPlayer(int device, WaveFormat format, int bufferSize, int bufferCount, BufferFillEventHandler fillProc, ThreadFinishedHandler finished)
        {
            double bufferSeconds = (double)bufferSize / format.BytesPerSecond;
            thread = new Thread(() =>
            {
                IntPtr buffer = Marshal.AllocHGlobal(bufferSize);
                bool isError = false;
                try
                {
                    Stopwatch clock = Stopwatch.StartNew();
                    // The first bufferCount buffers are queued at once, as a sound card would.
                    for (long played = 0; !stopRequested; played++)
                    {
                        fillProc(buffer, bufferSize);
                        double due = (played + 1 - bufferCount) * bufferSeconds - clock.Elapsed.TotalSeconds;
                        if (due > 0)
                            Thread.Sleep(TimeSpan.FromSeconds(due));
                    }
                }
                catch (Exception)
                {
                    isError = true;
                }
                finally
                {
                    Marshal.FreeHGlobal(buffer);
                }
                if (finished != null)
                    finished(isError);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public void RequestStop()
        {
            stopRequested = true;
        }

        public bool IsRunning()
        {
            return thread.IsAlive;
        }
    }
}
