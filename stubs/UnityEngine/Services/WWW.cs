// Stand-in for UnityEngine.WWW: real HTTP through HttpClient (proxy from http_proxy), awaited by `yield return`.
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static HttpClient client;
        static readonly object clientSync = new object();

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        byte[] responseBytes = new byte[0];
        string responseError;

        public WWW(string url)
        {
            this.url = url;
            Send(new HttpRequestMessage(HttpMethod.Get, url));
        }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
            request.Content = new ByteArrayContent(form.data);
            request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            Send(request);
        }

        public string url { get; private set; }

        public override bool keepWaiting { get { return !done; } }

        public string error { get { return done ? responseError : null; } }

        /// <summary>
        /// This is always decoded as UTF-8, whereas Unity's WWW follows the charset in the
        /// response's Content-Type.
        /// </summary>
        public string text { get { return done ? Encoding.UTF8.GetString(responseBytes) : string.Empty; } }

        public void Dispose()
        {
            cancel.Cancel();
        }

        static HttpClient Client
        {
            get
            {
                lock (clientSync)
                {
                    if (client == null)
                    {
                        HttpClientHandler handler = new HttpClientHandler();
                        string proxy = Environment.GetEnvironmentVariable("http_proxy");
                        if (string.IsNullOrEmpty(proxy))
                            proxy = Environment.GetEnvironmentVariable("HTTP_PROXY");
                        if (!string.IsNullOrEmpty(proxy))
                        {
                            handler.Proxy = new WebProxy(new Uri(proxy), true);
                            handler.UseProxy = true;
                        }
                        else
                        {
                            handler.UseProxy = false;
                        }
                        client = new HttpClient(handler);
                    }
                    return client;
                }
            }
        }

        async void Send(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = await Client.SendAsync(request, cancel.Token).ConfigureAwait(false))
                {
                    responseBytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                        responseError = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                responseError = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
            finally
            {
                request.Dispose();
                done = true;
            }
        }
    }
}
