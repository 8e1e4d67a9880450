// Stand-in for the Unity engine: UnityWebRequest over the same transfer as WWW.
using System;
using System.Net.Http;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        HttpContent content;
        WebTransfer transfer;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandlerBuffer();

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            return new UnityWebRequest(uri, "POST") { content = formData.CreateContent() };
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second send reuses the first transfer here, whereas Unity throws
            // InvalidOperationException when a request is sent twice.
            if (transfer == null)
                transfer = new WebTransfer(url, new HttpMethod(method), content);
            downloadHandler.transfer = transfer;
            return new UnityWebRequestAsyncOperation(this);
        }

        public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }

        public bool isDone { get { return transfer != null && transfer.isDone; } }
        public bool isNetworkError { get { return isDone && transfer.networkError != null; } }
        public bool isHttpError { get { return isDone && transfer.isHttpError; } }
        // As in the Unity versions the scripts were written for, isError means a system (network) error.
        public bool isError { get { return isNetworkError; } }
        /// <summary>
        /// Progress is only 0 or 1 here; Unity reports fractions while the body downloads.
        /// </summary>
        public float downloadProgress { get { return isDone ? 1f : 0f; } }

        public string error
        {
            get
            {
                if (!isDone)
                    return null;
                return transfer.networkError ?? (transfer.isHttpError ? "HTTP/1.1 " + transfer.responseCode + " " + transfer.reasonPhrase : null);
            }
        }

        /// <summary>
        /// Frees nothing here; Unity's Dispose releases the request's native resources.
        /// </summary>
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }

        public UnityWebRequest webRequest { get; }
        public override bool isDone { get { return webRequest.isDone; } }
        public override float progress { get { return webRequest.downloadProgress; } }
    }

    public abstract class DownloadHandler
    {
        internal WebTransfer transfer;

        public byte[] data { get { return transfer != null && transfer.isDone ? transfer.bytes : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(data); } }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
    }
}
