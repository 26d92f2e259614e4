/// <summary>
/// An event with no data; the store popup closes itself when one is raised.
/// </summary>
public class StorePurchaseSuccessEvent : GameEvent { }
