// Stand-in for UnityEngine.Networking.UnityWebRequest (with its download handlers) and the
// older WWW. A file:// URL, or a plain file path, reads the file; this machine has no network,
// so any other URL answers a connection error. A request completes on a following frame.
using System;
using System.IO;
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
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        /// <summary>
        /// The readable flag is ignored, and the texture is kept as LoadImage builds it; in Unity,
        /// a texture made with readable false keeps no pixel copy that scripts can read.
        /// </summary>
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

        public const string kHttpVerbGET = "GET";
        private UnityWebRequestAsyncOperation _operation;
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler;
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }

        public bool isDone { get; private set; }
        public Result result { get; private set; }
        public bool isNetworkError { get { return result == Result.ConnectionError; } }
        public bool isHttpError { get { return result == Result.ProtocolError; } }
        public string error { get; private set; }
        public long responseCode { get; private set; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer()); }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
            result = Result.InProgress;
            _operation = UnityWebRequestAsyncOperation.Start(this);
            return _operation;
        }

        /// <summary>
        /// This does nothing here. Unity's Dispose releases the request and, by default, its
        /// download handler.
        /// </summary>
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
            if (downloadHandler != null) downloadHandler.Receive(File.ReadAllBytes(path));
            responseCode = 200;
            result = Result.Success;
            isDone = true;
        }
    }
}

namespace UnityEngine
{
    public sealed class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) { return GetTexture(uri, false); }
        public static UnityWebRequest GetTexture(string uri, bool nonReadable)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(!nonReadable));
        }
    }

    /// <summary>The older web request: a yield instruction that waits until the request is done.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly UnityWebRequest _request;
        private AssetBundle _bundle;

        public WWW(string url) { _request = UnityWebRequest.Get(url); _request.SendWebRequest(); }

        public override bool keepWaiting { get { return !_request.isDone; } }
        public bool isDone { get { return _request.isDone; } }
        public string error { get { return _request.isDone && _request.result != UnityWebRequest.Result.Success ? _request.error : null; } }
        public byte[] bytes { get { return _request.isDone ? _request.downloadHandler.data : new byte[0]; } }
        public string text { get { return _request.isDone ? _request.downloadHandler.text : ""; } }
        public AssetBundle assetBundle
        {
            get
            {
                if (_bundle == null && isDone && error == null) _bundle = AssetBundle.LoadFromMemory(bytes);
                return _bundle;
            }
        }

        public void Dispose() { _request.Dispose(); }
    }
}
