/*
 * Holds a league reward bundle's id and quantity, both stored as strings.
 */
using EvtaTix.Utilities;
using SimpleJSON;


public class LeagueRewards
{
    public string BundleId;
    public string BundleQty;

    public LeagueRewards()
    {
    }
}
