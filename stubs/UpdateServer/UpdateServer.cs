// Stand-in for the update server that Belnedex.UpdateCheck reads the update information XML from
// (https://downloads.example/updater/updateinfo.xml), which cannot be had. It serves that XML at
// <prefix>updater/updateinfo.xml, announcing the one version it is given for one product and
// naming no download page; every other path gets 404.
// Run: mono UpdateServer.exe <version> [prefix] [productShortName]
// (defaults: prefix http://localhost:18082/, the address Belnedex.UpdateCheck.dll.config names;
// product Sal_Online_x64, the one the program asks about).
using System;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;

namespace Stubs
{
    public sealed class UpdateServer : IDisposable
    {
        public const string DefaultPrefix = "http://localhost:18082/";
        public const string UpdateInfoPath = "/updater/updateinfo.xml";

        private readonly HttpListener listener = new HttpListener();
        private readonly string updateInfoXml;
        private Thread thread;

        public UpdateServer(string prefix, string productShortName, Version version)
        {
            listener.Prefixes.Add(prefix);
            updateInfoXml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<UpdateInfo>\n  <Product ShortName=\""
                + SecurityElement.Escape(productShortName) + "\" Version=\"" + version + "\">stand-in update information</Product>\n</UpdateInfo>\n";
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
                bool found = context.Request.Url.AbsolutePath == UpdateInfoPath;
                byte[] body = Encoding.UTF8.GetBytes(found ? updateInfoXml : "not found");
                context.Response.StatusCode = found ? 200 : 404;
                context.Response.ContentType = found ? "application/xml; charset=utf-8" : "text/plain";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: UpdateServer <version> [prefix] [productShortName]");
                return;
            }
            string prefix = args.Length > 1 ? args[1] : DefaultPrefix;
            string product = args.Length > 2 ? args[2] : "Sal_Online_x64";
            using (var server = new UpdateServer(prefix, product, new Version(args[0])))
            {
                server.Start();
                Console.WriteLine("Update server stand-in on " + prefix + UpdateInfoPath.Substring(1) + ", announcing " + product + " " + args[0]);
                new ManualResetEvent(false).WaitOne();
            }
        }
    }
}
