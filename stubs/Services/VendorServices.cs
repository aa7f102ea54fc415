// Stand-in for the vendor's web services, which can't be had here. It serves, on 127.0.0.1 at the
// given port, what the library calls, speaking the library's own payload encoding
// (LockBoxFactoryV3):
//   /license/<API key>  the licence service: always refuses; every answer carries an error code
//                       other than None, so no product ever becomes licensed;
//   /redirect           the redirect service: a link built from the request's fields;
//   /toaster            the toaster service: a toaster built from the request's fields;
//   /bugreport          bug reports, and /telemetry/... telemetry ingestion: each item posted is
//                       kept as a file in the given folder and the post is accepted.
// The library finds it through the environment variables that Environment() gives.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using talnenia.EntitlementDefinitions;

namespace talnenia.VendorServices
{
    public class VendorServices
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string folder;
        private int kept;

        public string BaseUrl { get; }

        /// <summary>
        /// The path of every request served, in order.
        /// </summary>
        public List<string> Served { get; } = new List<string>();

        public VendorServices(int port, string folder)
        {
            this.folder = folder;
            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseUrl);
        }

        /// <summary>
        /// The settings that point the library at this stand-in.
        /// </summary>
        public Dictionary<string, string> Environment()
        {
            return new Dictionary<string, string>
            {
                { "TALNENIA_LICENSE_URL", BaseUrl + "license/" },
                { "TALNENIA_REDIRECT_URL", BaseUrl + "redirect" },
                { "TALNENIA_TOASTER_URL", BaseUrl + "toaster" },
                { "TALNENIA_BUGREPORT_URL", BaseUrl + "bugreport" },
                { "TALNENIA_TELEMETRY_URL", BaseUrl + "telemetry/" },
            };
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        var context = listener.GetContext();
                        ThreadPool.QueueUserWorkItem(_ => Serve(context));
                    }
                    catch (HttpListenerException)
                    {
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void Serve(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath.Trim('/');
            lock (Served)
                Served.Add(path);
            string body;
            using (var input = context.Request.Headers["Content-Encoding"] == "gzip"
                ? (Stream)new GZipStream(context.Request.InputStream, CompressionMode.Decompress)
                : context.Request.InputStream)
            using (var reader = new StreamReader(input, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            string answer;
            int status = 200;
            if (path.StartsWith("license/"))
                answer = LockBoxFactoryV3.EncodeString(Refuse(path.Substring("license/".Length), JObject.Parse(LockBoxFactoryV3.DecodeString(body))));
            else if (path == "redirect")
                answer = Link(JObject.Parse(body));
            else if (path == "toaster")
                answer = LockBoxFactoryV3.EncodeString(Toaster(JObject.Parse(LockBoxFactoryV3.DecodeString(context.Request.QueryString["request"]))));
            else if (path == "bugreport")
                answer = Keep("bugreport", new[] { body });
            else if (path.StartsWith("telemetry/"))
            {
                var items = body.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                Keep("telemetry", items);
                answer = JsonConvert.SerializeObject(new { itemsReceived = items.Length, itemsAccepted = items.Length, errors = new object[0] });
            }
            else
            {
                status = 404;
                answer = "";
            }

            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = status;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>
        /// The licence service's answer: the products of the request, each refused.
        /// </summary>
        private static string Refuse(string apiKey, JObject request)
        {
            var requests = request["Requests"] as JArray ?? new JArray(request);
            var products = requests.Select(r => new JObject
            {
                ["ProductId"] = r["ProductId"],
                ["ECommId"] = r["ECommId"],
                ["SerialNumber"] = r["LicenseKey"],
                ["error"] = apiKey == "VALIDATE_LICENSE_API_KEY" ? "LicenseExpired" : "InvalidLicense",
            }).ToList();
            return apiKey.StartsWith("ACTIVATE") ? products[0].ToString() : new JArray(products).ToString();
        }

        private string Link(JObject request)
        {
            return BaseUrl + "page/" + request.Value<string>("page")
                + "?product=" + Uri.EscapeDataString(request.Value<string>("product") ?? "")
                + "&language=" + Uri.EscapeDataString(request.Value<string>("language") ?? "")
                + "&version=" + Uri.EscapeDataString(request.Value<string>("version") ?? "");
        }

        private string Toaster(JObject request)
        {
            return new JObject
            {
                ["ToasterType"] = request["ToasterType"],
                ["ProductId"] = request["ProductId"],
                ["Language"] = request["Language"],
                ["LastInstanceId"] = request["LastInstanceId"],
                ["Url"] = BaseUrl + "page/toaster?product=" + Uri.EscapeDataString(request.Value<string>("ProductId") ?? ""),
            }.ToString();
        }

        private string Keep(string kind, IEnumerable<string> items)
        {
            string dir = Path.Combine(folder, kind);
            Directory.CreateDirectory(dir);
            foreach (var item in items)
                File.WriteAllText(Path.Combine(dir, Interlocked.Increment(ref kept) + ".json"), item);
            return "OK";
        }

        public static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: VendorServices.exe <port> <folder>");
                return;
            }
            var services = new VendorServices(int.Parse(args[0]), args[1]);
            services.Start();
            Console.WriteLine("Vendor services stand-in on " + services.BaseUrl + "; items kept in " + args[1]);
            foreach (var setting in services.Environment())
                Console.WriteLine("export " + setting.Key + "=" + setting.Value);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
