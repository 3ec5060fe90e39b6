// Stand-in for the image host the uploader posts to, which can't be had here: a small HTTP
// server on localhost. POST <prefix>upload[?auth=CODE] takes a multipart "Filedata" part,
// decodes the image and keeps it; POST <prefix>update names the newest program version;
// GET <prefix>i/ID/TYPE serves a stored copy. The auth codes it gives out and the copies it keeps
// last across restarts, in UploadServer/PORT under the user's data folder (~/.config under Mono).
// Usage: mono UploadServer.exe [port] [version]
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;

namespace PelvoTo.Stubs
{
    public class UploadServer
    {
        /// <summary>Largest size of a copy before a resized, recommended copy is made.</summary>
        const int MaxWidth = 800, MaxHeight = 600;

        readonly HttpListener _listener = new HttpListener();
        readonly string _prefix;
        readonly string _version;
        readonly string _dataFolder;
        readonly List<string> _authCodes = new List<string>();
        int _lastId;

        public UploadServer(int port, string version)
        {
            _prefix = string.Format("http://localhost:{0}/", port);
            _version = version;
            _listener.Prefixes.Add(_prefix);
            _dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "UploadServer", port.ToString());
            Directory.CreateDirectory(Path.Combine(_dataFolder, "i"));
            if (File.Exists(AuthCodesFile)) _authCodes.AddRange(File.ReadAllLines(AuthCodesFile));
            _lastId = Directory.GetDirectories(Path.Combine(_dataFolder, "i")).Length;
        }

        string AuthCodesFile { get { return Path.Combine(_dataFolder, "auth.txt"); } }

        /// <summary>Auth codes given out so far.</summary>
        public int AuthCodesIssued { get { lock (_authCodes) return _authCodes.Count; } }

        public static void Main(string[] args)
        {
            UploadServer server = new UploadServer(args.Length > 0 ? int.Parse(args[0]) : 8642, args.Length > 1 ? args[1] : "1.0.0.0");
            server.Start();
            Console.WriteLine("Upload server listening on " + server._prefix);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                try { Handle(context); }
                catch (Exception ex) { Console.Error.WriteLine(ex); }
                finally { context.Response.Close(); }
            }
        }

        void Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath.Trim('/');
            byte[] body;
            using (MemoryStream ms = new MemoryStream())
            {
                context.Request.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            if (context.Request.HttpMethod == "GET" && path.StartsWith("i/"))
            {
                string file = Path.Combine(_dataFolder, path);
                if (!File.Exists(file)) { context.Response.StatusCode = 404; return; }
                byte[] data = File.ReadAllBytes(file);
                context.Response.ContentType = "image/png";
                context.Response.OutputStream.Write(data, 0, data.Length);
            }
            else if (context.Request.HttpMethod == "POST" && path == "update")
            {
                Reply(context, string.Format("<application><applicationLink version=\"{0}\">{1}download</applicationLink></application>", _version, _prefix));
            }
            else if (context.Request.HttpMethod == "POST" && path == "upload")
            {
                Reply(context, Upload(context.Request.QueryString["auth"], context.Request.ContentType, body));
            }
            else
            {
                context.Response.StatusCode = 404;
            }
        }

        static void Reply(HttpListenerContext context, string xml)
        {
            byte[] data = Encoding.UTF8.GetBytes(xml);
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(data, 0, data.Length);
        }

        string Upload(string auth, string contentType, byte[] body)
        {
            string newCode = null;
            lock (_authCodes)
            {
                if (auth == null)
                {
                    newCode = Guid.NewGuid().ToString("N");
                    _authCodes.Add(newCode);
                    File.AppendAllText(AuthCodesFile, newCode + "\n");
                }
                else if (!_authCodes.Contains(auth))
                {
                    return Error(2, "Unknown authorization code.");
                }
            }
            string authXml = newCode == null ? "" : "<auth>" + newCode + "</auth>";

            byte[] file = FilePart(contentType, body);
            Image image;
            try
            {
                image = Image.FromStream(new MemoryStream(file));
            }
            catch (Exception)
            {
                return Error(1, "The file is not an image.");
            }

            int id = Interlocked.Increment(ref _lastId);
            StringBuilder copies = new StringBuilder();
            bool large = image.Width > MaxWidth || image.Height > MaxHeight;
            copies.Append(Copy(id, "original", !large, image.Width, image.Height, file));
            if (large)
            {
                double scale = Math.Min((double)MaxWidth / image.Width, (double)MaxHeight / image.Height);
                using (Bitmap resized = new Bitmap(image, (int)(image.Width * scale), (int)(image.Height * scale)))
                using (MemoryStream ms = new MemoryStream())
                {
                    resized.Save(ms, ImageFormat.Png);
                    copies.Append(Copy(id, "resized", true, resized.Width, resized.Height, ms.ToArray()));
                }
            }
            return string.Format("<xml>{0}<images><image><id>{1}</id><width>{2}</width><height>{3}</height><copies>{4}</copies></image></images></xml>",
                authXml, id, image.Width, image.Height, copies);
        }

        /// <summary>Keeps a copy and returns its "copy" element with the four link types.</summary>
        string Copy(int id, string type, bool recommended, int width, int height, byte[] data)
        {
            string key = string.Format("i/{0}/{1}", id, type);
            Directory.CreateDirectory(Path.Combine(_dataFolder, "i", id.ToString()));
            File.WriteAllBytes(Path.Combine(_dataFolder, key), data);
            string url = SecurityElement.Escape(_prefix + key);
            return string.Format("<copy recommended=\"{0}\" type=\"{1}\" width=\"{2}\" height=\"{3}\">" +
                "<link type=\"directLink\">{4}</link>" +
                "<link type=\"blogLink\">&lt;img src=\"{4}\" /&gt;</link>" +
                "<link type=\"boardLink\">[img]{4}[/img]</link>" +
                "<link type=\"friendLink\">{4}?show</link></copy>",
                recommended ? "true" : "false", type, width, height, url);
        }

        static string Error(int code, string message)
        {
            return string.Format("<xml><errors><error code=\"{0}\">{1}</error></errors></xml>", code, message);
        }

        /// <summary>
        /// The bytes of the "Filedata" part of a multipart body; the part headers may end their
        /// lines with "\r\n" or "\n".
        /// </summary>
        static byte[] FilePart(string contentType, byte[] body)
        {
            int b = contentType == null ? -1 : contentType.IndexOf("boundary=");
            if (b < 0) return new byte[0];
            byte[] delimiter = Encoding.ASCII.GetBytes("--" + contentType.Substring(b + 9).Trim('"'));
            int start = IndexOf(body, Encoding.ASCII.GetBytes("name=\"Filedata\""), 0);
            if (start < 0) return new byte[0];
            int crlf = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
            int lf = IndexOf(body, Encoding.ASCII.GetBytes("\n\n"), start);
            int dataStart = crlf >= 0 && (lf < 0 || crlf < lf) ? crlf + 4 : lf + 2;
            int end = IndexOf(body, delimiter, dataStart);
            if (end < 0) end = body.Length;
            if (end > dataStart && body[end - 1] == '\n') end--;
            if (end > dataStart && body[end - 1] == '\r') end--;
            byte[] result = new byte[Math.Max(0, end - dataStart)];
            Array.Copy(body, dataStart, result, 0, result.Length);
            return result;
        }

        static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = Math.Max(0, from); i <= data.Length - pattern.Length; i++)
            {
                int k = 0;
                while (k < pattern.Length && data[i + k] == pattern[k]) k++;
                if (k == pattern.Length) return i;
            }
            return -1;
        }
    }
}
