/*
 * Declares three kernel32 GetPrivateProfileString overloads for reading INI files: two list names,
 * and one reads a single value.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace talnenia.Common
{
    /// <summary>
    /// Windows API calls (kernel32).
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Passing IntPtr.Zero as the section lists every section name, each ending in a null, into
        /// the byte buffer; a byte[] keeps the nulls that a StringBuilder would stop at.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
        internal static extern int GetPrivateProfileString(IntPtr section, string key, string def, byte[] buffer, int size, string file);

        /// <summary>
        /// Passing IntPtr.Zero as the key lists that section's key names in the same way.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
        internal static extern int GetPrivateProfileString(string section, IntPtr key, string def, byte[] buffer, int size, string file);

        /// <summary>
        /// Reads one value, or def when the key is missing.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        internal static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder buffer, int size, string file);
    }
}
