/*
 * Keeps a match board as parallel row-by-column grids: slots, main pieces, spawners, pieces drawn
 * behind and above the board, and collectors. Every grid is indexed by the same [row, column];
 * getters return null and setters do nothing outside the grid. Setters write the cell back into
 * the object's Info. Remove methods clear a cell only when it still holds the passed object, and
 * Destroy methods remove the object and then return it to the pool. Immovable pieces and
 * BonusCreator above-pieces block slots, and each block change recomputes which slots can be
 * reached from a spawner through gravity and tunnels. UpdateBoard runs gravity and fill before
 * spawning, and spawning draws on cumulative probability tables built from a BoardProfile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvtaTix.Constants;
using EvtaTix.Utilities;
using EvtaTix.Prefabs.Piece;
using Random = UnityEngine.Random;

namespace EvtaTix.Match.Core
{
  public class Board
  {
    /// <summary>
    /// Each grid is allocated at RowCount by ColCount in the constructor. A null cell means nothing
    /// of that layer is at that position.
    /// </summary>
    private Slot[,] _slots;
    private BoardBaseObject[,] _pieces;
    private Spawner[,] _spawners;
    private BehindBoardBaseObject[,] _behindBoardPieces;
    private AboveBoardBaseObject[,] _aboveBoardPieces;
    private Collector[,] _collectors;
    
    /// <summary>
    /// Holds every LighthouseBlocker placed through SetPiece, in the order they were placed.
    /// </summary>
    private List<LighthouseBlocker> _lightHouses;
    /// <summary>
    /// Counts the registered lighthouses that are not yet on. SetPiece raises it and
    /// RegisterLighthouseOn lowers it; when it reaches zero, every lighthouse is collected.
    /// </summary>
    private int _lightHousesOffCount;
    
    /// <summary>
    /// Allocates each grid at row by column and starts with no lighthouses and an off-count of
    /// zero.
    /// </summary>
    public Board(int row, int column, GameBoardType type = GameBoardType.SingleBoard, int minRow = 0, int minCol = 0)
    {
      RowCount = row;
      ColCount = column;
      _slots = new Slot[RowCount, ColCount];
      _pieces = new BoardBaseObject[RowCount, ColCount];
      _spawners = new Spawner[RowCount, ColCount];
      _behindBoardPieces = new BehindBoardBaseObject[RowCount, ColCount];
      _aboveBoardPieces = new AboveBoardBaseObject[RowCount, ColCount];
      _collectors = new Collector[RowCount, ColCount];
      _lightHouses = new List<LighthouseBlocker>();
      _lightHousesOffCount = 0;
    }


    #region Accessors

    public int RowCount { get; private set; }
    public int ColCount { get; private set; }
    /// <summary>
    /// SpawnPieces overwrites this just before the spawners run.
    /// </summary>
    public int EmptySlotCount { get; set; }
    /// <summary>
    /// SpawnPieces refreshes this from GetCollectibleCount before any spawner runs.
    /// </summary>
    public int CollectibleCount { get; set; }
    /// <summary>
    /// Ascending running totals of the normalised color weights, one entry per color. SetColorProb
    /// replaces the whole array on each call.
    /// </summary>
    public float[] BoardColorCumulativeProb { get; private set; }
    /// <summary>
    /// Stays null until SetSpawnQueue receives a non-null list.
    /// </summary>
    public Queue<BoardPieceInfo> BoardSpawnQueue { get; private set; }
    /// <summary>
    /// Pairs of piece info and running total, ordered from the lowest rate to the highest. Stays
    /// null until SetPresetSpawnRate receives a non-empty dictionary.
    /// </summary>
    public List<KeyValuePair<BoardPieceInfo, float>> PresetSpawnCumulativeProb { get; private set; }
    /// <summary>
    /// SetColorProb builds a new array on each call, so later calls to it leave this reference
    /// pointing at the table it held when it was assigned.
    /// </summary>
    public float[] OriginalBoardColorCumulativeProb { get; private set; }

    #endregion
    
    #region Spawning

    /// <summary>
    /// The profile-wide weights are used unless every spawner that sits on a profile slot is
    /// special. In that case the last such spawner's weights and presets win. Example: spawners A
    /// and B, both special, give B's tables. If A is special and B is not, the loop stops at B and
    /// the profile's tables are used. With no qualifying spawner, the profile's tables are used
    /// too.
    /// </summary>
    public void SetBoardSpawnParameters(BoardProfile bp)
    {
      float[] newColorProbabilities = null;
      var newPresetProbabilities = default(List<KeyValuePair<BoardPieceInfo, float>>);
      var levelSpawnQueue = bp.SpawnQueue;
      // Starts from equal odds so neither table is left unset before the profile's weights
      // replace both below.
      SetColorProb(new float[]{1,1,1,1,1,1});
      // Holds the equal-weight table until the profile weights are applied below.
      OriginalBoardColorCumulativeProb = BoardColorCumulativeProb;

      int spawnerCount = 0;
      bool costume = true;
      
      foreach (var spawnerInfo in bp.Spawners)
      {
        if (spawnerInfo == null)
          continue;

        // A spawner whose cell has no slot in the profile is skipped and does not count toward
        // spawnerCount.
        var neighbourSlotInfo = bp.Slots[spawnerInfo.Row, spawnerInfo.Column];
        if (neighbourSlotInfo == null)
          continue;

        spawnerCount++;
        if (!spawnerInfo.IsSpecial)
        {
          costume = false;
          break;
        }

        // Each special spawner overwrites the previous choice, so the last one in the profile's
        // order is kept.
        newColorProbabilities = spawnerInfo.ColorWeights;
        newPresetProbabilities = spawnerInfo.PresetPieceSpawnPercentage;
      }

      if (spawnerCount == 0 || costume == false)
      {
        newColorProbabilities = bp.ColorWeights;
        newPresetProbabilities = bp.PresetPieceSpawnPercentage;
      }

      SetColorProb(newColorProbabilities);
      OriginalBoardColorCumulativeProb = BoardColorCumulativeProb;
      // A null profile queue keeps whatever queue was already set.
      SetSpawnQueue(levelSpawnQueue);

      if (null != newPresetProbabilities)
      {
        // ToDictionary throws if two entries carry keys that are equal under BoardPieceInfo's
        // equality.
        SetPresetSpawnRate(newPresetProbabilities.ToDictionary(kvp => kvp.Key, kvp => kvp.Value));
      }
    }


    /// <summary>
    /// Divides each weight by the total and stores the running sum. Example: weights {1,1,2,0,0,0}
    /// with total 4 give 0.25, 0.5, 1.0, 1.0, 1.0, 1.0. Only the first TotalColor weights are read,
    /// so a shorter array throws IndexOutOfRangeException. A zero total turns every weight into 1
    /// and sets the total to 6.
    /// </summary>
    public void SetColorProb(float[] colorWeights)
    {
      float tempProb = 0;
      // A fresh array each time, so earlier references to the old table keep their values.
      BoardColorCumulativeProb = new float[Constants.Constants.TotalColor];

      var totalWeight = colorWeights.Sum();
      if (totalWeight == 0)
      {
        DebugLog.LogError("All color weights are set to 0, will reset to 1");
        // The lambda's assignment returns 1 for every element, so each weight becomes 1.
        colorWeights = colorWeights.Select(w => w = 1).ToArray();
        totalWeight = 6;
      }

      for(int i = 0; i < Constants.Constants.TotalColor; i++)
      {
        {
          // A weight of zero adds nothing, so that color's entry equals the one before it.
          tempProb += colorWeights[i] / totalWeight;
          BoardColorCumulativeProb[i] = tempProb;
        }
      }
    }

    /// <summary>
    /// Null leaves the current queue in place. Null entries are dropped, the remaining order is
    /// kept, and the new queue is filled from a filtered list rather than the caller's list.
    /// </summary>
    public void SetSpawnQueue(List<BoardPieceInfo> spawnList)
    {
      if (null == spawnList)
      {
        return;
      }

      spawnList = spawnList.Where(x => !(x == null)).ToList();      
      BoardSpawnQueue = new Queue<BoardPieceInfo>(spawnList);
    }

    /// <summary>
    /// Rates are percentages. After sorting from the rarest upward, each entry stores the running
    /// total divided by 100. Example: {A:10, B:30} gives A → 0.10 and B → 0.40. A null or empty
    /// dictionary leaves the previous table untouched.
    /// </summary>
    public void SetPresetSpawnRate(Dictionary<BoardPieceInfo, float> spawnRate)
    {
      if (null == spawnRate || spawnRate.Count == 0)
      {
        return;
      }

      PresetSpawnCumulativeProb = new List<KeyValuePair<BoardPieceInfo, float>>();
      var sortedSpawnRate = spawnRate.OrderBy(x => x.Value).ToList();
      float total = 0;

      foreach (var kvp in sortedSpawnRate)
      {
        total += kvp.Value / 100f;
        // Each stored key is a new BoardPieceInfo built from the dictionary key.
        var first = new BoardPieceInfo(kvp.Key);
        var second = total;
        var spawnPair = new KeyValuePair<BoardPieceInfo, float>(first, second);
        PresetSpawnCumulativeProb.Add(spawnPair);
      }
    }
    #endregion

    #region Board Controls ------------------------------------------------------

    /// <summary>
    /// Clears every layer cell by cell, then destroys the slots in a second pass. Spawners are only
    /// unlinked, not returned to the pool. Destroying a TwoByTwoImmovable clears its three other
    /// cells too, so later cells in this loop read null for it.
    /// </summary>
    public void DestroyBoard()
    {
      for (int i = 0; i < RowCount; ++i)
      {
        for (int j = 0; j < ColCount; ++j)
        {
          DestroyPiece(GetPiece(i, j));
          DestroyBehindBoardPiece(GetBehindBoardPiece(i, j));
          DestroyAboveBoardPiece(GetAboveBoardPiece(i, j));
          
          RemoveSpawnerFromBoard(GetSpawner(i, j));
          DestroyCollector(GetCollector(i, j));
        }
      }

      foreach (var slot in _slots)
      {
        if (null != slot)
        {
          DestroySlot(slot);
        }
      }
    }

    /// <summary>
    /// Gravity and fill run before spawning, so the empty-slot count SpawnPieces computes reflects
    /// pieces that have already moved. The |= operator does not short-circuit, so both steps run
    /// even after the first reports a change.
    /// </summary>
    public bool UpdateBoard(int unfillableSlotsCount)
    {
      bool anyChange = false;
      // Apply gravity and fill slots
      anyChange |= UpdateSlots();

      // Spawn pieces
      anyChange |= SpawnPieces(unfillableSlotsCount);

      return anyChange;
    }

    #endregion

    #region Slots --------------------------------------------------------

    /// <summary>
    /// Returns null outside the grid and for cells without a slot.
    /// </summary>
    public Slot GetSlot(int row, int column)
    {
      if (row >= 0 && row < RowCount && column >= 0 && column < ColCount)
      {
        return _slots[row, column];
      }
      return null;
    }

    /// <summary>
    /// Out-of-range calls are ignored. A non-null slot gets its Info row and column rewritten to
    /// this cell.
    /// </summary>
    public void SetSlot(int row, int column, Slot slot)
    {
      if (row < 0 || row >= RowCount || column < 0 || column >= ColCount)
      {
        return;
      }

      if (null != slot)
      {
        slot.Info.Row = row;
        slot.Info.Column = column;
      }
      
      _slots[row, column] = slot;
    }

    /// <summary>
    /// Offsets the slot's cell by GravityUtils for the given side. The result is null off the
    /// board. The slot itself must not be null.
    /// </summary>
    public Slot GetSlot(Slot slot, Side side)
    {
      return GetSlot(slot.Info.Row + GravityUtils.OffsetRow(side), slot.Info.Column + GravityUtils.OffsetCol(side));
    }

    /// <summary>
    /// Each call recomputes reachability for the whole board, one full walk per spawner.
    /// </summary>
    public void BlockSlot(int row, int col)
    {
      var slot = GetSlot(row, col);
      if (slot == null)
        return;
      slot.IsBlocked = true;
      CalcAllSlotsReachabilities();
    }

    /// <summary>
    /// The slot stays blocked while a BonusCreator sits above it, matching SetAboveBoardPiece,
    /// which blocks the slot when placing one.
    /// </summary>
    public void UnblockSlot(int row, int col)
    {
      var slot = GetSlot(row, col);
      var aboveBoardBaseObject = GetAboveBoardPiece(row, col);
      if (slot == null || (aboveBoardBaseObject != null && aboveBoardBaseObject.Info.Type == BoardPieceType.BonusCreator))
        return;
      slot.IsBlocked = false;
      CalcAllSlotsReachabilities();
    }

    /// <summary>
    /// Depth-first walk from a cell that marks PathToSpawner along each slot's gravity direction.
    /// It stops at a missing or blocked slot, or at one already marked, and that last check also
    /// ends loops where gravity directions form a cycle. An entry tunnel, one that is not an
    /// outlet, sends the walk to its tunneled cell instead of the gravity neighbour. Recursion
    /// depth can reach the number of slots on the walk.
    /// </summary>
    private void VisitSlot(int row, int col)
    {
      var slot = GetSlot(row, col);
      if (slot == null || slot.IsBlocked)
        return;
      if (slot.PathToSpawner)
        return;
      slot.PathToSpawner = true;
      if (slot.Tunnel != null && !slot.Tunnel.IsOutlet)
      {
        VisitSlot(slot.Tunnel.TunneledRow, slot.Tunnel.TunneledColumn);
        return;
      }

      var g = slot.Info.GravityDirection;
      VisitSlot(row + GravityUtils.OffsetRow(g), col + GravityUtils.OffsetCol(g));
    }

    /// <summary>
    /// Every flag is cleared first. Without this, slots cut off by a new block would keep a stale
    /// true from the previous walk.
    /// </summary>
    public void CalcAllSlotsReachabilities()
    {
      foreach (var slot in _slots)
      {
        if (slot == null)
          continue;
        slot.PathToSpawner = false;
      }
      
      foreach (var spawner in _spawners)
      {
        if (spawner == null)
          continue;
        VisitSlot(spawner.Info.Row, spawner.Info.Column);
      }
    }

    /// <summary>
    /// Returns false for a missing or blocked neighbour; otherwise compares its gravity direction
    /// with the requested one.
    /// </summary>
    public bool CheckNeighborGravity(Slot slot, Side neighbor, Gravity gravityToCheck)
    {
      Slot neighborSlot = GetSlot(slot, neighbor);
      if (neighborSlot == null || neighborSlot.IsBlocked)
        return false;
      
      return neighborSlot.Info.GravityDirection.Equals(gravityToCheck);
    }

    /// <summary>
    /// Only a neighbour with Down gravity counts. It counts if it holds a piece or has one inbound.
    /// CheckNeighborGravity returning true guarantees sideSlot is not null here.
    /// </summary>
    public bool CheckInboundPieceOnSide(Slot slot, Side side)
    {
      if (CheckNeighborGravity(slot, side, Gravity.Down))
      {
        Slot sideSlot = GetSlot(slot, side);
        if ((null != GetPiece(sideSlot)) || (sideSlot.HasPieceInbound))
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// True only when both slots have tunnels, exactly one of them is an outlet, and each tunnel
    /// points at the other's cell. The argument order does not matter.
    /// </summary>
    public bool IsTunneledSlots(Slot slot1, Slot slot2)
    {
      if (null == slot1 || null == slot2 || null == slot1.Tunnel || null == slot2.Tunnel)
      {
        return false;
      }

      var tunnel1 = slot1.Tunnel;
      var tunnel2 = slot2.Tunnel;
      if (tunnel1.IsOutlet && tunnel2.IsOutlet || !tunnel1.IsOutlet && !tunnel2.IsOutlet)
      {
        return false;
      }

      if (tunnel1.TunneledRow == slot2.Info.Row && tunnel1.TunneledColumn == slot2.Info.Column &&
          tunnel2.TunneledRow == slot1.Info.Row && tunnel2.TunneledColumn == slot1.Info.Column)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Counts slots that are visible and hold no piece. Invisible slots are skipped, and blocked
    /// slots are not excluded.
    /// </summary>
    public int GetEmptySlotsCount()
    {
      int count = 0;
      foreach (var slot in _slots)
      {
        if ((slot != null) && (!slot.Info.Invisible) && (GetPiece(slot) == null))
        {
          count++;
        }
      }
      return count;
    }

    /// <summary>
    /// The grid is cleared only if it still holds this exact slot, so a stale reference whose Info
    /// names a reused cell leaves the newer slot alone.
    /// </summary>
    public void RemoveSlotFromBoard(Slot s)
    {
      if (null == s)
      {
        return;
      }

      var slot = GetSlot(s.Info.Row, s.Info.Column);
      if ((null != slot) && (s.Equals(slot)))
      {
        SetSlot(s.Info.Row, s.Info.Column, null);
      }
    }

    /// <summary>
    /// The slot is unlinked first, then pooled together with its tunnel's portal object if it has
    /// one.
    /// </summary>
    public void DestroySlot(Slot s)
    {
      if (null != s)
      {
        RemoveSlotFromBoard(s);
        SingletonGameObject<PoolingManager>.Instance.ReturnObjectToPool(s.gameObject);
        if (s.Tunnel != null)
        {
          SingletonGameObject<PoolingManager>.Instance.ReturnObjectToPool(s.Tunnel.Portal.gameObject);
        }
      }
    }


    // Returns true if any slot can change its content
    public bool UpdateSlots()
    {
      var slotUpdated = false;
      foreach (var slot in _slots)
      {
        if (null != slot)
        {
          // Every slot gets its GravityOrFill call because |= keeps evaluating after a true
          // result.
          slotUpdated |= slot.GravityOrFill();
        }
      }

      return slotUpdated;
    }
    #endregion



    #region Board Pieces ------------------------------------------------------------

    /// <summary>
    /// Returns null outside the grid or for an empty cell.
    /// </summary>
    public BoardBaseObject GetPiece(int row, int column)
    {
      if (row >= 0 && row < RowCount && column >= 0 && column < ColCount)
      {
        return _pieces[row, column];
      }

      return null;
    }

    /// <summary>
    /// Looks up the slot's cell. The slot must not be null.
    /// </summary>
    public BoardBaseObject GetPiece(Slot slot)
    {
      return GetPiece(slot.Info.Row, slot.Info.Column);
    }

    /// <summary>
    /// Reads the cell next to the piece's Info position on the given side; the result is null off
    /// the board.
    /// </summary>
    public BoardBaseObject GetPiece(BoardBaseObject piece, Side side)
    {
      return GetPiece(piece.Info.Row + GravityUtils.OffsetRow(side), piece.Info.Column + GravityUtils.OffsetCol(side));
    }

    /// <summary>
    /// Bounds are inclusive, and cells outside the grid read as null, so the range may overshoot
    /// the board. The Contains check keeps a piece stored in several cells to one entry, at the
    /// cost of a linear search per cell.
    /// </summary>
    public List<BoardBaseObject> GetAllPiecesInArea(int minRow, int maxRow, int minCol, int maxCol)
    {
      List<BoardBaseObject> pieces = new List<BoardBaseObject>();
      for (int row = minRow; row <= maxRow; ++row)
      {
        for (int col = minCol; col <= maxCol; ++col)
        {
          var p = GetPiece(row, col);
          if (null != p && !pieces.Contains(p))
          {
            pieces.Add(p);
          }
        }
      }

      return pieces;
    }

    public List<BoardBaseObject> GetAllPieces()
    {
      return GetAllPiecesInArea(0, RowCount - 1, 0, ColCount - 1);
    }

    /// <summary>
    /// Order of steps: update Info, block the slot if the piece is immovable (which also recomputes
    /// reachability), register a lighthouse, then store the piece. Passing modifyPieceInfo false
    /// lets a piece be stored in another cell while its Info keeps its own coordinates. A null
    /// piece just empties the cell; unblocking is done by RemovePieceFromBoard.
    /// </summary>
    public void SetPiece(int row, int column, BoardBaseObject piece, bool modifyPieceInfo = true)
    {
      if (row < 0 || row >= RowCount || column < 0 || column >= ColCount)
      {
        DebugLog.LogError($"Cannot set piece {piece.ToString()} to location [{row},{column}].");
        return;
      }
      
      if (null != piece)
      {
        if (modifyPieceInfo)
        {
          piece.Info.Row = row;
          piece.Info.Column = column;
        }

        if (!piece.Info.IsMovable)
        {
          BlockSlot(row, column);
        }
        
        if (piece.Info.Type == BoardPieceType.LighthouseBlocker)
        {
          _lightHouses.Add((LighthouseBlocker)piece);
          _lightHousesOffCount++;
        }
      }
      
      _pieces[row, column] = piece;
    }

    /// <summary>
    /// Works from the piece's Info position and acts only if that cell still holds it. A
    /// TwoByTwoImmovable anchored at (row, col) also owns (row-1, col), (row-1, col+1) and (row,
    /// col+1). Example: anchor (5,3) also clears (4,3), (4,4) and (5,4) and unblocks them. Each
    /// unblock skips a cell under a BonusCreator.
    /// </summary>
    public void RemovePieceFromBoard(BoardBaseObject piece)
    {
      if (null == piece)
      {
        return;
      }

      var p = GetPiece(piece.Info.Row, piece.Info.Column);
      if ((null != p) && (piece.Equals(p)))
      {
        var pRow = piece.Info.Row;
        var pColumn = piece.Info.Column;
        SetPiece(pRow, pColumn, null);
        
        if (!piece.Info.IsMovable)
        {
          UnblockSlot(pRow, pColumn);
        }
        
        if (piece.Info.Type == BoardPieceType.TwoByTwoImmovable)
        {
          SetPiece(pRow - 1, pColumn, null);
          SetPiece(pRow - 1, pColumn + 1, null);
          SetPiece(pRow, pColumn + 1, null);
          
          UnblockSlot(pRow - 1, pColumn);
          UnblockSlot(pRow - 1 , pColumn + 1);
          UnblockSlot(pRow, pColumn + 1);
        }
      }
    }

    /// <summary>
    /// The grid is cleared at once; only the return to the pool waits for the delay.
    /// </summary>
    public void DestroyPiece(BoardBaseObject piece, float delay = 0f)
    {
      if (null != piece)
      {
        RemovePieceFromBoard(piece);
        SingletonGameObject<PoolingManager>.Instance.ReturnObjectToPool(piece.gameObject, delay);
      }
    }

    /// <summary>
    /// Immovable pieces are ignored. The origin is cleared before the piece is stored at the
    /// destination, and whatever piece was already there is replaced in the grid without being
    /// destroyed.
    /// </summary>
    public void MovePieceTo(BoardBaseObject piece, int destRow, int destCol)
    {
      if (null != piece && piece.Info.IsMovable)
      {
        RemovePieceFromBoard(piece);
        SetPiece(destRow, destCol, piece);
      }
    }

    public void MovePieceTo(BoardBaseObject piece, Slot slot)
    {
      if (null != slot)
      {
        MovePieceTo(piece, slot.Info.Row, slot.Info.Column);
      }
    }

    /// <summary>
    /// Both pieces must be movable. piece1's coordinates are saved first because SetPiece rewrites
    /// piece1.Info. Example: piece1 at (2,2) and piece2 at (2,3). piece1 is stored at (2,3) and its
    /// Info becomes (2,3), then piece2 goes to the saved (2,2).
    /// </summary>
    public bool Swap(BoardBaseObject piece1, BoardBaseObject piece2)
    {
      if (piece1.Info.IsMovable && piece2.Info.IsMovable)
      {
        var p1Row = piece1.Info.Row;
        var p1Column = piece1.Info.Column;
        SetPiece(piece2.Info.Row, piece2.Info.Column, piece1);
        SetPiece(p1Row, p1Column, piece2);
        return true;
      }
      
      return false;
    }

    /// <summary>
    /// Marks both pieces movable before swapping, so neither SetPiece call blocks a slot. Either
    /// cell may be empty, which turns this into a move into the empty cell.
    /// </summary>
    public void Swap(int rowA, int colA, int rowB, int colB)
    {
      var pieceA = GetPiece(rowA, colA);
      var pieceB = GetPiece(rowB, colB);

      if (null != pieceA)
        pieceA.Info.IsMovable = true;
      if (null != pieceB)
        pieceB.Info.IsMovable = true;

      SetPiece(rowA, colA, pieceB);
      SetPiece(rowB, colB, pieceA);
    }

    /// <summary>
    /// Scans the whole board without deduplication, so a piece stored in several cells is added
    /// once per cell.
    /// </summary>
    public List<BoardBaseObject> FindAllVisiblePieces(BoardPieceColor color)
    {
      var foundPieces = new List<BoardBaseObject>();
      var minRow = 0;
      var maxRow = RowCount - 1;
      var minCol = 0;
      var maxCol = ColCount - 1;
        
      for (int row = minRow; row <= maxRow; ++row)
      {
        for (int col = minCol; col <= maxCol; ++col)
        {
          var p = GetPiece(row, col);
          if (null != p)
          {
            if (p.Info.Color.Equals(color))
            {
              foundPieces.Add(p);
            }
          }
        }
      }
        
      return foundPieces;
    }

    /// <summary>
    /// customArea bounds are inclusive and may reach past the board, because out-of-range cells
    /// read as null.
    /// </summary>
    public List<BoardBaseObject> FindAllVisiblePieces(BoardPieceType type, VisibleArea customArea = null)
    {
      var foundPieces = new List<BoardBaseObject>();
      var minRow = 0;
      var maxRow = RowCount - 1;
      var minCol = 0;
      var maxCol = ColCount - 1;
      
      if (null != customArea)
      {
        minRow = customArea.MinRow;
        maxRow = customArea.MaxRow;
        minCol = customArea.MinColumn;
        maxCol = customArea.MaxColumn;
      }
        
      for (int row = minRow; row <= maxRow; ++row)
      {
        for (int col = minCol; col <= maxCol; ++col)
        {
          var p = GetPiece(row, col);
          if (null != p)
          {
            if (p.Info.Type.Equals(type))
            {
              foundPieces.Add(p);
            }
          }
        }
      }
        
      return foundPieces;
    }
    
    /// <summary>
    /// Results are concatenated in the order of types, so a type listed twice yields its pieces
    /// twice.
    /// </summary>
    public List<BoardBaseObject> FindAllVisiblePieces(List<BoardPieceType> types, VisibleArea customArea = null)
    {
      var foundPieces = new List<BoardBaseObject>();
      
      foreach (var type in types)
      {
        var pieces = FindAllVisiblePieces(type, customArea);
        foundPieces.AddRange(pieces);
      }

      return foundPieces;
    }

    /// <summary>
    /// Full-board scan for types that BoardPieceUtilities classes as bonus pieces, one entry per
    /// occupied cell.
    /// </summary>
    public List<BoardBaseObject> FindBonusPieces()
    {
      var bonuses = new List<BoardBaseObject>();
      var minRow = 0;
      var maxRow = RowCount - 1;
      var minCol = 0;
      var maxCol = ColCount - 1;
        
      for (var row = minRow; row <= maxRow; ++row)
      {
        for (var col = minCol; col <= maxCol; ++col)
        {
          var p = GetPiece(row, col);
          if (null != p)
          {
            if (BoardPieceUtilities.IsBonusPiece(p.Info.Type))
            {
              bonuses.Add(p);
            }
          }
        }
      }
        
      return bonuses;
    }

    /// <summary>
    /// Both walks start at (rowNum, colNum), so the origin is visited twice but added once. Example
    /// on a 5 by 5 board from (2,2): the first walk visits (2,2), (3,1), (4,0); the second visits
    /// (2,2), (1,3), (0,4). Cells without a slot are skipped but the walk continues past them.
    /// diagItems must not be null.
    /// </summary>
    public void GetDiagonal(int rowNum, int colNum, List<BoardBaseObject> diagItems, List<Slot> diagSlots = null, bool includeUpperLeft = true,
      bool includeLowerRight = true)
    {
      var minRowNum = 0;
      var maxRowNum = RowCount - 1;
      var minColNum = 0;
      var maxColNum = ColCount - 1;

      if (includeUpperLeft)
      {
        for (int row = rowNum, column = colNum; row <= maxRowNum && column >= minColNum; ++row, --column)
        {
          Slot currSlot = GetSlot(row, column);
          if (null == currSlot)
          {
            continue;
          }

          if ((null != diagSlots) && (!diagSlots.Contains(currSlot)))
          {
            diagSlots.Add(currSlot);
          }
          
          var p = GetPiece(row, column);
          if (null != p && !diagItems.Contains(p))
          {
            diagItems.Add(p);
          }
        }
      }

      if (includeLowerRight)
      {
        for (int row = rowNum, column = colNum; row >= minRowNum && column <= maxColNum; --row, ++column)
        {
          Slot currSlot = GetSlot(row, column);
          if (null == currSlot)
          {
            continue;
          }

          if ((null != diagSlots) && (!diagSlots.Contains(currSlot)))
          {
            diagSlots.Add(currSlot);
          }
        
          var p = GetPiece(row, column);
          if (null != p && !diagItems.Contains(p))
          {
            diagItems.Add(p);
          }
        }
      }
    }

    /// <summary>
    /// Same pattern as GetDiagonal on the other diagonal. Example from (2,2) on 5 by 5: (2,2),
    /// (3,3), (4,4), then (2,2), (1,1), (0,0).
    /// </summary>
    public void GetAntiDiagonal(int rowNum, int colNum, List<BoardBaseObject> diagItems, List<Slot> antiDiagSlots = null,
      bool includeUpperRight = true, bool includeLowerLeft = true)
    {
      var minRowNum = 0;
      var maxRowNum = RowCount - 1;
      var minColNum = 0;
      var maxColNum = ColCount - 1;
      if (includeUpperRight)
      {
        for (int row = rowNum, column = colNum; row <= maxRowNum && column <= maxColNum; ++row, ++column)
        {
          Slot currSlot = GetSlot(row, column);
          if (null == currSlot)
          {
            continue;
          }

          if ((null != antiDiagSlots) && (!antiDiagSlots.Contains(currSlot)))
          {
            antiDiagSlots.Add(currSlot);
          }
          
          var p = GetPiece(row, column);
          if (null != p && !diagItems.Contains(p))
          {
            diagItems.Add(p);
          }
        }
      }

      if (includeLowerLeft)
      {
        for (int row = rowNum, column = colNum; row >= minRowNum && column >= minColNum; --row, --column)
        {
          Slot currSlot = GetSlot(row, column);
          if (null == currSlot)
          {
            continue;
          }

          if ((null != antiDiagSlots) && (!antiDiagSlots.Contains(currSlot)))
          {
            antiDiagSlots.Add(currSlot);
          }
          
          var p = GetPiece(row, column);
          if (null != p && !diagItems.Contains(p))
          {
            diagItems.Add(p);
          }
        }
      }
    }

    /// <summary>
    /// Walks from colNum toward column 0, then toward the last column. The origin is shared by both
    /// walks and added once.
    /// </summary>
    public void GetEntireRow(int rowNum, int colNum, List<BoardBaseObject> rowItems, List<Slot> rowSlots = null, bool includeLeft = true,
      bool includeRight = true)
    {
      var minColNum = 0;
      var maxColNum = ColCount - 1;
      if (includeLeft)
      {
        for (int column = colNum; column >= minColNum; --column)
        {
          Slot currSlot = GetSlot(rowNum, column);
          if (null == currSlot)
          {
            continue;
          }

          if ((null != rowSlots) && (!rowSlots.Contains(currSlot)))
          {
            rowSlots.Add(currSlot);
          }
          
          var p = GetPiece(rowNum, column);
          if (null != p && !rowItems.Contains(p))
          {
            rowItems.Add(p);
          }
        }
      }

      if (includeRight)
      {
        for (int column = colNum; column <= maxColNum; ++column)
        {
          Slot currSlot = GetSlot(rowNum, column);
          if (null == currSlot)
          {
            continue;
          }

          if ((null != rowSlots) && (!rowSlots.Contains(currSlot)))
          {
            rowSlots.Add(currSlot);
          }
        
          var p = GetPiece(rowNum, column);
          if (null != p && !rowItems.Contains(p))
          {
            rowItems.Add(p);
          }
        }
      }
    }

    /// <summary>
    /// includeBottom walks toward row 0 and includeTop walks toward the last row. Both walks
    /// include rowNum, and it is added once.
    /// </summary>
    public void GetEntireColumn(int rowNum, int colNum, List<BoardBaseObject> colItems, List<Slot> columnSlots = null, bool includeTop = true,
      bool includeBottom = true)
    {
      var minRowNum = 0;
      var maxRowNum = RowCount - 1;
      if (includeBottom)
      {
        for (int row = rowNum; row >= minRowNum; --row)
        {
          Slot currSlot = GetSlot(row, colNum);
          if (null == currSlot)
          {
            continue;
          }

          if ((null != columnSlots) && (!columnSlots.Contains(currSlot)))
          {
            columnSlots.Add(currSlot);
          }
          
          var p = GetPiece(row, colNum);
          if (null != p && !colItems.Contains(p))
          {
            colItems.Add(p);
          }
        }
      }

      if (includeTop)
      {
        for (int row = rowNum; row <= maxRowNum; ++row)
        {
          Slot currSlot = GetSlot(row, colNum);
          if (null == currSlot)
          {
            continue;
          }

          if ((null != columnSlots) && (!columnSlots.Contains(currSlot)))
          {
            columnSlots.Add(currSlot);
          }
          
          var p = GetPiece(row, colNum);
          if (null != p && !colItems.Contains(p))
          {
            colItems.Add(p);
          }
        }
      }
    }

    /// <summary>
    /// Recursive flood in which radius counts the centre. Radius 1 is the centre only, radius 2
    /// adds the four orthogonal neighbours, and radius 3 covers cells within Manhattan distance 2.
    /// A piece is added only where a slot exists. Cells reached by several paths are deduplicated
    /// but still recursed. When a branch ends with a positive rippleRadius, that cell's neighbours
    /// are flooded into ripplePieces, which must then be non-null, without slots or further ripple.
    /// Those pieces can also be in matches.
    /// </summary>
    public void GetAoE(int rowNum, int colNum, int radius, List<BoardBaseObject> matches, List<Slot> aoeSlots = null,
      int rippleRadius = 0, List<BoardBaseObject> ripplePieces = null)
    {
      var slot = GetSlot(rowNum, colNum);
      var targetPieceBlocks = GetPiece(rowNum, colNum);
      if (null != slot && null != aoeSlots && !aoeSlots.Contains(slot))
      {
        aoeSlots.Add(slot);
      }

      if (null != slot && null != targetPieceBlocks && !matches.Contains(targetPieceBlocks))
      {
        matches.Add(targetPieceBlocks);
      }

      if (radius > 1)
      {
        if (colNum > 0)
        {
          GetAoE(rowNum, colNum - 1, radius - 1, matches, aoeSlots, rippleRadius, ripplePieces);
        }

        if (colNum < ColCount - 1)
        {
          GetAoE(rowNum, colNum + 1, radius - 1, matches, aoeSlots, rippleRadius, ripplePieces);
        }

        if (rowNum < RowCount - 1)
        {
          GetAoE(rowNum + 1, colNum, radius - 1, matches, aoeSlots, rippleRadius, ripplePieces);
        }

        if (rowNum > 0)
        {
          GetAoE(rowNum - 1, colNum, radius - 1, matches, aoeSlots, rippleRadius, ripplePieces);
        }
      }
      else if (rippleRadius > 0)
      {
        // if AoE doesn't have radius left, apply popping ripple effect to adjacent pieces
        if (colNum > 0)
        {
          GetAoE(rowNum, colNum - 1, rippleRadius, ripplePieces);
        }

        if (colNum < ColCount - 1)
        {
          GetAoE(rowNum, colNum + 1, rippleRadius, ripplePieces);
        }

        if (rowNum < RowCount - 1)
        {
          GetAoE(rowNum + 1, colNum, rippleRadius, ripplePieces);
        }

        if (rowNum > 0)
        {
          GetAoE(rowNum - 1, colNum, rippleRadius, ripplePieces);
        }
      }
    }

    /// <summary>
    /// Returns at the first moving piece found.
    /// </summary>
    public bool CheckAnyPieceMoving()
    {
      for (int r = 0; r < RowCount; ++r)
      {
        for (int c = 0; c < ColCount; ++c)
        {
          var piece = GetPiece(r, c);
          if (piece != null && piece.IsMoving)
          {
            return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Ignores blockers that were never registered, and ignores every call once the count is zero.
    /// When the last lighthouse turns on, every registered lighthouse is collected with the same
    /// delay.
    /// </summary>
    public void RegisterLighthouseOn(LighthouseBlocker blocker, float delay)
    {
      if (_lightHousesOffCount == 0 || !_lightHouses.Contains(blocker))
      {
        return;
      }

      _lightHousesOffCount--;
      if (_lightHousesOffCount == 0)
      {
        foreach (var lh in _lightHouses)
        {
          lh.CollectBlocker(delay);
        }
      }
    }

    #endregion



    #region Spawners

    /// <summary>
    /// Returns null outside the grid or where no spawner sits.
    /// </summary>
    public Spawner GetSpawner(int row, int column)
    {
      if (row >= 0 && row < RowCount && column >= 0 && column < ColCount)
      {
        return _spawners[row, column];
      }

      return null;
    }

    /// <summary>
    /// A null slot yields null instead of throwing.
    /// </summary>
    public Spawner GetSpawner(Slot slot)
    {
      if (slot == null)
      {
        return null;
      }

      return GetSpawner(slot.Info.Row, slot.Info.Column);
    }

    /// <summary>
    /// Reachability is not recomputed here; it changes only on the next CalcAllSlotsReachabilities,
    /// which BlockSlot and UnblockSlot both run.
    /// </summary>
    public void SetSpawner(int row, int column, Spawner spawner)
    {
      if (row >= 0 && row < RowCount && column >= 0 && column < ColCount)
      {
        if (null != spawner)
        {
          spawner.Info.Row = row;
          spawner.Info.Column = column;
        }
        _spawners[row, column] = spawner;
      }
    }

    /// <summary>
    /// Only unlinks the spawner from the grid, and only if the cell still holds it; it is not
    /// pooled.
    /// </summary>
    public void RemoveSpawnerFromBoard(Spawner sp)
    {
      if (null == sp)
      {
        return;
      }

      var spawner = GetSpawner(sp.Info.Row, sp.Info.Column);
      if ((null != spawner) && (sp.Equals(spawner)))
      {
        SetSpawner(sp.Info.Row, sp.Info.Column, null);
      }
    }

    // If any spawner spawned, return true
    public bool SpawnPieces(int unfillableSlotCount)
    {
      bool anySpawned = false;
      // Subtracts slots the caller reports as unfillable, so the result can be negative. Both
      // counts are taken once before any spawner runs, so pieces spawned in this pass do not
      // change them here.
      EmptySlotCount = GetEmptySlotsCount() - unfillableSlotCount;
      CollectibleCount = GetCollectibleCount();
      foreach (var spawner in _spawners)
      {
        if (null == spawner)
        {
          continue;
        }

        // Non-short-circuit |= lets every spawner run in grid order.
        anySpawned |= spawner.Spawn();
      }

      return anySpawned;
    }
    #endregion



    #region Behind Pieces ------------------------------
    /// <summary>
    /// Unlike SetPiece, this never blocks a slot.
    /// </summary>
    public void SetBehindBoardPiece(int row, int column, BehindBoardBaseObject behindPiece)
    {
      if (row < 0 || row >= RowCount || column < 0 || column >= ColCount)
      {
        return;
      }

      if (null != behindPiece)
      {
        behindPiece.Info.Row = row;
        behindPiece.Info.Column = column;
      }
      
      _behindBoardPieces[row, column] = behindPiece;
    }

    public BehindBoardBaseObject GetBehindBoardPiece(int row, int column)
    {
      if (row >= 0 && row < RowCount && column >= 0 && column < ColCount)
      {
        return _behindBoardPieces[row, column];
      }

      return null;
    }

    /// <summary>
    /// Acts only when the piece's Info cell still holds this same object.
    /// </summary>
    public void RemovePieceFromBoard(BehindBoardBaseObject behindPiece)
    {
      if (null == behindPiece)
      {
        return;
      }
      
      var pRow = behindPiece.Info.Row;
      var pColumn = behindPiece.Info.Column;
      var p = GetBehindBoardPiece(pRow, pColumn);
      if ((null != p) && (behindPiece.Equals(p)))
      {
        SetBehindBoardPiece(pRow, pColumn, null);
      }
    }

    /// <summary>
    /// The grid is cleared at once; only the pool return is delayed.
    /// </summary>
    public void DestroyBehindBoardPiece(BehindBoardBaseObject behindPiece, float delay = 0f)
    {
      if (null != behindPiece)
      {
        RemovePieceFromBoard(behindPiece);
        SingletonGameObject<PoolingManager>.Instance.ReturnObjectToPool(behindPiece.gameObject, delay);
      }
    }
  #endregion
  
    #region Above Pieces ------------------------------
    /// <summary>
    /// Placing a BonusCreator blocks its slot. UnblockSlot refuses to clear that block while the
    /// BonusCreator is still in this grid.
    /// </summary>
    public void SetAboveBoardPiece(int row, int column, AboveBoardBaseObject abovePiece)
    {
      if (row < 0 || row >= RowCount || column < 0 || column >= ColCount)
      {
        return;
      }

      if (null != abovePiece)
      {
        abovePiece.Info.Row = row;
        abovePiece.Info.Column = column;

        if (abovePiece.Info.Type == BoardPieceType.BonusCreator)
        {
          BlockSlot(row, column);
        }
      }
      
      _aboveBoardPieces[row, column] = abovePiece;
    }

    public AboveBoardBaseObject GetAboveBoardPiece(int row, int column)
    {
      if (row >= 0 && row < RowCount && column >= 0 && column < ColCount)
      {
        return _aboveBoardPieces[row, column];
      }

      return null;
    }

    /// <summary>
    /// Checks that the cell still holds this piece before clearing it.
    /// </summary>
    public void RemovePieceFromBoard(AboveBoardBaseObject abovePiece)
    {
      if (null == abovePiece)
      {
        return;
      }

      var pRow = abovePiece.Info.Row;
      var pColumn = abovePiece.Info.Column;
      var p = GetAboveBoardPiece(pRow, pColumn);
      if ((null != p) && (abovePiece.Equals(p)))
      {
        SetAboveBoardPiece(pRow, pColumn, null);
      }
    }

    /// <summary>
    /// Unlinks the piece, then returns it to the pool after the delay.
    /// </summary>
    public void DestroyAboveBoardPiece(AboveBoardBaseObject abovePiece, float delay = 0f)
    {
      if (null != abovePiece)
      {
        RemovePieceFromBoard(abovePiece);
        SingletonGameObject<PoolingManager>.Instance.ReturnObjectToPool(abovePiece.gameObject, delay);
      }
    }

    /// <summary>
    /// Every above-board piece on the board, with a piece stored in several cells listed once.
    /// </summary>
    public List<AboveBoardBaseObject> GetAllVisibleAbovePieces()
    {
      List<AboveBoardBaseObject> aboveBoardPieces = new List<AboveBoardBaseObject>();
      var minRow = 0;
      var maxRow = RowCount - 1;
      var minCol = 0;
      var maxCol = ColCount - 1;
      for (int row = minRow; row <= maxRow; ++row)
      {
        for (int col = minCol; col <= maxCol; ++col)
        {
          var p = GetAboveBoardPiece(row, col);
          if (null != p && !aboveBoardPieces.Contains(p))
          {
            aboveBoardPieces.Add(p);
          }
        }
      }

      return aboveBoardPieces;
    }
  #endregion

    #region Collectors --------------------------------
    /// <summary>
    /// Out-of-range calls are ignored. A non-null collector gets its Info row and column rewritten
    /// to this cell.
    /// </summary>
    public void SetCollector(int row, int column, Collector collector)
    {
      if (row < 0 || row >= RowCount || column < 0 || column >= ColCount)
      {
        return;
      }

      if (null != collector)
      {
        collector.Info.Row = row;
        collector.Info.Column = column;
      }
      _collectors[row, column] = collector;
    }

    public Collector GetCollector(int row, int column)
    {
      if (row >= 0 && row < RowCount && column >= 0 && column < ColCount)
      {
        return _collectors[row, column];
      }

      return null;
    }

    /// <summary>
    /// Clears the cell only if it still holds this exact collector.
    /// </summary>
    public void RemoveCollectorFromBoard(Collector c)
    {
      if (null == c)
      {
        return;
      }
      
      var collector = GetCollector(c.Info.Row, c.Info.Column);
      if ((null != collector) && (c.Equals(collector)))
      {
        SetCollector(c.Info.Row, c.Info.Column, null);
      }
    }

    /// <summary>
    /// Unlinks the collector, then pools it with no delay.
    /// </summary>
    public void DestroyCollector(Collector c)
    {
      if (null != c)
      {
        RemoveCollectorFromBoard(c);
        SingletonGameObject<PoolingManager>.Instance.ReturnObjectToPool(c.gameObject);
      }
    }

    /// <summary>
    /// Calls Collect on each collector in row-major order and appends what it returns. Collect's
    /// result must not be null, since its Count is read.
    /// </summary>
    public List<BoardBaseObject> CollectAllPieces()
    {
      var collected = new List<BoardBaseObject>();
      for (int row = 0; row < RowCount; ++row)
      {
        for (int col = 0; col < ColCount; ++col)
        {
          var collector = GetCollector(row, col);
          if (null == collector)
          {
            continue;
          }

          var collectedPieces = collector.Collect();
          if (collectedPieces.Count == 0)
          {
            continue;
          }
          
          collected.AddRange(collectedPieces);
        }
      }

      return collected;
    }
    #endregion

    #region Collectibles

    // If collectibles is not null, add all found collectibles to it
    public int GetCollectibleCount(List<BoardBaseObject> collectibles = null)
    {
      // Counts per cell, so a collectible stored in several cells counts once per cell and is
      // added to the list once per cell.
      int count = 0;
      foreach (var piece in _pieces)
      {
        if (piece != null)
        {
          if (piece.Info.Type.Equals(BoardPieceType.Collectible))
          {
            count++;
            collectibles?.Add(piece);
          }
        }
      }

      return count;
    }
    #endregion
    
    #region Spreaders
    /// <summary>
    /// Gathers the gem and bonus neighbours on the four sides of every spreader and spreader base.
    /// A gem is picked at random if any exists, otherwise a bonus piece. It returns 0.2 with a
    /// chosen piece, or 0 with a null piece. A piece next to two spreaders is listed twice,
    /// doubling its chance. Example: a spreader bordered by one gem and one bonus always picks the
    /// gem.
    /// </summary>
    public float Spread(out BoardBaseObject pieceToSpread)
    {
      var multiplier = 0.2f;
      var spreaders = FindAllVisiblePieces(new List<BoardPieceType> { BoardPieceType.SpreaderBase, BoardPieceType.Spreader });
      var directions = new List<Side> { Side.Left, Side.Right, Side.Top, Side.Bottom };

      var possibleNormals = new List<BoardBaseObject>();
      var possibleSpecials = new List<BoardBaseObject>();
      pieceToSpread = null;

      foreach(var original in spreaders)
      {
        foreach(var dir in directions)
        {
          var neighbor = GetPiece(original, dir);
          if(!CanBeSpread(neighbor))
          {
            continue;
          }
          if(neighbor.Info.Type == BoardPieceType.Gem)
          {
            possibleNormals.Add(neighbor);
          }
          else
          {
            possibleSpecials.Add(neighbor);
          }
        }
      }

      if(possibleNormals.Count > 0)
      {
        pieceToSpread = possibleNormals[SingletonObject<RandomNumberManager>.Instance.Range(0, possibleNormals.Count, true)];
      }
      else if(possibleSpecials.Count > 0)
      {
        pieceToSpread = possibleSpecials[SingletonObject<RandomNumberManager>.Instance.Range(0, possibleSpecials.Count, true)];
      }
      else
      {
        return 0;
      }

      return multiplier;
    }

    /// <summary>
    /// Only gems and bonus-type pieces can be spread onto; empty cells and any other type are
    /// rejected.
    /// </summary>
    private bool CanBeSpread(BoardBaseObject p)
    {
      if(p == null || (p.Info.Type != BoardPieceType.Gem && !BoardPieceUtilities.IsBonusPiece(p.Info.Type)))
      {
        return false;
      }
      return true;
    }
  }
  #endregion
}
