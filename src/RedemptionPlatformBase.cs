using GameSparks.Platforms;

/// <summary>
/// The game's GameSparks platform component, which GameSparksRedemptionUnity puts in place of the
/// SDK's default one; it connects with the SDK's device id and OS.
/// </summary>
public class RedemptionPlatformBase : PlatformBase
{
}
