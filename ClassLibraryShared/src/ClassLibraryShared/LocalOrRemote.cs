/*
 * Four choices with fixed values: None is 0, then LocalScripted, LocalNoScript and Remote.
 */
namespace ClassLibraryShared
{
    public enum LocalOrRemote
    {
        None = 0,
        LocalScripted = 1,
        LocalNoScript = 2,
        Remote = 3
    }
}
