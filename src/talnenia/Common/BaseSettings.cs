/*
 * Keeps a string-keyed settings dictionary in a Deflate-compressed JSON file in the app data
 * folder. Instances share it across processes through a named mutex and a sync object, both named
 * after the file. Getters load the file when the in-memory dictionary is empty, then convert the
 * stored value to the requested type. Setters update the dictionary, raise PropertyChanged,
 * rewrite the whole file and trigger the sync object, whose Triggered event reloads the store and
 * raises Updated. The blob methods keep single compressed strings as their own files in the SDK
 * folder, outside the dictionary and without the mutex.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using System.Threading;
using System;
using talnenia.Controller;
using System.IO.Compression;
using System.Runtime.CompilerServices;

namespace talnenia.Common
{
    public abstract class BaseSettings
    {
        public event EventHandler<string> PropertyChanged;
        public event EventHandler<Boolean> Updated;
        /// <summary>
        /// Values read back from JSON are Newtonsoft types, such as long for integers and JObject
        /// for objects, so they can differ in type from the values that were set.
        /// </summary>
        protected Dictionary<string, object> Items;
        protected string FileName;
        /// <summary>
        /// Named after the file, so every instance and process using the same file name takes the
        /// same lock around reads and writes.
        /// </summary>
        protected Mutex m_mutex;
        protected SyncObject m_so;

        protected BaseSettings(string fileName)
        {
            Items = new Dictionary<string, object>();
            m_so = new SyncObject("SMDataChanged" + fileName
                                            , SyncObject.SyncModeType.Global);
            m_so.Triggered += OnSynchronized;
            string lockKey = "com.talnenia.windows.smapi.mutex" + fileName;

            // Opening an existing mutex before creating one gives all instances with the same file
            // name a single shared lock.
            if (!Mutex.TryOpenExisting(lockKey, out m_mutex))
            {
                m_mutex = new Mutex(false, lockKey);
            }

            FileName = Path.Combine(TalneniaFolderPaths.AppDataProductFolder, fileName);
        }

        protected virtual void ReadData()
        {
            try
            {
                // An abandoned mutex still hands ownership to this thread, so that exception is
                // ignored and the read goes on in the finally block.
                m_mutex.WaitOne();
            }
            catch (AbandonedMutexException)
            {
            }
            finally
            {
                try
                {
                    // Clearing first means a missing or unreadable file leaves an empty store
                    // rather than stale values, because any read error is swallowed below.
                    Items?.Clear();
                    using (var writer = new MemoryStream())
                    {
                        using (var filestream = File.OpenRead(FileName))
                        {
                            using (var reader = new DeflateStream(filestream, CompressionMode.Decompress))
                            {
                                reader.CopyTo(writer);
                            }
                        }

                        var rawString = Encoding.UTF8.GetString(writer.ToArray());
                        // An empty file leaves Items empty, so the next get or set reads the file
                        // again.
                        if (rawString.Length > 0)
                        {
                            Items = JsonConvert.DeserializeObject<Dictionary<string, object>>(rawString);
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    m_mutex.ReleaseMutex();
                }
            }
        }

        protected virtual void SaveData()
        {
            try
            {
                m_mutex.WaitOne();
            }
            catch (AbandonedMutexException)
            {
            }
            finally
            {
                try
                {
                    // The whole dictionary is serialized on each save and replaces the file's
                    // previous contents.
                    var rawString = JsonConvert.SerializeObject(Items);
                    using (var reader = new MemoryStream(Encoding.UTF8.GetBytes(rawString)))
                    {
                        using (var filestream = File.Create(FileName))
                        {
                            using (var writer = new DeflateStream(filestream, CompressionMode.Compress))
                            {
                                reader.CopyTo(writer);
                            }
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    m_mutex.ReleaseMutex();
                }
            }

            // Triggered after the mutex is released, so instances that reload in response can take
            // the lock.
            m_so?.Trigger();
        }

        protected virtual T GetProperty<T>(T defaultValue, [CallerMemberName] string propertyName = null)
        {
            // Only an empty dictionary causes a read, so later changes from elsewhere reach this
            // instance only through the sync reload.
            if ((Items?.Count ?? 0) == 0)
            {
                ReadData();
            }

            if (Items.TryGetValue(propertyName, out object rawValue))
            {
                // conversion ex) int to bool
                try
                {
                    // Example: the integer 1 comes back from JSON as a long, which
                    // Convert.ChangeType turns into true when T is bool.
                    if (rawValue is IConvertible)
                    {
                        try
                        {
                            return (T)Convert.ChangeType(rawValue, typeof(T));
                        }
                        catch
                        {
                            // ex) a TimeSpan is kept as the text "01:30:00", which JSON reads back.
                            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(rawValue));
                        }
                    }
                    else if (rawValue.GetType() == typeof(T))
                    {
                        return (T)rawValue;
                    }
                    else
                    {
                        // Values that are not convertible, such as JObject, are turned back into
                        // JSON text and parsed as T.
                        return JsonConvert.DeserializeObject<T>(rawValue.ToString());
                    }
                }
                catch
                {
                }
                // Any conversion failure falls back to the caller's default value.
                return defaultValue;
            }
            else
            {
                return defaultValue;
            }
        }

        public virtual void SetProperty<T>(T value, [CallerMemberName] string propertyName = null)
        {
            // An empty store reads the file first, so the save keeps the other settings.
            if ((Items?.Count ?? 0) == 0)
            {
                ReadData();
            }

            if (Items.TryGetValue(propertyName, out object rawValue))
            {
                if (rawValue != null)
                {
                    // Equals compares boxed values, so an int 5 set against a long 5 read from the
                    // file is not equal and is saved again.
                    if (rawValue.Equals(value))
                    {
                        return;
                    }
                }
            }

            Items[propertyName] = value;
            PropertyChanged?.Invoke(this, propertyName);
            SaveData();
        }

        /// <summary>
        /// Saves even when the value is unchanged, but returns without saving when the key is
        /// present and holds null.
        /// </summary>
        protected virtual void SetPropertyForceSave<T>(T value, [CallerMemberName] string propertyName = null)
        {
            if ((Items?.Count ?? 0) == 0)
            {
                ReadData();
            }

            if (Items.TryGetValue(propertyName, out object rawValue))
            {
                if (rawValue == null)
                {
                    return;
                }
            }

            Items[propertyName] = value;
            PropertyChanged?.Invoke(this, propertyName);
            SaveData();
        }

        public virtual T GetProperty<T>(string propertyName, T defValue)
        {
            // Lets callers give the key explicitly instead of using the calling member's name.
            return GetProperty(defValue, propertyName);
        }

        public void ReloadData()
        {
            ReadData();
            // Updated is raised with true after every reload, whether or not the read succeeded.
            Updated?.Invoke(this, true);
        }

        /// <summary>
        /// Writes one string as its own Deflate-compressed file named by key in the SDK folder; any
        /// failure is ignored.
        /// </summary>
        public void SaveBlob(string key, string rawData)
        {
            string path = Path.Combine(TalneniaFolderPaths.SDKFolderPath, key);

            try
            {
                using (var compressStream = File.Create(path))
                using (var compressor = new DeflateStream(compressStream, CompressionMode.Compress))
                using (var writer = new StreamWriter(compressor))
                {
                    writer.Write(rawData);
                }
            }
            catch
            {
            }
        }

        public string ReadBlob(string key)
        {
            string path = Path.Combine(TalneniaFolderPaths.SDKFolderPath, key);

            try
            {
                using (var originalStream = File.Open(path, FileMode.Open))
                using (var decompressor = new DeflateStream(originalStream, CompressionMode.Decompress))
                using (var reader = new StreamReader(decompressor))
                {
                    return reader.ReadToEnd();
                }
            }
            catch
            {
            }
            // A missing or unreadable blob yields an empty string.
            return string.Empty;
        }

        public void DeleteBlob(string key)
        {
            try
            {
                string path = Path.Combine(TalneniaFolderPaths.SDKFolderPath, key);
                File.Delete(path);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handles the sync object's Triggered event, so a trigger on the shared sync object
        /// reloads this store.
        /// </summary>
        private void OnSynchronized()
        {
            ReloadData();
        }
    }
}
