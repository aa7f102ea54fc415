/*
 * Describes one automated test step as a mutable data holder: a case name, the view controller and
 * command it addresses, the command's parameter string with its ParamType, an AutomatedTarget, and
 * an on/off flag. Each property only reads or writes its own backing field with no checks, so
 * reference members start null and Enabled starts false until assigned.
 */
namespace talnenia.Common
{
    public class TestCase
    {
        private string _CaseName;
        /// <summary>
        /// 테스트케이스 이름
        /// </summary>
        public string CaseName
        {
            get { return _CaseName; }
            set { _CaseName = value; }
        }

        private string _ViewController;
        /// <summary>
        /// View 컨트롤러 이름
        /// </summary>
        public string ViewController
        {
            get { return _ViewController; }
            set { _ViewController = value; }
        }

        private string _Command;
        /// <summary>
        /// 명령 이름
        /// </summary>
        public string Command
        {
            get { return _Command; }
            set { _Command = value; }
        }

        private string _Params;
        /// <summary>
        /// 명령 parameter
        /// </summary>
        public string Params
        {
            get { return _Params; }
            set { _Params = value; }
        }

        private AutomatedTarget _Target;
        /// <summary>
        /// 명령 대상
        /// </summary>
        public AutomatedTarget Target
        {
            get { return _Target; }
            set { _Target = value; }
        }

        /// <summary>
        /// Defaults to the zero value of ParamTypes until assigned, and is stored separately from
        /// Params, which stays raw text.
        /// </summary>
        private ParamTypes _ParamType;
        public ParamTypes ParamType
        {
            get { return _ParamType; }
            set { _ParamType = value; }
        }

        private bool _Enabled;
        /// <summary>
        /// Enabled
        /// </summary>
        public bool Enabled
        {
            get { return _Enabled; }
            set { _Enabled = value; }
        }
    }
}
