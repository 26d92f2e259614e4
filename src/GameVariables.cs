using System.Collections.Generic;

/// <summary>
/// Settings the server sends at start-up (the "variables" file).
/// </summary>
public class GameVariables
{
	public List<string> DisabledFeatures;
	public string AppStoreLink;
	public string GooglePlayLink;
}
