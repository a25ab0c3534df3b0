// Stand-in for Unity's UnityEngine.Networking: UnityWebRequest as a real HTTP GET on a background task.
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly Task m_Task;

        internal UnityWebRequestAsyncOperation(Task task)
        {
            m_Task = task;
        }

        public override bool isDone
        {
            get { return m_Task.IsCompleted; }
        }
    }

    public class UnityWebRequest : IDisposable
    {
        public string url;
        public DownloadHandler downloadHandler = new DownloadHandler();
        public bool isError { get; private set; }
        public string error { get; private set; }

        public static UnityWebRequest Get(string uri)
        {
            UnityWebRequest request = new UnityWebRequest();
            request.url = uri;
            return request;
        }

        public UnityWebRequestAsyncOperation Send()
        {
            return new UnityWebRequestAsyncOperation(Task.Run(Run));
        }

        // The client and its response are released when the request ends; nothing else is held.
        public void Dispose()
        {
        }

        private async Task Run()
        {
            // The proxy setting is read for each request (the runtime's default proxy reads it
            // once per process).
            HttpClientHandler handler = new HttpClientHandler();
            string proxy = Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY");
            if (!string.IsNullOrEmpty(proxy))
            {
                handler.Proxy = new WebProxy(proxy);
            }
            try
            {
                using (HttpClient client = new HttpClient(handler))
                using (HttpResponseMessage response = await client.GetAsync(url))
                {
                    downloadHandler.text = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        error = "HTTP " + (int)response.StatusCode + " " + response.ReasonPhrase;
                        isError = true;
                    }
                }
            }
            catch (Exception e)
            {
                error = e.Message;
                isError = true;
            }
        }
    }
}
