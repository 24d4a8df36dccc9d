// Stand-in for Unity's WWW and WWWForm (the engine is not available here): real HTTP through HttpClient, finished on the next
// frame. The player's host map points the game's fixed hosts at this machine; any other outside host fails, and so does
// every request while the network is off.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private bool done;
        private string errorValue;
        private byte[] bytesValue = new byte[0];

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            string target = MapHost(url);
            if (!EngineHost.NetworkOn)
                Finish("Cannot connect to destination host", null);
            else if (target == null)
                Finish("Could not resolve host: " + new Uri(url).Host, null);
            else
            {
                Task<HttpResponseMessage> request = form == null ? client.GetAsync(target) : client.PostAsync(target, form.Content());
                EngineHost.NextFrame(() => Complete(request));
            }
        }

        public bool isDone { get { return done; } }
        public string error { get { return errorValue; } }
        public byte[] bytes { get { return bytesValue; } }
        public string text { get { return Encoding.UTF8.GetString(bytesValue); } }

        public static string EscapeURL(string s) { return System.Web.HttpUtility.UrlEncode(s); }

        private void Complete(Task<HttpResponseMessage> request)
        {
            try
            {
                HttpResponseMessage response = request.GetAwaiter().GetResult();
                byte[] body = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                Finish(response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase, body);
            }
            catch (Exception e)
            {
                Finish(e.InnerException?.Message ?? e.Message, null);
            }
        }

        private void Finish(string error, byte[] body)
        {
            errorValue = error;
            bytesValue = body ?? new byte[0];
            done = true;
        }

        // The URL with its host replaced by the mapped base URL; loopback hosts stay; null for any other host.
        internal static string MapHost(string url)
        {
            var uri = new Uri(url);
            string mapped;
            if (EngineHost.Options.Hosts.TryGetValue(uri.Host, out mapped))
                return mapped.TrimEnd('/') + uri.PathAndQuery;
            return uri.IsLoopback ? url : null;
        }
    }

    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        private readonly List<Tuple<string, byte[], string, string>> files = new List<Tuple<string, byte[], string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            files.Add(Tuple.Create(fieldName, contents, fileName, mimeType));
        }

        // Plain fields go url-encoded; with binary data the form is multipart.
        internal HttpContent Content()
        {
            if (files.Count == 0)
                return new FormUrlEncodedContent(fields);
            var content = new MultipartFormDataContent();
            foreach (KeyValuePair<string, string> f in fields)
                content.Add(new StringContent(f.Value), f.Key);
            foreach (Tuple<string, byte[], string, string> f in files)
            {
                var file = new ByteArrayContent(f.Item2);
                file.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(f.Item4 ?? "application/octet-stream");
                content.Add(file, f.Item1, f.Item3 ?? "file.dat");
            }
            return content;
        }
    }
}
