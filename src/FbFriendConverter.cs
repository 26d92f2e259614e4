/*
 * ReadJson loads the whole answer, takes the data array under friends, or under invitable_friends
 * when friends is absent. It maps each entry's id, name and nested picture url into a dictionary
 * keyed by id. Writing is switched off.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Reads a Graph API answer holding a friends or invitable_friends list into friends by id.
/// </summary>
public class FbFriendConverter : JsonConverter
{
	public override bool CanWrite
	{
		get { return false; }
	}

	public override bool CanConvert(Type objectType)
	{
		return objectType == typeof(Dictionary<string, FbFriend>);
	}

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
	{
		JObject answer = JObject.Load(reader);
		var friends = new Dictionary<string, FbFriend>();
		foreach (JToken entry in (answer["friends"] ?? answer["invitable_friends"])["data"])
		{
			var friend = new FbFriend
			{
				Id = (string)entry["id"],
				Name = (string)entry["name"],
				Picture = new FbPicture { Url = (string)entry["picture"]["data"]["url"] }
			};
			// Indexer assignment keeps the last entry for a repeated id, where Add would throw.
			friends[friend.Id] = friend;
		}
		return friends;
	}

	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		throw new NotSupportedException();
	}
}
