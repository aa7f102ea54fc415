/*
 * Sends HTTP POST and GET requests through one shared HttpClient and returns the response body as
 * a string, or an empty string when no request is made or it fails. The static constructor runs
 * once before either method, widening the process-wide TLS settings, turning off Expect:
 * 100-continue and setting a 60-second client timeout. Failures never reach the caller:
 * cancellations and timeouts are logged as warnings, other exceptions go to telemetry.
 */
using talnenia.Common;
using SMCommon;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace talnenia.Controller
{
    /// <summary>
    /// 범용으로 사용되는 HTTP Communication Layer
    /// </summary>
    public static class CommLayer
    {
        /// <summary>
        /// One client reused by every call, created once in the static constructor.
        /// </summary>
        static readonly HttpClient httpClient;

        static CommLayer()
        {
            // Uses |= so protocols already enabled stay on while TLS 1.0, 1.1 and 1.2 are added;
            // ServicePointManager settings affect the whole process.
            System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
            System.Net.ServicePointManager.Expect100Continue = false;
            httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        }

        /// <summary>
        /// 데이터를 Post로 Web 서버에 전송한다.
        /// </summary>
        /// <param name="url">전송 URL</param>
        /// <param name="data">Json 문자열</param>
        /// <param name="contentType">Content type</param>
        /// <returns>응답 문자열</returns>
        internal static async Task<string> PostRequest(string url, string data, string contentType)
        {
            // Stays empty when no connection is available or an exception is thrown, so callers
            // cannot tell these cases from an empty body.
            string result = string.Empty;

            // Return empty string if internet is not available.
            if (CommonUtil.IsInternetAvailable())
            {
                try
                {
                    var content = new StringContent(data, Encoding.UTF8, contentType);
                    HttpResponseMessage response = await httpClient.PostAsync(url, content).ConfigureAwait(false);

                    // The body is read before the status check, so a non-success response still
                    // returns its text, with only a warning logged.
                    result = await response.Content.ReadAsStringAsync();

                    if (!response.IsSuccessStatusCode)
                    {
                        Logging.Log(String.Format("PostRequest [{0}]\n{1}\n{2}", response.StatusCode, url, data), Microsoft.Practices.Prism.Logging.Category.Warn, Microsoft.Practices.Prism.Logging.Priority.Medium);
                    }
                }
                catch (TaskCanceledException)
                {
                    Logging.Log("Post request was cancelled.\n" + url + "\n" + data, Microsoft.Practices.Prism.Logging.Category.Warn, Microsoft.Practices.Prism.Logging.Priority.Medium);
                }
                catch (Exception e)
                {
                    Telemetry.Active.TrackException(e);
                }
            }

            return result;
        }

        /// <summary>
        /// Http Get을 이용하여 Decoding된 데이터를 얻어온다.
        /// </summary>
        internal async static Task<string> GetRequest(string url)
        {
            string result = "";
            try {
                HttpResponseMessage response = await httpClient.GetAsync(url).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    result = await response.Content.ReadAsStringAsync();

                    // Only a successful body is passed through DecodeString; on a non-success
                    // status the result stays empty.
                    result = talnenia.EntitlementDefinitions.LockBoxFactoryV3.DecodeString(result);
                }
                else
                {
                    Logging.Log(String.Format("GetRequest [{0}]\n{1}\n ", response.StatusCode, url), Microsoft.Practices.Prism.Logging.Category.Warn, Microsoft.Practices.Prism.Logging.Priority.Medium);
                }
            }
            catch (TaskCanceledException)
            {
                Logging.Log("Get request was cancelled.\n" + url, Microsoft.Practices.Prism.Logging.Category.Warn, Microsoft.Practices.Prism.Logging.Priority.Medium);
            }
            catch (Exception e)
            {
                Telemetry.Active.TrackException(e);
            }

            return result;
        }
    }
}
