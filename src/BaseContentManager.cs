/*
 * Keeps a registry of content entries, indexed by key, that is filled from content collections
 * loaded either from downloaded asset bundles or from Resources. Each load records its collection,
 * and its bundle if it has one, under a name in _loadedContentByName, and that record blocks a
 * second load under the same name. The load then copies every valid entry into _allContent, where
 * a later key overwrites an earlier one. Lookups such as GetItem, GetSprite and GetPrefab read
 * only _allContent. Unloading removes a collection's entries and unloads its bundle.
 */
using System.Collections.Generic;
using System.Linq;
using EvtaTix.Utilities;
using UnityEngine;


public class BaseContentManager<ContentEntryType, CollectionType> where ContentEntryType : ContentEntry where CollectionType : ContentCollection<ContentEntryType>
{
    /// <summary>
    /// All entries by ContentKey across every loaded collection; a key found in two collections
    /// keeps the entry from whichever was loaded last.
    /// </summary>
    protected Dictionary<string, ContentEntryType> _allContent;
    /// <summary>
    /// Maps a load name to its source record; the presence of a name is what IsAssetBundleLoaded
    /// tests.
    /// </summary>
    protected Dictionary<string, LoadedContent> _loadedContentByName;

    public BaseContentManager()
    {
        _allContent = new Dictionary<string, ContentEntryType>();
        _loadedContentByName = new Dictionary<string, LoadedContent>();
    }

    public void LoadFromDownloadedAssetBundle(AssetBundle assetBundle, string assetName)
    {
        if (assetBundle == null)
        {
            DebugLog.LogError("Loading null bundle");
            return;
        }

        // The already-loaded check uses assetName, the same key that RegisterLoadedAssetBundle
        // receives below.
        if (IsAssetBundleLoaded(assetName))
        {
            DebugLog.LogWarning("LoadFromDownloadedAssetBundle already loaded, skipping: " + assetName);
            return;
        }

        // An explicit cast throws if the asset is of another type; a missing asset stays null.
        var contentCollection = (CollectionType)assetBundle.LoadAsset(assetName);
        if (contentCollection == null)
        {
            DebugLog.LogError("Failed to load content collection from asset: " + assetBundle.name + " " + assetName);
        }

        // Registration comes before the entries are read, and a null collection is registered too;
        // LoadFromContentCollection then logs an error and adds nothing.
        RegisterLoadedAssetBundle(assetName, assetBundle, contentCollection);

        LoadFromContentCollection(contentCollection);
    }

    /// <summary>
    /// Unload(true) also destroys the objects loaded from each bundle; records loaded from
    /// Resources have no bundle and only get UnloadContent.
    /// </summary>
    private void ClearAllContent()
    {
        foreach (var content in _loadedContentByName)
        {
            content.Value.ContentCollection.UnloadContent();

            if (content.Value.LoadedAssetBundle != null)
            {
                content.Value.LoadedAssetBundle.Unload(true);
            }
        }

        _allContent.Clear();
        _loadedContentByName.Clear();
    }

    public void LoadFromResources(string assetName)
    {
        // Drops everything from the first dot on, so "items.asset" and "items" share the key
        // "items", and "a.b.c" becomes "a".
        assetName = assetName.Split('.')[0];

        if (IsAssetBundleLoaded(assetName))
        {
            return;
        }
        // With the editor flag set, nothing is loaded or registered from Resources.
        if (GameManager.UseLocalAssetBundlesInEditor)
        {
            return;
        }


        string path = "Content/" + assetName;

        // Loads from Resources under Content/; the as-casts below yield null if the asset is
        // missing or of another type.
        Object temp = Resources.Load<Object>(path);

        LoadFromContentCollection(temp as CollectionType);
        // Here entries are loaded before registration, the reverse order of the bundle path, and
        // the record holds no bundle.
        RegisterLoadedAssetBundle(assetName, null, (temp as CollectionType));
    }

    public void RegisterLoadedAssetBundle(string key, AssetBundle assetBundle, CollectionType contentCollection)
    {
        // A duplicate key is rejected with an error and the first record stays.
        if (_loadedContentByName.ContainsKey(key))
        {
            DebugLog.LogError("Registering loaded asset bundle that's already been loaded: " + key + " " + assetBundle);
            return;
        }

        _loadedContentByName[key] = new LoadedContent { LoadedAssetBundle = assetBundle, ContentCollection = contentCollection };
    }

