/*
 * Holds one application entry as a plain serializable record: an identifier, a display name, a
 * file path and a selection flag, with pass-through properties and no logic of its own.
 */
using System;

namespace talnenia.Common
{
    /// <summary>
    /// [Serializable] lets runtime serializers copy every private field, including the selection
    /// flag.
    /// </summary>
    [Serializable]
    public class AppPriorIgnoredItem
    {
        #region Variables

        private bool _bIsSelected;

        /// <summary>
        /// The string fields start empty rather than null, so a new item reads back "" for Id,
        /// ApplicationName and Path until they are set; the setters store whatever they are given,
        /// null included.
        /// </summary>
        private string _id = string.Empty;
        private string _applicationName = string.Empty;
        private string _path = string.Empty;

        #endregion


        #region Constructor

        public AppPriorIgnoredItem()
        {

        }
        #endregion


        #region Properties

        public string Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public string ApplicationName
        {
            get
            {
                return _applicationName;
            }
            set
            {
                _applicationName = value;
            }
        }

        public string Path
        {
            get
            {
                return _path;
            }
            set
            {
                _path = value;
            }
        }

        public bool IsSelected
        {
            get
            {
                return _bIsSelected;
            }
            set
            {
                _bIsSelected = value;
            }
        }

        #endregion
    }
}
