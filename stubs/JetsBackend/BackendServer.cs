// Stand-in for the game's server (ApplicationGlobals.BackendInfo): plain HTTP on 127.0.0.1; each call is a POST to <base>/<call name> with the form field "data",
// the request's JSON encrypted as the client encrypts it (the game's own SerializeAndEncryptHelper with the backend key); the reply is the envelope
// {response_type, versions_state, response_data}, encrypted the same way.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JetsBackend
{
    public class BackendServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly BackendCalls calls;
        Thread thread;

        public string Url { get; private set; }

        public BackendServer(int port, string dataFolder, Func<string> defaultSettingsXml)
        {
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            calls = new BackendCalls(Path.Combine(dataFolder, "backend.json"), Path.Combine(AppContext.BaseDirectory, "catalog.json"), defaultSettingsXml);
        }

        public void Start()
        {
            listener.Start();
            thread = new Thread(Serve);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Answer(context);
                }
                catch (Exception)
                {
                    // The client went away or the server was stopped while answering.
                }
            }
        }

        void Answer(HttpListenerContext context)
        {
            int status = 200;
            string body;
            try
            {
                string call = context.Request.Url.Segments[context.Request.Url.Segments.Length - 1];
                string form = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                string data = HttpUtility.ParseQueryString(form)["data"];
                JObject request = JObject.Parse(ApplicationGlobals.BackendInfo.useEncryption ? SerializeAndEncryptHelper.DecryptData(data, ApplicationGlobals.BackendInfo.encryptionKey) : data);
                JObject reply = calls.Handle(call, request);
                if (reply == null)
                {
                    status = 404;
                    body = "unknown call " + call;
                }
                else
                {
                    body = reply.ToString(Formatting.None);
                    if (ApplicationGlobals.BackendInfo.useEncryption)
                        body = SerializeAndEncryptHelper.EncryptData(body, ApplicationGlobals.BackendInfo.encryptionKey);
                }
            }
            catch (Exception e)
            {
                status = 400;
                body = "unreadable request: " + e.Message;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
