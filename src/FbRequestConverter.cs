/*
 * Reads a Graph API app-requests answer, whose "data" array lists the requests, into a dictionary
 * of FbRequest by id. It only reads; WriteJson throws.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Reads a Graph API app-requests answer into requests by id; each request's data is the game's FbData
/// as JSON text.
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
		JObject answer = JObject.Load(reader);
		var requests = new Dictionary<string, FbRequest>();
		foreach (JToken entry in answer["data"])
		{
			JToken from = entry["from"];
			// The sender's name is first and last name joined by a space. The entry's "data" field
			// holds JSON text, so it is parsed a second time into FbData.
			var request = new FbRequest
			{
				Id = (string)entry["id"],
				Message = (string)entry["message"],
				From = new FbFriend { Id = (string)from["id"], Name = (string)from["first_name"] + " " + (string)from["last_name"] },
				Data = JsonConvert.DeserializeObject<FbData>((string)entry["data"])
			};
			// The indexer rather than Add means a repeated id keeps the later entry instead of
			// throwing.
			requests[request.Id] = request;
		}
		return requests;
	}

	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		throw new NotSupportedException();
	}
}
