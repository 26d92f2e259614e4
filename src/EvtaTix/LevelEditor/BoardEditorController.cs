/*
 * The editor grid shows one slot button per cell of the board selected in LevelEditorManager. The
 * grid is rebuilt from scratch each time it is enabled and whenever a BoardChangesEvent arrives.
 */
using EvtaTix.Match.Core;
using UnityEngine;
using UnityEngine.UI;

namespace EvtaTix.LevelEditor
{
    [RequireComponent(typeof(GridLayoutGroup))]
    public class BoardEditorController : MonoBehaviour
    {
        [SerializeField]
        private GameObject _slotButton;

        private GridLayoutGroup _layout;

        private int _rowCount;
        private int _colCount;

        private BoardProfile _currentBoard;
        private SingleLevelProfile _currentLevel;

        /// <summary>
        /// The listener is added in Awake and removed only in OnDestroy, so a board change still
        /// triggers a rebuild while this object is disabled.
        /// </summary>
        void Awake()
        {
            _layout = GetComponent<GridLayoutGroup>();
            Events.Instance.AddListener<BoardChangesEvent>(OnBoardChanges);
        }

        void OnDestroy()
        {
            Events.Instance.RemoveListener<BoardChangesEvent>(OnBoardChanges);
        }
        void OnEnable()
        {
            RefreshBoard();
        }

        private void RefreshBoard()
        {
            _currentLevel = LevelManager.Instance.CurrentLevelInfo;
            _currentBoard = _currentLevel.LevelBoards[LevelEditorManager.Instance.CurrentBoardIdx];
            _rowCount = _currentBoard.RowCount;
            _colCount = _currentBoard.ColumnCount;

            // Sizes the rect to fit the grid exactly. For example, 9 columns with 80-unit cells
            // gives a width of 720; fractional cell sizes are truncated by the cast.
            int width = _colCount * (int)_layout.cellSize.x;
            int height = _rowCount * (int)_layout.cellSize.y;
            RectTransform rectTransform = transform as RectTransform;
            rectTransform.sizeDelta = new Vector2(width, height);

            // Unity's Destroy takes effect at the end of the frame, so the old slot objects still
            // exist while the new ones are being created below.
            DestroyAllChildren();

            // Cells are created row by row with the column as the inner loop, so the children are
            // in row-major order.
            for (int i = 0; i < _rowCount; i++)
            {
                for (int j = 0; j < _colCount; j++)
                {
                    GameObject slot = Instantiate(_slotButton);
                    slot.GetComponent<SlotButton>().Init(i, j, _currentBoard);
                    // Passing false keeps the prefab's local values, letting the layout group
                    // position the slot instead of preserving its world position.
                    slot.transform.SetParent(transform, false);
                }
            }
        }

        private void DestroyAllChildren()
        {
            foreach (Transform go in transform)
            {
                Destroy(go.gameObject);
            }
        }

        private void OnBoardChanges(BoardChangesEvent msg)
        {
            RefreshBoard();
        }
    }
}
