/// <summary>
/// Local notifications; the value is the notification's id on the device.
/// </summary>
public enum LocalNotifType
{
	Invalid = -1,
	none = 0,
	Lives = 1,
	TwentyFourHour = 2,
	SevenDay = 3,
	DailySpin = 4
}
