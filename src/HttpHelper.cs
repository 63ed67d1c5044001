/*
 * Serves embedded resources under mwBigScrean.www over HTTP on port 17878, handling one request
 * per asynchronous callback. Requests whose user agent lacks "zglerp" are closed unanswered. For
 * the rest, the path is mapped to a resource name and the resource's bytes are sent with a MIME
 * type taken from the extension.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;

namespace mwBigScrean
{
    class HttpHelper
    {
        public string IndexFile { get => indexFile; set => indexFile = value; }

        HttpListener listen = null;
        Assembly assembly = null;
        string indexFile = "index.html";
        public HttpHelper()
        {
            assembly = Assembly.GetExecutingAssembly();
        }
        public void Start()
        {
            listen = new HttpListener();
            listen.Prefixes.Add("http://+:17878/");
            listen.Start();
            listen.BeginGetContext(new AsyncCallback(Recive), null);
        }

        private void Recive(IAsyncResult ar)
        {
            // Re-arming the listener first lets the next request be accepted while this one is
            // handled.
            listen.BeginGetContext(new AsyncCallback(Recive), null);
            HttpListenerContext ctx = listen.EndGetContext(ar);
            HttpListenerResponse Response = ctx.Response;
            HttpListenerRequest Request = ctx.Request;
            String path = Request.Url.AbsolutePath;
            if (Request == null || Request.UserAgent == null || !Request.UserAgent.Contains("zglerp"))
            {
                Response.Close();
                return;
            }
            ctx.Response.ContentEncoding = Encoding.UTF8;
            byte[] bytes = null;
            path = Regex.Replace(path, "\\/", ".");
            if (path.Equals("."))
            {
                path = path + IndexFile;
            }
            bytes = getStaticFile(path);
            // A missing resource closes the response with no body.
            if (bytes == null)
            {
                Response.Close();
                return;
            }
            string extension = MimeMapping.GetMimeMapping(path);
     
            ctx.Response.AddHeader("Content-type", extension);
            // Write errors, such as a client that has gone away, are ignored.
            try
            {
                using (Stream stream = Response.OutputStream)
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception)
            {
            }
        }
        private byte[] getStaticFile(String path)
        {
            byte[] bytes = null;
            // Returns null when no resource has that name.
            using (Stream stream = assembly.GetManifestResourceStream("mwBigScrean.www" + path))
            {
                if (stream != null)
                {
                    bytes = new byte[stream.Length];
                    stream.Read(bytes, 0, bytes.Length);
                }

            }
            return bytes;
        }
    }
}
