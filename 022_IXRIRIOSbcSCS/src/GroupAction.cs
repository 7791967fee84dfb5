/*
 * Records which operation a group last started, asynchronous or cyclic.
 */
namespace IXRIRIO.SbcSCS
{
    internal enum GroupAction
    {
        NOTHING,
        READ_ASYNC,
        WRITE_ASYNC,
        CYCLIC
    }
}
