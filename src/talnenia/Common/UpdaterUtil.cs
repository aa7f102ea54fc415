/*
 * Fetches an update file over HTTP into a local path and checks local files against an expected
 * size and SHA-256 hash. DownloadUpdate and both DownloadFile overloads lead to
 * DownloadFileNoDelete. That method sends a HEAD request and reuses the local copy when the
 * server's copy is not newer and has the same length; otherwise it downloads the file.
 * DownloadAndValidateFile combines ValidateFile with one re-download. Most failures are swallowed
 * and reported as false, and Error is set only when DownloadUpdate gets no URL.
 */
using Microsoft.Practices.Prism.Logging;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using talnenia.Controller;

namespace talnenia.Common
{
    public static class UpdaterUtil
    {
        static Object m_winUtilLock = new Object();

        private static bool m_isUpdated = false;
        private static string m_error;

        public static bool Updated
        {
            get
            {
                return m_isUpdated;
            }
            private set
            {
                m_isUpdated = value;
            }
        }

        public static string Error
        {
            get
            {
                return m_error;
            }
            private set
            {
                m_error = value;
            }
        }

        /// <summary>
        /// The target is always the fixed updater file inside UpdaterFolder. A null or empty URL
        /// sets Error and returns false without touching the disk.
        /// </summary>
        public static bool DownloadUpdate(string updateUrl)
        {
            string updaterFile = Path.Combine(TalneniaFolderPaths.UpdaterFolder, SmartUpdaterConstants.talneniaUpdaterFile);
            if (!string.IsNullOrEmpty(updateUrl))
            {
                return DownloadFile(updateUrl, updaterFile);
            }

            Error = "No URL available";
            return false;
        }

        public static bool DownloadFile(string updateUrl, string updaterFile)
        {
            if (string.IsNullOrEmpty(updateUrl))
                return false;

            // Once the old file is deleted, DownloadFileNoDelete reads its last write time as the
            // earliest file time, so the HEAD comparison normally falls through to a full
            // download.
            bool ret = CommonUtil.DeleteFile(updaterFile);

            return DownloadFileNoDelete(updateUrl, updaterFile);
        }

        /// <summary>
        /// C# prefers the two-parameter overload above for two-argument calls, so this one runs
        /// only with an explicit third argument. With delete false, an existing file is kept and
        /// may be reused if the server reports it as not newer and the same length.
        /// </summary>
        public static bool DownloadFile(string updateUrl, string FileName, bool delete = false)
        {
            Trace.WriteLine("Download URL :" + updateUrl);
            if (!string.IsNullOrEmpty(updateUrl))
            {
                if (delete)
                    CommonUtil.DeleteFile(FileName);

                return DownloadFileNoDelete(updateUrl, FileName);
            }
            return false;
        }

        public static void CopyFile(string source, string destination, string fileName)
        {
            source = Path.Combine(source, fileName);
            destination = Path.Combine(destination, fileName);
            // File.Copy without overwrite throws if the target exists, hence the delete. Copy
            // failures are swallowed, so the destination may be left missing and the caller cannot
            // tell.
            CommonUtil.DeleteFile(destination);
            try
            {
                File.Copy(source, destination);
            }
            catch { }
        }

        public static void RemoveReadOnlyAttribute(string file)
        {
            try
            {
                // Only the ReadOnly bit is cleared and other attributes are written back
                // unchanged. A missing file or an access error is ignored.
                FileAttributes attributes = File.GetAttributes(file);

                // Check for the read-only attribute
                if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    // Remove the read-only attribute
                    attributes &= ~FileAttributes.ReadOnly;
                    File.SetAttributes(file, attributes);
                }
            }
            catch {}
        }

        public static bool IsNewVersionAvailable()
        {
            bool isNewVersionAvailable = false;
            try
            {
                // The stored flag is read first. Only when it is false and the last entitlement
                // update is over an hour old is the license revalidated and the flag read again.
                // For example, an update at 10:00 read at 10:30 gives 0.5 hours and no
                // revalidation, while at 11:30 it gives 1.5 hours and triggers it.
                if (!(isNewVersionAvailable = EntitlementController.ActiveProduct.IsNewVersionAvailable))
                {
                    //If the Product is still active do Validation and try again..
                    if ((DateTime.Now - Settings.AppData.EntitlementUpdateTime).TotalHours > 1) //Avoid validating during reboot..
                    {
                        EntitlementController.ValidateLicense();
                        isNewVersionAvailable = EntitlementController.ActiveProduct.IsNewVersionAvailable;
                    }
                }
            }
            catch (Exception ex)
            {
                // On an exception, the method returns whatever value was read before it, or false
                // if none was.
                Logging.Log(ex, Category.Exception, Priority.Medium);
            }
            return isNewVersionAvailable;
        }

