/*
 * Loads named game data files from a copy cached under the persistent data path, else the copy
 * bundled in streaming assets, else a download. Initialize reads the local version map. When
 * online and not told to use local data, it downloads the remote map and queues every file whose
 * version differs. Downloads run one at a time through a queue, and completion callbacks wait
 * until the queue is empty. Only then is the remote map saved as the local one. Per-file
 * experiment suffixes redirect both loads and downloads to a variant file.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using EvtaTix;
using EvtaTix.Constants;
using EvtaTix.LocalDataCache;
using EvtaTix.Utilities;
using UnityEngine;

public class GameDataManager : SingletonObject<GameDataManager>
{
    private static readonly string _versionShortCode = "gameDataVersions";
    private static readonly string _fileExtension = ".json";
    private static readonly string _streamingPath = "GameData/";
    /// <summary>
    /// Evaluated once when the type initialises, and cached files are stored here under their short
    /// code with no extension.
    /// </summary>
    private static readonly string _gameDataPath = Application.persistentDataPath + "/GameData/";
    
    private Dictionary<string, string> _experimentSuffixByFileName = new Dictionary<string, string>();
    private Queue<DownloadRequest> _downloadQueue = new Queue<DownloadRequest>();
    /// <summary>
    /// The download in flight, or null. Together with _downloadQueue it tells whether any download
    /// work is outstanding.
    /// </summary>
    private DownloadRequest _downloadRequest;
    private Dictionary<string, string> _localVersionInfo;
    private Dictionary<string, string> _remoteVersionInfo;

    private class DownloadRequest
    {
        public string ShortCode { get; set; }
        public Action<DownloadResult> OnDownloadComplete { get; set; }
    }
    
    public void Initialize(Action onInitializeComplete, bool useLocalData)
    {
        LoadFile(_versionShortCode, (data) =>
        {
            // The version map is loaded like any other file, so it too can come from the cache,
            // the bundled copy or a download.
            _localVersionInfo = JsonConvert.DeserializeObject<Dictionary<string, string>>(data);
            
            if (GameManager.Instance.IsOffline || useLocalData)
            {
                onInitializeComplete.SafeInvoke();
                return;
            }
            QueueVersionDownload(onInitializeComplete);
        });
    }

    public void LoadData(string shortCode, Action<string> onLoadComplete) 
    {
        // While downloads are outstanding the request is dropped after logging, and onLoadComplete
        // is not called.
        if (_downloadRequest != null || _downloadQueue.Count > 0)
        {
            DebugLog.LogError("Need to finish initialize before loading!");
            return;
        }
        shortCode = GetShortCodeWithExperimentSuffix(shortCode);
        LoadFile(shortCode, onLoadComplete);

    }

    private void LoadFile(string shortCode, Action<string> onLoadComplete)
    {
        if (FileStorage.IsFileCached($"{_gameDataPath}{shortCode}"))
        {
            string data = FileStorage.TryGetCachedData( $"{_gameDataPath}{shortCode}");
            onLoadComplete.SafeInvoke(data);
        }
        else
        {
            StreamingAssetsManager.Instance.LoadTextStreamingAsset($"{_streamingPath}{shortCode}{_fileExtension}", (data) =>
            {
                if (string.IsNullOrEmpty(data))
                {
                    DebugLog.LogError($"Failed to load bundled file: {shortCode}");
                    
                    // A file that is neither cached nor bundled is downloaded and then loaded
                    // again, and the second load reads the cache if the download saved it.
                    QueueFileDownload(shortCode, () => { LoadFile(shortCode, onLoadComplete); });
                    return;
                }
                onLoadComplete.SafeInvoke(data);
            });
        }
    }

    private void QueueDownload(string shortCode, Action<DownloadResult> onDownloadComplete)
    {
        DownloadRequest request = new DownloadRequest()
        {
            ShortCode = shortCode,
            OnDownloadComplete = onDownloadComplete
        };
        _downloadQueue.Enqueue(request);
        TryNextDownload();
    }
    
    private void TryNextDownload()
    {
        if (_downloadRequest != null || _downloadQueue.Count == 0)
        {
            return;
        }

        _downloadRequest = _downloadQueue.Dequeue();
        DownloadManager.Instance.Download(_downloadRequest.ShortCode, DownloadType.Data, (result) =>
        {
            // The request is taken out and _downloadRequest cleared before its callback runs. The
            // callback's checks then see only queued work, and any download it queues starts at
            // once.
            DownloadRequest finishedRequest = _downloadRequest;
            _downloadRequest = null;
            finishedRequest.OnDownloadComplete.SafeInvoke(result);
            TryNextDownload();
        });
    }

    private void QueueVersionDownload(Action onDownloadComplete)
    {   
        QueueDownload(_versionShortCode, (result) =>
        {
            if (!result.Success)
            {
                DebugLog.LogError("Failed to download GameData version file");
                onDownloadComplete.SafeInvoke();
                return;
            }
            
            // This map becomes the local one only in TrySaveVersionCache, after every queued file
            // has finished.
            _remoteVersionInfo = JsonConvert.DeserializeObject<Dictionary<string, string>>(result.DataString);
            UpdateCache(onDownloadComplete);
        });
    }

    private void QueueFileDownload(string shortCode, Action onQueueComplete)
    {
        QueueDownload(shortCode, (result) =>
        {
            if (result.Success)
            {
                FileStorage.SaveDataToCache(_gameDataPath + shortCode, result.DataBytes);
            }
            else if (_remoteVersionInfo != null)
            {
                // A file that did not download keeps no version entry, so the next update fetches it again.
                foreach (string key in new List<string>(_remoteVersionInfo.Keys))
                {
                    if (GetShortCodeWithExperimentSuffix(key) == shortCode)
                    {
                        _remoteVersionInfo.Remove(key);
                    }
                }
            }
            TrySaveVersionCache();
            TryInvoke(onQueueComplete);
        });
    }

    private void UpdateCache(Action onComplete)
    {
        foreach (string shortCode in _remoteVersionInfo.Keys)
        {
            // A file is skipped when the local map holds the same version string, and new or
            // changed entries are queued. Example: local {a: 3} against remote {a: 4, b: 1} queues
            // both a and b.
            if (_localVersionInfo != null && _localVersionInfo.ContainsKey(shortCode) &&
                _localVersionInfo[shortCode] == _remoteVersionInfo[shortCode])
            {
                continue;
            }

            string shortCodeWithExperiment = GetShortCodeWithExperimentSuffix(shortCode);
            // Version map keys are base names, and the experiment suffix is added only for the
            // download and the cache path.
            QueueFileDownload(shortCodeWithExperiment, onComplete);
        }

        // Fires at once when nothing was queued. Otherwise the last download to finish fires
        // onComplete through QueueFileDownload.
        TryInvoke(onComplete);
    }

    private void TrySaveVersionCache()
    {
        if (_downloadRequest == null && _downloadQueue.Count == 0)
        {
            _localVersionInfo = _remoteVersionInfo;
            string dataString = JsonConvert.SerializeObject(_localVersionInfo);
            FileStorage.SaveDataToCache(_gameDataPath + _versionShortCode, dataString);
        }
    }

    private void TryInvoke(Action toInvoke)
    {
        if (_downloadRequest == null && _downloadQueue.Count == 0)
        {
            toInvoke.SafeInvoke();
        }
    }
    
    /// <summary>
    /// Sets the experiment that should be used for experiment game data
    /// </summary>
    public void SetExperiment(string shortCode, string experiment)
    {
        if (_experimentSuffixByFileName.ContainsKey(shortCode))
        {
            DebugLog.LogError("GameDataManager SetExperiment with already existing file: " + shortCode +" "+experiment +" prev:"+_experimentSuffixByFileName[shortCode]);
            return;
        }
        // Example: SetExperiment("levels", "B") makes loads of "levels" use "levels_B". A second
        // call for the same file is logged and ignored.
        _experimentSuffixByFileName[shortCode] = "_" + experiment;
    }
    
    /// <summary>
    /// Clears the set experiments for game data
    /// </summary>
    public void ClearExperiments()
    {
        _experimentSuffixByFileName = new Dictionary<string, string>();
    }
    
    private string GetShortCodeWithExperimentSuffix(string shortCode)
    {
        if (_experimentSuffixByFileName == null)
        {
            DebugLog.LogError("No experiment data is initialized for game data");
            return shortCode;
        }
        
        //Check if experiment variants exist for the file, if so, append a suffix
        if (_experimentSuffixByFileName.ContainsKey(shortCode))
        {
            return shortCode + _experimentSuffixByFileName[shortCode];
        }
        return shortCode;
    }
}
