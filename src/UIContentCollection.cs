/// <summary>
/// The content asset of interface items (sprites and models by key).
/// </summary>
public class UIContentCollection : ContentCollection<ItemEntry>
{
}
