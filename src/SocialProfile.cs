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
    /// Name is the first name plus the last name's first letter; an empty or null last name
    /// gives the first name alone.
    /// </summary>
    public string Name => string.IsNullOrEmpty(LastName) ? FirstName : FirstName + " " + LastName[0];
}
