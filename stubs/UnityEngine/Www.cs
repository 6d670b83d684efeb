// Stand-in for Unity's engine (UnityEngine): WWW (file:// read at once, http(s):// requested on a background thread) and AsyncOperation.
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_done;

        public bool isDone { get { return m_done; } }
    }

    public class WWW : IDisposable
    {
        readonly string m_url;
        readonly Thread m_thread;
        byte[] m_bytes;
        string m_error;
        volatile bool m_done;

        public WWW(string p_url) : this(p_url, null, null)
        {
        }

        public WWW(string p_url, byte[] p_postData, Hashtable p_headers)
        {
            m_url = p_url;
            if (p_url.StartsWith("file://"))
            {
                string path = Uri.UnescapeDataString(p_url.Substring(7));
                if (File.Exists(path))
                {
                    m_bytes = File.ReadAllBytes(path);
                }
                else
                {
                    m_error = "Couldn't open file " + path;
                }
                m_done = true;
                return;
            }
            m_thread = new Thread(() => Request(p_postData, p_headers)) { IsBackground = true };
            m_thread.Start();
        }

        public bool isDone { get { return m_done; } }
        public string error { get { return m_done ? m_error : null; } }
        public string text { get { return m_done && m_bytes != null ? Encoding.UTF8.GetString(m_bytes) : ""; } }

        /// <summary>
        /// Does nothing here, so a background request keeps running and its result stays readable,
        /// whereas Unity's Dispose aborts the download and frees it.
        /// </summary>
        public void Dispose()
        {
        }

        // A coroutine yielding this waits for the answer (up to 10 s), so runs do not depend on the network's timing.
        internal bool Wait()
        {
            if (!m_done && m_thread != null)
            {
                m_thread.Join(10000);
            }
            return m_done;
        }

        void Request(byte[] p_postData, Hashtable p_headers)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(m_url);
                request.Method = p_postData == null ? "GET" : "POST";
                foreach (DictionaryEntry h in p_headers ?? new Hashtable())
                {
                    if (h.Key.ToString() == "Content-Type")
                    {
                        request.ContentType = h.Value.ToString();
                    }
                    else
                    {
                        request.Headers[h.Key.ToString()] = h.Value.ToString();
                    }
                }
                if (p_postData != null)
                {
                    request.ContentLength = p_postData.Length;
                    using (Stream s = request.GetRequestStream())
                    {
                        s.Write(p_postData, 0, p_postData.Length);
                    }
                }
                using (WebResponse response = request.GetResponse())
                {
                    m_bytes = Read(response);
                }
            }
            catch (WebException e)
            {
                HttpWebResponse response = e.Response as HttpWebResponse;
                m_error = response != null ? (int)response.StatusCode + " " + response.StatusDescription : e.Message;
                m_bytes = response != null ? Read(response) : null;
            }
            catch (Exception e)
            {
                m_error = e.Message;
            }
            m_done = true;
        }

        static byte[] Read(WebResponse p_response)
        {
            using (Stream s = p_response.GetResponseStream())
            using (MemoryStream m = new MemoryStream())
            {
                s.CopyTo(m);
                return m.ToArray();
            }
        }
    }
}
