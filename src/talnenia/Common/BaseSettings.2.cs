using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using talnenia.Controller;

namespace talnenia.Common {
	/// <summary>
	/// Base for settings stored as a Deflate-compressed UTF-8 JSON dictionary; a named mutex
	/// serializes file access across processes and a global sync event tells other processes to
	/// reload.
	/// </summary>
	public abstract class BaseSettings {

		/// <summary>
		/// Occurs when [property changed].
		/// </summary>
		public event EventHandler<string> PropertyChanged;
		/// <summary>
		/// Occurs when [data updated].
		/// </summary>
		public event EventHandler<bool> Updated;
		
		/// <summary>
		/// The items
		/// </summary>
		protected Dictionary<string, object> Items;

		/// <summary>
		/// The file name
		/// </summary>
		protected string FileName;

		/// <summary>
		/// The m mutex
		/// </summary>
		protected Mutex m_mutex;

		/// <summary>
		/// Synchronization object.
		/// </summary>
		protected SyncObject m_so;

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseSettings"/> class.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		protected BaseSettings(string fileName) {
			Items = new Dictionary<string, object>();

			m_so = new SyncObject(talnenia.Controller.ControllerConstants.SyncEventPrefix + fileName, SyncObject.SyncModeType.Global);
			m_so.Triggered += MyTriggered;

			string mutexName = talnenia.Controller.ControllerConstants.SettingsDataMutex + fileName;
			// Reuses the mutex if another process already created it, so every process locks the
			// same object for this file name.
			if (!Mutex.TryOpenExisting(mutexName, out m_mutex)) {
				m_mutex = new Mutex(false, mutexName);
			}

			FileName = Path.Combine(TalneniaFolderPaths.AppDataProductFolder, fileName);
		}

		/// <summary>
		/// Handles the synchronization trigger.
		/// </summary>
		private void MyTriggered() {
			ReloadData();
		}

		/// <summary>
		/// Reads the data.
		/// </summary>
		protected virtual void ReadData() {
			try {
				// An abandoned mutex is still acquired, so the finally block proceeds and releases
				// it normally.
				m_mutex.WaitOne();
			} catch (AbandonedMutexException) {
				/* OP received the mutex but AV abandoned it */
			} finally {
				try {
					// Items is cleared before reading; if the file is missing or unreadable, the
					// swallowed exception leaves the dictionary empty rather than stale.
					Items?.Clear();

					using (MemoryStream buffer = new MemoryStream()) {
						using (FileStream inReader = File.OpenRead(FileName)) {
							using (DeflateStream sr = new DeflateStream(inReader, CompressionMode.Decompress)) {
								sr.CopyTo(buffer);
							}
						}

						string jstring = Encoding.UTF8.GetString(buffer.ToArray());
						// An empty file keeps the cleared dictionary instead of deserializing to
						// null.
						if (jstring.Length > 0) {
							Items = JsonConvert.DeserializeObject<Dictionary<string, object>>(jstring);
						}
					}
				} catch {
				}
				finally {
					m_mutex.ReleaseMutex();
				}
			}
		}

		/// <summary>
		/// Saves the data.
		/// </summary>
		protected virtual void SaveData() {
			try {
				m_mutex.WaitOne();
			} catch (AbandonedMutexException) {
				/* OP received the mutex but AV abandoned it */
			} finally {
				try {
					string jstring = JsonConvert.SerializeObject(Items);
					using (MemoryStream inBuffer = new MemoryStream(Encoding.UTF8.GetBytes(jstring))) {
						// File.Create truncates, so a failure mid-write can leave a partial file
						// that the next ReadData treats as empty.
						using (FileStream fs = File.Create(FileName)) {
							using (DeflateStream wr = new DeflateStream(fs, CompressionMode.Compress)) {
								inBuffer.CopyTo(wr);
							}
						}
					}
				}
				catch {
				}
				finally {
					m_mutex.ReleaseMutex();
				}
			}
			// Fires after the mutex is released, even when the write failed, so listeners in other
			// processes can take the lock to reload.
			m_so?.Trigger();
		}

