using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Reads a Graph API app-requests answer into requests by id (issue I: life requests and inbox).
/// </summary>
public class FbRequestConverter : JsonConverter
{
	public override bool CanWrite
	{
		get { return false; }
	}

	public override bool CanConvert(Type objectType)
	{
		return objectType == typeof(Dictionary<string, FbRequest>);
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
