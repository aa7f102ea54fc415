using talnenia.Common;
using talnenia.EntitlementDefinitions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace talnenia.Controller
{
    /// <summary>
    /// Each call encodes the request JSON, posts it to the host plus an API key path, and decodes
    /// the reply.
    /// </summary>
    class LicensingClient
    {
        /// <summary>
        /// Every endpoint is this base plus one of the key constants below, so the base must end
        /// with a slash.
        /// </summary>
        public static readonly string EntHost = Environment.GetEnvironmentVariable("TALNENIA_LICENSE_URL") ?? "https://svc.vendor.example/__svc/EntitlementService/api/";
        public static readonly string RedirectUrl = Environment.GetEnvironmentVariable("TALNENIA_REDIRECT_URL") ?? "https://www.vendor.example/redirect/api/redirect";

        // Today Client is initialized with the other Entitlements so we are re-using an important end-point
        private const string InitEntiltments = "INIT_ENTITLEMENTS_API_KEY";   // Initialize Entitlements

        private const string ActivateSN_URL = "ACTIVATE_SERIAL_NUMBER_API_KEY";    // user ActivateSerialNumberTest.    THIS IS PRODUCTION APIKEY  
        private const string ActivateTrial_URL = "ACTIVATE_TRIAL_API_KEY";    // user ActivateSerialNumberTest.    THIS IS PRODUCTION APIKEY  
        private const string ValidateLicense_URL = "VALIDATE_LICENSE_API_KEY";    // FOR VALIDATING ENTITLEMENTS FOR UPDATING PAY WALL

        internal string Validate(List<ValidateRequests> requests)
        {
            return ValidateLicense(JObject.FromObject(new { Requests = requests }));
        }

        /// <summary>
        /// An activation with an empty licence key is the trial.
        /// </summary>
        internal string Activate(ActivateRequests request)
        {
            return string.IsNullOrEmpty(request.LicenseKey) ? ActivateTrial(JObject.FromObject(request)) : ActivateLicense(JObject.FromObject(request));
        }

        internal string Initialize(InitilizeRequest request)
        {
            return InitializeEntitlements(JObject.FromObject(request));
        }

        /// <summary>
        /// The service has no deactivation call: the licences kept on this machine are removed.
        /// </summary>
        internal void Deactivate()
        {
            Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(ApplicationConstants.EntitlementRootPath, false);
        }

        /// <summary>
        /// Process Validate Entitlement API request payload & call API end-point 
        /// </summary>
        /// <param name="request">request parameters should be passed from the caller</param>
        /// <returns>Response Json string in case of success</returns>
        internal string ValidateLicense(JObject request)
        {
            // Stays empty when the post returns nothing, and an empty reply is returned without
            // decoding, so callers must treat an empty string as a failed call.
            string responseData = "";

            // Encrypt request data (Json Object) & convert it to Json string
            string sJsonEncoded = LockBoxFactoryV3.EncodeString(request.ToString());

            // Post request to API's end-point & read back response from Entitlement service called
            responseData = Utils.PostToURL(EntHost + ValidateLicense_URL, sJsonEncoded, "application/json"); // MEDIATYPENAME_APPLICATION_JSON);

            // Decrypt response data string
            if (!string.IsNullOrEmpty(responseData))
            {
                responseData = LockBoxFactoryV3.DecodeString(responseData);
            }

            return responseData;
        }

        /// <summary>
        /// Process Activate License API request payload & call API end-point
        /// </summary>
        /// <param name="request">request parameters should be passed from the caller</param>
        /// <returns>Response Json string in case of success</returns>
        internal string ActivateLicense(JObject request)
        {
            string responseData = "";

            // Encrypt request data (Json Object) & convert it to Json string
            string sJsonEncoded = LockBoxFactoryV3.EncodeString(request.ToString());

            // Post request to API's end-point & read back response from Entitlement service called
            responseData = Utils.PostToURL(EntHost + ActivateSN_URL, sJsonEncoded, "application/json"); // MEDIATYPENAME_APPLICATION_JSON);

            // Decrypt response data string
            if (!string.IsNullOrEmpty(responseData))
            {
                responseData = LockBoxFactoryV3.DecodeString(responseData);
            }
            return responseData;
        }

        /// <summary>
        /// Initialize Entitlements
        /// </summary>
        /// <param name="request">request parameters should be passed from the caller</param>
        /// <returns>Response Json string in case of success</returns>
        internal string InitializeEntitlements(JObject request)
        {
            string responseData = "";

            // Encrypt request data (Json Object) & convert it to Json string
            string sJsonEncoded = LockBoxFactoryV3.EncodeString(request.ToString());

            // Post request to API's end-point & read back response from Entitlement service called
            responseData = Utils.PostToURL(EntHost + InitEntiltments, sJsonEncoded, "application/json"); // MEDIATYPENAME_APPLICATION_JSON);

            // Decrypt response data string
            if (!string.IsNullOrEmpty(responseData))
            {
                responseData = LockBoxFactoryV3.DecodeString(responseData);
            }

            return responseData;
        }

        /// <summary>
        /// Process Activate Trial API request payload & call API end-point
        /// </summary>
        /// <param name="request">request parameters should be passed from the caller</param>
        /// <returns>Response Json string in case of success</returns>
        internal string ActivateTrial(object request)
        {
            string responseData = "";

            // Encrypt request data (Json Object) & convert it to Json string
            string sJsonEncoded = LockBoxFactoryV3.EncodeString(request.ToString());

            // Post request to API's end-point & read back response from Entitlement service called
            responseData = Utils.PostToURL(EntHost + ActivateTrial_URL, sJsonEncoded, "application/json"); // MEDIATYPENAME_APPLICATION_JSON);

            // Decrypt response data string
            if (!string.IsNullOrEmpty(responseData))
            {
                responseData = LockBoxFactoryV3.DecodeString(responseData);
            }
            return responseData;
        }
    }

    public class LockBoxFactoryA : LockBoxFactory
    {
    }
}
