/*
 * Collection notice saying what was collected, where, and how to animate it. All data comes
 * through the constructor, with optional values defaulted.
 */
using EvtaTix.Match.Core;
using UnityEngine;


public class CollectEvent : GameEvent
{
    /// <summary>
    /// The default rotation is the all-zero quaternion, not Quaternion.identity; idx and total stay
    /// -1 unless a caller passes them.
    /// </summary>
    public CollectEvent(string name, Vector3 position, float delay = 0, string specialId = null, BoardPieceColor color = BoardPieceColor.NoColor, Quaternion rotation = new Quaternion(), bool skipTween = false, int idx = -1, int total = -1)
    {
        Name = name;
        Position = position;
        Delay = delay;
        SpecialId = specialId;
        Color = color;
        Rotation = rotation;
        SkipTween = skipTween;
        IndexOfMultipleEvents = idx;
        TotalEvents = total;
    }

    public string Name { get; set; }
    public Vector3 Position { get; set; }
    public float Delay { get; set; }
    public string SpecialId { get; set; }
    public BoardPieceColor Color { get; set; }
    public Quaternion Rotation { get; set; }
    
    public bool SkipTween { get; set; }
    public int IndexOfMultipleEvents { get; set; }
    public int TotalEvents { get; set; }
}
