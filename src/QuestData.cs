using System.Collections.Generic;

/// <summary>
/// One quest of a region as the region data lists it.
/// </summary>
public class QuestData
{
    public string LocalizedTitleKey { get; set; }

    public string QuestContentId { get; set; }

    public int EnergyCost { get; set; }

    /// <summary>
    /// The ids of the parts of a multi-part quest, in order; empty or null for a single quest.
    /// </summary>
    public List<string> MultiParts { get; set; }
}
