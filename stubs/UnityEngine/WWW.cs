// Stand-in for Unity's WWW (UnityEngine): fetches http(s) and file URLs for real, in the background; as frames
// here take no real time, the fetch is awaited the first time anyone asks about it (isDone, a yield, the result).
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        readonly Task m_Task;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        volatile bool m_Done;

        public WWW(string url)
        {
            this.url = url;
            m_Task = Task.Run(() => Fetch());
        }

        public string url { get; private set; }
        public bool isDone { get { Wait(); return m_Done; } }
        /// <summary>
        /// As isDone waits for the fetch, this is always 1, while Unity's rises by fractions during
        /// the download.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error { get { Wait(); return m_Error; } }
        public byte[] bytes { get { Wait(); return m_Bytes; } }
        public string text { get { Wait(); return Encoding.UTF8.GetString(m_Bytes); } }
        /// <summary>
        /// Gives an empty texture named after the URL whatever was fetched, while Unity's decodes
        /// the downloaded image.
        /// </summary>
        public Texture2D texture { get { Wait(); return new Texture2D(0, 0) { name = url }; } }

        public void Dispose()
        {
            m_Cancel.Cancel();
            m_Done = true;
        }

        void Wait() { if (!m_Done) try { m_Task.Wait(); } catch (AggregateException) { } }

        void Fetch()
        {
            try
            {
                Uri uri = new Uri(url);
                if (uri.IsFile) m_Bytes = File.ReadAllBytes(uri.LocalPath);
                else
                {
                    using (HttpResponseMessage response = s_Client.GetAsync(uri, m_Cancel.Token).Result)
                    {
                        m_Bytes = response.Content.ReadAsByteArrayAsync().Result;
                        if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e) { m_Error = e.GetBaseException().Message; }
            m_Done = true;
        }
    }
}
