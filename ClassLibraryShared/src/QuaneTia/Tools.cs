using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualBasic.Devices;

namespace QuaneTia
{
    /// <summary>
    /// Small helpers shared by the library and the program.
    /// </summary>
    public static class Tools
    {
        private static readonly string[] SiPrefixes = { "p", "n", "\u00b5", "m", "", "k", "M", "G" };

        /// <summary>
        /// Formats a value with an SI prefix (e.g. 0.00042 with 2 digits gives "420.00µ"), so the
        /// caller only appends the unit. A space goes between number and prefix when spaceBeforePrefix is set.
        /// </summary>
        public static string formatValue(double value, int digits, bool spaceBeforePrefix = false)
        {
            int exponent = 0;
            if (value != 0 && !double.IsNaN(value) && !double.IsInfinity(value))
                exponent = (int)Math.Floor(Math.Log10(Math.Abs(value)) / 3);
            exponent = Math.Max(-4, Math.Min(3, exponent));
            double scaled = value / Math.Pow(1000, exponent);
            return scaled.ToString("F" + Math.Max(0, digits)) + (spaceBeforePrefix ? " " : "") + SiPrefixes[exponent + 4];
        }

        /// <summary>
        /// Shows a modeless box with the text and no button; the caller closes it.
        /// </summary>
        public static Form ModelessMessageBoxNoButton(string text, string caption, int timeoutMilliseconds)
        {
            Form box = new Form
            {
                Text = caption,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                ControlBox = false,
                ShowInTaskbar = false,
                StartPosition = FormStartPosition.CenterScreen,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Padding = new Padding(20),
            };
            box.Controls.Add(new Label { Text = text, AutoSize = true, Location = new Point(20, 20) });
            if (timeoutMilliseconds > 0)
            {
                Timer timer = new Timer { Interval = timeoutMilliseconds };
                timer.Tick += (s, e) => { timer.Dispose(); box.Close(); };
                timer.Start();
            }
            box.Show();
            box.Refresh();
            return box;
        }

        public static ulong GetAvailableVirtualMemory()
        {
            return new ComputerInfo().AvailableVirtualMemory;
        }

        public static ulong GetTotalVirtualMemory()
        {
            return new ComputerInfo().TotalVirtualMemory;
        }
    }
}
