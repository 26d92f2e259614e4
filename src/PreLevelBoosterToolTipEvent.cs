/// <summary>
/// Tooltip event carrying the level number at which something unlocks.
/// </summary>
public class PreLevelBoosterToolTipEvent : GameEvent {

    public PreLevelBoosterToolTipEvent(int unlocksAtLevel) {
        UnlocksAtLevel = unlocksAtLevel;
    }

    public int UnlocksAtLevel;
}
