/*
 * Edits one collectible target shown beside its base amount, and hands a validated value to the
 * loss prevention panel, which applies it to the target, initial count and max on board together.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EvtaTix.LevelEditor
{
    public class LossPreventionCollectibleFollowing : MonoBehaviour
    {
        private LossPreventionPanel _lpPanel;
        private string              _objective;

        [SerializeField] private InputField _collectibleTargetInput;
        [SerializeField] private Text       _collectibleTargetBaseAmount;

        public void PassValues(LossPreventionPanel lpPanel, string objective, int collectibleTarget, int collectibleTargetBaseAmount)
        {
            _lpPanel                     = lpPanel;
            _objective                   = objective;
            _collectibleTargetInput.text = collectibleTarget.ToString();
            _collectibleTargetBaseAmount.text = collectibleTargetBaseAmount.ToString();
        }

        public void AssignTargetAmount()
        {
            int value;
            // Text that is not an integer or is not positive is reset to "1" without notifying the
            // panel, so the stored value stays unchanged.
            if (!int.TryParse(_collectibleTargetInput.text, out value))
            {
                _collectibleTargetInput.text = "1";
                return;
            }

            if (value <= 0)
            {
                _collectibleTargetInput.text = "1";
                return;
            }

            _lpPanel.AssignLpCollectibleFollowing(_objective, value);
        }
    }
}
