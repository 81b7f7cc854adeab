/*
 * Declares a callback type that takes one OccEvent and returns nothing.
 */
namespace OccUtil
{
    public delegate void OccEventSaverDelegate(OccEvent oEvent);
}
