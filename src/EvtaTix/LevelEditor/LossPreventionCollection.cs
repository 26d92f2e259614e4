/*
 * Editor widget for collection levels with three loss prevention fields: the collectible target,
 * the maximum on board and the initial count, each shown beside its base board value. PassValues
 * fills the fields and stores the panel and objective key. Each Assign method then validates its
 * own field and forwards a positive integer to the panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EvtaTix.LevelEditor
{
    public class LossPreventionCollection : MonoBehaviour
    {
        private LossPreventionPanel _lpPanel;
        private string              _objective;

        [SerializeField] private InputField _collectibleTargetInput;
        [SerializeField] private InputField _maxOnBoardInput;
        [SerializeField] private InputField _initialCountOnBoardInput;
        [SerializeField] private Text _collectibleTargetBaseAmount;
        [SerializeField] private Text _maxOnBoardBaseAmount;
        [SerializeField] private Text _initialCountBaseAmount;

        /// <summary>
        /// Must run before any Assign method, since they all use _lpPanel; only the target edit
        /// needs the objective key.
        /// </summary>
        public void PassValues(LossPreventionPanel lpPanel,string objective,int collectibleTarget, int maxOnBoard, int initialCountOnBoard, int collectibleTargetBaseAmount, int maxOnBoardBaseAmount, int initialCountBaseAmount)
        {
            _lpPanel                     = lpPanel;
            _objective                   = objective;
            _collectibleTargetInput.text = collectibleTarget.ToString();
            _maxOnBoardInput.text        = maxOnBoard.ToString();
            _initialCountOnBoardInput.text = initialCountOnBoard.ToString();
            _collectibleTargetBaseAmount.text = collectibleTargetBaseAmount.ToString();
            _maxOnBoardBaseAmount.text = maxOnBoardBaseAmount.ToString();
            _initialCountBaseAmount.text = initialCountBaseAmount.ToString();

        }

        public void AssignTargetAmount()
        {
            int value;
            // All three Assign methods validate the same way: "-2" or "x" resets the field to "1"
            // and returns without calling the panel, so the profile's stored value stays as it
            // was.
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

            _lpPanel.AssignLpCollectibleTarget(_objective, value);
        }

        public void AssignMaxAmount()
        {
            int value;
            if (!int.TryParse(_maxOnBoardInput.text, out value))
            {
                _maxOnBoardInput.text = "1";
                return;
            }

            if (value <= 0)
            {
                _maxOnBoardInput.text = "1";
                return;
            }

            // Max and initial count are single values on the loss prevention objective, so no
            // objective key is passed.
            _lpPanel.AssignLpCollectibleMax(value);
        }

        public void AssignInitialAmount()
        {
            int value;
            if (!int.TryParse(_initialCountOnBoardInput.text, out value))
            {
                _initialCountOnBoardInput.text = "1";
                return;
            }

            if (value <= 0)
            {
                _initialCountOnBoardInput.text = "1";
                return;
            }

            _lpPanel.AssignLpCollectibleInitial(value);
        }
    }
}
