/*
 * Windows release identifiers: Unknown is 0, Win95 is 1, and later releases count upward.
 */
namespace QuaneTia
{
    public enum WindowsVersion
    {
        Unknown = 0,
        Win95 = 1,
        Win98,
        Win98SE,
        Me,
        NT,
        Win2000,
        XP,
        Vista,
        Win7,
        Win8
    }
}
