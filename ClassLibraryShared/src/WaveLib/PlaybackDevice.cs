/*
 * Declares a buffer-fill callback taking a data pointer and size, plus sample-format codes.
 */
using System;
using System.Management;
using System.Windows.Forms;

namespace WaveLib
{
    public delegate void BufferFillEventHandler(IntPtr data, int size);

    public enum WaveFormats
    {
        Pcm = 1,
        Float = 3
    }
}
