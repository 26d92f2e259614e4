/*
 * Level editor events. Three carry no data, while CustomSpawnSettingEvent names a board cell by
 * Row and Column with IsSet and Viewing flags.
 */
namespace EvtaTix.LevelEditor
{
    public class BoardChangesEvent : GameEvent
    {
        public BoardChangesEvent() { }
    }

    public class LevelEditorBoardUnloadEvent : GameEvent
    {
        public LevelEditorBoardUnloadEvent() { }
    }

    public class CustomSpawnSettingEvent : GameEvent
    {
        public CustomSpawnSettingEvent() { }
        public int Row;
        public int Column;
        public bool IsSet { get; set; }
        public bool Viewing { get; set; }
    }

    public class LevelChangesEvent : GameEvent
    {
        public LevelChangesEvent() { }
    }
}
