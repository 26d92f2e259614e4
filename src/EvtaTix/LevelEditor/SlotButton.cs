using System;
using EvtaTix.Match.Core;
using UnityEngine;

namespace EvtaTix.LevelEditor
{
    /// <summary>
    /// The level editor's button for one cell of a board: shows what the cell holds and edits it.
    /// </summary>
    public class SlotButton : MonoBehaviour
    {
        public void Init(int row, int col, BoardProfile board)
        {
            throw new NotImplementedException();
        }
    }
}
