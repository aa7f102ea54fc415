// Stand-in for WPF's PresentationFramework, which Mono does not have. A method that names
// System.Windows.Application cannot be compiled at run time without it, so the library's
// non-WPF paths (EntitlementController's notifications) would fail. No WPF application runs
// here: Current is always null, which the library already handles. No WPF screen is rebuilt.
// Copied beside the test and example output only; the library compiles against the real one.
namespace System.Windows
{
    public class Application : System.Windows.Threading.DispatcherObject
    {
        public static Application Current
        {
            get { return null; }
        }
    }
}
