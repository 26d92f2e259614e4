/*
 * Static shortcut to the GameManager's UI content manager; it returns null when no GameManager
 * singleton exists.
 */
using EvtaTix;

public class ContentManager
{
    public static BaseContentManager<ItemEntry, UIContentCollection> Instance
    {
        get
        {
            if (SingletonGameObject<GameManager>.Exists)
            {
                return SingletonGameObject<GameManager>.Instance.ContentManager;
            }
            else
            {
                return null;
            }
        }
    }
}
