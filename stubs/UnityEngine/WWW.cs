// Stand-in for the Unity engine's WWW and WWWForm: a real HTTP POST through HttpClient, polled
// through isDone, text and error.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly Task<string> request;
        private readonly int frame = Time.frameCount;

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            var message = new HttpRequestMessage(HttpMethod.Post, url);
            message.Content = new ByteArrayContent(postData ?? new byte[0]);
            message.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
            foreach (KeyValuePair<string, string> header in headers)
            {
                message.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            request = Send(message);
        }

        private static async Task<string> Send(HttpRequestMessage message)
        {
            using (HttpResponseMessage response = await client.SendAsync(message))
            {
                string body = await response.Content.ReadAsStringAsync();
                // A failing status leaves text empty in this stub, while Unity's WWW still gives
                // the response body in text next to error.
                if (!response.IsSuccessStatusCode)
                {
                    throw new HttpRequestException((int)response.StatusCode + " " + response.ReasonPhrase);
                }
                return body;
            }
        }

        /// <summary>
        /// As in the engine, a request is done at the earliest in the frame after the one it was
        /// made in.
        /// </summary>
        public bool isDone
        {
            get { return request.IsCompleted && Time.frameCount > frame; }
        }

        public string text
        {
            get { return request.IsCompletedSuccessfully ? request.Result : string.Empty; }
        }

        public string error
        {
            get { return request.IsFaulted ? request.Exception.InnerException.Message : null; }
        }
    }

    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)))); }
        }
    }
}
