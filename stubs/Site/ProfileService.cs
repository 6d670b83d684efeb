// Stand-in for the site's profile service (config.xml's server-base-address; requests to it are handed to this service
// on a free loopback port): keeps each user's profile (user from the TEGid cookie, else the page's), GET answers
// {"version":N,"data":...}, POST stores it as version N+1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Site
{
    public static class ProfileService
    {
        private const string Url = "http://127.0.0.1:47611/profile/"; // as config.xml names it
        private static readonly object m_lock = new object();
        private static Dictionary<string, KeyValuePair<int, string>> m_profiles;
        private static Page m_page;
        private static string m_file;
        private static TextWriter m_output;

        /// <summary>Serves p_answer on a free loopback port and hands it the requests for p_prefix; a null answer is a 401.</summary>
        internal static void Serve(string p_prefix, Func<HttpListenerRequest, string> p_answer)
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    string answer = p_answer(context.Request);
                    byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "not logged in");
                    context.Response.StatusCode = answer == null ? 401 : 200;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
            WebRequest.DefaultWebProxy = null; // read now, not by the game's thread that TimeComponent aborts mid-way
            WebRequest.RegisterPrefix(p_prefix, new Route(url));
        }

        private class Route : IWebRequestCreate
        {
            private string m_url;

            public Route(string p_url)
            {
                m_url = p_url;
            }

            public WebRequest Create(Uri p_uri)
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.CreateDefault(new Uri(m_url + p_uri.PathAndQuery.Substring(1)));
                request.ConnectionGroupName = Guid.NewGuid().ToString(); // a request cut off with its reader holds up no other
                return request;
            }
        }

        /// <summary>Empties the store (or reads it from p_file, where it is then kept) and serves it.</summary>
        public static void Open(Page p_page, string p_file, TextWriter p_output)
        {
            if (m_profiles == null)
            {
                Serve(Url, Answer);
            }
            lock (m_lock)
            {
                m_page = p_page;
                m_file = p_file;
                m_output = p_output;
                m_profiles = new Dictionary<string, KeyValuePair<int, string>>();
                if (p_file != null && File.Exists(p_file))
                {
                    foreach (string line in File.ReadAllLines(p_file))
                    {
                        string[] parts = line.Split(new[] { ' ' }, 3);
                        m_profiles[parts[0]] = new KeyValuePair<int, string>(int.Parse(parts[1]), parts[2]);
                    }
                }
            }
        }

        private static string Answer(HttpListenerRequest p_request)
        {
            Match cookie = Regex.Match(p_request.Headers["Cookie"] ?? "", "TEGid=([^;]+)");
            lock (m_lock)
            {
                string user = cookie.Success ? cookie.Groups[1].Value : m_page.TEGid;
                if (user == null)
                {
                    return null;
                }
                KeyValuePair<int, string> profile;
                m_profiles.TryGetValue(user, out profile);
                if (p_request.HttpMethod != "POST")
                {
                    return "{\"version\":" + profile.Key + ",\"data\":" + (profile.Value ?? "null") + "}";
                }
                string data = new StreamReader(p_request.InputStream).ReadToEnd();
                m_profiles[user] = new KeyValuePair<int, string>(profile.Key + 1, data);
                m_output.WriteLine("[profile service] stored the profile of " + user + ", version " + (profile.Key + 1));
                if (m_file != null)
                {
                    List<string> lines = new List<string>();
                    foreach (KeyValuePair<string, KeyValuePair<int, string>> entry in m_profiles)
                    {
                        lines.Add(entry.Key + " " + entry.Value.Key + " " + entry.Value.Value);
                    }
                    File.WriteAllLines(m_file, lines);
                }
                return "{\"version\":" + (profile.Key + 1) + "}";
            }
        }
    }
}
