/*
 * Editor panel that loads the current level profile and the current board's objectives, then lets
 * loss prevention colour weights and objectives be edited beside their base board values. Refresh
 * must run first: it caches the profile and base objective, fills the weight fields and opens the
 * section for the level's game mode. For the generic and collection modes, that setup also syncs
 * the loss prevention objectives with the base ones. The child widgets then call back into the
 * Assign methods, which write straight into the cached profile.
 */
using UnityEngine;
using EvtaTix.Match.Core;
using UnityEngine.UI;

namespace EvtaTix.LevelEditor
{
    public class LossPreventionPanel : MonoBehaviour
    {
        /// <summary>
        /// Cached by Refresh; every Assign method writes through this reference, so each one throws
        /// a NullReferenceException if Refresh has not run.
        /// </summary>
        private SingleLevelProfile _profile;
        /// <summary>
        /// Objectives of the board at CurrentBoardIdx, used as the key set and base amounts that
        /// the loss prevention objectives are matched to.
        /// </summary>
        private LevelObjective _baseObjective;
        /// <summary>
        /// Parsed weights that mirror the input fields; AssignWeights overwrites them through
        /// TryParse even when the parsed value is then rejected.
        /// </summary>
        private float _redWeight;
        private float _blueWeight;
        private float _yellowWeight;
        private float _greenWeight;
        private float _orangeWeight;
        private float _purpleWeight;

        [SerializeField] private InputField _redWeightInput;
        [SerializeField] private InputField _blueWeightInput;
        [SerializeField] private InputField _yellowWeightInput;
        [SerializeField] private InputField _greenWeightInput;
        [SerializeField] private InputField _orangeWeightInput;
        [SerializeField] private InputField _purpleWeightInput;

        [SerializeField] private Text _baseRedWeight;
        [SerializeField] private Text _baseBlueWeight;
        [SerializeField] private Text _baseYellowWeight;
        [SerializeField] private Text _baseGreenWeight;
        [SerializeField] private Text _baseOrangeWeight;
        [SerializeField] private Text _basePurpleWeight;

        [SerializeField] private GameObject _contentPanel;
        [SerializeField] private GameObject _genericObjectiveContent;
        [SerializeField] private GameObject _genericObjectiveParent;
        [SerializeField] private GameObject _collectionObjectives;
        [SerializeField] private GameObject _clearObjectives;
        [SerializeField] private GameObject _lossPreventionGenericObjective;
        [SerializeField] private Transform  _genericObjectivesContent;

        public void Refresh()
        {
            _profile = SingletonObject<LevelManager>.Instance.CurrentLevelInfo;
            _baseObjective = SingletonObject<LevelManager>.Instance.CurrentLevelInfo.LevelBoards[SingletonGameObject<LevelEditorManager>.Instance.CurrentBoardIdx].BoardObjectives;
            // Every section is hidden first, so only the one picked by the game-mode switch below
            // is visible; GameMode.None leaves them all hidden.
            foreach(Transform child in _contentPanel.transform)
            {
                child.gameObject.SetActive(false);
            }
            
            if (_profile.LossPreventionColorWeights != null)
            {
                // The array is read in the order blue, red, yellow, orange, green, purple, which
                // differs from the field order; it must already hold at least six entries.
                _blueWeight = _profile.LossPreventionColorWeights[0];
                _redWeight = _profile.LossPreventionColorWeights[1];
                _yellowWeight = _profile.LossPreventionColorWeights[2];
                _orangeWeight = _profile.LossPreventionColorWeights[3];
                _greenWeight = _profile.LossPreventionColorWeights[4];
                _purpleWeight = _profile.LossPreventionColorWeights[5];
            }
            else
            {
                // A missing array is created on the profile itself with six zeroes, so
                // AssignWeights has a slot to write for each colour.
                _profile.LossPreventionColorWeights = new float[6];
                _blueWeight = _redWeight = _yellowWeight = _orangeWeight = _greenWeight = _purpleWeight = 0;
            }

            _redWeightInput.text = _redWeight.ToString();
            _blueWeightInput.text = _blueWeight.ToString();
            _yellowWeightInput.text = _yellowWeight.ToString();
            _greenWeightInput.text = _greenWeight.ToString();
            _orangeWeightInput.text = _orangeWeight.ToString();
            _purpleWeightInput.text = _purpleWeight.ToString();

            // The base weights come from the current board and use the same six-slot colour order,
            // so each base label lines up with its input.
            float[] values = _profile.LevelBoards[SingletonGameObject<LevelEditorManager>.Instance.CurrentBoardIdx]
                    .ColorWeights;
            _baseBlueWeight.text    = values[0].ToString();
            _baseRedWeight.text     = values[1].ToString();
            _baseYellowWeight.text  = values[2].ToString();
            _baseOrangeWeight.text  = values[3].ToString();
            _baseGreenWeight.text   = values[4].ToString();
            _basePurpleWeight.text  = values[5].ToString();

            // ClearBehindBoard only reveals its section; no objective sync is done for it here.
            switch (_profile.GameType)
            {
                case GameMode.None:
                    break;
                case GameMode.Generic:
                    InitGeneric();
                    break;
                case GameMode.Collection:
                    InitCollectible();
                    break;
                case GameMode.ClearBehindBoard:
                    _clearObjectives.SetActive(true);
                    break;
            }
        }

