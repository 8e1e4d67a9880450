// Stand-in for the Unity engine: the shared transfer behind WWW and UnityWebRequest: http(s) over
// HttpClient, file:// (or a plain path) read from disk; started at once, finished on a worker thread, seen done from the next frame.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal class WebTransfer
    {
        static readonly HttpClient client = new HttpClient();

        volatile bool finished;
        readonly int startFrame = Time.frameCount;

        /// <summary>As in Unity, a request is seen done at the earliest in the frame after the one that started it.</summary>
        public bool isDone { get { return finished && Time.frameCount > startFrame; } }
        public byte[] bytes = new byte[0];
        public string networkError;
        public long responseCode;
        public string reasonPhrase;

        public WebTransfer(string url, HttpMethod method, HttpContent content)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = new Uri(url, UriKind.RelativeOrAbsolute);
                    if (!uri.IsAbsoluteUri || uri.IsFile)
                    {
                        string path = uri.IsAbsoluteUri ? uri.LocalPath : url;
                        if (File.Exists(path))
                        {
                            bytes = File.ReadAllBytes(path);
                            responseCode = 200;
                        }
                        else
                            networkError = "Cannot read file: " + path;
                        return;
                    }
                    using (var request = new HttpRequestMessage(method, uri) { Content = content })
                    using (var response = await client.SendAsync(request))
                    {
                        bytes = await response.Content.ReadAsByteArrayAsync();
                        responseCode = (long)response.StatusCode;
                        reasonPhrase = response.ReasonPhrase;
                    }
                }
                catch (Exception exception)
                {
                    networkError = exception.Message;
                }
                finally
                {
                    finished = true;
                }
            });
        }

        public bool isHttpError { get { return responseCode >= 400; } }
    }
}
