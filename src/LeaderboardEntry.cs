/*
 * One leaderboard row parsed from server JSON; Rank starts at 1.
 */
using Newtonsoft.Json;

public class LeaderboardEntry
{
    public string Name { get; set; }

    public int Score { get; set; }

    public int Level { get; set; }

    public int Rank { get; set; }

    public string UserId { get; set; }
}
