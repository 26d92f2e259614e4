using System.Collections.Generic;
using System.Linq;
using EvtaTix.Constants;
using UnityEngine;

namespace EvtaTix.Match.Core
{
	/// <summary>
	/// Class for determining match types
	/// </summary>
	public static class MatchSolver
	{
		/// <summary>
		/// Compare 2 positions for special type neighbor check.
		/// Cannot be diagonal
		/// </summary>
		/// <returns></returns>
		public static bool AreVerticalOrHorizontalNeighbors(BoardBaseObject p1, BoardBaseObject p2)
		{
			// Same row or column plus a distance of at most one on both axes leaves only the four
			// orthogonal neighbours, or the piece itself.
			if 
			(p1.Info.Column == p2.Info.Column || p1.Info.Row == p2.Info.Row) //Same column or same row
			{
				if (Mathf.Abs(p1.Info.Column - p2.Info.Column) <= 1) //Left and right neighbor
				{
					if (Mathf.Abs(p1.Info.Row - p2.Info.Row) <= 1) //Bottom and top neighbor
						return true;
				}
			}

			return false;
		}
		
		/// <summary>
		/// Picks the combo from the two highest piece types, so a bonus swapped with a plain gem
		/// still yields a combo type from both.
		/// </summary>
		public static void GetComboMatchType(MatchInfo currentMatch)
		{
			var matchType = ComboMatchType.None;
			// Fewer than two pieces leaves ComboType as None and adds no combo origins.
			if (currentMatch.AllMatchedPieces.Count > 1)
			{
				// Descending type order puts the two highest-ranked pieces first, and those two
				// become the combo origins.
				var sortedList = currentMatch.AllMatchedPieces.OrderByDescending(p => p.Info.Type).ToList();
				
				matchType = ComboMatchTypeUtilities.GetComboType(sortedList[0].Info.Type, sortedList[1].Info.Type);
				
				currentMatch.BonusComboOrigins.Add(sortedList[0]);
				currentMatch.BonusComboOrigins.Add(sortedList[1]);
			}

			currentMatch.ComboType = matchType;
		}
		
