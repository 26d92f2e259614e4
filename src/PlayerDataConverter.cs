/*
 * Read-only Json.NET converter that builds a PlayerData from a response object. The scriptData
 * object supplies the regular fields, and the virtualGoods and currencies objects, when present,
 * replace the inventory and currency. Writing is not supported.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class PlayerDataConverter : JsonConverter
{
    public override bool CanRead => true;
    public override bool CanWrite => false;

    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(PlayerData);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        var obj = JObject.Load(reader);

        PlayerData playerData;
        
        var scriptData = (JObject)obj["scriptData"];
        // Without scriptData the result is a fresh PlayerData, with full lives and empty
        // collections from its constructor.
        if (scriptData != null)
        {
            playerData = scriptData.ToObject<PlayerData>();
        }
        else
        {
            playerData = new PlayerData();
        }
        
        // current items
        var inventory = (JObject)obj["virtualGoods"];
        if (inventory != null)
        {
            // Overwrites whatever inventory scriptData held; each value must convert to an int.
            playerData.PlayerInventory = inventory.ToObject<SortedDictionary<string, int>>();
        }
        
        // currency summary
        var currency = (JObject)obj["currencies"];
        if (currency != null)
        {
            playerData.Currency = currency.ToObject<SortedDictionary<string, int>>();	
        }
        
        return playerData;
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        throw new NotSupportedException();
    }
}