        public static bool DownloadAndValidateFile(string updateUrl, string updaterFile, long size, string iniSHA256)
        {
            try
            {
                // A local file that already matches avoids any network access. A mismatching file
                // has been deleted by ValidateFile, and the two-argument DownloadFile deletes
                // again before downloading.
                if (ValidateFile(updaterFile, size, iniSHA256))
                    return true;

                //Try downloading again.
                if (DownloadFile(updateUrl, updaterFile))
                {
                    if (ValidateFile(updaterFile, size, iniSHA256))
                        return true;
                }
            }
            catch { }
            return false;
        }

        public static bool ValidateFile(string updaterFile, long size, string iniSHA256)
        {
            bool ret = false;
            try
            {
                if (File.Exists(updaterFile))
                {
                    FileInfo fi = new FileInfo(updaterFile);
                    // The size is checked before hashing so that a wrong-length file is never read
                    // in full.
                    if (fi.Length == size)
                    {
                        using (SHA256 sha256 = SHA256.Create())
                        using (FileStream fileStream = new FileStream(updaterFile, FileMode.Open, FileAccess.Read))
                        {
                            fileStream.Position = 0;
                            // BitConverter yields uppercase hex pairs. After Constants.hypen is
                            // removed, Equals compares ordinally and case-sensitively, so an
                            // expected hash written in lowercase never matches.
                            string fileSHA256 = BitConverter.ToString(sha256.ComputeHash(fileStream)).Replace(Constants.hypen, String.Empty);
                            if (fileSHA256.Equals(iniSHA256))
                                ret = true;
                        }
                    }
                    // An existing file that fails either the size or the hash check is deleted. A
                    // missing file returns false and nothing is deleted.
                    if (!ret)
                        CommonUtil.DeleteFile(updaterFile);
                }
            }
            catch { }
            return ret;
        }

        //  Try downloading the update from the given URL.
        //
        //  Last Modified Date check         - Check if the file is modified.
        //  Compare size with local file     - Check if the files are same.  
        private static bool DownloadFileNoDelete(string updateUrl, string updaterFile)
        {
            DateTime time = File.GetLastWriteTime(updaterFile).ToUniversalTime();
            FileInfo remoteFile = new FileInfo(updaterFile);

            // Creates the target folder so that WebClient can write the file there.
            Directory.CreateDirectory(remoteFile.Directory.FullName);

            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(updateUrl);
            // Certificates are accepted only with no policy errors. Otherwise the error is logged
            // and the request fails, and the outer catch turns that into false.
            req.ServerCertificateValidationCallback += (sender, x509Certificate2, x509Chain, sslPolicyErrors) =>
            {
                if (sslPolicyErrors == System.Net.Security.SslPolicyErrors.None)
                    return true;

                Logging.Log(string.Format("SSL Errors: {0} for {1}", sslPolicyErrors, (sender as WebRequest)?.RequestUri.ToString()), Category.Info, Priority.Medium);
                return false;
            };

            // NoCacheNoStore makes the HEAD headers come from the server rather than from a cached
            // response.
            HttpRequestCachePolicy noCachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
            req.Method = WebRequestMethods.Http.Head;
            try
            {
                req.CachePolicy = noCachePolicy;
                using (HttpWebResponse response = (HttpWebResponse)req.GetResponse())
                {
                    //  Compare modified date..
                    if (response.LastModified.ToUniversalTime() > time)
                    {                        
                    }
                    else if(response.ContentLength != remoteFile.Length)
                    {
                        //Compare filesize..
                    }
                    else
                    {
                        return true;
                    }
                }

                using (WebClient client = new WebClient())
                {
                    // Makes two attempts, and each failure is logged. After both fail, control
                    // falls through to return false.
                    for (int retry = 0; retry < 2; retry++)
                    {
                        try
                        {
                            client.DownloadFile(updateUrl, updaterFile);
                            Logging.Log("File downloaded to :" + updaterFile, Category.Info, Priority.Medium);
                            return true;
                        }
                        catch (Exception ex)
                        {
                            Logging.Log("Unable to Download update from " + updateUrl + " to " + updaterFile, ex, Category.Exception, Priority.Medium, false);
                        }
                    }
                }
            }
            catch {}
            return false;
        }
    }
}
