/*
 * Init first calls ButtonCleanup, which drops the earlier buttons and the inventory listener, then
 * builds one button per listed type and subscribes again. Calling Init a second time therefore
 * rebuilds the bar with a single subscription rather than a doubled one. The _buttons list is
 * shared by the lookup by type and by the refresh that runs on each inventory event.
 */
using System.Collections.Generic;
using EvtaTix.Match.Core;
using UnityEngine;

namespace EvtaTix.Match.UI
{
    /// <summary>
    /// The in-level booster bar: one booster button for each booster the level allows, each named after
    /// its booster. The buttons show the player's balance again whenever the inventory changes.
    /// </summary>
    public class BoosterSetWidget : MonoBehaviour
    {
        private List<BoosterButtonComponent> _buttons = new List<BoosterButtonComponent>();

        public void Init(List<BoosterType> boosters)
        {
            ButtonCleanup();
            foreach (BoosterType type in boosters)
            {
                BoosterButtonComponent button = UIManager.Instance.AddComponent<BoosterButtonComponent>(gameObject);
                button.name = type.ToString();
                button.Init(type);
                _buttons.Add(button);
            }

            Events.Instance.AddListener<PlayerInventoryUpdatedEvent>(OnPlayerInventoryUpdated);
        }

        public void ButtonCleanup()
        {
            // Removing the listener before Init adds it again keeps the handler registered only
            // once.
            Events.Instance.RemoveListener<PlayerInventoryUpdatedEvent>(OnPlayerInventoryUpdated);
            foreach (BoosterButtonComponent button in _buttons)
            {
                // Unity's overloaded null check skips buttons whose objects were already
                // destroyed.
                if (button != null)
                {
                    Destroy(button.gameObject);
                }
            }

            _buttons.Clear();
        }

        public BoosterButtonComponent GetBoosterButtonComponent(BoosterType type)
        {
            // Yields null when no button has this type; with a type listed twice, the first button
            // wins.
            return _buttons.Find(button => button.BoosterButtonType == type);
        }

        private void OnPlayerInventoryUpdated(PlayerInventoryUpdatedEvent evt)
        {
            foreach (BoosterButtonComponent button in _buttons)
            {
                button.Refresh();
            }
        }
    }
}
