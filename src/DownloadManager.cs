/*
 * Runs file downloads one at a time through a first-in, first-out queue. Each request is turned
 * into a short code and exchanged for a URL through DownloadableTransactionManager. The file is
 * then fetched with UnityWebRequest in a coroutine, the result goes to the request's callback, and
 * the next queued request starts. Data, manifest and asset bundle requests need a data or asset
 * version, so Download queues the matching version file ahead of them while that version is
 * unknown, and its reply sets DataVersion or AssetVersion. _gsRequest holds the active request and
 * is null only when idle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using EvtaTix.Constants;
using EvtaTix.Transactions;
using EvtaTix.Utilities;
using UnityEngine;
using UnityEngine.Networking;

public class DownloadManager : SingletonGameObject<DownloadManager>
{
    /// <summary>
    /// One queued download; ShortCode stays empty until the request is dequeued.
    /// </summary>
    private class GameSparksRequest
    {
        public DownloadType Type { get; set; }
        public string ShortCode { get; set; }
        public string FileName { get; set; }
        public Action<DownloadResult> OnDownloadComplete { get; set; }
    }

    /// <summary>
    /// The active request; while it is non-null TryNextDownload does nothing, and only
    /// InvokeDownloadResult clears it.
    /// </summary>
    private GameSparksRequest _gsRequest;
    private Queue<GameSparksRequest> _downloadQueue;

    public string DataVersion { get; private set; }
    public string AssetVersion { get; private set; }

    public DownloadManager()
    {
        _downloadQueue = new Queue<GameSparksRequest>();
    }

    public void Download(string fileName, DownloadType type, Action<DownloadResult> onDownloadComplete = null)
    {
        // A bundle that is already cached returns at once without invoking onDownloadComplete.
        if (type == DownloadType.AssetBundle && AssetBundleCache.IsAssetBundleCached(fileName, false))
        {
            DebugLog.LogWarning("Asset is already cached: " + fileName);
            return;
        }

        // IsFileDownloading stops repeated calls from queuing the version file twice.
        if (type == DownloadType.Data && string.IsNullOrEmpty(DataVersion) && !IsFileDownloading(Constants.GS_DATA_VERSION))
        {
            QueueDownload(Constants.GS_DATA_VERSION, DownloadType.DataVersion);
        }

        if (type == DownloadType.AssetBundle || type == DownloadType.Manifest)
        {
            if (string.IsNullOrEmpty(AssetVersion) && !IsFileDownloading(Constants.GS_ASSET_VERSION))
            {
                QueueDownload(Constants.GS_ASSET_VERSION, DownloadType.AssetVersion);
            }
        }

        // The version file was enqueued first, so it finishes, by success or failure, before this
        // request is dequeued. For example, with nothing loaded, Download("x", Data) queues the
        // data version and then "x"; the version download starts at once, and "x" starts only
        // after DataVersion is set or that download has failed.
        QueueDownload(fileName, type, onDownloadComplete);
    }

    private void QueueDownload(string fileName, DownloadType type, Action<DownloadResult> onDownloadComplete = null)
    {
        var gsRequest = new GameSparksRequest
        {
            Type = type,
            ShortCode = string.Empty,
            FileName = fileName,
            OnDownloadComplete = onDownloadComplete
        };

        _downloadQueue.Enqueue(gsRequest);
        TryNextDownload();
    }

    private void TryNextDownload()
    {
        // If a request is currently running or the queue is empty, do nothing
        if (_gsRequest != null || _downloadQueue.Count == 0)
        {
            return;
        }

        // Otherwise grab the next download pending and handle the error cases
        _gsRequest = _downloadQueue.Dequeue();
        // The short code is built now rather than at enqueue, so it uses the versions that earlier
        // requests downloaded.
        _gsRequest.ShortCode = GameSparksUtils.GetShortCode(_gsRequest.FileName, AssetVersion, DataVersion, _gsRequest.Type);

        bool invalidData = _gsRequest.Type == DownloadType.Data;
        // If the version download failed, a data request ends here with a failure result and the
        // queue moves on.
        if (invalidData && string.IsNullOrEmpty(DataVersion))
        {
            OnDownloadError("Invalid data version");
            return;
        }

        bool invalidAssetBundle = _gsRequest.Type == DownloadType.Manifest || _gsRequest.Type == DownloadType.AssetBundle;
        if (invalidAssetBundle)
        {
            if (string.IsNullOrEmpty(AssetVersion))
            {
                OnDownloadError("Invalid asset version");
                return;
            }
        }

        // Fetch the URL for the next download
        DownloadableTransactionManager.GetDownloadableUrl(_gsRequest.ShortCode, OnGetDownloadUrlComplete);
    }

    private bool IsFileDownloading(string fileName)
    {
        if (_gsRequest != null && _gsRequest.FileName == fileName)
        {
            return true;
        }

        foreach (var queueRequest in _downloadQueue)
        {
            if (queueRequest.FileName == fileName)
            {
                return true;
            }
        }
        return false;
    }

    private void OnGetDownloadUrlComplete(TransactionResult response)
    {
        if (!response.Success)
        {
            OnDownloadError("Error fetching URL");
            return;
        }

        // The URL arrives as the reply's data string.
        StartCoroutine(StartDownload(response.DataString, OnDownloadComplete));
    }

    private IEnumerator StartDownload(string url, Action<UnityWebRequest> onDownloadComplete)
    {
        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            // Waits across frames until the request completes.
            yield return request.SendWebRequest();

            if (request.isNetworkError || request.isHttpError)
            {
                // Errors go to OnDownloadError, which reports failure and continues the queue;
                // onDownloadComplete here is not invoked.
                OnDownloadError("Download error: " + _gsRequest.FileName + " " + request.error);
                yield break;
            }

            // The callback runs inside the using block, so the response data is read before the
            // request is disposed.
            onDownloadComplete.Invoke(request);
        }
    }

    private void OnDownloadComplete(UnityWebRequest webRequest)
    {
        var versionDef = new { version = string.Empty };
        // Version replies are JSON objects with a version field, read after trimming newlines;
        // other types pass through unchanged.
        switch (_gsRequest.Type)
        {
            case DownloadType.DataVersion:
                var dataVersion = JsonConvert.DeserializeAnonymousType(GameSparksUtils.TrimNewLine(webRequest.downloadHandler.text), versionDef);
                DataVersion = dataVersion.version;
                break;
            case DownloadType.AssetVersion:
                var assetVersion = JsonConvert.DeserializeAnonymousType(GameSparksUtils.TrimNewLine(webRequest.downloadHandler.text), versionDef);
                AssetVersion = assetVersion.version;
                break;
        }

        // The raw text and bytes are reported for every type, version files included.
        InvokeDownloadResult(true, webRequest.downloadHandler.text, webRequest.downloadHandler.data);

        TryNextDownload();
    }

    private void OnDownloadError(string msg)
    {
        DebugLog.LogError(msg);
        InvokeDownloadResult(false);
        TryNextDownload();
    }

    private void InvokeDownloadResult(bool success, string dataString = null, byte[] dataBytes = null)
    {
        // Requests queued without a callback, such as the version files, finish silently.
        if (_gsRequest != null && _gsRequest.OnDownloadComplete != null)
        {
            var result = new DownloadResult
            {
                Success = success,
                DataString = dataString,
                DataBytes = dataBytes
            };

            _gsRequest.OnDownloadComplete(result);
        }

        // Cleared after the callback, so a Download call made from inside the callback only
        // enqueues, and TryNextDownload starts it next.
        _gsRequest = null;
    }
}

public class DownloadResult
{
    public bool Success { get; set; }
    public string DataString { get; set; }
    public byte[] DataBytes { get; set; }
}
