using EvtaTix.Match.Core;
using UnityEngine;
using UnityEngine.UI;

namespace EvtaTix.LevelEditor
{
    /// <summary>
    /// The level editor's button for one cell of a board: shows what the cell holds, and a click puts
    /// the toolbar's option in it: a gem of a colour (a BoardPieceColor name: "Red", "RandomColor" ...),
    /// no piece ("Empty"), no slot ("NoSlot"), or one more layer of the clear-behind blocker ("Jelly").
    /// </summary>
    public class SlotButton : MonoBehaviour
    {
        [SerializeField] private Text _label;

        private int _row;
        private int _col;
        private BoardProfile _board;

        public void Init(int row, int col, BoardProfile board)
        {
            _row = row;
            _col = col;
            _board = board;
            name = "Slot " + row + "," + col;

            string content = board.Slots[row, col] == null ? "no slot" : board.BoardPieces[row, col] == null ? "empty" : board.BoardPieces[row, col].Name;
            BehindBoardPieceInfo behind = board.BehindBoardPieces[row, col];
            if (behind != null)
            {
                content += " +" + behind.Name + " " + behind.Layer;
            }

            _label.text = row + "," + col + ": " + content;
        }

        public void OnClick()
        {
            string option = SingletonGameObject<LevelEditorManager>.Instance.SelectedOption;
            BoardPieceColor color;
            if (option == "NoSlot")
            {
                _board.Slots[_row, _col] = null;
                _board.BoardPieces[_row, _col] = null;
                _board.Spawners[_row, _col] = null;
                _board.BehindBoardPieces[_row, _col] = null;
            }
            else if (option == "Empty")
            {
                _board.BoardPieces[_row, _col] = null;
            }
            else if (option == "Jelly")
            {
                BehindBoardPieceInfo behind = _board.BehindBoardPieces[_row, _col];
                int layer = behind == null ? 1 : behind.Layer + 1;
                _board.BehindBoardPieces[_row, _col] = new BehindBoardPieceInfo(_row, _col, layer, BoardPieceType.MLayeredBehindBoardBlocker, BoardPieceColor.NoColor);
            }
            else if (System.Enum.TryParse(option, out color))
            {
                if (_board.Slots[_row, _col] == null)
                {
                    _board.Slots[_row, _col] = new SlotInfo(_row, _col, Gravity.Down, false);
                }

                _board.BoardPieces[_row, _col] = new BoardPieceInfo(_row, _col, 1, BoardPieceType.Gem, color);
            }
            else
            {
                return;
            }

            Events.Instance.Raise(new BoardChangesEvent());
        }
    }
}