        public void AssignWeights()
        {
            // A weight is stored only if it parses as a float of zero or more. Otherwise the field
            // shows "0" and the profile slot keeps its previous value, so "-1" or "abc" leave slot
            // 0 unchanged.
            if (float.TryParse(_blueWeightInput.text, out _blueWeight) && _blueWeight >= 0)
            {
                _profile.LossPreventionColorWeights[0] = _blueWeight;
            }
            else
            {
                _blueWeightInput.text = "0";
            }

            if (float.TryParse(_redWeightInput.text, out _redWeight) && _redWeight >= 0)
            {
                _profile.LossPreventionColorWeights[1] = _redWeight;
            }
            else
            {
                _redWeightInput.text = "0";
            }

            if (float.TryParse(_yellowWeightInput.text, out _yellowWeight) && _yellowWeight >= 0)
            {
                _profile.LossPreventionColorWeights[2] = _yellowWeight;
            }
            else
            {
                _yellowWeightInput.text = "0";
            }

            if (float.TryParse(_orangeWeightInput.text, out _orangeWeight) && _orangeWeight >= 0)
            {
                _profile.LossPreventionColorWeights[3] = _orangeWeight;
            }
            else
            {
                _orangeWeightInput.text = "0";
            }

            if (float.TryParse(_greenWeightInput.text, out _greenWeight) && _greenWeight >= 0)
            {
                _profile.LossPreventionColorWeights[4] = _greenWeight;
            }
            else
            {
                _greenWeightInput.text = "0";
            }

            if (float.TryParse(_purpleWeightInput.text, out _purpleWeight) && _purpleWeight >= 0)
            {
                _profile.LossPreventionColorWeights[5] = _purpleWeight;
            }
            else
            {
                _purpleWeightInput.text = "0";
            }
        }

        /// <summary>
        /// Makes the loss prevention objective keys match the base objective keys. Missing keys are
        /// added with amount 1 and extra keys are removed; kept keys keep their amounts.
        /// </summary>
        private void FlushAndUpdateObjectives()
        {
            if (_profile.LossPreventionObjectives == null)
            {
                _profile.LossPreventionObjectives = new LevelObjective();
            }

            // A missing or empty dictionary is rebuilt from the base keys, all set to 1.
            if (_profile.LossPreventionObjectives.Objectives == null || _profile.LossPreventionObjectives.Objectives.Count == 0)
            {
                _profile.LossPreventionObjectives.Objectives = new System.Collections.Generic.Dictionary<string, int>();
                foreach(var kvp in _baseObjective.Objectives)
                {
                    _profile.LossPreventionObjectives.Objectives.Add(kvp.Key, 1);
                }
            }
            else
            {
                //Clean extra objectives
                System.Collections.Generic.List<string> keysToRemove = new System.Collections.Generic.List<string>();
                // Keys are collected first and removed afterwards, because a Dictionary cannot be
                // modified while it is being enumerated. For example, base {a, b} and loss
                // prevention {b: 3, c: 2} end as {b: 3, a: 1}.
                foreach (var kvp in _profile.LossPreventionObjectives.Objectives)
                {
                    if (!_baseObjective.Objectives.ContainsKey(kvp.Key))
                    {
                        keysToRemove.Add(kvp.Key);
                    }
                }

                foreach (string key in keysToRemove)
                {
                    _profile.LossPreventionObjectives.Objectives.Remove(key);
                }

                //and make sure that it has all necessary variables
                foreach (var kvp in _baseObjective.Objectives)
                {
                    if (!_profile.LossPreventionObjectives.Objectives.ContainsKey(kvp.Key))
                    {
                        _profile.LossPreventionObjectives.Objectives.Add(kvp.Key, 1);
                    }
                }
            }
        }

