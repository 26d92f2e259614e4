/// <summary>
/// Data-free event; subscribers respond only to it being raised.
/// </summary>
public class MapSceneLoadedEvent : GameEvent { }
