using System;
using System.Threading.Tasks;
using talnenia.Controller;

namespace SMCommon
{
    /// <summary>
    /// Calls of the vendor's redirect and toaster services.
    /// </summary>
    public static class API
    {
        public static readonly string ToasterUrl = Environment.GetEnvironmentVariable("TALNENIA_TOASTER_URL") ?? "https://www.vendor.example/toaster/api/toaster";

        /// <summary>
        /// Posts the request JSON to the redirect service and returns its answer, the link, or ""
        /// when the call fails.
        /// </summary>
        public static string GetRedirectURL(string requestJson)
        {
            return Utils.PostToURL(LicensingClient.RedirectUrl, requestJson, "application/json").Trim();
        }

        /// <summary>
        /// Fetches the toaster for an encoded request; the reply comes back decoded.
        /// </summary>
        public static string GetToaster(string encodedRequest)
        {
            return Task.Run(() => CommLayer.GetRequest(ToasterUrl + "?request=" + Uri.EscapeDataString(encodedRequest))).Result;
        }
    }

    public static class AIKeys
    {
        /// <summary>
        /// The telemetry connection string; its ingestion endpoint is where tracked items go.
        /// </summary>
        public static string SMStd = "InstrumentationKey=5f1c2a7e-9d44-4c1b-8e0a-3b6f2d9c7a10;IngestionEndpoint="
            + (Environment.GetEnvironmentVariable("TALNENIA_TELEMETRY_URL") ?? "https://telemetry.vendor.example/");
    }
}
