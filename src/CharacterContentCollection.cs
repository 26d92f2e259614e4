/// <summary>
/// The content asset of the map's characters (their prefabs by character name).
/// </summary>
public class CharacterContentCollection : ContentCollection<CharacterItemEntry>
{
}
