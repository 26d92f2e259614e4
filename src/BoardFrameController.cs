/*
 * Builds the frame around the current board by attaching pooled frame pieces to its slots.
 * SetupBoardFrames first fills a grid of per-cell attributes: whether the cell is empty and
 * whether its row counts as a top row. It then visits every visible slot, reads the slot's eight
 * neighbours from that grid and picks corner and edge pieces for each of its four quadrants. The
 * chosen piece names collect in a shared list, which CreateFramePieces turns into pooled objects
 * parented to the slot. Every spawned object is recorded so DestroyBoardFrames can return them all
 * to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

using EvtaTix.Match.Core;

/// <summary>
/// BoardFrameController
/// </summary>
public class BoardFrameController : MonoBehaviour
{
    /// <summary>
    /// Per-cell snapshot that the frame decisions read. Cells outside the board are reported as
    /// empty and not top.
    /// </summary>
    public struct SlotAttr
    {
        public bool IsEmpty;
        /// <summary>
        /// Set per row, not per cell: PopulateSlotsMap gives every cell of a row the same value,
        /// empty cells included.
        /// </summary>
        public bool IsTop;

        public SlotAttr(bool isEmpty, bool isTop)
        {
            IsEmpty = isEmpty;
            IsTop = isTop;
        }
    }

    /// <summary>
    /// Indices into _neighborMap. GetNeighbors fills index i from Side value i + 1, so these
    /// constants only name the right neighbour while that enum's order lines up with them.
    /// </summary>
    private const int NeighborTop = 0;
    private const int NeighborBottom = 1;
    private const int NeighborRight = 2;
    private const int NeighborLeft = 3;
    private const int NeighborTopRight = 4;
    private const int NeighborTopLeft = 5;
    private const int NeighborBottomRight = 6;
    private const int NeighborBottomLeft = 7;

    private Board _board;

    /// <summary>
    /// Per-slot working state shared by SetupBoardFrames, GetNeighbors and CreateFramePieces. It is
    /// set for each slot before its neighbours are read and its pieces are created.
    /// PopulateSlotsMap also overwrites _currentSlot while it scans.
    /// </summary>
    private Slot _currentSlot;
    private Transform _currentSlotTrans;

    /// <summary>
    /// Indexed [row, col] with the board's dimensions, and reallocated on every SetupBoardFrames
    /// call.
    /// </summary>
    private SlotAttr[,] _slotsMap;

    /// <summary>
    /// Names of the pieces requested from PoolingManager. The _Top variants are used when the
    /// relevant row is a top row.
    /// </summary>
    private string _innerCornerBL_Top = "Frame_Inner_Corner_BL_Top";
    private string _innerCornerBR_Top = "Frame_Inner_Corner_BR_Top";
    private string _innerCornerBL = "Frame_Inner_Corner_BL";
    private string _innerCornerBR = "Frame_Inner_Corner_BR";
    private string _innerCornerTL = "Frame_Inner_Corner_TL";
    private string _innerCornerTR = "Frame_Inner_Corner_TR";

    private string _outerCornerTL_Top = "Frame_Outer_Corner_TL_Top";
    private string _outerCornerTR_Top = "Frame_Outer_Corner_TR_Top";
    private string _outerCornerBL = "Frame_Outer_Corner_BL";
    private string _outerCornerBR = "Frame_Outer_Corner_BR";
    private string _outerCornerTL = "Frame_Outer_Corner_TL";
    private string _outerCornerTR = "Frame_Outer_Corner_TR";

    private string _edgeHTL_Top = "Frame_Edge_HTL_Top";
    private string _edgeHTR_Top = "Frame_Edge_HTR_Top";
    private string _edgeHBL = "Frame_Edge_HBL";
    private string _edgeHBR = "Frame_Edge_HBR";
    private string _edgeHTL = "Frame_Edge_HTL";
    private string _edgeHTR = "Frame_Edge_HTR";
    private string _edgeVBL = "Frame_Edge_VBL";
    private string _edgeVBR = "Frame_Edge_VBR";
    private string _edgeVTL = "Frame_Edge_VTL";
    private string _edgeVTR = "Frame_Edge_VTR";

    /// <summary>
    /// Every piece spawned since the last DestroyBoardFrames, kept so all of them can be returned
    /// to the pool.
    /// </summary>
    private List<GameObject> _frameObjects = new List<GameObject>();

    /// <summary>
    /// Refilled for each slot by GetNeighbors and read through the Neighbor constants.
    /// </summary>
    private SlotAttr[] _neighborMap = new SlotAttr[8];
    /// <summary>
    /// Piece names chosen for the current slot. CreateFramePieces empties it after spawning, so
    /// names never carry over to the next slot.
    /// </summary>
    private List<string> _slotFrames = new List<string>();

    /// <summary>
    /// Calling this again without DestroyBoardFrames adds a second set of pieces, because
    /// _frameObjects is only emptied there.
    /// </summary>
    public void SetupBoardFrames()
    {
        _board = BoardManager.Instance.CurrentBoard;
        _slotsMap = new SlotAttr[_board.RowCount, _board.ColCount];

        // The whole map has to exist before the loop, since each slot reads neighbours in rows and
        // columns the loop has not reached yet.
        PopulateSlotsMap();

        for (int col = 0; col < _board.ColCount; col++)
        {
            for (int row = _board.RowCount - 1; row >= 0; row--)
            {
                _currentSlot = _board.GetSlot(row, col);
                if (_currentSlot != null)
                {
                    // Invisible slots get no frame and count as empty in the map, so their visible
                    // neighbours draw edges toward them.
                    if (_currentSlot.Info.Invisible)
                        continue;

                    _currentSlotTrans = _currentSlot.transform;

                    bool isTop = _slotsMap[row, col].IsTop;

                    GetNeighbors();

                    bool bottomCorner = false;
                    bool bottomCornerRight = false;
                    bool topCorner = false;
                    bool topCornerRight = false;

                    // An outer corner needs all three cells around that corner to be empty. For
                    // example, a lone slot with all eight neighbours empty gets all four outer
                    // corners, and because every corner flag is then set it gets no edges or inner
                    // corners.
                    if (_neighborMap[NeighborLeft].IsEmpty && _neighborMap[NeighborBottomLeft].IsEmpty && _neighborMap[NeighborBottom].IsEmpty)
                    {
                        _slotFrames.Add(_outerCornerBL);
                        bottomCorner = true;
                    }

                    if (_neighborMap[NeighborBottom].IsEmpty && _neighborMap[NeighborBottomRight].IsEmpty && _neighborMap[NeighborRight].IsEmpty)
                    {
                        _slotFrames.Add(_outerCornerBR);
                        bottomCornerRight = true;
                    }

                    if (_neighborMap[NeighborLeft].IsEmpty && _neighborMap[NeighborTopLeft].IsEmpty && _neighborMap[NeighborTop].IsEmpty)
                    {
                        // The upper corners and edges take their top variant from this slot's row.
                        // The lower inner corners instead use the diagonal neighbour's row.
                        if (isTop)
                            _slotFrames.Add(_outerCornerTL_Top);
                        else
                            _slotFrames.Add(_outerCornerTL);
                        topCorner = true;
                    }

                    if (_neighborMap[NeighborTop].IsEmpty && _neighborMap[NeighborTopRight].IsEmpty && _neighborMap[NeighborRight].IsEmpty)
                    {
                        if(isTop)
                            _slotFrames.Add(_outerCornerTR_Top);
                        else
                            _slotFrames.Add(_outerCornerTR);
                        topCornerRight = true;
                    }

                    // Without an outer corner, the lower-left quadrant gets an inner corner or
                    // edges. If left is empty but bottom-left is filled, the frame turns an inner
                    // corner; if both are empty, a vertical edge continues. The horizontal edge
                    // needs bottom and bottom-left empty, and because left is then filled here, it
                    // never doubles up with the outer corner.
                    if (!bottomCorner)
                    {
                        if (_neighborMap[NeighborLeft].IsEmpty)
                        {
                            if (!_neighborMap[NeighborBottomLeft].IsEmpty)
                            {
                                // Which variant is used depends on the bottom-left neighbour's
                                // row, not on this slot's row.
                                if (_neighborMap[NeighborBottomLeft].IsTop)
                                    _slotFrames.Add(_innerCornerBL_Top);
                                else
                                    _slotFrames.Add(_innerCornerBL);
                            }
                            else
                            {
                                _slotFrames.Add(_edgeVBL);
                            }
                        }

                        if (_neighborMap[NeighborBottom].IsEmpty && _neighborMap[NeighborBottomLeft].IsEmpty)
                        {
                            _slotFrames.Add(_edgeHBL);
                        }
                    }

                    // Mirror of the lower-left block, using the right-hand neighbours.
                    if (!bottomCornerRight)
                    {
                        if (_neighborMap[NeighborRight].IsEmpty)
                        {
                            if (!_neighborMap[NeighborBottomRight].IsEmpty)
                            {
                                if (_neighborMap[NeighborBottomRight].IsTop)
                                    _slotFrames.Add(_innerCornerBR_Top);
                                else
                                    _slotFrames.Add(_innerCornerBR);
                            }
                            else
                            {
                                _slotFrames.Add(_edgeVBR);
                            }
                        }

                        if (_neighborMap[NeighborBottom].IsEmpty && _neighborMap[NeighborBottomRight].IsEmpty)
                        {
                            _slotFrames.Add(_edgeHBR);
                        }
                    }

                    // Works like the lower-left quadrant, with two differences: the inner corner
                    // has no top variant, and the horizontal edge takes its variant from this
                    // slot's isTop.
                    if (!topCorner)
                    {
                        if (_neighborMap[NeighborLeft].IsEmpty)
                        {
                            if (!_neighborMap[NeighborTopLeft].IsEmpty)
                            {
                                _slotFrames.Add(_innerCornerTL);
                            }
                            else
                            {
                                _slotFrames.Add(_edgeVTL);
                            }
                        }

                        if (_neighborMap[NeighborTop].IsEmpty && _neighborMap[NeighborTopLeft].IsEmpty)
                        {
                            if (isTop)
                                _slotFrames.Add(_edgeHTL_Top);
                            else
                                _slotFrames.Add(_edgeHTL);
                        }
                    }

                    // Mirror of the upper-left block, using the right-hand neighbours.
                    if (!topCornerRight)
                    {
                        if (_neighborMap[NeighborRight].IsEmpty)
                        {
                            if (!_neighborMap[NeighborTopRight].IsEmpty)
                            {
                                _slotFrames.Add(_innerCornerTR);
                            }
                            else
                            {
                                _slotFrames.Add(_edgeVTR);
                            }
                        }

                        if (_neighborMap[NeighborTop].IsEmpty && _neighborMap[NeighborTopRight].IsEmpty)
                        {
                            if (isTop)
                                _slotFrames.Add(_edgeHTR_Top);
                            else
                                _slotFrames.Add(_edgeHTR);
                        }
                    }

                    // Spawns this slot's pieces now, while _currentSlotTrans still refers to this
                    // slot.
                    CreateFramePieces();
                }
            }
        }
    }

    /// <summary>
    /// Returns every recorded piece and clears the record, so calling this twice does not return
    /// the same object twice.
    /// </summary>
    public void DestroyBoardFrames()
    {
        foreach (GameObject frameObject in _frameObjects)
        {
            PoolingManager.Instance.ReturnObjectToPool(frameObject);
        }

        _frameObjects.Clear();
    }

    /// <summary>
    /// Anything outside the board reads as empty and not top, which is what gives slots on the
    /// board's border an outer frame.
    /// </summary>
    private SlotAttr GetSlotAttr(int row, int col)
    {
        if (row >= 0 && row < _board.RowCount && col >= 0 && col < _board.ColCount)
            return _slotsMap[row, col];

        return new SlotAttr(true, false);
    }

    /// <summary>
    /// Adds the side's row and column offsets from GravityUtils to the slot's position, then looks
    /// up that cell with the bounds-checked overload.
    /// </summary>
    private SlotAttr GetSlotAttr(Slot slot, Side side)
    {
        int row = slot.Info.Row + GravityUtils.OffsetRow(side);
        int col = slot.Info.Column + GravityUtils.OffsetCol(side);

        return GetSlotAttr(row, col);
    }

    /// <summary>
    /// Must run after _currentSlot is set to the slot being framed.
    /// </summary>
    private void GetNeighbors()
    {
        for (int i = 0; i < 8; i++)
        {
            _neighborMap[i] = GetSlotAttr(_currentSlot, (Side)(i + 1));
        }
    }

    private void PopulateSlotsMap()
    {
        if (_board == null)
        {
            EvtaTix.Utilities.DebugLog.LogError("Board not initialized, can't create frames.");
            return;
        }

        // One flag per row. A row's flag becomes true once any column has a visible slot in that
        // row below the first visible slot met when scanning down from the highest row index.
        bool[] colTop = new bool[_board.RowCount];

        for (int col = 0; col < _board.ColCount; col++)
        {
            // True until the first visible slot in this column is met; it resets for each column.
            bool isTop = true;
            for (int row = _board.RowCount - 1; row >= 0; row--)
            {
                _currentSlot = _board.GetSlot(row, col);
                if (_currentSlot != null && !_currentSlot.Info.Invisible)
                {
                    _slotsMap[row, col].IsEmpty = false;

                    if (!isTop)
                        colTop[row] = true;

                    isTop = false;
                }
                else
                {
                    _slotsMap[row, col].IsEmpty = true;
                }
            }
        }

        // Here the flag is turned into IsTop for the whole row. Example with one column of three
        // rows, visible at rows 2 and 1 and empty at row 0: only row 1 is flagged, so IsTop is
        // true for rows 2 and 0 and false for row 1.
        for (int row = 0; row < _board.RowCount; row++)
        {
            for (int col = 0; col < _board.ColCount; col++)
            {
                _slotsMap[row, col].IsTop = !colTop[row];
            }
        }
    }

    private void CreateFramePieces()
    {
        foreach(string framePiece in _slotFrames)
        {
            var pooledObject = PoolingManager.Instance.GetObjectFromPool(framePiece);
            _frameObjects.Add(pooledObject.MyObject);
            // Passing false keeps the piece's local position, rotation and scale, so it sits
            // relative to the slot rather than where the pool left it.
            pooledObject.MyTransform.SetParent(_currentSlotTrans, false);
        }

        // Needed because the same list is reused for every slot.
        _slotFrames.Clear();
    }
}
