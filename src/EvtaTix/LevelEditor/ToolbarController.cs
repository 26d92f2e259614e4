using UnityEngine;

namespace EvtaTix.LevelEditor
{
    /// <summary>
    /// A toolbar of the level editor; a change of its option is announced by ToolbarOptionChangedEvent.
    /// </summary>
    public class ToolbarController : MonoBehaviour
    {
    }
}
