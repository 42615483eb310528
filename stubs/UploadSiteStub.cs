// Stand-in for the outside upload site that FileIxdatec talks to: not the real site. An HttpListener
// on this machine that registers uploads (prep-upload), stores the uploaded bytes (data-upload) and
// serves them back (file/{keyFile}/view). Point the UploadSite setting at Prefix to use it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public class UploadSiteStub
    {
        public const String Prefix = "http://127.0.0.1:8524/send-file/";

        class Upload
        {
            public String keyFile;
            public long fileSize;
            public byte[] data;
        }

        // Registrations by keyUpload.
        readonly Dictionary<String, Upload> uploads = new Dictionary<String, Upload>();
        readonly HttpListener listener = new HttpListener();

        public void Start(String prefix)
        {
            listener.Prefixes.Add(prefix);
            listener.Start();
            listener.BeginGetContext(Serve, null);
        }

        public void Stop()
        {
            listener.Close();
        }

        void Serve(IAsyncResult ar)
        {
            HttpListenerContext context;
            try { context = listener.EndGetContext(ar); }
            catch (Exception) { return; }
            listener.BeginGetContext(Serve, null);
            Console.WriteLine("{0} {1}", context.Request.HttpMethod, context.Request.Url);
            var body = new MemoryStream();
            context.Request.InputStream.CopyTo(body);
            var path = context.Request.Url.AbsolutePath;
            byte[] reply;
            lock (uploads)
                reply = path.EndsWith("/prep-upload") ? Prepare(body.ToArray(), context.Response)
                    : path.EndsWith("/data-upload") ? Store(body.ToArray(), context.Request)
                    : View(path.Split('/'), context.Response);
            context.Response.OutputStream.Write(reply, 0, reply.Length);
            context.Response.Close();
        }

        byte[] Prepare(byte[] body, HttpListenerResponse response)
        {
            var request = JObject.Parse(Encoding.UTF8.GetString(body));
            if (request["fileName"] == null || request["fileSize"] == null)
            {
                response.StatusCode = 400;
                return Encoding.UTF8.GetBytes("{\"ok\":false,\"error\":\"fileName and fileSize are needed\"}");
            }
            var keyUpload = Guid.NewGuid().ToString("N");
            var upload = new Upload { keyFile = Guid.NewGuid().ToString("N"), fileSize = (long)request["fileSize"] };
            uploads[keyUpload] = upload;
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { keyUpload, upload.keyFile, position = 0 }));
        }

        byte[] Store(byte[] body, HttpListenerRequest request)
        {
            Upload upload;
            if (!uploads.TryGetValue(request.QueryString["keyUpload"] ?? "", out upload) || upload.keyFile != request.QueryString["keyFile"])
                return Encoding.UTF8.GetBytes("{\"ok\":false,\"error\":\"unknown keys\"}");
            // The body is multipart/form-data with one part: its headers end at the first blank line
            // and its bytes at the closing boundary. Latin-1 keeps one char for each byte.
            var boundary = "\r\n--" + request.ContentType.Split('=').Last().Trim('"');
            var text = Encoding.GetEncoding(28591).GetString(body);
            var start = text.IndexOf("\r\n\r\n", StringComparison.Ordinal) + 4;
            var data = body.Skip(start).Take(text.LastIndexOf(boundary, StringComparison.Ordinal) - start).ToArray();
            if (data.Length != upload.fileSize)
                return Encoding.UTF8.GetBytes(string.Format("{{\"ok\":false,\"error\":\"{0} bytes of {1}\"}}", data.Length, upload.fileSize));
            upload.data = data;
            return Encoding.UTF8.GetBytes(string.Format("{{\"ok\":true,\"size\":{0}}}", data.Length));
        }

        byte[] View(String[] path, HttpListenerResponse response)
        {
            // path: ... file {keyFile} view
            var upload = path.Length > 2 && path[path.Length - 1] == "view" && path[path.Length - 3] == "file"
                ? uploads.Values.FirstOrDefault(u => u.keyFile == path[path.Length - 2] && u.data != null) : null;
            if (upload == null)
            {
                response.StatusCode = 404;
                return new byte[0];
            }
            return upload.data;
        }
    }
}
