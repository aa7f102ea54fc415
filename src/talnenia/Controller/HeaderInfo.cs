using System;

namespace talnenia.Controller
{
    /// <summary>
    /// 오류 보고서에 사용되는 Header 정보
    /// </summary>
    public class HeaderInfo
    {
        /// <summary>
        /// Header fields attached to an error report; all are plain values and none is checked or
        /// filled in here.
        /// </summary>
        private bool _Silent;
        /// <summary>
        /// 별도의 메시지 창을 적용하지 않고, 바로 버그 리포팅 동작을 수행한다.
        /// </summary>
        public bool Silent
        {
            // When true, the report is sent without first showing a message window to the user.
            get { return _Silent; }
            set { _Silent = value; }
        }

        private string _UserName;
        /// <summary>
        /// 사용자 이름
        /// </summary>
        public string UserName
        {
            get { return _UserName; }
            set { _UserName = value; }
        }

        /// <summary>
        /// Kept as a string, so the CRC's format is set by whoever fills it in.
        /// </summary>
        private string _CallstackCRC;
        /// <summary>
        /// CallStack Hash : Exception 문자열의 CRC 값
        /// </summary>
        public string CallstackCRC
        {
            get { return _CallstackCRC; }
            set { _CallstackCRC = value; }
        }

        private string _ExceptionClass;
        /// <summary>
        /// Exception 수행한 namespace + class 정보
        /// </summary>
        public string ExceptionClass
        {
            get { return _ExceptionClass; }
            set { _ExceptionClass = value; }
        }

        private string _ExceptionMessage;
        /// <summary>
        /// Exception Message Header
        /// </summary>
        public string ExceptionMessage
        {
            get { return _ExceptionMessage; }
            set { _ExceptionMessage = value; }
        }

        /// <summary>
        /// App version as text; nothing here parses or compares it.
        /// </summary>
        private string _Build;
        /// <summary>
        /// App Version
        /// </summary>
        public string Build
        {
            get { return _Build; }
            set { _Build = value; }
        }

        private string _Language;
        /// <summary>
        /// App Language
        /// </summary>
        public string Language
        {
            get { return _Language; }
            set { _Language = value; }
        }

        /// <summary>
        /// OS version as text; its format is whatever the caller supplies.
        /// </summary>
        private string _OS;
        /// <summary>
        /// OS Version
        /// </summary>
        public string OS
        {
            get { return _OS; }
            set { _OS = value; }
        }
    }
}
