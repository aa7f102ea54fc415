using System;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;

namespace talnenia.Common
{
    public static class CommonUtil
    {
        static object logLock = new object();

        /// <summary>
        /// The name of the method that called this one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetCurrentMethodName()
        {
            return new StackTrace().GetFrame(1)?.GetMethod()?.Name ?? string.Empty;
        }

        public static bool IsInternetAvailable()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// True when the file is gone afterwards, including when it never existed.
        /// </summary>
        public static bool DeleteFile(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.SetAttributes(path, FileAttributes.Normal);
                    File.Delete(path);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Appends a time-stamped line, with the source in front when one is given, to the named
        /// file in the logs folder.
        /// </summary>
        public static void Log(string message, string source, string logFileName)
        {
            try
            {
                lock (logLock)
                {
                    Directory.CreateDirectory(TalneniaFolderPaths.LogsFolder);
                    File.AppendAllText(Path.Combine(TalneniaFolderPaths.LogsFolder, logFileName),
                        string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}{2}{3}", DateTime.Now, source, string.IsNullOrEmpty(source) ? "" : " ", message) + Environment.NewLine);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
