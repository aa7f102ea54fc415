/*
 * Adds In, which is true when a value equals any listed value: 3.In(1, 3) is true, and an empty
 * list gives false.
 */
using System.Linq;

namespace talnenia.Controller
{
    // ReSharper disable once InconsistentNaming
    public static class Ext
    {
        public static bool In<T>(this T val, params T[] values) where T : struct
        {
            return values.Contains(val);
        }
    }

}
