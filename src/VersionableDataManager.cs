/*
 * Manages versioned data records keyed by integer id and decides where each record is read from:
 * the build's streaming assets, the local cache, or a download. A version file maps ids to version
 * strings. The remote version file is compared with the bundled one; on a mismatch the cached copy
 * is checked, and stale records are downloaded and written to the cache. Each id carries a
 * DataStatus, and GetDataById parses a record on its first request and keeps it. Experiment
 * suffixes change file names, so they should be set before loading. Subclasses supply the parsing,
 * the names and paths, and the handler that runs once nothing is pending.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Newtonsoft.Json;
using EvtaTix.LocalDataCache;
using EvtaTix.Utilities;
using EvtaTix.Constants;

public abstract class VersionableDataManager<DataType> where DataType : IVersionableData, new()
{
	protected bool VerboseLog;
	
	/// <summary>
	/// Parsed records. After a download this entry is reset to the default value, which
	/// IsDataLoaded treats as not loaded.
	/// </summary>
	private Dictionary<int, DataType> _dataById = new Dictionary<int, DataType>();
	/// <summary>
	/// Where each id should be read from. Its keys are what DataExists, GetAllDataIds and
	/// GetDataCount report.
	/// </summary>
	private Dictionary<int, DataStatus> _dataStatusById = new Dictionary<int, DataStatus>();
	/// <summary>
	/// Ids still waiting for download, with the version requested. When it is empty,
	/// HandlePendingDataDownloaded runs.
	/// </summary>
	private Dictionary<int, string> _pendingDataVersionById = new Dictionary<int, string>();
	private Dictionary<int, string> _experimentSuffixById = new Dictionary<int, string>();
	/// <summary>
	/// When set, this suffix replaces every per-id experiment suffix.
	/// </summary>
	private string _experimentSuffixOverride = string.Empty;

	public enum DataStatus
	{
		PendingDownload,
		Bundled,
		Cached,
		Loaded
	}

	protected abstract bool ParseDataIntoObject(string jsonData, ref DataType outData);
	protected abstract void HandlePendingDataDownloaded();
	protected abstract string GetDataName();
	protected abstract string GetDataPath();

	private string DataTypeName
	{
		get { return typeof(DataType).Name; }
	}

	protected void DebugLogIfVerbose(string log)
	{
		if (VerboseLog)
		{
		}
	}

	public void LoadLatestData(bool forceLocalData)
	{
		// Statuses and parsed data from earlier loads are dropped. Experiment suffixes are kept,
		// since only ClearExperimentData resets them.
		_dataById = new Dictionary<int, DataType>();
		_dataStatusById = new Dictionary<int, DataStatus>();
		_pendingDataVersionById = new Dictionary<int, string>();
		// Offline or forced-local runs skip the remote version file. They classify ids from the
		// bundled version file and the cache alone.
		if (!SingletonGameObject<GameManager>.Instance.IsOffline && !forceLocalData)
		{
			FetchRemoteVersionData();
		}
		else
		{
			LoadLocalData();
		}
	}

	public void LoadLocalData()
	{
		// An empty JSON string passes ParseVersionData's empty check only because useLocalData is
		// true.
		ParseVersionData(string.Empty, true);
	}

	public void ClearExperimentData()
	{
		_experimentSuffixById = new Dictionary<int, string>();
		_experimentSuffixOverride = string.Empty;
	}

	public void SetExperimentVariantOverride(string experiment)
	{
		DebugLogIfVerbose("SetExperimentVariantOverride: " + experiment);
		_experimentSuffixOverride = "_" + experiment;
	}

	public void SetExperiment(int id, string experiment)
	{
		DebugLogIfVerbose("SetExperiment: " + id + ":" + experiment);
		// The first experiment set for an id wins; later calls are logged and ignored. The suffix
		// is stored with a leading underscore, so "B" becomes "_B".
		if (_experimentSuffixById.ContainsKey(id))
		{
			DebugLog.LogError("VersionableDataManager SetExperiment with already existing id: " + id + " " + experiment + " prev:" + _experimentSuffixById[id]);
			return;
		}
		_experimentSuffixById[id] = "_" + experiment;
	}

	public string GetExperimentSuffixForId(int id)
	{
		if (!string.IsNullOrEmpty(_experimentSuffixOverride))
		{
			return _experimentSuffixOverride;
		}
		
		if (_experimentSuffixById == null)
		{
			DebugLog.LogError("Experiment data should be fetched before getting suffix");
			return string.Empty;
		}
		
		if (_experimentSuffixById.ContainsKey(id))
		{
			DebugLogIfVerbose("Found experiment for id: " + DataTypeName + " " + id + _experimentSuffixById[id]);
			return _experimentSuffixById[id];
		}

		return string.Empty;
	}

	protected void FetchRemoteVersionData()
	{
		DebugLogIfVerbose("FetchRemoteVersionData");
		// Only the file name is passed to DownloadManager; the path prefix is dropped.
		string filename = Path.GetFileName(GetVersionDataFilename());
		DownloadManager.Instance.Download(filename, DownloadType.Data, OnVersionDataLoaded);
	}

	/// <summary>
	/// Returns the file's MD5 digest as Base64. File.OpenRead throws if the file cannot be opened.
	/// </summary>
	protected string CalculateMD5ForFile(string filePath)
	{
		using (MD5 md5 = MD5.Create())
		{
			using (FileStream stream = File.OpenRead(filePath))
			{
				byte[] hash = md5.ComputeHash(stream);
				return Convert.ToBase64String(hash);
			}
		}
	}
	
	public void GetDataById(int dataId, Action<DataType> callback = null)
	{
		if (!_dataStatusById.ContainsKey(dataId))
		{
			DebugLog.LogError("Could not find data status with id: " + dataId);
			callback.SafeInvoke(default(DataType));
			return;
		}
		
		DataStatus dataStatus = _dataStatusById[dataId];
		
		// Ids that were never classified or are still pending download give the default value
		// through the callback.
		if (dataStatus == DataStatus.PendingDownload)
		{
			DebugLog.LogError("Attempting to load data that's pending download: " + dataId);
			callback.SafeInvoke(default(DataType));
			return;
		}
        else if (dataStatus == DataStatus.Loaded)
		{
			if (!_dataById.ContainsKey(dataId) || _dataById[dataId] == null)
			{
				DebugLog.LogError("Data in status Loaded but not in map: " + dataId);
			}
			callback.SafeInvoke(_dataById[dataId]);
			return;
		}
		else if (dataStatus == DataStatus.Bundled)
		{
			// This branch is asynchronous: the callback runs when the streaming asset loader
			// returns.
			StreamingAssetsManager.Instance.LoadTextStreamingAsset(GetBundledDataFilename(dataId), (dataFileContent) =>
			{
				// Another request for the same id may have finished loading while this one waited,
				// so the stored record is reused rather than parsed again.
				if (_dataStatusById[dataId] == DataStatus.Loaded)
				{
					callback.SafeInvoke(_dataById[dataId]);
					return;
				}
				
				if (string.IsNullOrEmpty(dataFileContent))
				{
					DebugLog.LogError("Could not load bundle data from file: " + GetBundledDataFilename(dataId));
					callback.SafeInvoke(default(DataType));
					return;
				}

				// ParseData also stores the record in _dataById; a parse failure yields the
				// default value.
				DataType data = ParseData(dataId, dataFileContent);
				
				_dataById[dataId] = data;
				_dataStatusById[dataId] = DataStatus.Loaded;
				callback.SafeInvoke(data);
			});
			return;
		}
		else if (dataStatus == DataStatus.Cached)
		{
			// The cache file is a JSON wrapper holding version and data, and only the data string
			// is parsed. An empty cache returns the default value and leaves the status as Cached.
			string fileContent = FileStorage.TryGetCachedData(GetCachedDataFilename(dataId));
			if (!string.IsNullOrEmpty(fileContent))
			{
				DebugLogIfVerbose(DataTypeName + " Found local cache for data Id " + dataId);
				var deserializedObj = JsonConvert.DeserializeObject<CachedFileJsonSchema>(fileContent);
				DataType data = ParseData(dataId, deserializedObj.data);

				_dataById[dataId] = data;
				_dataStatusById[dataId] = DataStatus.Loaded;
				callback.SafeInvoke(data);
				return;
			}
			else
			{
				callback.SafeInvoke(default(DataType));
				return;
			}
		}
		
		DebugLog.LogError("Trying to get data in unhandled state: " + dataId + " " + dataStatus);
		callback.SafeInvoke(default(DataType));
	}
	
	public bool IsDataLoaded(int dataId)
	{
		// True only for a parsed, non-null record. An id can exist for DataExists without being
		// loaded.
		return _dataById.ContainsKey(dataId) && (_dataById[dataId] != null);
	}

	public bool DataExists(int dataId)
	{
		return _dataStatusById.ContainsKey(dataId);
	}

	public List<int> GetAllDataIds()
	{
		return new List<int>(_dataStatusById.Keys);
	}

	public int GetDataCount()
	{
		return _dataStatusById.Count;
	}
	
	private void OnVersionDataLoaded(DownloadResult result)
	{
		DebugLogIfVerbose("OnVersionDataLoaded " + result.Success);
		if (result.Success)
		{
			ParseVersionData(result.DataString, false);
		}
		else
		{
           // A failed version download falls back to the local path.
           LoadLocalData();
		}
	}

	protected virtual void ParseVersionData(string versionDataJson, bool useLocalData)
	{
		if (string.IsNullOrEmpty(versionDataJson) && !useLocalData)
		{
			DebugLog.LogError("Empty version data");
			return;
		}

		DebugLogIfVerbose("Received Version Data: " + versionDataJson);

		Dictionary<int, string> loadedVersionData = JsonConvert.DeserializeObject<Dictionary<int, string>>(versionDataJson);
		// Both paths need the bundled version file. If it cannot be read, no id is classified and
		// HandlePendingDataDownloaded is not called.
		StreamingAssetsManager.Instance.LoadTextStreamingAsset(GetBundledVersionDataFilename(), (bundledVersionFileContent) =>
		{
			if (string.IsNullOrEmpty(bundledVersionFileContent))
			{
				DebugLog.LogError("Could not check bundled version file: " + GetBundledVersionDataFilename());
				return;
			}
			
			var bundledVersionData = JsonConvert.DeserializeObject<Dictionary<int, string>>(bundledVersionFileContent);
			
			if (useLocalData)
			{
				LoadLocalCachedData(bundledVersionData);
			}
			else
			{
				// In the editor with local asset bundles, the bundled versions replace the remote
				// ones. Every id then matches and is read from streaming assets.
				if (GameManager.UseLocalAssetBundlesInEditor)
				{
					loadedVersionData = bundledVersionData;
				}
				CompareVersionData(loadedVersionData, bundledVersionData);
			}
		});
	}

	protected void LoadLocalCachedData(Dictionary<int, string> bundledVersionData)
	{
		// Ids come from the bundled version file only. Every status set here is Bundled or Cached,
		// so nothing is pending and the handler fires at once.
		foreach (var entry in bundledVersionData)
		{
			int dataId = entry.Key;

			string fileContent = FileStorage.TryGetCachedData(GetCachedDataFilename(dataId));
			if (string.IsNullOrEmpty(fileContent))
			{
				DebugLogIfVerbose("Not found cached file: " + GetCachedDataFilename(dataId) + ". Use bundled data");
				_dataStatusById[dataId] = DataStatus.Bundled;
			}
			else
			{
				DebugLogIfVerbose(DataTypeName + " Found local cache for data Id " + dataId);
				_dataStatusById[dataId] = DataStatus.Cached;
				// These will load when needed through GetData
			}
		}

		CheckAllDataDownloaded();
	}

	protected void CompareVersionData(Dictionary<int, string> loadedVersionData, Dictionary<int, string> bundledVersionData)
	{
		// Ids come from the remote file, so ids found only in the bundle get no status.
		foreach (var entry in loadedVersionData)
		{
			int dataId = entry.Key;
			string loadedVersion = entry.Value;

			string versionInBundle = string.Empty;
			if (bundledVersionData.ContainsKey(entry.Key))
			{
				versionInBundle = bundledVersionData[entry.Key];
			}

			// if we have bundled data try to use it
			if (versionInBundle == loadedVersion)
			{
				DebugLogIfVerbose("Bundled version matched remote version: " + dataId + " " + versionInBundle);
				_dataStatusById[dataId] = DataStatus.Bundled;
				continue;
			}

			// old bundled version, check local data for newer one
			string fileContent = FileStorage.TryGetCachedData(GetCachedDataFilename(dataId));
			if (string.IsNullOrEmpty(fileContent))
			{
				DebugLogIfVerbose("Not found cached file: " + GetCachedDataFilename(dataId));
				_dataStatusById[dataId] = DataStatus.PendingDownload;
				_pendingDataVersionById[dataId] = loadedVersion;
				continue;
			}

			DebugLogIfVerbose(DataTypeName + " Found local cache for data Id " + dataId);
			// Only the version field of the cache wrapper is read here; the data is parsed later,
			// in GetDataById.
			var anonType = new {version = string.Empty};
			var deserializedCachedSchema = JsonConvert.DeserializeAnonymousType(fileContent, anonType);
			string cachedVersion = deserializedCachedSchema.version;
			// With remote "v3" and bundle "v2", a cached "v3" becomes Cached, while a cached "v2"
			// becomes PendingDownload.
			if (cachedVersion == loadedVersion)
			{
				_dataStatusById[dataId] = DataStatus.Cached;
			}
			else
			{
				DebugLogIfVerbose(DataTypeName + " data cached is old version. Remote fetch versionable data with id: " + dataId + " cachedVersion: " + cachedVersion + " newVersion: " + loadedVersion);
				_dataStatusById[dataId] = DataStatus.PendingDownload;
				_pendingDataVersionById[dataId] = loadedVersion;
			}
		}

		// The keys are copied first so that a download callback removing an entry cannot disturb
		// the enumeration.
		var idsToLoad = new List<int>(_pendingDataVersionById.Keys);
		for (int i = 0; i < idsToLoad.Count; i++)
		{
			int dataId = idsToLoad[i];
			string requestedVersion = _pendingDataVersionById[dataId];
			// The download name includes the experiment suffix, so the variant's file is fetched.
			string filename = Path.GetFileName(GetDataFilenameForCurrentExperiment(dataId));
			DebugLogIfVerbose("Requesting data:" + filename + " " + requestedVersion);

			DownloadManager.Instance.Download(filename, DownloadType.Data, (result) =>
			{
				OnDataDownloaded(dataId, requestedVersion, result);
			});
		}

		// When nothing is pending, the handler fires here. Otherwise each successful download
		// checks again.
		CheckAllDataDownloaded();
	}

	private void OnDataDownloaded(int requestedId, string requestedVersion, DownloadResult result)
	{
		// A failed download stays pending, so HandlePendingDataDownloaded does not fire for this
		// load. An error event is raised instead.
		if (!result.Success)
		{
			DebugLog.LogError("Error fetching versionable data: " + requestedId);
			Events.Instance.Raise(new TransactionErrorEvent(ErrorContext.GameData));
			return;
		}

		DebugLogIfVerbose("Data loaded:" + DataTypeName + " " + requestedId + " " + requestedVersion + " exp:" + GetExperimentSuffixForId(requestedId) + " " + result.DataString);
		SaveToCache(requestedId, result.DataString, requestedVersion);

		CheckAllDataDownloaded();
	}

	private void SaveToCache(int dataId, string jsonInput, string version)
	{
		DebugLogIfVerbose("SaveToCache " + dataId + " " + version);
		
		// The id is removed from pending before the empty check, so an empty download still counts
		// as finished while its status stays PendingDownload.
		if (_pendingDataVersionById.ContainsKey(dataId))
		{
			_pendingDataVersionById.Remove(dataId);
		}
		
		if (string.IsNullOrEmpty(jsonInput))
		{
			DebugLog.LogError("Empty versionable data: " + dataId);
			return;
		}
		
		// Any earlier parsed record is cleared, so IsDataLoaded stays false until GetDataById
		// reads the new cache file.
		_dataById[dataId] = default(DataType);
		string cachedFileName = GetCachedDataFilename(dataId);
		
		var cachedFileObj = new CachedFileJsonSchema();
		cachedFileObj.version = version;
		cachedFileObj.data = jsonInput;
		string serializedStr = JsonConvert.SerializeObject(cachedFileObj);
		DebugLogIfVerbose("Saving cached data to file: " + GetCachedDataFilename(dataId) + " " + serializedStr);
		FileStorage.SaveDataToCache(cachedFileName, serializedStr);
		_dataStatusById[dataId] = DataStatus.Cached;
	}

	public DataType ParseData(int dataId, string jsonInput)
	{
		DebugLogIfVerbose(DataTypeName + " processing versionable " + dataId + ":" + jsonInput);
		DataType dataObject = new DataType();
		bool success = ParseDataIntoObject(jsonInput, ref dataObject);
		// On failure the default value is returned and _dataById is left unchanged.
		if (!success || dataObject == null)
		{
			DebugLog.LogError("Failed to parse data object: " + dataId + " " + GetDataName() + " " + jsonInput);
			return default(DataType);
		}
		dataObject.DataId = dataId;
		_dataById[dataId] = dataObject;
		return dataObject;
	}

	private void CheckAllDataDownloaded()
	{
		// Runs the subclass handler whenever no download is outstanding.
		if (_pendingDataVersionById.Count == 0)
		{
			HandlePendingDataDownloaded();
		}
	}

	protected string GetDataFilenameBase()
	{
		return GetDataPath() + GetDataName();
	}

	protected virtual string GetVersionDataFilename()
	{
		// For example, path "Data/" and name "Levels" give "Data/LevelsHashes.bytes".
		return GetDataFilenameBase() + this.VersionFileSuffix + this.FileExtension;
	}

	protected string GetBundledVersionDataFilename()
	{
		return GetVersionDataFilename();
	}

	protected string GetDataFilename(int dataId)
	{
		return GetDataFilenameBase() + dataId + this.FileExtension;
	}

	protected string GetDataFilenameForCurrentExperiment(int dataId)
	{
		// Id 7 with suffix "_B" gives the base plus "7_B.bytes"; without an experiment it gives
		// the base plus "7.bytes".
		return GetDataFilenameBase() + dataId + GetExperimentSuffixForId(dataId) + this.FileExtension;
	}

	protected string GetBundledDataFilename(int dataId)
	{
		return GetDataFilenameForCurrentExperiment(dataId);
	}

	private string GetCachedDataFilename(int dataId)
	{
		// Cache names include the experiment suffix too, so each variant is cached separately.
		return Constants.AssetCachePath + GetDataName() + dataId + GetExperimentSuffixForId(dataId) + this.FileExtension;
	}

	protected string FileExtension
	{
		get { return ".bytes"; }
	}

	protected string VersionFileSuffix
	{
		get { return "Hashes"; }
	}

	protected string PropertyFileSuffix
	{
		get { return "Properties"; }
	}

	/// <summary>
	/// Layout of a cache file: version is compared with the remote version, and data is what
	/// ParseDataIntoObject receives.
	/// </summary>
	private class CachedFileJsonSchema
	{
		public string version;
		public string data;
	}
}
