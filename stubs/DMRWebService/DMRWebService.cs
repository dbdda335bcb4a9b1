// Stand-in for the hospital's DMR web service, which can't be had here: answers the GetDMRImage SOAP call
// that save2 posts with the named picture from a folder, in Base64, and a SOAP fault when it can't.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml.Linq;

namespace DMRWebService
{
    public class DmrServer : IDisposable
    {
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/", Tempuri = "http://tempuri.org/";
        readonly HttpListener listener = new HttpListener();
        readonly string folder;

        public DmrServer(string prefix, string folder)
        {
            this.folder = folder;
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        static void Main(string[] args)
        {
            new DmrServer(args[0], args[1]);
            Thread.Sleep(Timeout.Infinite);
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (HttpListenerException) { return; }
                using HttpListenerResponse response = context.Response;
                if (context.Request.HttpMethod != "POST" || context.Request.Url.AbsolutePath != "/DMRWebService/DMRWebService.asmx")
                {
                    response.StatusCode = 404;
                    continue;
                }
                XElement answer;
                try
                {
                    string name = XDocument.Load(context.Request.InputStream).Descendants(Tempuri + "GetDMRImage").Elements(Tempuri + "mImageName").First().Value;
                    answer = new XElement(Tempuri + "GetDMRImageResponse",
                        new XElement(Tempuri + "GetDMRImageResult", Convert.ToBase64String(File.ReadAllBytes(Path.Combine(folder, name)))));
                }
                catch (Exception ex)
                {
                    response.StatusCode = 500;
                    answer = new XElement(Soap + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", ex.Message));
                }
                response.ContentType = "text/xml; charset=utf-8";
                new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", answer)))
                    .Save(response.OutputStream);
            }
        }

        public void Dispose() => listener.Close();
    }
}
