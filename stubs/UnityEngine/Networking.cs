// Stand-in for UnityEngine.Networking.UnityWebRequest (with its download and upload handlers) and the
// older WWW / WWWForm. A file:// URL, or a plain file path, reads the file; this machine has no network,
// so any other URL answers a connection error. A request completes on a following frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        protected byte[] _data = new byte[0];
        public bool isDone { get; internal set; }
        public byte[] data { get { return _data; } }
        public string text
        {
            get
            {
                int skip = _data.Length >= 3 && _data[0] == 0xEF && _data[1] == 0xBB && _data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(_data, skip, _data.Length - skip);
            }
        }
        internal virtual void Receive(byte[] bytes) { _data = bytes; isDone = true; }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public static string GetContent(UnityWebRequest www) { return www.downloadHandler.text; }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public DownloadHandlerTexture() { }
        public DownloadHandlerTexture(bool readable) { }
        public Texture2D texture { get; private set; }
        internal override void Receive(byte[] bytes)
        {
            base.Receive(bytes);
            texture = new Texture2D(2, 2);
            texture.LoadImage(bytes);
        }
        public static Texture2D GetContent(UnityWebRequest www) { return ((DownloadHandlerTexture)www.downloadHandler).texture; }
    }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private UnityWebRequestAsyncOperation(Action work) : base(work) { }
        public UnityWebRequest webRequest { get; private set; }

        internal static UnityWebRequestAsyncOperation Start(UnityWebRequest request)
        {
            var op = new UnityWebRequestAsyncOperation(request.Complete);
            op.webRequest = request;
            return op;
        }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public const string kHttpVerbGET = "GET", kHttpVerbHEAD = "HEAD", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbCREATE = "CREATE", kHttpVerbDELETE = "DELETE";

        private readonly Dictionary<string, string> _requestHeaders = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _responseHeaders = new Dictionary<string, string>();
        private UnityWebRequestAsyncOperation _operation;

        public UnityWebRequest() { method = kHttpVerbGET; }
        public UnityWebRequest(string url) : this() { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public Uri uri { get { return new Uri(url); } set { url = value.ToString(); } }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public int timeout { get; set; }
        public int redirectLimit { get; set; } = 32;
        public bool chunkedTransfer { get; set; }
        public bool useHttpContinue { get; set; } = true;
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;

        public bool isDone { get; private set; }
        public Result result { get; private set; }
        public bool isNetworkError { get { return result == Result.ConnectionError; } }
        public bool isHttpError { get { return result == Result.ProtocolError; } }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public float downloadProgress { get { return isDone ? 1f : 0f; } }
        public float uploadProgress { get { return isDone ? 1f : 0f; } }
        public ulong downloadedBytes { get { return downloadHandler == null ? 0 : (ulong)downloadHandler.data.Length; } }
        public ulong uploadedBytes { get { return uploadHandler == null || uploadHandler.data == null ? 0 : (ulong)uploadHandler.data.Length; } }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }
        public static UnityWebRequest Head(string uri) { return new UnityWebRequest(uri, kHttpVerbHEAD); }
        public static UnityWebRequest Delete(string uri) { return new UnityWebRequest(uri, kHttpVerbDELETE); }
        public static UnityWebRequest Put(string uri, byte[] bodyData) { return new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData)); }
        public static UnityWebRequest Put(string uri, string bodyData) { return Put(uri, Encoding.UTF8.GetBytes(bodyData)); }
        public static UnityWebRequest Post(string uri, string postData)
        {
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(WWWTranscoder.URLEncode(postData))) { contentType = "application/x-www-form-urlencoded" });
        }
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData.data) { contentType = "application/x-www-form-urlencoded" });
            foreach (var h in formData.headers) r.SetRequestHeader(h.Key, h.Value);
            return r;
        }

        public static string EscapeURL(string s) { return WWWTranscoder.URLEncode(s); }
        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }

        public void SetRequestHeader(string name, string value) { _requestHeaders[name] = value; }
        public string GetRequestHeader(string name) { string v; return _requestHeaders.TryGetValue(name, out v) ? v : null; }
        public string GetResponseHeader(string name) { string v; return _responseHeaders.TryGetValue(name, out v) ? v : null; }
        public Dictionary<string, string> GetResponseHeaders() { return isDone ? new Dictionary<string, string>(_responseHeaders) : null; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
            result = Result.InProgress;
            _operation = UnityWebRequestAsyncOperation.Start(this);
            return _operation;
        }
        public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }

        public void Abort()
        {
            if (isDone) return;
            Fail(Result.ConnectionError, "Request aborted");
        }

        public void Dispose() { }

        private void Fail(Result r, string message)
        {
            result = r;
            error = message;
            responseCode = 0;
            isDone = true;
        }

        /// <summary>The local file that the URL names, or null for a network URL.</summary>
        internal static string LocalPath(string url)
        {
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) return new Uri(url).LocalPath;
            if (!url.Contains("://") && Path.IsPathRooted(url)) return url;
            return null;
        }

        internal void Complete()
        {
            if (isDone) return;
            string path = LocalPath(url ?? "");
            if (path == null) { Fail(Result.ConnectionError, "Cannot resolve destination host"); return; }
            if (!File.Exists(path)) { Fail(Result.ConnectionError, "Cannot connect to destination host"); return; }
            byte[] bytes = method == kHttpVerbPUT ? null : File.ReadAllBytes(path);
            if (method == kHttpVerbPUT && uploadHandler != null) File.WriteAllBytes(path, uploadHandler.data);
            if (bytes != null && downloadHandler != null && method != kHttpVerbHEAD) downloadHandler.Receive(bytes);
            _responseHeaders["Content-Length"] = (bytes == null ? 0 : bytes.Length).ToString();
            responseCode = 200;
            result = Result.Success;
            isDone = true;
        }
    }

    internal static class WWWTranscoder
    {
        public static string URLEncode(string s) { return Uri.EscapeDataString(s ?? "").Replace("%20", "+"); }
    }
}

