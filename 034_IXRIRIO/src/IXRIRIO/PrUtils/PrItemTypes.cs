/*
 * Kinds of items that can appear in a printout, with fixed numeric values.
 */
namespace IXRIRIO.PrUtils
{
    public enum PrItemTypes
    {
        UNKNOWN = 0,
        DIRECTORY = 1,
        IMAGE = 2,
        SEPARATOR_TEXT = 3,
        SEPARATOR_ENDE = 4,
        PARAMETER = 5,
        NEW_PAGE = 6,
        NEW_LINE = 7
    }
}
