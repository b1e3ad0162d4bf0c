// Stand-in for the game's server: serves ServerData/ on loopback and computes the AMS, chip, time and tracking answers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer
{
    public class LocalServer : IDisposable
    {
        const string TimeServerHost = "https://time-server.example/";
        const string AnalyticsHost = "https://analytics.example/";

        HttpListener listener;
        string dataDir;
        readonly Dictionary<string, int> chips = new Dictionary<string, int>();
        readonly HashSet<string> blacklist = new HashSet<string>();

        public string Root { get; private set; }

        // Seconds added to the server's clock, as if the device were used that much later.
        public long ClockOffset;

        public void Start(string dataDir)
        {
            this.dataDir = Path.GetFullPath(dataDir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            Root = "http://127.0.0.1:" + port;
            listener = new HttpListener();
            listener.Prefixes.Add(Root + "/");
            listener.Start();
            HttpListener running = listener;
            new Thread(() => Loop(running)) { IsBackground = true, Name = "GameServer" }.Start();
        }

        public Dictionary<string, string> UrlMap()
        {
            return new Dictionary<string, string>
            {
                { TimeServerHost, Root + "/ext/time-server/" },
                { AnalyticsHost, Root + "/ext/analytics/" },
            };
        }

        public int GetChip(string uid)
        {
            lock (chips)
            {
                int n;
                return chips.TryGetValue(uid, out n) ? n : 0;
            }
        }

        public void Blacklist(string id)
        {
            lock (blacklist)
            {
                blacklist.Add(id);
            }
        }

        public void Dispose()
        {
            if (listener == null)
            {
                return;
            }
            try
            {
                listener.Stop();
                listener.Close();
            }
            catch (ObjectDisposedException)
            {
            }
            listener = null;
        }

        void Loop(HttpListener running)
        {
            try
            {
                while (running.IsListening)
                {
                    HttpListenerContext ctx = running.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
                }
            }
            catch (Exception)
            {
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            int status = 200;
            byte[] body;
            string type = "text/plain; charset=utf-8";
            try
            {
                Dictionary<string, string> form = ReadForm(ctx.Request);
                string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath);
                string text = Answer(path, form, ref type);
                if (text != null)
                {
                    body = Encoding.UTF8.GetBytes(text);
                }
                else
                {
                    string file = path.StartsWith("/ams/download") ? Get(form, "filename") : path;
                    body = ReadFile(file);
                    if (body == null)
                    {
                        status = 404;
                        body = Encoding.UTF8.GetBytes("not found: " + path);
                    }
                    else
                    {
                        type = "application/octet-stream";
                    }
                }
            }
            catch (Exception e)
            {
                status = 500;
                body = Encoding.UTF8.GetBytes(e.Message);
            }
            try
            {
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = type;
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
            catch (Exception)
            {
            }
        }

        string Answer(string path, Dictionary<string, string> form, ref string type)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + ClockOffset;
            switch (path.TrimEnd('/'))
            {
                case "/ams/time":
                case "/ext/time-server/api/time.php":
                case "/ext/analytics/game_app/tracking_analytics_end2.php":
                    return now.ToString(CultureInfo.InvariantCulture);
                case "/ams/timeformat":
                    return DateTime.Now.AddSeconds(ClockOffset).ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
                case "/ext/analytics/game_app/tracking_analytics_start2.php":
                    lock (blacklist)
                    {
                        return blacklist.Contains(Get(form, "uid")) || blacklist.Contains(Get(form, "tid")) ? "black" : "ok";
                    }
                case "/chip":
                    type = "application/json";
                    return Chip(Get(form, "uid"), Get(form, "delta"));
            }
            return null;
        }

        string Chip(string uid, string deltaText)
        {
            int delta;
            if (uid.Length == 0 || !int.TryParse(deltaText.Length == 0 ? "0" : deltaText, NumberStyles.Integer, CultureInfo.InvariantCulture, out delta))
            {
                return "{\"result\":\"ng\",\"chip\":0}";
            }
            lock (chips)
            {
                int chip;
                chips.TryGetValue(uid, out chip);
                bool ok = chip + (long)delta >= 0;
                if (ok)
                {
                    chip += delta;
                    chips[uid] = chip;
                }
                return "{\"result\":\"" + (ok ? "ok" : "ng") + "\",\"chip\":" + chip + "}";
            }
        }

        byte[] ReadFile(string relative)
        {
            if (string.IsNullOrEmpty(relative))
            {
                return null;
            }
            string full = Path.GetFullPath(Path.Combine(dataDir, relative.TrimStart('/')));
            if (!File.Exists(full))
            {
                return null;
            }
            return File.ReadAllBytes(full);
        }

        static string Get(Dictionary<string, string> form, string key)
        {
            string v;
            return form.TryGetValue(key, out v) ? v : string.Empty;
        }

        static Dictionary<string, string> ReadForm(HttpListenerRequest req)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            Parse(req.Url.Query.TrimStart('?'), form);
            if (req.HasEntityBody)
            {
                using (StreamReader r = new StreamReader(req.InputStream, Encoding.UTF8))
                {
                    Parse(r.ReadToEnd(), form);
                }
            }
            return form;
        }

        static void Parse(string query, Dictionary<string, string> form)
        {
            foreach (string pair in query.Split('&'))
            {
                if (pair.Length == 0)
                {
                    continue;
                }
                int eq = pair.IndexOf('=');
                string k = eq < 0 ? pair : pair.Substring(0, eq);
                string v = eq < 0 ? string.Empty : pair.Substring(eq + 1);
                form[Unescape(k)] = Unescape(v);
            }
        }

        static string Unescape(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }
    }
}
