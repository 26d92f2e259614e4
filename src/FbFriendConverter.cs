using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Reads a Graph API friends answer into friends by id (issue I: Facebook friends).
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
		throw new NotImplementedException();
	}

	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		throw new NotSupportedException();
	}
}
