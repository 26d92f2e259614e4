/*
 * This editor panel edits the current board's "JELLY_BLOCKER" objective target. OnEnable binds to
 * the selected board's objectives and DrawUI shows the value, creating it if missing. OnInputEnd
 * parses the field back into the objective. CountAllLayers fills the target with the total layer
 * count of MLayeredBehindBoardBlocker pieces behind the board.
 */
using EvtaTix.Match.Core;
using UnityEngine;
using UnityEngine.UI;

namespace EvtaTix.LevelEditor
{
    public class ClearBehindBoardSetting : MonoBehaviour
    {
        [SerializeField]
        private InputField _targetInput;

        private BoardProfile _currentBoard;

        private LevelObjective _currentObjective;

        void OnEnable()
        {
            SingleLevelProfile currentLevel = LevelManager.Instance.CurrentLevelInfo;
            _currentBoard = currentLevel.LevelBoards[LevelEditorManager.Instance.CurrentBoardIdx];
            _currentObjective = _currentBoard.BoardObjectives;
            DrawUI();
        }

        private void DrawUI()
        {
            // Missing keys get a target of 0 on first display, so merely opening the panel adds an
            // entry to the level's objectives.
            if (!_currentObjective.Objectives.ContainsKey("JELLY_BLOCKER"))
            {
                _currentObjective.Objectives.Add("JELLY_BLOCKER", 0);
            }

            _targetInput.text = _currentObjective.Objectives["JELLY_BLOCKER"].ToString();
        }

        public void OnInputEnd()
        {
            int _target = 0;

            // Input that is empty, non-numeric or outside the int range makes int.Parse throw. It
            // is logged and stored as 0.
            try
            {
                _target = int.Parse(_targetInput.text);
            }
            catch
            {
                Debug.LogError("Cannot parse target");
                _target = 0;
            }

            _currentObjective.Objectives["JELLY_BLOCKER"] = _target;

            // Redrawing shows the stored value, so rejected text in the field is replaced by 0.
            DrawUI();
        }
        
        /// <summary>
        /// Sums the Layer values of qualifying cells, skipping null cells and other types. For
        /// example, two such blockers with layers 2 and 3 give 5.
        /// </summary>
        public void CountAllLayers()
        {
            int sum = 0;
            BehindBoardPieceInfo bPieInfo;
            BehindBoardPieceInfo[,] behindBoardPieces = _currentBoard.BehindBoardPieces;
            // GetLength(0) is the row dimension and GetLength(1) the column dimension of the
            // two-dimensional array.
            var row = behindBoardPieces.GetLength(0);
            var col = behindBoardPieces.GetLength(1);
            for (int i = 0; i < row; i++)
            {
                for (int j = 0; j < col; j++)
                {
                    bPieInfo = behindBoardPieces[i, j];
                    if (bPieInfo == null || bPieInfo.Type != BoardPieceType.MLayeredBehindBoardBlocker)
                    {
                        continue;
                    }
                    sum += bPieInfo.Layer;
                }
            }

            // The sum goes through the same parse-and-store path as typed input, so it ends up in
            // the objective and the field is redrawn.
            _targetInput.text = sum.ToString();
            OnInputEnd();
        }
    }
}
