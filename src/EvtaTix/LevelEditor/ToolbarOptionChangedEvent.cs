/*
 * Reports the option chosen on a toolbar and the ToolbarController it came from.
 */
using UnityEngine;

namespace EvtaTix.LevelEditor
{
    public class ToolbarOptionChangedEvent : GameEvent
    {
        public ToolbarOptionChangedEvent() { }

        public string SelectedOption { get; set; }
        public ToolbarController OriginatedWidget {get; set; }
    }
}