		/// <summary>
		/// Unassigns bonus during calculation which leaves some pieces without bonus, assigns them gem
		/// </summary>
		/// <param name="board"></param>
		public static void UpdateRegularPieceSymbol(Board board)
		{
			// Pieces already claimed by an earlier group are skipped, so each group is evaluated
			// once from its first piece.
			Dictionary<BoardBaseObject, bool> assignedCaches = new Dictionary<BoardBaseObject, bool>();

			var allPieces = board.FindAllVisiblePieces(BoardPieceType.Gem);
			foreach (RegularPiece piece in allPieces)
			{
				if (assignedCaches.ContainsKey(piece)) continue;
				
				MatchInfo matchInfo = GetMatches(board, piece);
				if (matchInfo == null)
				{
					//assigning gem
					piece.UpdateSymbol(BoardPieceType.Gem);
				}
				else
				{
					foreach (var matchedPiece in matchInfo.AllMatchedPieces)
					{
						assignedCaches[matchedPiece] = true;
						// Only gems get a hint symbol; bonus pieces keep their own look.
						if (matchedPiece.Info.Type == BoardPieceType.Gem)
						{
							if (matchInfo.CreatedBonus != null)
							{
								(matchedPiece as RegularPiece).UpdateSymbol(matchInfo.CreatedBonus.BonusType);
							}
							else
							{
								(matchedPiece as RegularPiece).UpdateSymbol(BoardPieceType.Gem);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Checks all board pieces for matches
		/// </summary>
		/// <param name="board"></param>
		/// <param name="obj"></param>
		/// <returns></returns>
		public static MatchInfo GetMatches(Board board, BoardBaseObject obj)
		{
			// Caged pieces never start a match, even though a MatchInfo is built first.
			MatchInfo matchInfo = new MatchInfo(obj);
			if (obj.IsCaged)
			{
				return null;
			}

			// A bonus origin switches to combo mode, where any neighbouring bonus joins regardless
			// of colour.
			if (BoardPieceUtilities.IsBonusPiece(obj.Info.Type))
			{
				matchInfo.IsComboMatch = true;
			}
			
			FindMatches(board, matchInfo, obj);

			// Combo matches return even when nothing else joined, and skip bonus and neighbour
			// searches.
			if (matchInfo.IsComboMatch)
			{
				GetComboMatchType(matchInfo);
				return matchInfo;
			}
			
			// The origin is one of the pieces, so more than one piece in the set means at least
			// two matched; the count includes the origin.
			if (matchInfo.AllMatchedPieces.Count > 1) //We need to have at least 3 matches
			{
				FindBonus(matchInfo);
				GetNeighborsOfMatches(board, matchInfo);
				
				return matchInfo;
			}
			
			return null;
		}

		/// <summary>
		/// Checks all neighbors of the current pieces and add it to match info if matching
		/// </summary>
		/// <param name="board"></param>
		/// <param name="matchInfo"></param>
		/// <param name="center"></param>
		private static void FindMatches(Board board, MatchInfo matchInfo, BoardBaseObject center)
		{
			//Get coordinates of center object and its bounding area
			int centerRow = center.Info.Row;
			int centerCol = center.Info.Column;
			
			int minCol = 0;
			int maxCol = board.ColCount - 1;
			int minRow = 0;
			int maxRow = board.RowCount - 1;
			
			//horizontal matching
			//check left
			if (centerCol != minCol)
			{
				int leftCol = centerCol - 1;
				BoardBaseObject leftObj = board.GetPiece(centerRow, leftCol);
				//Check in nonNull and non-caged
				if (leftObj != null && !leftObj.IsCaged)
				{
					//The neighbor is matched or special potential was found before and this is a special matching
					if (leftObj.IsMatched(center) || (matchInfo.IsComboMatch && BoardPieceUtilities.IsBonusPiece(leftObj.Info.Type)))
					{
						if (!matchInfo.AllMatchedPieces.Contains(leftObj))
						{
							matchInfo.AddMatchedPiece(leftObj);
							FindMatches(board, matchInfo, leftObj);
						}
					}
				}
			}
			//check right
			if (centerCol != maxCol)
			{
				int rightCol = centerCol + 1;
				BoardBaseObject rightObj = board.GetPiece(centerRow, rightCol);
				if (rightObj != null && !rightObj.IsCaged)
				{
					//The neighbor is matched or special potential was found before and this is a special matching
					if (rightObj.IsMatched(center) || (matchInfo.IsComboMatch && BoardPieceUtilities.IsBonusPiece(rightObj.Info.Type)))
					{
						if (!matchInfo.AllMatchedPieces.Contains(rightObj))
						{
							matchInfo.AddMatchedPiece(rightObj);
							FindMatches(board, matchInfo, rightObj);
						}
					}
				}
			}
			
			//Vertical matching
			//check down
			if (centerRow != minRow)
			{
				int bottomRow = centerRow - 1;
				BoardBaseObject bottomObj = board.GetPiece(bottomRow, centerCol);
				if (bottomObj != null && !bottomObj.IsCaged)
				{
					//The neighbor is matched or special potential was found before and this is a special matching
					if (bottomObj.IsMatched(center) || matchInfo.IsComboMatch && (BoardPieceUtilities.IsBonusPiece(bottomObj.Info.Type)))
					{
						if (!matchInfo.AllMatchedPieces.Contains(bottomObj))
						{
							matchInfo.AddMatchedPiece(bottomObj);
							FindMatches(board, matchInfo, bottomObj);
						}
					}
				}
			}
			//check up
			if (centerRow != maxRow)
			{
				int topRow = centerRow + 1;
				BoardBaseObject topObj = board.GetPiece(topRow, centerCol);
				if (topObj != null && !topObj.IsCaged)
				{
					//The neighbor is matched or special potential was found before and this is a special matching
					if (topObj.IsMatched(center) || matchInfo.IsComboMatch && (BoardPieceUtilities.IsBonusPiece(topObj.Info.Type)))
					{
						if (!matchInfo.AllMatchedPieces.Contains(topObj))
						{
							matchInfo.AddMatchedPiece(topObj);
							FindMatches(board, matchInfo, topObj);
						}
					}
				}
			}
		}

		/// <summary>
		/// Finds the neighbor all pieces
		/// </summary>
		/// <param name="board"></param>
		/// <param name="matchInfo"></param>
		private static void GetNeighborsOfMatches(Board board, MatchInfo matchInfo)
		{
			// Takes a snapshot of the matched set, because caged neighbours are added to the match
			// inside the loop.
			List<BoardBaseObject> matchedPieces = matchInfo.AllMatchedPieces.ToList();
			List<Side> sides = new List<Side>()
			{
				Side.Bottom,
				Side.Top,
				Side.Left,
				Side.Right
			};
			
			foreach (BoardBaseObject baseObj in matchedPieces)
			{
				foreach (var side in sides)
				{
					BoardBaseObject neighbor = board.GetPiece(baseObj, side);
					if (neighbor == null || matchedPieces.Contains(neighbor))
					{
						continue;
					}
					//Do not check if the type is a special color type and the neighbor is not a ColorWheel
					if (baseObj.Info.Type == BoardPieceType.ColorChangingBlocker && neighbor.Info.Type != BoardPieceType.ColorWheel)
					{
						continue;
					}
					
					// A caged neighbour of the origin's colour joins the match instead of only
					// being hit as a neighbour.
					if (neighbor.IsCaged && neighbor.Info.Color == matchInfo.Origin.Info.Color)
					{
						//Is caged and has the same color
						//ByPassing cages with the same color
						//To prevent simultaneous caged piece effect when match, pass this if block
						matchInfo.AddMatchedPiece(neighbor);
					}
					else
					{
						matchInfo.AddAffectedNeighbor(neighbor);
					}
				}
			}
		}

		/// <summary>
		/// Find best bonus match
		/// </summary>
		/// <param name="matchInfo"></param>
		private static bool FindBonus(MatchInfo matchInfo)
		{
			// Largest threshold is tried first so a group of 13 gets the strongest bonus rather
			// than a smaller one.
			bool foundSpecial = false;

			if (!foundSpecial)
				foundSpecial = IsMatchThirteen(matchInfo);
			
			if (!foundSpecial)
				foundSpecial = IsMatchNine(matchInfo);
			
			if (!foundSpecial)
				foundSpecial = IsMatchSeven(matchInfo);
			
			if (!foundSpecial)
				foundSpecial = IsMatchFive(matchInfo);
			
			return foundSpecial;
		}

		private static bool IsMatchFive(MatchInfo matches)
		{
			bool found = false;
			BoardBaseObject origin = matches.Origin;
			BonusInfo bonusInfo = new BonusInfo();

			// Any group of five or more ends here; groups of two to four get no bonus.
			if (matches.AllMatchedPieces.Count >= 5)
			{
				found = true;
				var wantedType = BoardPieceType.Gem;
				if (origin.Info.Type == BoardPieceType.Gem)
				{
					wantedType = (origin as RegularPiece).HintedPieceType; 
				}
				else
				{
					foreach (BoardBaseObject piece in matches.AllMatchedPieces)
					{
						if (piece.Info.Type == BoardPieceType.Gem)
						{
							wantedType = (piece as RegularPiece).HintedPieceType;
							break;
						}
					}
				}

				// Without a usable hint from a gem, the direction is chosen at random with even
				// odds.
				if (wantedType != BoardPieceType.HMatchFour && wantedType != BoardPieceType.VMatchFour)
				{
					wantedType = SingletonObject<RandomNumberManager>.Instance.GenerateFloat() > 0.5f ? BoardPieceType.HMatchFour : BoardPieceType.VMatchFour;
				}
				
				bonusInfo.Assign(wantedType, BoardPieceColor.NoColor, origin.Info.Row, origin.Info.Column);
				matches.CreatedBonus = bonusInfo;
			}

			return found;
		}

		/// <summary>
		/// Check for Match-Six Bonus
		/// </summary>
		/// <param name="matches">The matches found.</param>
		/// <returns>True if a Match-Six Bonus was found.</returns>
		private static bool IsMatchThirteen(MatchInfo matches)
		{
			bool found = false;
			BoardBaseObject origin = matches.Origin;
			BonusInfo bonusInfo = new BonusInfo();

			if (matches.AllMatchedPieces.Count >= 13)
			{
				found = true;
				bonusInfo.Assign(BoardPieceType.MatchSix, origin.Info.Color, origin.Info.Row, origin.Info.Column);
				matches.CreatedBonus = bonusInfo;
			}

			return found;
		}

		/// <summary>
		/// Check for Match-Five Bonus
		/// </summary>
		/// <param name="matches">The matches found.</param>
		/// <returns>True if a Match-Five Bonus was found.</returns>
		private static bool IsMatchNine(MatchInfo matches)
		{
			bool found = false;
			BoardBaseObject origin = matches.Origin;
			BonusInfo bonusInfo = new BonusInfo();

			if (matches.AllMatchedPieces.Count >= 9)
			{
				found = true;
				bonusInfo.Assign(BoardPieceType.MatchFive, origin.Info.Color, origin.Info.Row, origin.Info.Column);
				matches.CreatedBonus = bonusInfo;
			}

			return found;
		}
		
		/// <summary>
		/// Check for Match-L Bonus
		/// </summary>
		/// <param name="matches">The matches found.</param>
		/// <returns>True if a Match-L Bonus was found.</returns>
		private static bool IsMatchSeven(MatchInfo matches)
		{
			bool found = false;
			BoardBaseObject origin = matches.Origin;
			BonusInfo bonusInfo = new BonusInfo();

			if (matches.AllMatchedPieces.Count >= 7)
			{
				found = true;
				bonusInfo.Assign(BoardPieceType.MatchL, BoardPieceColor.NoColor, origin.Info.Row, origin.Info.Column);
				matches.CreatedBonus = bonusInfo;
			}

			return found;
		}
		
		/// <summary>
		/// Returns a random possible move
		/// </summary>
		/// <returns></returns>
		public static BoardMoveData GetRandomMove(Board board)
		{
			List<BoardMoveData> possibleMoves = new List<BoardMoveData>();
			Dictionary<BoardBaseObject, bool> countedPieces = new Dictionary<BoardBaseObject, bool>();

			//Get coordinates of center object and its bounding area
			int minRow = 0;
			int maxRow = board.RowCount - 1;
			int minCol = 0;
			int maxCol = board.ColCount - 1;
			
			for (int row = minRow; row <= maxRow; row++)
			{
				for (int col = minCol; col <= maxCol; col++)
				{
					GetAllPossibleMoves(row, col, board, possibleMoves, countedPieces);
					// Stops as soon as five moves are known, to avoid scanning the whole board.
					if (possibleMoves.Count >= 5)
					{
						return possibleMoves[SingletonObject<RandomNumberManager>.Instance.Range(0, possibleMoves.Count)];
					}

					// From the middle row onward any found move is returned, so small boards with
					// few moves still finish early.
					if (row >= (maxRow + minRow) / 2 && possibleMoves.Count > 0 && possibleMoves.Count <= 5)
					{
						return possibleMoves[SingletonObject<RandomNumberManager>.Instance.Range(0, possibleMoves.Count)];
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Returns random matches if there is any
		/// </summary>
		/// <returns></returns>
		public static List<BoardMoveData> GetPossibleMoves(Board board)
		{
			List<BoardMoveData> possibleMoves = new List<BoardMoveData>();
			Dictionary<BoardBaseObject, bool> countedPieces = new Dictionary<BoardBaseObject, bool>();

			//Get coordinates of center object and its bounding area
			int minRow = 0;
			int maxRow = board.RowCount - 1;
			int minCol = 0;
			int maxCol = board.ColCount - 1;
			
			for (int row = minRow; row <= maxRow; row++)
			{
				for (int col = minCol; col <= maxCol; col++)
				{
					GetAllPossibleMoves(row, col, board, possibleMoves, countedPieces);
				}
			}
			
			return possibleMoves;
		}

		/// <summary>
		/// Get possible move data
		/// </summary>
		/// <param name="row"></param>
		/// <param name="col"></param>
		/// <param name="board"></param>
		/// <param name="moves"></param>
		/// <param name="countedPieces"></param>
		private static void GetAllPossibleMoves(int row, int col, Board board, List<BoardMoveData> moves, Dictionary<BoardBaseObject, bool> countedPieces)
		{
			BoardBaseObject origin = board.GetPiece(row, col);
			// Pieces already counted as part of a found group are skipped, so each group yields
			// one move.
			if (origin == null || countedPieces.ContainsKey(origin))
			{
				return;
			}

			var matchInfo = GetMatches(board, origin);

			if (matchInfo == null)
			{
				return;
			}
			
			moves.Add(new BoardMoveData(matchInfo));
			foreach (var piece in matchInfo.AllMatchedPieces)
			{
				countedPieces[piece] = true;
			}
		}
	}
}