namespace UnityEngine
{
    public sealed class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) { return GetTexture(uri, false); }
        public static UnityWebRequest GetTexture(string uri, bool nonReadable)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(!nonReadable), null);
        }
    }

    public sealed class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
        public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", _fields.Select(f => WWWTranscoder.URLEncode(f.Key) + "=" + WWWTranscoder.URLEncode(f.Value)))); }
        }
        public void AddField(string fieldName, string value) { _fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public void AddBinaryData(string fieldName, byte[] contents) { AddField(fieldName, Convert.ToBase64String(contents)); }
    }

    /// <summary>The older web request: a yield instruction that waits until the request is done.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly UnityWebRequest _request;
        private AssetBundle _bundle;
        private Texture2D _texture;

        public WWW(string url) { _request = UnityWebRequest.Get(url); _request.SendWebRequest(); }
        public WWW(string url, WWWForm form) { _request = UnityWebRequest.Post(url, form); _request.SendWebRequest(); }
        public WWW(string url, byte[] postData) : this(url, postData, new Dictionary<string, string>()) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            _request = new UnityWebRequest(url, postData == null ? UnityWebRequest.kHttpVerbGET : UnityWebRequest.kHttpVerbPOST, new DownloadHandlerBuffer(), postData == null ? null : new UploadHandlerRaw(postData));
            foreach (var h in headers) _request.SetRequestHeader(h.Key, h.Value);
            _request.SendWebRequest();
        }

        public override bool keepWaiting { get { return !_request.isDone; } }
        public bool isDone { get { return _request.isDone; } }
        public string url { get { return _request.url; } }
        public float progress { get { return _request.downloadProgress; } }
        public float uploadProgress { get { return _request.uploadProgress; } }
        public int bytesDownloaded { get { return (int)_request.downloadedBytes; } }
        public string error { get { return _request.isDone && _request.result != UnityWebRequest.Result.Success ? _request.error : null; } }
        public byte[] bytes { get { return _request.isDone ? _request.downloadHandler.data : new byte[0]; } }
        public string text { get { return _request.isDone ? _request.downloadHandler.text : ""; } }
        public Dictionary<string, string> responseHeaders { get { return _request.GetResponseHeaders() ?? new Dictionary<string, string>(); } }
        public Texture2D texture
        {
            get
            {
                if (_texture == null) { _texture = new Texture2D(2, 2); _texture.LoadImage(bytes); }
                return _texture;
            }
        }
        public AssetBundle assetBundle
        {
            get
            {
                if (_bundle == null && isDone && error == null) _bundle = AssetBundle.LoadFromMemory(bytes);
                return _bundle;
            }
        }

        public static string EscapeURL(string s) { return UnityWebRequest.EscapeURL(s); }
        public static string UnEscapeURL(string s) { return UnityWebRequest.UnEscapeURL(s); }

        public void Dispose() { _request.Dispose(); }
    }
}
