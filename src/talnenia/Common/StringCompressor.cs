/*
 * Compress and Decompress are inverses: text becomes UTF-8 bytes, then GZip, then Base64, and is
 * read back the same way in reverse.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace talnenia.Common
{
    /// <summary>
    /// Text compressed as GZip and carried as Base64, so it can be written as text.
    /// </summary>
    public static class StringCompressor
    {
        public static string Compress(string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            using (var output = new MemoryStream())
            {
                // The GZip stream is closed before ToArray so its last block and footer are in the
                // buffer; ToArray still works on the MemoryStream after the GZip stream has closed
                // it.
                using (var zip = new GZipStream(output, CompressionMode.Compress))
                {
                    zip.Write(data, 0, data.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }

        public static string Decompress(string compressedText)
        {
            // Input that is not Base64 throws FormatException; Base64 that is not GZip data fails
            // when it is read.
            using (var input = new MemoryStream(Convert.FromBase64String(compressedText)))
            using (var zip = new GZipStream(input, CompressionMode.Decompress))
            using (var reader = new StreamReader(zip, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
