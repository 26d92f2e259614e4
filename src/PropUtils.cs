/// <summary>
/// Ownership and equip lookups for prop configurations in the player's data.
/// </summary>
public static class PropUtils
{
    public static string GetInventoryItemName(string propName, int configIdx)
    {
        return propName + "_" + configIdx;
    }

    public static bool IsOwned(string propName, int configIdx)
    {
        return SingletonGameObject<PlayerPersistenceManager>.Instance.GetItemBalance(GetInventoryItemName(propName, configIdx)) > 0;
    }

    /// <summary>
    /// 0 when no configuration is equipped.
    /// </summary>
    public static int GetEquippedConfig(string propName)
    {
        int configIdx;
        SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerData.EquippedItems.TryGetValue(propName, out configIdx);
        return configIdx;
    }
}
