/*
 * Enum whose underlying values equal the hour counts named by its members.
 */
using talnenia.Common;

namespace SMCommon
{
    public enum ApplicationCredits
    {
        Hours1 = 1,
        Hours24 = 24,
        Hours48 = 48,
        Hours72 = 72
    }
}
