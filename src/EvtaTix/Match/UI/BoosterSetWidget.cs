using System.Collections.Generic;
using EvtaTix.Match.Core;
using UnityEngine;

namespace EvtaTix.Match.UI
{
    /// <summary>
    /// The in-level booster bar: one booster button for each booster the level allows.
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
                button.Init(type);
                _buttons.Add(button);
            }
        }

        public void ButtonCleanup()
        {
            foreach (BoosterButtonComponent button in _buttons)
            {
                if (button != null)
                {
                    Destroy(button.gameObject);
                }
            }

            _buttons.Clear();
        }

        public BoosterButtonComponent GetBoosterButtonComponent(BoosterType type)
        {
            return _buttons.Find(button => button.BoosterButtonType == type);
        }
    }
}
