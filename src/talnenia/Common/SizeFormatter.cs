using System;
using System.Globalization;

namespace talnenia.Common
{
    /// <summary>
    /// Turns byte counts into short strings with binary unit letters, e.g. 1536 gives "1.5K".
    /// </summary>
    public class SizeFormatter
    {

        // Load our array of byte sizes
        public static string[] Units = { "", "K", "M", "G", "T", "P", "E" };

        public SizeFormatter()
        {
        }

        public static string Format(long bytes)
        {
            return Format((double)bytes);
        }

        // Format byte count into minimum # of digits with suffix
        public static string Format(double bytes)
        {
            // Returned unchanged if formatting throws.
            string output = "0";
            try
            {
                double bytes2 = Math.Abs(bytes);
                if (bytes2 == 0) // avoid NaN
                {
                    return output;
                }

                // Do we have < 1024x for processing?
                if (bytes2 < 1024)
                {
                    // Values under 1024 bytes are always shown in K with a minimum of 0.1; e.g. 10
                    // bytes is "0.1K", 512 is "0.5K".
                    bytes2 = bytes2 / 1024; // correct value from 1024 to 0.1
                    if (bytes2 > 0 && bytes2 < 0.1) // smallest is 0.1K
                    {
                        bytes2 = 0.1;
                    }
                    output = bytes2.ToString("#,##0.#");
                    if (bytes2 != 0)
                    {
                        output += Units[1];
                    }
                    return output;
                }

                // Exponent picks the unit; e.g. 5,000,000 gives floor(log1024) = 2, so "M" and
                // 4.77.
                var size_index = Convert.ToInt32(Math.Floor(Math.Log(bytes2, 1024)));
                // Uses the signed input, so negative sizes keep their minus sign while the unit
                // comes from the absolute value.
                bytes2 = (bytes / Math.Pow(1024, size_index)); // calculate the size from base 1024
                output = bytes2.ToString("#,##0.##", CultureInfo.CurrentUICulture) + Units[size_index];
            }
            catch
            {
                // ignored
            }

            return output;
        }
    }
}
