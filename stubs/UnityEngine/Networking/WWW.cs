// Stand-in for the Unity engine: WWW, a real request started at construction (see WebTransfer).
using System;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly WebTransfer transfer;

        public WWW(string url)
        {
            this.url = url;
            transfer = new WebTransfer(url, HttpMethod.Get, null);
        }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            transfer = new WebTransfer(url, HttpMethod.Post, form.CreateContent());
        }

        public string url { get; }
        public bool isDone { get { return transfer.isDone; } }
        /// <summary>
        /// Progress is only 0 or 1 here; Unity's WWW reports fractions during the download.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public override bool keepWaiting { get { return !isDone; } }
        public byte[] bytes { get { return isDone ? transfer.bytes : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        public string error
        {
            get
            {
                if (!isDone)
                    return null;
                if (transfer.networkError != null)
                    return transfer.networkError;
                return transfer.isHttpError ? transfer.responseCode + " " + transfer.reasonPhrase : null;
            }
        }

        public void Dispose() { }
    }
}
