namespace talnenia.Common
{
    /// <summary>
    /// Automated View
    /// </summary>
    public class AutomatedView
    {
        /// <summary>
        /// Typed as object so any view can be held; callers must cast it.
        /// </summary>
        private object _View;
        /// <summary>
        /// View instance
        /// </summary>
        public object View
        {
            get { return _View; }
            set { _View = value; }
        }

        private string _Name;
        /// <summary>
        /// View name
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
    }
}
