// Stand-in for the Unity engine: WWWForm, sent as url-encoded fields (multipart once binary data is added).
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly List<(string name, byte[] data, string fileName, string mimeType)> files = new List<(string, byte[], string, string)>();

        // As in Unity, which encodes the value at once, a null value throws.
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? throw new System.ArgumentNullException("s"))); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            files.Add((fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        public byte[] data
        {
            // Each read builds new content, so multipart reads differ in boundary; Unity keeps one
            // boundary per form.
            get { return CreateContent().ReadAsByteArrayAsync().GetAwaiter().GetResult(); }
        }

        internal HttpContent CreateContent()
        {
            if (files.Count == 0)
                return new FormUrlEncodedContent(fields);
            var content = new MultipartFormDataContent();
            foreach (var field in fields)
                content.Add(new StringContent(field.Value, Encoding.UTF8), field.Key);
            foreach (var file in files)
            {
                var part = new ByteArrayContent(file.data);
                part.Headers.ContentType = new MediaTypeHeaderValue(file.mimeType);
                content.Add(part, file.name, file.fileName);
            }
            return content;
        }
    }
}