    public bool IsAssetBundleLoaded(string key)
    {
        return _loadedContentByName.ContainsKey(key);
    }

    protected void UnloadAssetBundleContent(string path)
    {
        // The key is lowercased before the lookup, so only records registered under a lowercase
        // name are found here.
        path = path.ToLower();
        if (!IsAssetBundleLoaded(path))
        {
            DebugLog.LogError("UnloadAssetBundleContent without loaded data: " + path);
            return;
        }

        // Entries are removed from _allContent first, then the bundle is unloaded together with
        // its loaded objects.
        UnloadContentCollection(_loadedContentByName[path].ContentCollection);
        _loadedContentByName[path].LoadedAssetBundle.Unload(true);
        _loadedContentByName.Remove(path);
    }

    public void LoadFromContentCollection(CollectionType contentCollection)
    {
        if (contentCollection == null)
        {
            DebugLog.LogError("Trying to load from null content collection");
            return;
        }

        // Each stored item raises a UIContentLoadedEvent carrying its key.
        foreach (var contentItem in contentCollection.ContentItems)
        {
            if (contentItem == null || string.IsNullOrEmpty(contentItem.ContentKey))
            {
                DebugLog.LogError("Content or Content ID null... Skipping item...");
                continue;
            }

            if (ContainsItemId(contentItem.ContentKey))
            {
                DebugLog.LogWarning("Content Manager: Duplicate key detected: " + contentItem.ContentKey + ". Will override content.");
            }

            _allContent[contentItem.ContentKey] = contentItem;
            
            Events.Instance.Raise(new UIContentLoadedEvent() { ContentID = contentItem.ContentKey });
        }

        // Called once after the loop, even when some items were skipped.
        contentCollection.OnContentAdded();
    }

    protected void UnloadContentCollection(CollectionType content)
    {
        if (content == null)
            return;
        foreach (var contentItem in content.ContentItems)
        {
            // Skips null items, empty keys and keys that are no longer present.
            if (contentItem == null || string.IsNullOrEmpty(contentItem.ContentKey) || !_allContent.ContainsKey(contentItem.ContentKey))
                continue;
            
            _allContent.Remove(contentItem.ContentKey);
        }
    }

    public ContentEntryType GetItem(string itemId)
    {
        // A missing id logs an error and returns null; GetSprite, GetPrefab and GetCharacterPrefab
        // rely on that null.
        if (!ContainsItemId(itemId))
        {
            DebugLog.LogError("Could not find Item Entry for requested Id: " + itemId);
            return null;
        }
        return _allContent[itemId];
    }

    public bool ContainsItemId(string itemId)
    {
        return _allContent.ContainsKey(itemId);
    }
    
    public Sprite GetSprite(string itemId)
    {
        Sprite sprite = null;
        // The as-cast turns both a missing item and an entry that is not an ItemEntry into null,
        // so the result is null in either case.
        var itemEntry = GetItem(itemId) as ItemEntry;
        if (itemEntry != null)
        {
            sprite = itemEntry.ItemSprite;
        }

        return sprite;
    }

    public GameObject GetPrefab(string itemId)
    {
        GameObject prefab = null;
        var itemEntry = GetItem(itemId) as ItemEntry;
        if (itemEntry != null)
        {
            prefab = itemEntry.Model;
        }

        return prefab;
    }
    
    public GameObject GetCharacterPrefab(Characters character)
    {
        GameObject prefab = null;
        // The lookup key is the enum member's name, as produced by ToString().
        var itemEntry = GetItem(character.ToString()) as CharacterItemEntry;
        if (itemEntry != null)
        {
            prefab = itemEntry.characterPrefab;
        }

        return prefab;
    }

    public string[] GetContentKeys()
    {
        // ToArray returns a new array, so the caller can keep it while content changes.
        return _allContent.Keys.ToArray();
    }

    /// <summary>
    /// Source record for one load: the bundle, which is null for Resources loads, and the
    /// collection.
    /// </summary>
    public class LoadedContent
    {
        public AssetBundle LoadedAssetBundle;
        public CollectionType ContentCollection;
    }
}
