/*
 * Match scoring event; the static Scores table gives base points for each Type, so
 * Scores[Type.Match4] is 200.
 */
using System;
using System.Collections.Generic;

public class MatchEvent : AnalyzedGameEvent<MatchEvent>
{
    public MatchEvent() { }

    public enum Type
    {
        Destroy = 0,
        Match3 = 1,
        LayerRemoval = 2,
        RegularBlocker = 3,
        Match4 = 4,
        MatchL = 5,
        Match5 = 6,
        Match6 = 7,
        Collect = 8,
        SpecialBonus = 9
    };

	/// <summary>
	/// Keys are boxed enums, so lookups must use MatchEvent.Type values; every Type member has an
	/// entry.
	/// </summary>
	public static Dictionary<Enum,int> Scores = new Dictionary<Enum,int>() { 
		{ Type.Destroy, 25 }, 
		{ Type.Match3, 75 }, 
		{ Type.Match4, 200 },
		{ Type.MatchL, 350 },
		{ Type.Match5, 500 },
        { Type.Match6, 1000 },
		{ Type.LayerRemoval, 100 }, 
		{ Type.RegularBlocker, 100 },
        { Type.Collect, 750},
        { Type.SpecialBonus, 500},
    };

    public int Multipler { get; set; }
}
