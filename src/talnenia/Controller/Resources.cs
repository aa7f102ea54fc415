using System.IO;

namespace talnenia.Controller
{
    internal static class Resources
    {
        /// <summary>
        /// The default toaster event definitions, a JSON list, as embedded in this assembly.
        /// </summary>
        internal static byte[] Toaster
        {
            get
            {
                using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("talnenia.Controller.Resources.Toaster"))
                using (var bytes = new MemoryStream())
                {
                    stream.CopyTo(bytes);
                    return bytes.ToArray();
                }
            }
        }
    }
}
