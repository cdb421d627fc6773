using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using WaveLib; // necessary for audio
using System.Runtime.InteropServices;
using System.Threading;
using System.Drawing;


namespace ClassLibraryShared
{
    /// <summary>
    /// Holds audio playback state: CopySamplesFromEphys fills circularBuffer with float samples,
    /// and waveFiller drains it as 16-bit mono PCM at DEFAULT_AUDIO_RATE.
    /// </summary>
    public class GraphAudio
    {
        public double audioVolume = 1;
        public bool audioPlaybackStarted { get; private set; } // readonly to consuming code
        
        // For playing spike snippets
        public WaveOutPlayer waveOutPlayer;
        public const int DEFAULT_AUDIO_RATE = 44100;	// Sample rate in Hz
        public const int AUDIO_BUFFER_SIZE_IN_BYTES = 2048;	// Size of buffers to queue
        public const int NUM_AUDIO_BUFFERS = 8;			// number buffers to cycle through
        double audioPosition;   // fractional error from last playback offset
        private readonly double[] audioSum = new double[2];// accumulator for audio resampling, cleared every fill period
        int numSummedEphysSamples; // number of samples accumulated in audioSum
                                   // [0] - spike snippet or continuous ephys
                                   //[1] - StimTTL

        // for unsampled data, use linear upsampling to convert LFP to audio rate, so we don't just get a square wave
        // wideband buffer can contain 22000 samples per second, which is a pretty low sample rate for LFP, so we need up to 8x upsampling
        int usvUpsampleRatio = 4;
        double[] upsampleBuffer;
        double lastSampleValue;

        const int movingWindowSize = 2; // any change to this needs to be reflected in the AudioControl code and the accumulator arrays (audioSum)

        // buffer for audio, sized by user, defined by number of entries returned in CursorBase.audiobuffer
        public CircularBuffer<float> circularBuffer;

        // For write to wav files
        public long samplesWritten = 0;

        /// <summary>
        /// Resets the resampling position, both accumulators with their sample count and the
        /// ramp start. A buffer of the same size is
        /// cleared and reused. A size change replaces the buffer object.
        /// </summary>
        public void CreateResetCircularBuffer(int size)
        {
            audioPosition = 0;
            audioSum[0] = audioSum[1] = 0;
            numSummedEphysSamples = 0;
            lastSampleValue = 0;
            if (circularBuffer == null || circularBuffer.MaxCapacity != size)
                circularBuffer = new CircularBuffer<float>(size);
            else
                circularBuffer.Clear();
        }


        // callback to start and stop audio playback
        public void StartAudio()
        {
            samplesWritten = 0;
            try
            {
                // Device -1 with 16-bit mono output. One 2048-byte buffer holds 1024 samples,
                // about 23 ms at 44100 Hz, and eight of them queue about 186 ms.
                waveOutPlayer = new WaveOutPlayer(-1, new WaveFormat(DEFAULT_AUDIO_RATE, 16, 1),
                                                      AUDIO_BUFFER_SIZE_IN_BYTES, NUM_AUDIO_BUFFERS,
                                                      new BufferFillEventHandler(waveFiller), null);
                audioPlaybackStarted = true;
            }
            catch (Exception ex)
            {
                // On failure waveOutPlayer is left null and audioPlaybackStarted is not set here.
                MessageBox.Show("Unable to start audio output: " + ex.Message);
                waveOutPlayer = null;
            }
        }

        /// <summary>
        /// This only requests the stop. Output ends later, so FinishPlaying polls IsRunning
        /// afterwards.
        /// </summary>
        public void RequestFinishAudio()
        {
            if (waveOutPlayer != null)
                waveOutPlayer.RequestStop();
        }

        /// <summary>
        /// Only clears the reference and the flag. It does not stop output, so call it after
        /// playback has ended.
        /// </summary>
        public void CleanUpAfterDone()
        {
            waveOutPlayer = null;
            audioPlaybackStarted = false;
        }

