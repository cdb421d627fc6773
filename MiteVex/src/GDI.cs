/*
 * Declares the gdi32 calls and types for drawing polylines on a device context with a pen made by
 * CreatePen.
 */
using System;
using System.Runtime.InteropServices;

namespace MiteVex
{
    /// <summary>The Win32 drawing calls, used only when GridInformation.UseWin32Graphics is set.</summary>
    static class GDI
    {
        /// <summary>
        /// The sequential layout of two 32-bit ints matches the Win32 POINT that Polyline reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;
        }

        public enum PenStyle { PS_GEOMETRIC = 0x00010000 }

        [DllImport("gdi32.dll")]
        public static extern IntPtr CreatePen(PenStyle fnPenStyle, int nWidth, uint crColor);

        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

        /// <summary>
        /// A pen from CreatePen must be deleted once it is no longer selected into a device
        /// context.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        [DllImport("gdi32.dll")]
        public static extern bool Polyline(IntPtr hdc, POINT[] lppt, int cPoints);
    }
}
