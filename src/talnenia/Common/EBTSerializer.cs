/*
 * Saves and loads a list of EBTDisplayObject items as a JSON text file using Newtonsoft.Json.
 * SerializeToDisk turns the list into a string through SerializeObject and writes the file only
 * when that string is non-empty. DeserializeFromDisk reads the whole file back and parses it.
 * Errors do not leave these methods: they are logged through Logging and reported as false or
 * null.
 */
using talnenia.EntitlementDefinitions.EventsToasters;
using Microsoft.Practices.Prism.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace talnenia.Common
{
    public class EBTSerializer
    {
        public EBTSerializer() { }

        /// <summary>
        /// Serialize To Disk
        /// </summary>
        /// <param name="obj">obj</param>
        /// <param name="path">folder</param>
        /// <returns></returns>
        public static bool SerializeToDisk(List<EBTDisplayObject> obj, string path)
        {
            bool success = false;
            // An empty string means serialization produced no text, so no file is created or
            // replaced and the method returns false.
            string serializedObject = SerializeObject(obj);
            if (!string.IsNullOrEmpty(serializedObject))
            {
                try
                {
                    // This StreamWriter constructor does not append, so an existing file is
                    // overwritten and each call replaces the whole previous list.
                    using (System.IO.StreamWriter file = new System.IO.StreamWriter(path))
                    {
                        file.Write(serializedObject);
                    }

                    success = true;
                }
                catch (Exception ex)
                {
                    // With Category.Info this exception reaches telemetry only when debug logging
                    // is on, though it still goes to the log file and trace output.
                    Logging.Log(Pr.X("Serializer: Exception on SerializeToDisk:"), ex, Category.Info);
                }
            }
            return success;
        }

        /// <summary>
        /// Serialize Object
        /// </summary>
        /// <param name="obj">obj</param>
        /// <returns></returns>
        public static string SerializeObject(List<EBTDisplayObject> obj)
        {
            var sb = new StringBuilder();
            JsonSerializer serializer = new JsonSerializer();
            // Include writes properties whose value is null as explicit JSON nulls instead of
            // leaving them out.
            serializer.NullValueHandling = NullValueHandling.Include;

            using (StringWriter sw = new StringWriter(sb))
            {
                try
                {
                    using (JsonWriter writer = new JsonTextWriter(sw))
                    {
                        serializer.Serialize(writer, obj);
                    }
                }
                catch (Exception ex)
                {
                    Logging.Log(Pr.X("Unable to SerializeObject:") + ex.Message, Category.Exception, Priority.Low);
                }

            }

            return sb.ToString();
        }

        /// <summary>
        /// Deserialize object
        /// </summary>
        /// <param name="PathToObject">file location</param>
        /// <returns></returns>
        public static List<EBTDisplayObject> DeserializeFromDisk(string PathToObject)
        {
            List<EBTDisplayObject> obj = null;

            // A missing file returns null, as do an empty file and content that fails to parse, so
            // callers cannot tell these cases apart.
            if (!System.IO.File.Exists(PathToObject)) { return obj; }

            try
            {
                string filecontents = System.IO.File.ReadAllText(PathToObject);
                if (!string.IsNullOrEmpty(filecontents))
                {
                    obj = JsonConvert.DeserializeObject<List<EBTDisplayObject>>(filecontents);
                }
            }
            catch (Exception ex)
            {
                Logging.Log(Pr.X("Unable to read from file: ") + PathToObject + Pr.X(" - ") + ex.Message, Category.Exception, Priority.Low);
            }

            return obj;
        }
    }
}
