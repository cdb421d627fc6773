/*
 * Declares a callback fired when a thread finishes, with an error flag.
 */
using System.Windows.Forms;

namespace WaveLib
{
    public delegate void ThreadFinishedHandler(bool isError);
}
