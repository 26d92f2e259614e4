/// <summary>
/// Raised when a file could not be written because the device's storage is full.
/// </summary>
public class DiskFullError : GameEvent
{
}
