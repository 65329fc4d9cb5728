// Stand-in for UnityEngine.Networking (UnityWebRequest and its handlers) and the old WWW / WWWForm: real requests
// through .NET's HttpClient (file:// URLs read the file), finished on the engine's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        internal static readonly HttpClient _http = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        private readonly Dictionary<string, string> _requestHeaders = new Dictionary<string, string>();
        private Dictionary<string, string> _responseHeaders;
        private CancellationTokenSource _cancel;
        private bool _aborted;
        private UnityWebRequestAsyncOperation _operation;

        public enum Result
        {
            InProgress = 0,
            Success = 1,
            ConnectionError = 2,
            ProtocolError = 3,
            DataProcessingError = 4
        }

        public UnityWebRequest()
        {
        }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }

        public Uri uri
        {
            get { return new Uri(url); }
        }

        public string method { get; set; } = kHttpVerbGET;

        // Seconds; 0 means no timeout.
        public int timeout { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        internal UploadHandler uploadHandler { get; set; }

        public bool isDone { get; private set; }

        public Result result { get; private set; } = Result.InProgress;

        public long responseCode { get; private set; }

        public string error { get; private set; }

        public bool isNetworkError
        {
            get { return result == Result.ConnectionError; }
        }

        public bool isHttpError
        {
            get { return result == Result.ProtocolError; }
        }

        /// <summary>
        /// Progress only jumps from 0 to 1 when the request finishes, unlike Unity, which reports
        /// fractional progress while the body downloads.
        /// </summary>
        public float downloadProgress
        {
            get { return isDone ? 1f : 0f; }
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandlerBuffer() };
        }

        public static UnityWebRequest Head(string uri)
        {
            return new UnityWebRequest(uri, "HEAD");
        }

        // Like Unity: the string is sent URL-escaped as application/x-www-form-urlencoded.
        public static UnityWebRequest Post(string uri, string postData)
        {
            byte[] data = Encoding.UTF8.GetBytes(Uri.EscapeDataString(postData ?? string.Empty));
            return new UnityWebRequest(uri, "POST")
            {
                downloadHandler = new DownloadHandlerBuffer(),
                uploadHandler = new UploadHandler(data, "application/x-www-form-urlencoded")
            };
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UnityWebRequest request = new UnityWebRequest(uri, "POST")
            {
                downloadHandler = new DownloadHandlerBuffer(),
                uploadHandler = new UploadHandler(formData.data, formData.contentType)
            };
            foreach (KeyValuePair<string, string> header in formData.headers)
            {
                request.SetRequestHeader(header.Key, header.Value);
            }
            return request;
        }

        public void SetRequestHeader(string name, string value)
        {
            _requestHeaders[name] = value;
        }

        public string GetResponseHeader(string name)
        {
            return _responseHeaders != null && _responseHeaders.TryGetValue(name, out string value) ? value : null;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_operation != null)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; its request cannot be sent again.");
            }
            _operation = new UnityWebRequestAsyncOperation(this);
            _cancel = new CancellationTokenSource();
            if (timeout > 0)
            {
                _cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            }
            Task<(long code, Dictionary<string, string> headers, byte[] body)> task = Send(_cancel.Token);
            PackageLoop.Add(() =>
            {
                if (!task.IsCompleted)
                {
                    return false;
                }
                Finish(task);
                return true;
            });
            return _operation;
        }

        private async Task<(long, Dictionary<string, string>, byte[])> Send(CancellationToken token)
        {
            Uri target = new Uri(url);
            if (target.IsFile)
            {
                byte[] bytes = await File.ReadAllBytesAsync(target.LocalPath, token);
                return (200, new Dictionary<string, string>(), bytes);
            }
            using (HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), target))
            {
                if (uploadHandler != null)
                {
                    message.Content = new ByteArrayContent(uploadHandler._data ?? new byte[0]);
                    if (uploadHandler._contentType != null)
                    {
                        message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(uploadHandler._contentType);
                    }
                }
                foreach (KeyValuePair<string, string> header in _requestHeaders)
                {
                    if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                    {
                        message.Content.Headers.Remove(header.Key);
                        message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
                using (HttpResponseMessage response = await _http.SendAsync(message, token))
                {
                    Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers.Concat(response.Content.Headers))
                    {
                        headers[header.Key] = string.Join(", ", header.Value);
                    }
                    byte[] body = await response.Content.ReadAsByteArrayAsync(token);
                    return ((long)response.StatusCode, headers, body);
                }
            }
        }

        private void Finish(Task<(long code, Dictionary<string, string> headers, byte[] body)> task)
        {
            if (task.IsCompletedSuccessfully)
            {
                (long code, Dictionary<string, string> headers, byte[] body) = task.Result;
                responseCode = code;
                _responseHeaders = headers;
                if (code >= 400)
                {
                    result = Result.ProtocolError;
                    error = "HTTP/1.1 " + code + " " + ReasonPhrase(code);
                }
                else
                {
                    result = Result.Success;
                }
                downloadHandler?.Receive(body, this);
            }
            else
            {
                result = Result.ConnectionError;
                error = _aborted ? "Request aborted"
                    : task.IsCanceled ? "Request timeout"
                    : task.Exception?.GetBaseException() is FileNotFoundException || task.Exception?.GetBaseException() is DirectoryNotFoundException ? "Cannot open file"
                    : "Cannot connect to destination host";
            }
            isDone = true;
            _operation.Complete();
        }

        private static string ReasonPhrase(long code)
        {
            return new HttpResponseMessage((System.Net.HttpStatusCode)code).ReasonPhrase;
        }

        public void Abort()
        {
            _aborted = true;
            _cancel?.Cancel();
        }

        /// <summary>
        /// Only the cancellation source is released here. The download handler is left alone,
        /// unlike Unity's Dispose, which by default also disposes the attached handlers.
        /// </summary>
        public void Dispose()
        {
            _cancel?.Dispose();
            _cancel = null;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; private set; }
    }

    public class DownloadHandler
    {
        private byte[] _data;

        public byte[] data
        {
            get { return _data; }
        }

        public string text
        {
            get { return _data == null ? null : Encoding.UTF8.GetString(_data); }
        }

        internal virtual void Receive(byte[] body, UnityWebRequest request)
        {
            _data = body;
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed class DownloadHandlerFile : DownloadHandler
    {
        private readonly string _path;

        public DownloadHandlerFile(string path)
        {
            _path = path;
        }

        internal override void Receive(byte[] body, UnityWebRequest request)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_path)));
            File.WriteAllBytes(_path, body);
        }
    }

    // Downloaded media are not decoded: a successful download gives a blank placeholder named after the URL.
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        private Texture2D _texture;

        internal override void Receive(byte[] body, UnityWebRequest request)
        {
            base.Receive(body, request);
            _texture = Downloads.Placeholder<Texture2D>(request.url);
        }

        public static Texture2D GetContent(UnityWebRequest www)
        {
            return (www.downloadHandler as DownloadHandlerTexture)?._texture;
        }
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        private AudioClip _clip;

        internal override void Receive(byte[] body, UnityWebRequest request)
        {
            base.Receive(body, request);
            _clip = Downloads.Placeholder<AudioClip>(request.url);
        }

        public static AudioClip GetContent(UnityWebRequest www)
        {
            return (www.downloadHandler as DownloadHandlerAudioClip)?._clip;
        }
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        private AssetBundle _bundle;

        internal override void Receive(byte[] body, UnityWebRequest request)
        {
            base.Receive(body, request);
            _bundle = new AssetBundle(Downloads.Name(request.url));
        }

        public static AssetBundle GetContent(UnityWebRequest www)
        {
            return (www.downloadHandler as DownloadHandlerAssetBundle)?._bundle;
        }
    }

    internal class UploadHandler
    {
        internal readonly byte[] _data;
        internal readonly string _contentType;

        internal UploadHandler(byte[] data, string contentType)
        {
            _data = data;
            _contentType = contentType;
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET) { downloadHandler = new DownloadHandlerTexture() };
        }
    }

    public static class UnityWebRequestMultimedia
    {
        /// <summary>
        /// audioType is ignored because the clip is never decoded. Unity uses it to pick the
        /// decoder for the downloaded bytes.
        /// </summary>
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET) { downloadHandler = new DownloadHandlerAudioClip() };
        }
    }

    public static class UnityWebRequestAssetBundle
    {
        /// <summary>
        /// cachedAssetBundle and crc are ignored. Nothing is cached and no checksum is compared,
        /// unlike Unity, which uses them to reuse a cached bundle and fails the request on a CRC
        /// mismatch.
        /// </summary>
        public static UnityWebRequest GetAssetBundle(string uri, CachedAssetBundle cachedAssetBundle, uint crc = 0)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET) { downloadHandler = new DownloadHandlerAssetBundle() };
        }
    }

    internal static class Downloads
    {
        // The last segment of the URL's path without its extension ("https://h/a/Clip.mp3?x=1" gives "Clip").
        internal static string Name(string url)
        {
            string path = Uri.TryCreate(url, UriKind.Absolute, out Uri uri) ? uri.AbsolutePath : url ?? string.Empty;
            return Path.GetFileNameWithoutExtension(Uri.UnescapeDataString(path));
        }

        internal static T Placeholder<T>(string url) where T : Object
        {
            return (T)AssetStore.Load("Downloads/" + Name(url), typeof(T));
        }
    }
}

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<(string name, byte[] data, string fileName)> _fields = new List<(string, byte[], string)>();
        private readonly string _boundary = "----UnityFormBoundary" + Guid.NewGuid().ToString("N");
        private bool _multipart;
        private Dictionary<string, string> _headers;

        public void AddField(string fieldName, string value)
        {
            _fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? string.Empty), null));
        }

        public void AddBinaryData(string fieldName, byte[] contents)
        {
            _multipart = true;
            _fields.Add((fieldName, contents, "file.dat"));
        }

        internal string contentType
        {
            get { return _multipart ? "multipart/form-data; boundary=" + _boundary : "application/x-www-form-urlencoded"; }
        }

        // Holds Content-Type like Unity's; headers the caller adds here are sent with a Post of this form.
        public Dictionary<string, string> headers
        {
            get { return _headers ??= new Dictionary<string, string> { { "Content-Type", contentType } }; }
        }

        internal byte[] data
        {
            get
            {
                if (!_multipart)
                {
                    return Encoding.UTF8.GetBytes(string.Join("&", _fields.Select(f =>
                        Uri.EscapeDataString(f.name) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(f.data)))));
                }
                using (MemoryStream stream = new MemoryStream())
                {
                    foreach ((string name, byte[] data, string fileName) in _fields)
                    {
                        string head = "--" + _boundary + "\r\nContent-Disposition: form-data; name=\"" + name + "\""
                            + (fileName != null ? "; filename=\"" + fileName + "\"\r\nContent-Type: application/octet-stream" : string.Empty) + "\r\n\r\n";
                        stream.Write(Encoding.UTF8.GetBytes(head));
                        stream.Write(data);
                        stream.Write(Encoding.UTF8.GetBytes("\r\n"));
                    }
                    stream.Write(Encoding.UTF8.GetBytes("--" + _boundary + "--\r\n"));
                    return stream.ToArray();
                }
            }
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly UnityWebRequest _request;

        public WWW(string url)
        {
            _request = new UnityWebRequest(url, UnityWebRequest.kHttpVerbGET) { downloadHandler = new DownloadHandlerBuffer() };
            _request.SendWebRequest();
        }

        public bool isDone
        {
            get { return _request.isDone; }
        }

        public override bool keepWaiting
        {
            get { return !_request.isDone; }
        }

        public string error
        {
            get { return _request.error; }
        }

        public string text
        {
            get { return isDone ? _request.downloadHandler.text ?? string.Empty : string.Empty; }
        }

        public byte[] bytes
        {
            get { return isDone ? _request.downloadHandler.data ?? new byte[0] : new byte[0]; }
        }

        public Texture2D texture
        {
            get { return Downloads.Placeholder<Texture2D>(_request.url); }
        }

        public AssetBundle assetBundle
        {
            // Each read builds a new bundle named after the URL, without using the downloaded
            // bytes, unlike Unity, which loads the bundle from the downloaded data.
            get { return new AssetBundle(Downloads.Name(_request.url)); }
        }

        public AudioClip GetAudioClip()
        {
            return Downloads.Placeholder<AudioClip>(_request.url);
        }

        public void Dispose()
        {
            _request.Dispose();
        }
    }
}
