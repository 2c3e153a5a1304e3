// Stand-in for the online licence (activation) server that Belnedex.NetworkLicense (part 008)
// posts to: <root>Registration.cgi, Activation.cgi, ConnCheck.cgi, GetNotValue.cgi and
// TrialProduct.cgi. The real server cannot be had. This one always refuses: every .cgi request
// gets the reply page with error code 6 (Void, "the product key is not valid") and no date in
// 'result', so nothing is ever registered or activated.
// Run: mono LicenseServer.exe [prefix]   (default prefix http://localhost:18081/, the address
// AlriDex.LicenseManager.dll.config names).
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace Stubs
{
    public sealed class LicenseServer : IDisposable
    {
        public const string DefaultPrefix = "http://localhost:18081/";

        // The <div> blocks ProductManage reads; 'error' 6 is JustCauseTypes.Void.
        private const string RefusalPage =
            "<html><body><div id='result'>refused</div><div id='level'></div><div id='install'></div>" +
            "<div id='activate'></div><div id='error'>6</div><div id='reset'></div><div id='left'></div>" +
            "<div id='tecs'></div><div id='edition'></div><div id='general'></div></body></html>";

        private readonly HttpListener listener = new HttpListener();
        private Thread thread;
        private int requestCount;

        public LicenseServer(string prefix)
        {
            listener.Prefixes.Add(prefix);
        }

        /// <summary>Number of requests answered so far.</summary>
        public int RequestCount
        {
            get { return requestCount; }
        }

        public void Start()
        {
            listener.Start();
            thread = new Thread(serve) { IsBackground = true };
            thread.Start();
        }

        public void Dispose()
        {
            listener.Close();
            thread?.Join(5000);
        }

        private void serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // closed
                }
                Interlocked.Increment(ref requestCount);
                bool isCgi = context.Request.Url.AbsolutePath.EndsWith(".cgi", StringComparison.OrdinalIgnoreCase);
                byte[] body = Encoding.UTF8.GetBytes(isCgi ? RefusalPage : "not found");
                context.Response.StatusCode = isCgi ? 200 : 404;
                context.Response.ContentType = "text/html; charset=utf-8";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : DefaultPrefix;
            using (var server = new LicenseServer(prefix))
            {
                server.Start();
                Console.WriteLine("Licence server stand-in (always refuses) on " + prefix);
                new ManualResetEvent(false).WaitOne();
            }
        }
    }
}
