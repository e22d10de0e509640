// Stand-in for the image search service that EinsApi asks (search/getResults), which cannot be
// had. It answers from the images of its folder (images/, with their titles in titles.txt): a
// search returns, in the fields EinsApi reads, each image whose title holds the keyword, and the
// images themselves are served under images/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SearchServer
{
    public class ImageSearchServer
    {
        private readonly HttpListener Listener = new HttpListener();
        private readonly string Folder;
        private readonly string Prefix;

        /// <summary>
        /// Each line of titles.txt: a file name, a tab, its title.
        /// </summary>
        private readonly Dictionary<string, string> Titles;

        public ImageSearchServer(string folder, int port)
        {
            Folder = folder;
            Prefix = "http://127.0.0.1:" + port + "/";
            Titles = File.ReadAllLines(Path.Combine(folder, "titles.txt"))
                .Select(l => l.Split('\t')).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
            Listener.Prefixes.Add(Prefix);
        }

        public string SearchAddress { get { return Prefix + "search/getResults"; } }

        public void Start()
        {
            Listener.Start();
            Listener.BeginGetContext(Handle, null);
        }

        public void Stop()
        {
            Listener.Close();
        }

        private void Handle(IAsyncResult ar)
        {
            HttpListenerContext context;
            try
            {
                context = Listener.EndGetContext(ar);
                Listener.BeginGetContext(Handle, null);
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                string path = context.Request.Url.AbsolutePath.TrimStart('/');
                if (path == "search/getResults")
                {
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    Reply(context, "application/json", Encoding.UTF8.GetBytes(Search(body)));
                }
                else if (path.StartsWith("images/") && Titles.ContainsKey(path.Substring(7)))
                {
                    Reply(context, "image/png", File.ReadAllBytes(Path.Combine(Folder, path.Substring(7))));
                }
                else
                {
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("search server: " + e.Message);
                context.Response.StatusCode = 400;
                context.Response.Close();
            }
        }

        private static void Reply(HttpListenerContext context, string type, byte[] data)
        {
            context.Response.ContentType = type;
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }

        /// <summary>
        /// The results for the request's searchTerm (percent-encoded), at most count of them.
        /// </summary>
        public string Search(string request)
        {
            JObject query = JObject.Parse(request);
            string keyword = Uri.UnescapeDataString((string)query["searchTerm"] ?? "").ToLowerInvariant();
            int count;
            if (!int.TryParse((string)query["count"], out count)) count = 40;
            var result = new JArray();
            foreach (var image in Titles.Where(t => keyword.Length > 0 && t.Value.ToLowerInvariant().Contains(keyword)).Take(count))
            {
                int width, height;
                Size(Path.Combine(Folder, image.Key), out width, out height);
                string url = Prefix + "images/" + image.Key;
                result.Add(new JObject(
                    new JProperty("title", image.Value),
                    new JProperty("contentUrl", url),
                    new JProperty("width", width.ToString()),
                    new JProperty("height", height.ToString()),
                    new JProperty("thumbnail", new JObject(
                        new JProperty("width", (width / 2).ToString()),
                        new JProperty("height", (height / 2).ToString()),
                        new JProperty("thumbnailUrl", url)))));
            }
            return new JObject(new JProperty("result", result)).ToString(Formatting.None);
        }

        /// <summary>
        /// The size of a PNG, from its header.
        /// </summary>
        private static void Size(string file, out int width, out int height)
        {
            byte[] head = new byte[24];
            using (FileStream s = File.OpenRead(file)) s.Read(head, 0, 24);
            width = head[16] << 24 | head[17] << 16 | head[18] << 8 | head[19];
            height = head[20] << 24 | head[21] << 16 | head[22] << 8 | head[23];
        }

        /// <summary>
        /// Runs on 127.0.0.1 at the port given (8099 by default) until it is stopped.
        /// </summary>
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8099;
            var server = new ImageSearchServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "images"), port);
            server.Start();
            Console.WriteLine("search server at " + server.SearchAddress);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }
}
