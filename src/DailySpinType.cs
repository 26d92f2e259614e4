/// <summary>
/// The day's spins in order; the value is the spin number sent to the server (free spin first).
/// </summary>
public enum DailySpinType
{
	NONE = 0,
	FREE_SPIN = 1,
	PAID_SPIN_1 = 2,
	PAID_SPIN_2 = 3,
	PAID_SPIN_3 = 4
}
