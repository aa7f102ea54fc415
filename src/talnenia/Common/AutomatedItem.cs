/*
 * Holds a name paired with a target string as a plain mutable record, with no logic; both values
 * start null until set through the properties.
 */
namespace talnenia.Common
{
    /// <summary>
    /// Automated Item
    /// </summary>
    public class AutomatedItem
    {
        private string _Name;

        /// <summary>
        /// Name
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        private string _Target;
        /// <summary>
        /// Target
        /// </summary>
        public string Target
        {
            get { return _Target; }
            set { _Target = value; }
        }

    }
}
