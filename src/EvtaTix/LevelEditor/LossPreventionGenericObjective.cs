/*
 * One row of the generic loss prevention list. It shows an objective name, its base amount and an
 * editable loss prevention amount, and pushes valid edits back to the panel under that name.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EvtaTix.LevelEditor
{
    public class LossPreventionGenericObjective : MonoBehaviour
    {
        private LossPreventionPanel _lpPanel;
        private int                 _amount;
        private string              _objectiveName;

        [SerializeField] private InputField _amountInput;
        [SerializeField] private Text       _objectiveText;
        [SerializeField] private Text       _baseAmount;

        public void PassValues(LossPreventionPanel lpPanel, int amount, int baseAmount, string objectiveName)
        {
            _amount              = amount;
            _baseAmount.text     = baseAmount.ToString();
            _objectiveName       = objectiveName;
            _objectiveText.text  = _objectiveName;
            _lpPanel             = lpPanel;
            _amountInput.text    = _amount.ToString();
        }

        public void AssignNewValue()
        {
            int value;
            // Non-integer or non-positive input resets the field to "1" and returns early, so
            // _amount and the profile keep their last valid value.
            if (!int.TryParse(_amountInput.text, out value))
            {
                _amountInput.text = "1";
                return;
            }

            if (value <= 0)
            {
                _amountInput.text = "1";
                return;
            }

            _amount = value;
            _lpPanel.AssignObjective(_objectiveName, _amount);
        }
    }
}
