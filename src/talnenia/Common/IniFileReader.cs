using Microsoft.Practices.Prism.Logging;
using System;
using System.Text;

namespace talnenia.Common
{
    /// <summary>
    /// Reads INI data through the native GetPrivateProfileString calls against the given path.
    /// </summary>
    public class IniFileReader
    {
        public string path;
        public IniFileReader(string INIPath)
        {
            path = INIPath;
        }

        public string[] GetSectionNames()
        {
            try
            {
                //Note: If the buffer size is too small, the return value is equal to (nSize - 2). This is a known issue
                // of the API. You must set the buffer size to be at least 3 characters greater than the longest value 
                // stored in this key so that the API can determine if it has returned the entire value.
                //source: https://support.microsoft.com/en-us/kb/155760
                int nSize = 500;

                // Grows the buffer until the result fits; a truncated list comes back as nSize - 2
                // characters, so that count means retry with double the size.
                while (true)
                {
                    byte[] returnBuffer = new byte[nSize];
                    // Passing a null section pointer asks for all section names as a list of
                    // null-terminated strings ending in an extra null.
                    int nCharCount = NativeMethods.GetPrivateProfileString(IntPtr.Zero, "", "", returnBuffer, nSize, this.path);
                    if (nCharCount >= nSize - 2)
                    {
                        nSize *= 2; continue;
                    }
                    // Drops the final terminator before splitting, so "a\0b\0" yields two names
                    // rather than a trailing empty one.
                    return System.Text.Encoding.ASCII.GetString(
                        returnBuffer, 0, nCharCount - (nCharCount > 0 ? 1 : 0)).Split('\0');
                }
            }
            catch (Exception ex)
            {
                Logging.Log(ex, Category.Debug);
            }
            return null;
        }

        public string[] GetEntryNames(string section)
        {
            try
            {
                //Note: If the buffer size is too small, the return value is equal to (nSize - 2). This is a known issue
                // of the API. You must set the buffer size to be at least 3 characters greater than the longest value 
                // stored in this key so that the API can determine if it has returned the entire value.
                //source: https://support.microsoft.com/en-us/kb/155760
                int nSize = 500;

                while (true)
                {
                    byte[] returnBuffer = new byte[nSize];
                    // A null key pointer asks for every key name in the section, in the same
                    // double-null list format.
                    int nCharCount = NativeMethods.GetPrivateProfileString(section, IntPtr.Zero, "", returnBuffer, nSize, this.path);
                    if (nCharCount >= nSize - 2)
                    {
                        nSize *= 2; continue;
                    }
                    return System.Text.Encoding.ASCII.GetString(
                        returnBuffer, 0, nCharCount - (nCharCount > 0 ? 1 : 0)).Split('\0');
                }
            }
            catch (Exception ex)
            {
                Logging.Log(ex, Category.Debug);
            }
            return null;
        }

        public string GetEntryValue(string section, string entry)
        {
            try
            {
                //Note: If the buffer size is too small, the return value is equal to (nSize - 2). This is a known issue
                // of the API. You must set the buffer size to be at least 3 characters greater than the longest value 
                // stored in this key so that the API can determine if it has returned the entire value.
                //source: https://support.microsoft.com/en-us/kb/155760
                int nSize = 250;

                while (true)
                {
                    StringBuilder returnBuffer = new StringBuilder(nSize);
                    int nCharCount = NativeMethods.GetPrivateProfileString(section, entry, "", returnBuffer, nSize, this.path);
                    // A single value is truncated to nSize - 1 characters, hence a different
                    // threshold than the list calls.
                    if (nCharCount >= nSize - 1)
                    {
                        nSize *= 2; continue;
                    }
                    return returnBuffer.ToString();
                }

            }
            catch (Exception ex)
            {
                Logging.Log(ex, Category.Debug);
            }

            // An empty string is returned both for a missing key and for a failure.
            return "";
        }
    }
}
