/*
 * Sorts store items into inventory items and game bundles keyed by item id, and records the
 * numeric suffix of progression bundles.
 */
using System.Collections.Generic;
using EvtaTix.Constants;

public class EconomyDataLoadedEvent : GameEvent
{
}

public class EconomyData
{
    public Dictionary<string, StoreItem> InventoryItems;
    public Dictionary<string, StoreItem> GameBundles;
    public List<int> ProgressionBundleIds;

    public EconomyData()
    {
        InventoryItems = new Dictionary<string, StoreItem>();
        GameBundles = new Dictionary<string, StoreItem>();
        ProgressionBundleIds = new List<int>();
    }

    public void Reset()
    {
        InventoryItems.Clear();
        GameBundles.Clear();
        ProgressionBundleIds.Clear();
    }

    public void AddItem(StoreItem item)
    {
        // Items tagged IGNORE are dropped.
        if (item.Tags.Contains(ItemTag.IGNORE))
        {
            return;
        }

        if (item.Tags.Contains(ItemTag.BUNDLE) || item.Tags.Contains(ItemTag.ONE_TIME_BUNDLE))
        {
            GameBundles[item.ItemId] = item;
            
            // Contains is tested but the first prefix-length characters are removed, so the prefix
            // must start the id: the prefix followed by "12" adds 12, and a rest that is not
            // numeric makes int.Parse throw. Adding the same bundle twice appends its number
            // again.
            if (item.ItemId.Contains(Constants.ProgressionBundlePrefix))
            {
                string idx = item.ItemId.Remove(0, Constants.ProgressionBundlePrefix.Length);
                int num = int.Parse(idx);
                ProgressionBundleIds.Add(num);
            }
        }
        else
        {
            // Items are stored by id, so a repeated id replaces the earlier item.
            InventoryItems[item.ItemId] = item;
        }
    }
}
