using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Windows;
using talnenia.Controller;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Logging;

namespace talnenia.Common
{
    public static class UpdaterUtil
    {
        static bool updated;
        public static bool Updated
        {
            get { return updated; }
            private set { updated = value; }
        }
        private static string error;
        public static string Error
        {
            get { return error; }
            private set
            {
                error = value;
            }
        }

        static object FileNameToCreateLock = new object();
               
        public static bool DownloadUpdate(string updateUrl)
        {
            var updaterFile = Path.Combine(TalneniaFolderPaths.UpdaterFolder, SmartUpdaterConstants.talneniaUpdaterFile);

            if (string.IsNullOrEmpty(updateUrl))
            {
                Error = "File not found.";
                return false;
            }


            return DownloadFile(updateUrl, updaterFile);

        }

        public static bool DownloadFile(string updateUrl, string updaterFile)
        {
            if (!string.IsNullOrEmpty(updateUrl))
            {
                var retVal = CommonUtil.DeleteFile(updaterFile);
                return DownloadFile_(updateUrl, updaterFile);
            }

            return false;
        }

        public static bool DownloadFile(string updateUrl, string FileName, bool delete = false)
        {
            Trace.WriteLine("updateUrl  = " + updateUrl);
            if (!string.IsNullOrEmpty(updateUrl))
            {
                if (delete)
                {
                    CommonUtil.DeleteFile(FileName);
                }
                return DownloadFile_(updateUrl, FileName);
            }

            return false;
        }

        public static void CopyFile(string source, string destination, string fileName)
        {
            source = Path.Combine(source, fileName);
            destination = Path.Combine(destination, fileName);
            var retVal = CommonUtil.DeleteFile(destination);


            try
            {
                File.Copy(source, destination);
            }
            catch
            {

            }

        }

        public static void RemoveReadOnlyAttribute(string file)
        {
            try
            {
                FileAttributes attributes = File.GetAttributes(file);
                if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    attributes = attributes & ~FileAttributes.ReadOnly;
                    File.SetAttributes(file, attributes);
                }

            }
            catch { }
        }

        public static bool IsNewVersionAvailable()
        {
            bool isNewVersionAvailable = false;
            try
            {

                if ((isNewVersionAvailable = EntitlementController.ActiveProduct.IsNewVersionAvailable) == false)
                {
                    if ((DateTime.Now - Settings.AppData.EntitlementUpdateTime).TotalHours > 1)
                    {
                        EntitlementController.ValidateLicense();
                        isNewVersionAvailable = EntitlementController.ActiveProduct.IsNewVersionAvailable;
                    }
                }

            }
            catch (Exception e)
            {
                int retVal = Logging.Log(e, Category.Exception, Priority.Medium);
            }

            return isNewVersionAvailable;
        }

        public static bool DownloadAndValidateFile(string updateUrl, string updaterFile, long size, string iniSHA256)
        {
            try
            {
                if (ValidateFile(updaterFile, size, iniSHA256))
                {
                    return true;
                }

                if (DownloadFile(updateUrl, updaterFile))
                {
                    if (ValidateFile(updaterFile, size, iniSHA256))
                    {
                        return true;
                    }
                }
            }
            catch
            {
            }

            return false;
        }

        public static bool ValidateFile(string updaterFile, long size, string iniSHA256)
        {
            bool validateFile = false;
            try
            {
                if (File.Exists(updaterFile))
                {
                    FileInfo fi = new FileInfo(updaterFile);
                    if (fi.Length == size)
                    {
                        SHA256Managed sha256 = new SHA256Managed();

                        using (FileStream stream = new FileStream(updaterFile, FileMode.Open))
                        {
                            stream.Position = 0;
                            if (BitConverter.ToString(
                            sha256.ComputeHash(stream)).
                            Replace("-", String.Empty).Equals(iniSHA256))
                            {
                                validateFile = true;
                            }
                        }
                    }

                    if (!validateFile)
                    {
                        var retVal = CommonUtil.DeleteFile(updaterFile);
                    }
                }
            }
            catch
            {

            }

            return validateFile;
        }

        private static bool DownloadFile_(string requestUrl, string destinationFile)
        {
            var localFiletime = File.GetLastWriteTime(destinationFile).ToUniversalTime();

            var finfo = new FileInfo(destinationFile);
            Directory.CreateDirectory(finfo.Directory.FullName);
            var request = (HttpWebRequest)WebRequest.Create(requestUrl);
            request.ServerCertificateValidationCallback += ValidateServerCertificate;
            var cachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
            request.Method = "HEAD";

            try
            {
                request.CachePolicy = cachePolicy;
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    if (response.LastModified.ToUniversalTime() > localFiletime || response.ContentLength != finfo.Length)
                    {

                        using (var wcRequest = new WebClient())
                        {
                            for (int i = 0; i < 2; i++)
                            {
                                try
                                {
                                    wcRequest.DownloadFile(requestUrl, destinationFile);
                                    Logging.Log($"Update file is saved@{destinationFile}", Category.Info, Priority.Medium);
                                    return true;
                                }
                                catch (Exception e)
                                {
                                    int reTVal = Logging.Log($"Download of {requestUrl} failed. File save attempt to {destinationFile}", e, Category.Exception, Priority.Medium, false);
                                }
                            }
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            catch
            {
            }

            return false;
        }

        private static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                return true;
            }

            Logging.Log(string.Format("Certificate error {0} for {1}", sslPolicyErrors, (sender as WebRequest)?.RequestUri.ToString()), Category.Info, Priority.Medium);
            return false;
        }

    }
}
