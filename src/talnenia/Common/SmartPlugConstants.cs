/*
 * Two source names; EventLogger registers both as event log sources.
 */
namespace talnenia.Common
{
    public static class SmartPlugConstants
    {
        public static string Introduce = "Introduce";
        public static string Start = "Start";
    }
}
