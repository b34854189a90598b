// Stand-in for UnityEngine.Networking.UnityWebRequest: a real HTTP GET through System.Net.Http, which
// honours the standard http_proxy setting. isNetworkError when the host can't be reached, isHttpError on
// a 4xx/5xx status.
using System;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        private string mUrl;
        private Task mTask;

        public string url { get { return mUrl; } }
        public int timeout { get; set; }
        public bool isDone { get { return mTask != null && mTask.IsCompleted; } }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest { mUrl = uri };
        }

        /// <summary>
        /// Returns nothing here, unlike Unity's Send, which returns an AsyncOperation to yield on,
        /// so callers must poll isDone.
        /// </summary>
        public void Send()
        {
            mTask = fetch();
        }

        private async Task fetch()
        {
            using (var client = new System.Net.Http.HttpClient())
            {
                if (timeout > 0)
                {
                    client.Timeout = TimeSpan.FromSeconds(timeout);
                }
                try
                {
                    using (var response = await client.GetAsync(mUrl).ConfigureAwait(false))
                    {
                        downloadHandler.text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        isHttpError = (int)response.StatusCode >= 400;
                    }
                }
                catch (Exception)
                {
                    isNetworkError = true;
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
