// Stand-in for the central cloud Web API (EvmeriaHealthManagerCentralWebAPI) that the client's
// sign-up, e-mail confirmation, synchronization and update check call. Everything is kept in
// memory and the listener takes requests on the loopback address only.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudApi
{
    /// <summary>
    /// An answer with a non-success status; the client reads its body as APIRes (code, messageKey).
    /// </summary>
    public class ApiException : Exception
    {
        public int Status;
        public int Code;

        public ApiException(int status, int code) : base("code " + code)
        {
            Status = status;
            Code = code;
        }
    }

    public static class Program
    {
        /// <summary>
        /// Usage: CloudApi.exe [port] [--sync-version N] [--update-version V --update-url URL]
        /// </summary>
        public static void Main(string[] args)
        {
            int port = 5080;
            var service = new CloudService();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--sync-version")
                    service.SyncVersion = args[++i];
                else if (args[i] == "--update-version")
                    service.UpdateVersion = args[++i];
                else if (args[i] == "--update-url")
                    service.UpdateUrl = args[++i];
                else
                    port = int.Parse(args[i]);
            }
            Start(service, port).Join();
        }

        /// <summary>
        /// Listens on the loopback port and answers on a background thread of its own.
        /// </summary>
        public static Thread Start(CloudService service, int port)
        {
            var listener = new HttpListener();
            service.Address = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(service.Address);
            listener.Start();
            Console.WriteLine("Cloud Web API stand-in on " + service.Address + " (sync version " + service.SyncVersion + ")");
            // One request at a time, so the in-memory state needs no locks.
            var thread = new Thread(() => { while (true) Handle(service, listener.GetContext()); }) { IsBackground = true };
            thread.Start();
            return thread;
        }

        private static void Handle(CloudService service, HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            int status = 200;
            JToken result;
            try
            {
                JObject body = null;
                if (request.HasEntityBody)
                    using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    {
                        string text = reader.ReadToEnd();
                        if (text.Length > 0)
                            body = JToken.Parse(text) as JObject;
                    }
                string path = request.Url.AbsolutePath.Trim('/').ToLowerInvariant();
                result = service.Dispatch(path, request.QueryString, request.Headers["Authorization"], body);
            }
            catch (ApiException ex)
            {
                status = ex.Status;
                result = new JObject { ["code"] = ex.Code, ["messageKey"] = ex.Message };
            }
            catch (Exception ex)
            {
                status = 500;
                result = new JObject { ["code"] = 500, ["messageKey"] = ex.Message };
            }
            Console.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery + " -> " + status);
            byte[] bytes = Encoding.UTF8.GetBytes(result.ToString(Formatting.None));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
