/*
 * Loads files from the streaming assets folder through coroutines run on this singleton's
 * GameObject. Text comes back as a string and asset bundles as an AssetBundle. On a load error the
 * error and path are logged and the callback receives null. Each callback is invoked exactly once,
 * after the WWW download finishes.
 */
using System;
using System.Collections;
using System.IO;
using EvtaTix.Utilities;
using UnityEngine;

public class StreamingAssetsManager : SingletonGameObject<StreamingAssetsManager>
{
    public void LoadTextStreamingAsset(string streamingAssetPath, Action<string> callback)
    {
        StartCoroutine(LoadTextStreamingAssetAsyncCoroutine(streamingAssetPath, callback));
    }

    IEnumerator LoadTextStreamingAssetAsyncCoroutine(string streamingAssetPath, Action<string> callback)
    {
        // The text path is built with Path.Combine, while the bundle path below joins with a
        // literal "/".
        string path = Path.Combine(Application.streamingAssetsPath, streamingAssetPath);
        WWW www = new WWW(path);
        yield return www;

        // An empty or null error string means success, so the downloaded text is passed straight
        // through.
        if (string.IsNullOrEmpty(www.error))
            callback(www.text);
        else
        {
            DebugLog.LogError("Error loading text streaming asset async: " + www.error + " " + path);
            callback(null);
        }
    }

    /// <summary>
    /// Returns a null AssetBundle if there are errors
    /// </summary>
    public void LoadStreamingAssetBundleAsync(string assetBundlePath, Action<AssetBundle> callback)
    {
        StartCoroutine(LoadStreamingAssetBundleAsyncCoroutine(assetBundlePath, callback));
    }
    
    IEnumerator LoadStreamingAssetBundleAsyncCoroutine(string assetBundlePath, Action<AssetBundle> callback)
    {
        var path = Application.streamingAssetsPath + "/" + assetBundlePath;
        var www = new WWW(path);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
            callback(www.assetBundle);
        else
        {
            DebugLog.LogError("Error loading asset bundle streaming async: " + www.error + " " + path);
            callback(null);
        }
    }
}