		/// <summary>
		/// Gets the value from the items
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="defValue"></param>
		/// <param name="propertyName"></param>
		/// <returns></returns>
		protected virtual T GetProperty<T>(T defValue, [CallerMemberName] string propertyName = null) {
			// An empty dictionary triggers a reread on every get, so a settings file with no
			// entries is read again each time.
			if ((Items?.Count ?? 0) == 0) {
				ReadData();
			}

			if (Items.TryGetValue(propertyName, out object result)) {
				try {
					if (result is IConvertible) {
						try {
							// JSON numbers arrive as long or double, so IConvertible values are
							// converted to T, e.g. a stored long 5 read as int.
							return (T)Convert.ChangeType(result, typeof(T));
						}
						catch {
							return (T)result;
						}
					}
					else if (result.GetType() == typeof(T)) {
						return (T)result;
					}
					else {
						// Non-convertible values such as JObject are round-tripped through their
						// JSON text into T.
						return JsonConvert.DeserializeObject<T>(result.ToString());
					}
				}
				catch {
					return defValue;
				}
			}
			else {
				return defValue;
			}
		}

		/// <summary>
		/// Saves the value in items
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="value"></param>
		/// <param name="propertyName"></param>
		public virtual void SetProperty<T>(T value, [CallerMemberName] string propertyName = null) {
			/* Avoids unchanged value saving */
			if (Items.TryGetValue(propertyName, out object oldValue) && (oldValue != null)) {
				// Equals compares the boxed stored value with the new one; a value reread from
				// JSON may differ in type (long vs int) and then saves again.
				if (oldValue.Equals(value)) {
					return;
				}
			}

			Items[propertyName] = value;
			PropertyChanged?.Invoke(this, propertyName);
			SaveData();
		}

		protected virtual void SetPropertyForceSave<T>(T value, [CallerMemberName] string propertyName = null) {
			// Unlike SetProperty, this returns without saving when the stored value is null, and
			// otherwise always saves, even if unchanged.
			if (Items.TryGetValue(propertyName, out object oldValue) && (oldValue == null)) {
				return;
			}

			Items[propertyName] = value;
			PropertyChanged?.Invoke(this, propertyName);
			SaveData();
		}

		/// <summary>
		/// Gets the property.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="propertyName">Name of the property.</param>
		/// <param name="defValue">The value.</param>
		/// <returns></returns>
		public virtual T GetProperty<T>(string propertyName, T defValue) {
			return GetProperty(defValue, propertyName);
		}

		/// <summary>
		/// Reload (refresh) Data. Called by any UI app.
		/// </summary>
		public void ReloadData() {
			ReadData();
			// Raised after every reload, including the ones started by this process's own save
			// trigger.
			Updated?.Invoke(this, true);
		}

		#region Blob save/read

		/// <summary>
		/// Saves the blob.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="rawData">The raw data.</param>
		public void SaveBlob(string key, string rawData) {
			// The key becomes a file name under the SDK folder; blobs are not covered by the
			// settings mutex.
			string path = Path.Combine(TalneniaFolderPaths.SDKFolderPath, key);

			try {
				using (FileStream fs = File.Create(path)) {
					using (DeflateStream wr = new DeflateStream(fs, CompressionMode.Compress)) {
						using (StreamWriter sw = new StreamWriter(wr)) {
							sw.Write(rawData);
						}
					}
				}
			}
			catch {
			}
		}

		/// <summary>
		/// Reads the blob.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns></returns>
		public string ReadBlob(string key) {
			string path = Path.Combine(TalneniaFolderPaths.SDKFolderPath, key);

			try {
				using (FileStream reader = File.Open(path, FileMode.Open)) {
					using (DeflateStream sr = new DeflateStream(reader, CompressionMode.Decompress)) {
						using (StreamReader r = new StreamReader(sr)) {
							return r.ReadToEnd();
						}
					}
				}
			}
			catch {
			}

			// A missing or unreadable blob yields an empty string, indistinguishable from a saved
			// empty blob.
			return string.Empty;
		}

		/// <summary>
		/// Deletes the blob.
		/// </summary>
		/// <param name="key">The key.</param>
		public void DeleteBlob(string key) {
			try {
				File.Delete(Path.Combine(TalneniaFolderPaths.SDKFolderPath, key));
			}
			catch {
			}
		}

		#endregion
	}
}
