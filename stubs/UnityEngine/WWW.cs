// Stand-in for the Unity engine: WWW and WWWForm, real file:// and jar:file:// (streaming assets) reads and loopback HTTP GET/POST on a worker thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        readonly object gate = new object();
        volatile bool done;
        bool disposed;
        HttpWebRequest request;
        byte[] result = new byte[0];
        string failure;
        string decoded;
        internal static int inFlight;

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            string target = Map(url);
            byte[] body = form == null ? null : form.Encode();
            Interlocked.Increment(ref inFlight);
            new Thread(() => Fetch(target, body)) { IsBackground = true }.Start();
        }

        public string url { get; private set; }
        public bool isDone { get { return done; } }
        /// <summary>
        /// Only 0 or 1 here, where Unity reports fractional download progress.
        /// </summary>
        public float progress { get { return done ? 1f : 0f; } }
        public string error { get { return done ? failure : null; } }
        public byte[] bytes { get { return done ? result : new byte[0]; } }
        public int bytesDownloaded { get { return bytes.Length; } }

        public string text
        {
            get
            {
                if (!done)
                {
                    return string.Empty;
                }
                if (decoded == null)
                {
                    int skip = result.Length >= 3 && result[0] == 0xEF && result[1] == 0xBB && result[2] == 0xBF ? 3 : 0;
                    decoded = Encoding.UTF8.GetString(result, skip, result.Length - skip);
                }
                return decoded;
            }
        }

        /// <summary>
        /// Returns an empty clip named after the URL's file, without decoding the downloaded data
        /// as Unity does.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD, bool stream)
        {
            return new AudioClip { name = Path.GetFileNameWithoutExtension(url) };
        }

        public void Dispose()
        {
            lock (gate)
            {
                disposed = true;
                if (request != null && !done)
                {
                    request.Abort();
                }
            }
        }

        public static string EscapeURL(string s)
        {
            return EscapeURL(s, Encoding.UTF8);
        }

        public static string EscapeURL(string s, Encoding e)
        {
            if (s == null)
            {
                return null;
            }
            const string forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";
            var sb = new StringBuilder();
            foreach (byte b in e.GetBytes(s))
            {
                if (b == ' ')
                {
                    sb.Append('+');
                }
                else if (b < 0x20 || b > 0x7E || forbidden.IndexOf((char)b) >= 0)
                {
                    sb.Append('%').Append(b.ToString("x2"));
                }
                else
                {
                    sb.Append((char)b);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// The stub rewrites a URL through Host.UrlMap before fetching, by the longest matching
        /// prefix; Unity fetches the URL as given. For example, with keys "a" and "ab" mapped to
        /// "x" and "y", "abc" becomes "yc". The url property keeps the address as given.
        /// </summary>
        static string Map(string url)
        {
            string best = null;
            foreach (var pair in Host.UrlMap)
            {
                if (url.StartsWith(pair.Key, StringComparison.Ordinal) && (best == null || pair.Key.Length > best.Length))
                {
                    best = pair.Key;
                }
            }
            return best == null ? url : Host.UrlMap[best] + url.Substring(best.Length);
        }

        void Fetch(string target, byte[] body)
        {
            try
            {
                int jar = target.IndexOf("jar:file://", StringComparison.OrdinalIgnoreCase);
                if (jar >= 0 && target.IndexOf("!/", jar, StringComparison.Ordinal) > 0)
                {
                    string inner = target.Substring(jar + 11);
                    int bang = inner.IndexOf("!/", StringComparison.Ordinal);
                    string path = Path.Combine(inner.Substring(0, bang), inner.Substring(bang + 2));
                    if (!File.Exists(path))
                    {
                        throw new IOException("Couldn't open file " + target);
                    }
                    result = File.ReadAllBytes(path);
                }
                else if (target.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    string path = target.Substring(7);
                    while (path.StartsWith("//", StringComparison.Ordinal))
                    {
                        path = path.Substring(1);
                    }
                    if (!File.Exists(path))
                    {
                        throw new IOException("Couldn't open file " + path);
                    }
                    result = File.ReadAllBytes(path);
                }
                else
                {
                    result = SendHttp(target, body);
                }
            }
            catch (WebException e)
            {
                var response = e.Response as HttpWebResponse;
                failure = response != null ? (int)response.StatusCode + " " + response.StatusDescription : e.Message;
                if (response != null)
                {
                    result = Read(response);
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
            done = true;
            Interlocked.Decrement(ref inFlight);
        }

        byte[] SendHttp(string target, byte[] body)
        {
            Uri uri;
            if (!Uri.TryCreate(target, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
            {
                throw new InvalidOperationException("Unsupported URL " + target);
            }
            // Any host other than loopback fails here, with Unity's unresolved-host message, where
            // Unity would contact it.
            if (!uri.IsLoopback)
            {
                throw new InvalidOperationException("Cannot resolve destination host " + uri.Host);
            }
            var req = (HttpWebRequest)WebRequest.Create(uri);
            req.Proxy = null;
            // Sets a 30-second timeout on the request.
            req.Timeout = 30000;
            lock (gate)
            {
                if (disposed)
                {
                    throw new InvalidOperationException("Aborted");
                }
                request = req;
            }
            if (body != null)
            {
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded";
                req.ContentLength = body.Length;
                using (Stream s = req.GetRequestStream())
                {
                    s.Write(body, 0, body.Length);
                }
            }
            using (var response = (HttpWebResponse)req.GetResponse())
            {
                return Read(response);
            }
        }

        static byte[] Read(WebResponse response)
        {
            using (Stream s = response.GetResponseStream())
            using (var m = new MemoryStream())
            {
                s.CopyTo(m);
                return m.ToArray();
            }
        }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        internal byte[] Encode()
        {
            var sb = new StringBuilder();
            foreach (var field in fields)
            {
                if (sb.Length > 0)
                {
                    sb.Append('&');
                }
                sb.Append(WWW.EscapeURL(field.Key)).Append('=').Append(WWW.EscapeURL(field.Value));
            }
            return Encoding.ASCII.GetBytes(sb.ToString());
        }
    }
}
