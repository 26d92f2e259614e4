/*
 * Reads the server's daily spin JSON into a DailySpinStatus by hand and supports reading only. It
 * returns null unless both spinCount and availableSpins are present. It then builds one
 * SpinConfiguration for each availableSpins element, from that element's optional "cost" map and
 * from the "rewardMap" of each entry in its "rewardTable".
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class DailySpinStatusConverter : JsonConverter
{
    public override bool CanRead
    {
        get { return true; }
    }

    public override bool CanWrite
    {
        get { return false; }
    }

    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(DailySpinStatus);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        // Loads the whole object so that keys can be checked before anything is read.
        JObject jsonObject = JObject.Load(reader);

        if (jsonObject["spinCount"] == null || jsonObject["availableSpins"] == null)
        {
            return null;
        }

        var status = new DailySpinStatus();

        status.SpinCount = jsonObject["spinCount"].Value<int>();
        status.LastSpinTimeInMs = jsonObject["lastSpinTime"].Value<long>();

        JArray configArray = (JArray)jsonObject["availableSpins"];

        var length = configArray.Count;

        for (var i = 0; i < length; i++)
        {
            var spinConfig = new SpinConfiguration();
            if (configArray[i]["cost"] != null)
            {
                // Without a "cost" key the spin keeps the empty map from its constructor.
                spinConfig.Cost = configArray[i]["cost"].ToObject<Dictionary<string, int>>();
            }

            JArray rewardTableArray = (JArray)configArray[i]["rewardTable"];
            // Each spin is read as having a "rewardTable" array whose entries each hold a
            // "rewardMap"; for example, {"rewardTable":[{"rewardMap":{"x":5}}]} adds the one map
            // {x:5}.
            for (var j = 0; j < rewardTableArray.Count; j++)
            {
                var rewardMap = rewardTableArray[j]["rewardMap"].ToObject<Dictionary<string, int>>();
                spinConfig.RewardTable.Add(rewardMap);
            }
            
            status.AvailableSpins.Add(spinConfig);
        }

        return status;
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        // CanWrite is false, so Json.NET does not call this when serializing.
        throw new NotSupportedException();
    }
}
