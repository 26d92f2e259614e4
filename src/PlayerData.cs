/*
 * Holds the player's saved profile: lives and timers, progress, completed quests and tutorials,
 * and string-keyed counts for event levels, currency, inventory and equipped items. GetHash
 * serializes the whole object with Json.NET and returns a Base64 MD5 digest of it.
 * ParseInventoryReturn merges a JSON response into the PlayerData owned by
 * PlayerPersistenceManager, then raises lives and inventory update events.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using EvtaTix.Constants;
using Newtonsoft.Json;

public class PlayerData
{
    public PlayerData()
    {
        PlayerName = string.Empty;
        // A new profile starts at full lives.
        MaxLives = Constants.MAX_LIVES;
        CurrentLives = Constants.MAX_LIVES;
        CompletedQuests = new List<string>();
        CompletedFTUEs = new List<string>();
        // Sorted dictionaries keep keys in order, so the same contents always serialize to the
        // same JSON for GetHash.
        MaxEventLevels = new SortedDictionary<string, int>();
        Currency = new SortedDictionary<string, int>();
        PlayerInventory = new SortedDictionary<string, int>();
        EquippedItems = new SortedDictionary<string, int>();
        ActiveSubscriptionProduct = string.Empty;
    }

    public string PlayerName { get; set; }

    public int MaxLives { get; set; }

    public int CurrentLives { get; set; }
    
    public int BoosterLives { get; set; }

    public long NextLifeMs { get; set; }
    
    public long UnlimitedLivesMs { get; set; }

    public int MaxLevelId { get; set; }

    public int MaxRegionId { get; set; }

    public List<string> CompletedQuests { get; set; }
    
    public List<string> CompletedFTUEs { get; set; }

    public SortedDictionary<string, int> MaxEventLevels { get; set; }

    public SortedDictionary<string, int> Currency { get; set; }
    
    public SortedDictionary<string, int> PlayerInventory { get; set; }

    public SortedDictionary<string, int> EquippedItems { get; set; }
    
    public string ActiveSubscriptionProduct
    {
        get;
        set;
    }
    
    public string GetHash()
    {
        // Every serialized property feeds the hash, so a change to any count, list or name changes
        // the result.
        string serializeObject = JsonConvert.SerializeObject(this);
        var dataBytes = Encoding.UTF8.GetBytes(serializeObject);
        using (var md5 = MD5.Create())
        {
            var hashedData = md5.ComputeHash(dataBytes);
            // An MD5 digest is 16 bytes, so the returned string is always 24 Base64 characters.
            return System.Convert.ToBase64String(hashedData);
        }
    }

    public static void ParseInventoryReturn(string json)
    {
        // Only the template's types matter to the deserializer; the nullable fields come back null
        // when their key is missing, so only keys present in the response overwrite stored lives
        // values.
        var template = new
        {
            currentLives = (int? ) SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerData.CurrentLives,
            maxLives =  (int? ) SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerData.MaxLives,
            nextLifeMs = (long?)SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerData.NextLifeMs,
            unlimitedLivesMs = (long?)SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerData.UnlimitedLivesMs,
            activeSubscriptionProduct = string.Empty,
            inventory = new SortedDictionary<string, int>(),
            currency = new {
                named = new SortedDictionary<string, int>()
            }
        };

        var result = JsonConvert.DeserializeAnonymousType(json, template);

        if (result.currentLives != null)
            SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerData.CurrentLives = result.currentLives.Value;

        if (result.maxLives != null)
            SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerData.MaxLives = result.maxLives.Value;
        
        if (result.nextLifeMs != null)
            SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerData.NextLifeMs = result.nextLifeMs.Value;

        if (result.unlimitedLivesMs != null)
            SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerData.UnlimitedLivesMs = result.unlimitedLivesMs.Value;
        
        // Raised before inventory and currency are updated, so listeners of this event still see
        // the old inventory.
        Events.Instance.Raise(new PlayerLivesUpdatedEvent());
        
        // Replaces the stored dictionary rather than merging, so items absent from the response
        // are dropped.
        if (result.inventory != null)
           SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerData.PlayerInventory = result.inventory;
        
        // Currency is read from a nested named object, e.g. {"currency":{"named":{"coins":5}}}
        // leaves Currency with the single entry coins = 5.
        if (result.currency?.named != null)
            SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerData.Currency = result.currency.named;
        
        if (result.activeSubscriptionProduct != null)
            SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerData.ActiveSubscriptionProduct = result.activeSubscriptionProduct;
        SingletonGameObject<GameManager>.Instance.SubscriptionsManager.IsSubscriptionActive = result.activeSubscriptionProduct != null;

        Events.Instance.Raise(new PlayerInventoryUpdatedEvent());
    }
}
