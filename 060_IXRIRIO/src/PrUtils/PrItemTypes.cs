/*
 * Lists the kinds of item a print layout can hold.
 */
namespace IXRIRIO.PrUtils
{
    public enum PrItemTypes
    {
        UNKNOWN,
        DIRECTORY,
        IMAGE,
        SEPARATOR_TEXT,
        SEPARATOR_ENDE,
        PARAMETER,
        NEW_PAGE,
        NEW_LINE
    }
}
