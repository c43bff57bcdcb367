// Stand-in for Unity (UnityEngine, UnityEngine.Networking): WWW and UnityWebRequest handing on to HttpClient.
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        private readonly Task<(byte[] bytes, string error)> _task;
        private Texture2D _texture;

        // A file:// url reads the local file, as Unity's WWW does; others go through HTTP.
        public WWW(string url)
        {
            _task = url.StartsWith("file://")
                ? Task.FromResult(System.IO.File.Exists(new Uri(url).LocalPath)
                    ? (System.IO.File.ReadAllBytes(new Uri(url).LocalPath), (string)null)
                    : ((byte[])null, "Couldn't open file " + new Uri(url).LocalPath))
                : UnityWebRequest.Start(() => UnityWebRequest.client.GetAsync(url));
        }

        public bool isDone => _task.IsCompleted;

        public override bool keepWaiting => !isDone;

        public byte[] bytes => isDone ? _task.Result.bytes ?? new byte[0] : new byte[0];

        public string text => Encoding.UTF8.GetString(bytes);

        public string error => isDone ? _task.Result.error : null;

        public Texture2D texture => _texture ?? (_texture = new Texture2D());

        public static string UnEscapeURL(string s)
        {
            return WebUtility.UrlDecode(s);
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
    }

    public class UnityWebRequest
    {
        /// <summary>
        /// Every request made here gives up after 30 seconds, while Unity's UnityWebRequest has no
        /// timeout by default.
        /// </summary>
        internal static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private readonly Func<Task<HttpResponseMessage>> _send;

        private UnityWebRequest(Func<Task<HttpResponseMessage>> send)
        {
            _send = send;
        }

        public bool isError { get; private set; }

        public string error { get; private set; }

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Put(string url, byte[] bodyData)
        {
            return new UnityWebRequest(() => client.PutAsync(url, new ByteArrayContent(bodyData)));
        }

        public AsyncOperation Send()
        {
            var op = new AsyncOperation();
            var task = Start(_send);
            Engine.pendingOps.Add(() =>
            {
                if (!task.IsCompleted)
                {
                    return false;
                }
                downloadHandler.data = task.Result.bytes;
                error = task.Result.error;
                isError = task.Result.bytes == null;
                op.Complete();
                return true;
            });
            return op;
        }

        private static async Task<(byte[] bytes, string error)> Fetch(Func<Task<HttpResponseMessage>> send)
        {
            try
            {
                using (var response = await send().ConfigureAwait(false))
                {
                    var body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    return (body, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
                }
            }
            catch (Exception e)
            {
                return (null, e.InnerException?.Message ?? e.Message);
            }
        }

        internal static Task<(byte[] bytes, string error)> Start(Func<Task<HttpResponseMessage>> send)
        {
            var task = Fetch(send);
            Engine.inFlight.Add(task);
            return task;
        }
    }
}