        public void InitGeneric()
        {
            // Destroys every child of _genericObjectiveContent; Unity carries out Destroy at the
            // end of the frame, so the children still exist for the rest of this call.
            foreach (Transform go in _genericObjectiveContent.transform)
            {
                Destroy(go.gameObject);
            }

            _genericObjectiveParent.SetActive(true);

            // Runs before the loop so every loss prevention key also exists in the base
            // objectives, which the _baseObjective lookup below depends on.
            FlushAndUpdateObjectives();

            foreach (var kvp in _profile.LossPreventionObjectives.Objectives)
            {
                // Creates one row per objective and passes it this panel for callbacks, the
                // current loss prevention amount, the base amount and the key.
                GameObject entry = Instantiate(_lossPreventionGenericObjective, _genericObjectivesContent);
                var init = entry.GetComponent<LossPreventionGenericObjective>();
                init.PassValues(this, kvp.Value, _baseObjective.Objectives[kvp.Key], kvp.Key);
            }
        }

        public void InitCollectible()
        {
            _collectionObjectives.SetActive(true);
            FlushAndUpdateObjectives();

            // The same LossPreventionCollection component receives every key, so each call
            // overwrites the previous one and the fields end up showing the last key in
            // enumeration order.
            foreach (var kvp in _profile.LossPreventionObjectives.Objectives)
            {
                _collectionObjectives.GetComponent<LossPreventionCollection>().PassValues(this, kvp.Key, kvp.Value,
                                                                                          _profile.
                                                                                          LossPreventionObjectives.
                                                                                          CollectibleMaxAllowedOnBoard,
                                                                                          _profile.
                                                                                          LossPreventionObjectives.
                                                                                          CollectibleInitalCount,
                                                                                          _baseObjective.Objectives[
                                                                                              kvp.Key],
                                                                                          _baseObjective.
                                                                                          CollectibleMaxAllowedOnBoard,
                                                                                          _baseObjective.
                                                                                          CollectibleInitalCount);
            }
        }

        /// <summary>
        /// Used by generic rows. The indexer adds the key if it is absent or overwrites it, and
        /// LossPreventionObjectives must already exist, which FlushAndUpdateObjectives ensures.
        /// </summary>
        public void AssignObjective(string objectiveName, int amount)
        {
            _profile.LossPreventionObjectives.Objectives[objectiveName] = amount;
        }

        public void AssignLpCollectibleTarget(string objectiveName, int targetAmount)
        {
            _profile.LossPreventionObjectives.Objectives[objectiveName] = targetAmount;
        }

        /// <summary>
        /// This method and AssignLpCollectibleMax set single values on the loss prevention
        /// objective rather than a per-key amount.
        /// </summary>
        public void AssignLpCollectibleInitial(int initialAmount)
        {
            _profile.LossPreventionObjectives.CollectibleInitalCount = initialAmount;
        }

        public void AssignLpCollectibleMax(int maxAmount)
        {
            _profile.LossPreventionObjectives.CollectibleMaxAllowedOnBoard = maxAmount;
        }

        /// <summary>
        /// Called by LossPreventionCollectibleFollowing; an amount of 4 leaves the objective entry,
        /// the initial count and the max on board all at 4.
        /// </summary>
        public void AssignLpCollectibleFollowing(string objectiveName, int amount)
        {
            _profile.LossPreventionObjectives.Objectives[objectiveName] = amount;
            //collectibleObjective following sets both of these to the same value
            _profile.LossPreventionObjectives.CollectibleInitalCount    = amount;
            _profile.LossPreventionObjectives.CollectibleMaxAllowedOnBoard = amount;
        }
    }
}
