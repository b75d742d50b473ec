// Stand-in for IIS: hosts the ASP.NET site of src/ (Global.asax, Web.config, bin/) in its own AppDomain
// through System.Web.Hosting.ApplicationHost, fed from an HttpListener.
//   mono Host.exe [--site src] [--url http://127.0.0.1:8080/] [--outside http://127.0.0.1:9090]
// --outside (or OUTSIDE_URL) routes https://api.msg91.com, http://api.textlocal.in, https://fcm.googleapis.com
// and https://api.razorpay.com to the outside-services stand-in with WebRequest.RegisterPrefix.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace RalvoRa.Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string site = "src", url = "http://127.0.0.1:8080/", outside = Environment.GetEnvironmentVariable("OUTSIDE_URL");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--site") site = args[i + 1];
                else if (args[i] == "--url") url = args[i + 1];
                else if (args[i] == "--outside") outside = args[i + 1];
            }
            site = Path.GetFullPath(site);
            // ApplicationHost loads this type in the site's AppDomain, which probes the site's bin/.
            string location = typeof(Program).Assembly.Location;
            File.Copy(location, Path.Combine(site, "bin", Path.GetFileName(location)), true);
            SiteHost host = (SiteHost)ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/", site);
            host.Start(url, outside);
            Console.WriteLine("Serving " + site + " on " + url + (string.IsNullOrEmpty(outside) ? "" : ", outside services at " + outside));
            Thread.Sleep(Timeout.Infinite);
        }
    }

    public class SiteHost : MarshalByRefObject
    {
        private HttpListener listener;

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void Start(string url, string outside)
        {
            // as ASP.NET's autoConfig raises maxconnection under IIS; some callers never close their responses
            ServicePointManager.DefaultConnectionLimit = 1000;
            if (!string.IsNullOrEmpty(outside))
            {
                Redirect redirect = new Redirect(outside.TrimEnd('/'));
                foreach (string origin in new[] { "https://api.msg91.com", "http://api.textlocal.in", "https://fcm.googleapis.com", "https://api.razorpay.com" })
                {
                    WebRequest.RegisterPrefix(origin, redirect);
                }
            }
            listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    try
                    {
                        HttpRuntime.ProcessRequest(new ListenerWorkerRequest(context));
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine(ex);
                        context.Response.StatusCode = 500;
                        context.Response.Close();
                    }
                });
            }
        }
    }

    public class Redirect : IWebRequestCreate
    {
        private readonly string target;

        public Redirect(string target)
        {
            this.target = target;
        }

        public WebRequest Create(Uri uri)
        {
            WebRequest request = WebRequest.CreateDefault(new Uri(target + uri.PathAndQuery));
            // .NET sends "Content-Length: 0" for a POST without a body, Mono sends no length at all
            request.ContentLength = 0;
            return request;
        }
    }

    public class ListenerWorkerRequest : SimpleWorkerRequest
    {
        private readonly HttpListenerContext context;
        private readonly byte[] body;
        private readonly MemoryStream output = new MemoryStream();

        public ListenerWorkerRequest(HttpListenerContext context)
            : base(context.Request.Url.AbsolutePath.TrimStart('/'), context.Request.Url.Query.TrimStart('?'), TextWriter.Null)
        {
            this.context = context;
            using (MemoryStream buffer = new MemoryStream())
            {
                context.Request.InputStream.CopyTo(buffer);
                body = buffer.ToArray();
            }
        }

        public override string GetHttpVerbName() { return context.Request.HttpMethod; }
        public override string GetRawUrl() { return context.Request.RawUrl; }
        public override string GetRemoteAddress() { return context.Request.RemoteEndPoint.Address.ToString(); }
        public override int GetLocalPort() { return context.Request.LocalEndPoint.Port; }
        public override string GetServerName() { return context.Request.Url.Host; }

        public override string GetKnownRequestHeader(int index)
        {
            // the body is read whole, so its length is always known
            return index == HeaderContentLength ? body.Length.ToString() : context.Request.Headers[GetKnownRequestHeaderName(index)];
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            List<string[]> headers = new List<string[]>();
            foreach (string name in context.Request.Headers.AllKeys)
            {
                if (GetKnownRequestHeaderIndex(name) < 0) headers.Add(new[] { name, context.Request.Headers[name] });
            }
            return headers.ToArray();
        }

        public override byte[] GetPreloadedEntityBody() { return body; }
        public override int GetPreloadedEntityBodyLength() { return body.Length; }
        public override int GetTotalEntityBodyLength() { return body.Length; }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

        public override void SendStatus(int statusCode, string statusDescription)
        {
            context.Response.StatusCode = statusCode;
            context.Response.StatusDescription = statusDescription;
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            // ASP.NET's Content-Length and Transfer-Encoding are dropped, and EndOfRequest sets
            // the length from the buffered body, so responses are never chunked, unlike IIS.
            if (name.Equals("Content-Length", StringComparison.OrdinalIgnoreCase) || name.Equals("Transfer-Encoding", StringComparison.OrdinalIgnoreCase)) return;
            if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) context.Response.ContentType = value;
            else context.Response.Headers[name] = value;
        }

        /// <summary>
        /// Output is only buffered here; FlushResponse does nothing and EndOfRequest sends
        /// everything at once, so Response.Flush sends nothing early, unlike IIS, which sends
        /// flushed output immediately.
        /// </summary>
        public override void SendResponseFromMemory(byte[] data, int length) { output.Write(data, 0, length); }

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (FileStream file = File.OpenRead(filename))
            {
                file.Seek(offset, SeekOrigin.Begin);
                byte[] data = new byte[length < 0 ? file.Length - offset : length];
                int read = file.Read(data, 0, data.Length);
                output.Write(data, 0, read);
            }
        }

        public override void SendResponseFromFile(IntPtr handle, long offset, long length)
        {
            // Sending a file by handle is not supported in this stub, whereas IIS serves it.
            throw new NotSupportedException();
        }

        public override void FlushResponse(bool finalFlush) { }

        public override void EndOfRequest()
        {
            context.Response.ContentLength64 = output.Length;
            output.WriteTo(context.Response.OutputStream);
            context.Response.Close();
        }
    }
}