        // Callback for WaveOut
        // call back to fill wave buffer with each packet.  Called by library that interfaces to audio hardware
        void waveFiller(IntPtr data, int sizeInBytes)
        {
            // take values from the circular buffer and write as 16 bit values for 44.1K audio samples (wav file format)
            int sample;
            // Removes samples from circularBuffer. Its Remove and IsEmpty take the buffer lock, so
            // this can run while the producer side calls Add.
            byte[] mybuf = new byte[sizeInBytes];

            if (circularBuffer == null)
                return;

            // Two bytes per 16-bit mono sample, so 2048 bytes means 1024 samples.
            int numSamples = sizeInBytes / 2;
            int idx = 0;    // offset into output array
            int n;
            for (n = 0; !circularBuffer.IsEmpty && n < numSamples; n++)
            {
                // The float-to-int cast truncates toward zero. The arithmetic shift gives the
                // signed high byte, which is clamped to the 16-bit range, e.g. 40000 >> 8 = 156 >
                // 127 becomes 32767.
                sample = (int)circularBuffer.Remove();
                int hbyte = sample >> 8;
                if (hbyte > 127)
                {
                    hbyte = 127;
                    sample = 32767;
                }
                else if (hbyte < -128)
                {
                    hbyte = -128;
                    sample = -32768;
                }
                // Low byte first, as 16-bit PCM is little-endian.
                mybuf[idx++] = (byte)(sample & 0xFF);
                mybuf[idx++] = (byte)hbyte;
                samplesWritten++;
            }
            // On underrun the rest of the packet is silence. samplesWritten counts these padding
            // samples too.
            if (circularBuffer.IsEmpty)
            {	// zero rest of buffer
                for (; n < numSamples; n++)
                {
                    mybuf[idx++] = 0;
                    mybuf[idx++] = 0;
                    samplesWritten++;
                }
            }
            Marshal.Copy(mybuf, 0, data, sizeInBytes);
        }

        // scale is a normalization factor based on (Voltage (in uV units) * 2**16 (bits) * 2**8 (gain) * 2(num digits) / 2 (center 0))
        // So, scale is applied as sample*scale/256
        public void CopySamplesFromEphys(double audioToEphysRatio, int lastSampleToCopy, short[] ephysSamples, float scale, int offset)
        {
            // audioToEphysRatio is audio samples produced per input sample. Input runs from offset
            // up to lastSampleToCopy. Null ephysSamples adds no signal, which AddSilence uses for
            // gaps. Output stops as soon as the buffer is full.
            scale = scale / 4; // this makes the usv audio sound a lot closer to native speed.
            int audioSamplesWritten = 0;

            // Ratio below 1 gives fewer outputs than inputs, e.g. 0.5 gives one audio sample per
            // two input samples.
            if (audioToEphysRatio < 1) // we're contracting time, need to insert zero padding, averaging, or decimation
            {   // LFP is a small exception to this rule; it may be sampled at greater than 44.1K
                // average the audio

                // first, create an upsampled buffer from ephys samples
                if (upsampleBuffer == null || upsampleBuffer.Length < lastSampleToCopy * usvUpsampleRatio)
                    upsampleBuffer = new double[lastSampleToCopy * usvUpsampleRatio];

                if (ephysSamples != null)
                {
                    // Linear ramp from the previous call's last sample toward each new one. With
                    // ratio 4, last=0 and value=8 give 0, 2, 4, 6.
                    for (int i = 0; i < lastSampleToCopy; i++)
                    {
                        double ephysValue = ephysSamples[i];
                        for (int j = 0; j < usvUpsampleRatio; j++)
                        {
                            double frac = (double)j / usvUpsampleRatio;
                            upsampleBuffer[i * usvUpsampleRatio + j] =
                                lastSampleValue * (1 - frac) + ephysValue * (frac);
                        }
                        lastSampleValue = ephysValue;
                    }
                }
                // Each upsampled value counts as 1/usvUpsampleRatio of an input sample, e.g. 0.5/4
                // = 0.125 per value, so four values still yield 0.5 output.
                audioToEphysRatio = audioToEphysRatio / usvUpsampleRatio;
                // this is the number of audio values we will produce by summation.  So we don't write more than we compute, account for usvUpsampleRatio
                for (int i = offset * usvUpsampleRatio; i < lastSampleToCopy * usvUpsampleRatio; i++)
                {
                    if (ephysSamples != null)
                    {
                        // Both accumulators receive every value. After an output the window
                        // shifts, so audioSum[0] already holds the previous period's sum. Dividing
                        // that two-period sum by one period's count and then by 2 averages over
                        // both periods.
                        for (int j = 0; j < movingWindowSize; j++)
                            audioSum[j] += upsampleBuffer[i];
                    }
                    numSummedEphysSamples++;
                    audioPosition += audioToEphysRatio;
                    // When full, the rest of this call's input is not written.
                    if (circularBuffer.IsFull)
                        return;
                    if (audioPosition >= 1)
                    {	// time to write out a sample
                        // The fractional carry keeps the long-run rate. Ratio 0.3 reaches 1.2 on
                        // the fourth input, writes, and carries 0.2.
                        audioPosition--; // because we wrote out one sample; fractional part carries over for next time
                        float val = (float)(audioSum[0] / numSummedEphysSamples * scale / 2);
                        circularBuffer.Add(val);
                        for (int j = 0; j < movingWindowSize - 1; j++)
                            audioSum[j] = audioSum[j + 1];  // accumulate moving average
                        audioSum[movingWindowSize - 1] = 0;
                        numSummedEphysSamples = 0;
                        audioSamplesWritten++; // new value for source buffer
                    }
                }
            }
            else // expanding time, need 0, duplicate, or interpolate
            {
                // Stays 0 when ephysSamples is null, which gives silence.
                float val = 0;
                for (int i = offset; i < lastSampleToCopy; i++)
                {
                    if (circularBuffer.IsFull)
                        break;
                    if (ephysSamples != null)
                        val = ephysSamples[i] * scale; // no oversampling; audio buffer should mimic things
                    // Writes each input until the position is at or below 0, carrying the deficit.
                    // Ratio 2.5 writes 3, then 2, then 3 samples, averaging 2.5.
                    audioPosition += audioToEphysRatio;
                    // write as many times as necessary; no interpolation; assume that slop is 0ms
                    while (audioPosition > 0 && !circularBuffer.IsFull)
                    {
                        circularBuffer.Add(val);
                        audioSamplesWritten++;
                        audioPosition--;
                    }
                }
            }
        }


