using UnityEngine;
using Phoenix;
using Newtonsoft.Json;
using EvtaTix;
using EvtaTix.Utilities;

public class SocialProfile
{
    [JsonProperty("first_name")]
    public string FirstName { get; set; }
    [JsonProperty("last_name")]
    public string LastName { get; set; }
    public string Id { get; set; }
    /// <summary>
    /// Name is the first name plus the last name's first letter; LastName[0] throws on an empty or
    /// null last name.
    /// </summary>
    public string Name => FirstName + " " + LastName[0];
}
