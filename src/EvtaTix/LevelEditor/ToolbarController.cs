using UnityEngine;
using UnityEngine.UI;

namespace EvtaTix.LevelEditor
{
    /// <summary>
    /// A toolbar of the level editor: its toggles are its options, named after them, and one is on at a
    /// time. The option turned on (and at the start the one that is on) is announced by
    /// ToolbarOptionChangedEvent.
    /// </summary>
    public class ToolbarController : MonoBehaviour
    {
        private Toggle[] _options;

        private void Awake()
        {
            _options = GetComponentsInChildren<Toggle>(true);
            foreach (Toggle option in _options)
            {
                option.onValueChanged.AddListener(on =>
                {
                    if (on)
                    {
                        Select(option);
                    }
                });
            }
        }

        private void Start()
        {
            foreach (Toggle option in _options)
            {
                if (option.isOn)
                {
                    Select(option);
                    return;
                }
            }
        }

        private void Select(Toggle selected)
        {
            foreach (Toggle option in _options)
            {
                if (option != selected)
                {
                    option.isOn = false;
                }
            }

            Events.Instance.Raise(new ToolbarOptionChangedEvent { SelectedOption = selected.name, OriginatedWidget = this });
        }
    }
}