        // called when chart rendering is done producing x and y samples, so now audio can be played directly, 
        // so we can minimize changes to this
        public void FinishPlaying(DrawAudioCursorDelegate drawAudioCursor, ref bool AudioButtonPlaying)
        {
            // finish audio buffer
            if (AudioButtonPlaying)
            {
                // The buffer drains before the stop request so queued audio plays out. DoEvents
                // keeps the UI and cursor updating while waiting.
                WaitEmpty(drawAudioCursor, ref AudioButtonPlaying);
                RequestFinishAudio();
                // Requires waveOutPlayer to be set whenever AudioButtonPlaying is true.
                while (waveOutPlayer.IsRunning())
                {
                    drawAudioCursor();
                    Application.DoEvents();
                    Thread.Sleep(5);
                }
            }
            else
                RequestFinishAudio();
            CleanUpAfterDone();
            AudioButtonPlaying = false;
        }

        // block until buffer has room for additional samples
        // returns false if buffer is too small to hold this amount
        public bool WaitCapacity(int capacityDesired, DrawAudioCursorDelegate drawAudioCursorDelegate, ref bool AudioButtonPlaying)
        {
            capacityDesired++; // necessary for the code that checks if UsingSnippets && !Queued, to avoid buffer from getting just slightly too full and adding more samples

            if (circularBuffer.MaxCapacity < capacityDesired)
                return false;
            // Proceeds only with strictly more free room than the incremented request. Asking for
            // 100 waits until at least 102 slots are free.
            while (circularBuffer.RemainingCapacity <= capacityDesired)
            {
                drawAudioCursorDelegate();
                Application.DoEvents();
                Thread.Sleep(5);
                // A stop from the UI, seen through the ref flag during DoEvents, or a stopped or
                // missing player ends the wait with false.
                if (!AudioButtonPlaying || waveOutPlayer == null || !waveOutPlayer.IsRunning())
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true only once the buffer is fully drained.
        /// </summary>
        public bool WaitEmpty(DrawAudioCursorDelegate drawAudioCursor, ref bool AudioButtonPlaying)
        {
            while (!circularBuffer.IsEmpty)
            {
                drawAudioCursor();
                Application.DoEvents();
                Thread.Sleep(5);
                if (!AudioButtonPlaying || waveOutPlayer == null || !waveOutPlayer.IsRunning())
                    return false;
            }
            return true;
        }

        // called to add gaps to audio buffer.  audio buffer must be drained first.  not compatible with non-audio drawing
        public void AddSilence(long gapSize, double audioToEphysRatio, ref bool AudioButtonPlaying, DrawAudioCursorDelegate drawAudioCursorDelegate)
        {
            // can't have spike snippets in here; must be continuous samples
            while (gapSize > 0)
            {
                // Chunks of at most 512 input samples keep each wait for room short.
                int toWrite = (int)Math.Min(512, gapSize);

                // unpause the audio.  Don't unpause until we fill the audio buffer, to avoid underruns
                // I added the 2d multiple so we keep the audio a bit ahead of time, so sounds and data match up better
                if (!audioPlaybackStarted && circularBuffer.RemainingCapacity <= toWrite * audioToEphysRatio * 2)
                {
                    StartAudio(); // Callbacks from sound library
                    audioPlaybackStarted = waveOutPlayer != null;
                }
                // The cast truncates, e.g. 512 * 2.005 = 1026.56 waits for 1026.
                if (!WaitCapacity((int)(toWrite * audioToEphysRatio), drawAudioCursorDelegate, ref AudioButtonPlaying))
                {
                    AudioButtonPlaying = false;
                    return;
                }
                // but, AudioButtonPlaying might have just become false
                if (!AudioButtonPlaying)
                    return;
                // Null samples with scale 0 and offset 0 write silence covering toWrite input
                // samples.
                CopySamplesFromEphys(audioToEphysRatio, toWrite, null, 0, 0);
                gapSize -= toWrite;
            }
        }


        // interface for CursorBase, which needs to draw the cursor
        public delegate void DrawAudioCursorDelegate();



    }
}
