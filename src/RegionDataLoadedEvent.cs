/// <summary>
/// Raised once the map regions' data is loaded; carries no data.
/// </summary>
public class RegionDataLoadedEvent : GameEvent { }
