/*
 * Serializes an object to JSON, passes the text through LockBoxFactoryV3.EncodeString, and hands
 * it to API.T with HttpMethod.Post and one of three configured endpoints. The reply from API.T is
 * run through LockBoxFactoryV3.DecodeString and returned. The three Post methods differ only in
 * the endpoint resource they use. PostMachineId sends an empty body instead, puts the machine ID
 * in a name/value parameter, passes false as the last argument, and returns nothing.
 */
using talnenia.EntitlementDefinitions;
using Newtonsoft.Json;
using System.Collections.Specialized;
using System.Net.Http;

namespace SMCommon
{
    internal class ApiRequests
    {
        public ApiRequests() { }

        internal string PostToFirstEndpoint(object data)
        {
            string encoded = LockBoxFactoryV3.EncodeString(JsonConvert.SerializeObject(data));
            return LockBoxFactoryV3.DecodeString(API.T(HttpMethod.Post, SMCommon.Properties.Annotations.FirstApiEndpoint, encoded, null, true));
        }

        internal string PostToSecondEndpoint(object data)
        {
            string encoded = LockBoxFactoryV3.EncodeString(JsonConvert.SerializeObject(data));
            return LockBoxFactoryV3.DecodeString(API.T(HttpMethod.Post, SMCommon.Properties.Annotations.SecondApiEndpoint, encoded, null, true));
        }

        internal string PostToThirdEndpoint(object data)
        {
            string encoded = LockBoxFactoryV3.EncodeString(JsonConvert.SerializeObject(data));
            return LockBoxFactoryV3.DecodeString(API.T(HttpMethod.Post, SMCommon.Properties.Annotations.ThirdApiEndpoint, encoded, null, true));
        }

        internal void PostMachineId()
        {
            NameValueCollection parameters = new NameValueCollection();
            parameters.Add(SMCommon.Properties.Annotations.MachineIdParameter, talnenia.Controller.Utils.GetMachineID(true));
            string response = API.T(HttpMethod.Post, SMCommon.Properties.Annotations.MachineIdEndpoint, string.Empty, parameters, false);
        }
    }
}
