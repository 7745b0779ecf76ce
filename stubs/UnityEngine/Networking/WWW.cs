// Stand-in for UnityEngine.WWW (the Unity engine is not rebuilt here): a download that runs in the
// background while a coroutine yields on it or polls isDone. http(s) URLs are fetched for real with
// HttpClient; file:// URLs are read from disk at once (done when made); a failure leaves its message
// in `error`. Nothing is cached, and as no asset bundle exists here, `assetBundle` is always null.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient();

        readonly Task<(byte[] Bytes, string Error)> m_Request;

        public WWW(string url)
        {
            this.url = url;
            m_Request = url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)
                ? Task.FromResult(ReadFile(url))
                : Fetch(url);
        }

        public string url { get; }

        public bool isDone { get { return m_Request.IsCompleted; } }

        /// <summary>Null while running and after a success; the failure's message otherwise.</summary>
        public string error { get { return isDone ? m_Request.Result.Error : null; } }

        public byte[] bytes { get { return isDone && m_Request.Result.Bytes != null ? m_Request.Result.Bytes : new byte[0]; } }

        public AssetBundle assetBundle { get { return isDone && error == null ? AssetBundle.LoadFromMemory(bytes) : null; } }

        public override bool keepWaiting { get { return !isDone; } }

        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash) { return new WWW(url); }

        public void Dispose() { }

        // A local file is read at once, so a file:// download is done when it is made.
        static (byte[], string) ReadFile(string url)
        {
            try
            {
                string path = new Uri(url).LocalPath;
                return File.Exists(path) ? (File.ReadAllBytes(path), null) : (null, "Couldn't open file " + path);
            }
            catch (Exception e)
            {
                return (null, e.Message);
            }
        }

        static async Task<(byte[], string)> Fetch(string url)
        {
            try
            {
                if (url == null || !(url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)))
                {
                    return (null, "Malformed URL");
                }
                using (HttpResponseMessage response = await s_Client.GetAsync(url).ConfigureAwait(false))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        return (body, (int)response.StatusCode + " " + response.ReasonPhrase);
                    }
                    return (body, null);
                }
            }
            catch (Exception e)
            {
                return (null, e.InnerException != null ? e.InnerException.Message : e.Message);
            }
        }
    }
}
