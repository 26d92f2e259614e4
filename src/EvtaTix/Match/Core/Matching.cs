/*
 * Resolves the matches committed by the previous state and waits for the board to refill. Begin
 * snapshots the board, current matches and collected pieces from the context, counts empty slots
 * and handles the matches. Handling raises match events, creates bonuses, breaks matched pieces
 * and hits eligible adjacent pieces. Each collected piece is then told its position among all
 * collected pieces. Update drives the board with the empty-slot count, refreshes piece symbols
 * once, waits for moving pieces unless the round was a plain match, and then goes to Unstable. End
 * clears the booster, matches and collected pieces in the context.
 */
using System;
using System.Collections.Generic;
using EvtaTix.Constants;
using EvtaTix.Enumerations;

namespace EvtaTix.Match.Core
{
    public class Matching : RGState<BoardManager>
    {
        private Board _board;
        private MatchesInfo _existingMatches;
        private List<BoardBaseObject> _existingCollectibles;
        /// <summary>
        /// Counted before any piece breaks, then passed to UpdateBoard every frame.
        /// </summary>
        private int _unfilledSlotsCount;
        /// <summary>
        /// Starts true. The first bonus, combo or special match sets it false for the rest of the
        /// round, so later plain matches in the same round skip the slot lock and base sound.
        /// </summary>
        private bool _isBaseMatch;
        private bool _hasUpdatedSymbols;

        public override void Begin()
        {
            _board = _context.CurrentBoard;
            _existingMatches = _context.CurrentMatches;
            _existingCollectibles = _context.CollectedPieces;
            _isBaseMatch = true;
            _hasUpdatedSymbols = false;

            _unfilledSlotsCount = _board.GetEmptySlotsCount();

            // update board to game state
            if (_existingMatches != null)
            {
                HandleMatches();
            }

            if (_existingCollectibles != null && _existingCollectibles.Count > 0)
            {
                // Positions are 1-based. For example, three collectibles receive (1,3), (2,3) and
                // (3,3).
                int total = _existingCollectibles.Count;
                int count = 1;
                foreach (BoardBaseObject boardObj in _existingCollectibles)
                {
                    (boardObj as Collectible).Collected(count, total);
                    count++;
                }
            }
        }

        public override void Reason()
        {
        }

        public override void Update(float deltaTime)
        {
            // True means the board is still working, so nothing else happens this frame.
            if (_board.UpdateBoard(_unfilledSlotsCount)) return;

            if (!_hasUpdatedSymbols)
            {
                // The flag makes the symbol refresh run once per visit, on the first frame the
                // board reports done.
                _hasUpdatedSymbols = true;
                _context.UpdateRegularPieceSymbols();
            }

            // A plain match does not wait for moving pieces before leaving.
            if (!_isBaseMatch && _board.CheckAnyPieceMoving()) return;

            _machine.ChangeState<Unstable>();
        }

        public override void End()
        {
            // Clearing these keeps a later round from reusing this round's booster, matches or
            // collectibles.
            _context.CurrentBooster = null;
            _context.CurrentMatches = null;
            _context.CollectedPieces = null;
        }

        /// <summary>
        /// Used for tracking overall match facts
        /// </summary>
        private void RaiseTotalMatchEvents()
        {
            // Tell the matched pieces that they matched, this is used for their particle effects
            foreach (BoardBaseObject boardObject in _existingMatches.MatchedPieces)
            {
                boardObject.RaiseMatchEvent(false);
            }

            foreach (MatchInfo matchInfo in _existingMatches.AllMatchesInfo)
            {
                // Combo and special matches raise no MatchEvent. With no bonus the type is Match3.
                // HMatchFour and VMatchFour give Match4, MatchL gives MatchL, MatchFive gives
                // Match5, and MatchSix gives Match6. Any other bonus type keeps Destroy.
                if (matchInfo.IsComboMatch || matchInfo.IsSpecialMatch) continue;
                MatchEvent.Type type = MatchEvent.Type.Destroy;
                if (matchInfo.CreatedBonus == null)
                {
                    type = MatchEvent.Type.Match3;
                }
                else
                {
                    switch (matchInfo.CreatedBonus.BonusType)
                    {
                        case BoardPieceType.HMatchFour:
                        case BoardPieceType.VMatchFour:
                            type = MatchEvent.Type.Match4;
                            break;
                        case BoardPieceType.MatchL:
                            type = MatchEvent.Type.MatchL;
                            break;
                        case BoardPieceType.MatchFive:
                            type = MatchEvent.Type.Match5;
                            break;
                        case BoardPieceType.MatchSix:
                            type = MatchEvent.Type.Match6;
                            break;
                    }
                }
                Events.Instance.Raise(new MatchEvent { EventType = type });
            }
        }

        /// <summary>
        /// Handle existing matches and adjacent pieces during current match round.
        /// </summary>
        private void HandleMatches()
        {
            // Raise match events for this round of matching
            RaiseTotalMatchEvents();

            foreach (MatchInfo matchInfo in _existingMatches.AllMatchesInfo)
            {
                // A combo gets its combo handling and then still goes through the bonus or break
                // logic below.
                if (matchInfo.IsComboMatch)
                {
                    _context.HandleBonusComboMatch(matchInfo);
                }

                if (matchInfo.CreatedBonus != null)
                {
                    SingletonGameObject<AudioManager>.Instance.PlaySound(AudioIdentifier.BONUS_CREATED);
                    _isBaseMatch = false;
                    _context.CreateBonus(matchInfo.CreatedBonus, matchInfo.AllMatchedPieces);
                }
                else
                {
                    if (matchInfo.IsComboMatch || matchInfo.IsSpecialMatch)
                    {
                        _isBaseMatch = false;
                    }

                    foreach (BoardBaseObject matchedPiece in matchInfo.AllMatchedPieces)
                    {
                        // Slots lock for Match3SlotLockDuration only while the round is still a
                        // plain match.
                        if (_isBaseMatch)
                        {
                            Slot slot = _context.CurrentBoard.GetSlot(matchedPiece.Info.Row, matchedPiece.Info.Column);
                            slot.LockSlot(Constants.Constants.Match3SlotLockDuration);
                        }

                        matchedPiece.Matched(false, 0f);
                    }
                    if (_isBaseMatch)
                    {
                        SingletonGameObject<AudioManager>.Instance.PlaySound(AudioIdentifier.BASE_MATCH);
                    }
                }
            }

            foreach (BoardBaseObject adjacentBoardObject in _existingMatches.AdjacentPieces)
            {
                // Piece types not affected by adjacent matches are skipped entirely.
                if (!BoardPieceUtilities.IsAffectedByAdjcentMatch(adjacentBoardObject.Info.Type)) continue;

                if (BoardPieceUtilities.IsAffectedByColorAdjcentMatch(adjacentBoardObject.Info.Type))
                {
                    // Color-sensitive neighbors get one hit per affecting match, each with that
                    // match origin's color. A piece next to a red and a blue match gets two calls.
                    foreach (MatchInfo match in _existingMatches.AffectedMatchList[adjacentBoardObject])
                    {
                        BoardPieceColor boardPieceColor = match.Origin.Info.Color;
                        adjacentBoardObject.Matched(boardPieceColor, 0f);
                    }
                }
                else
                {
                    // Other affected neighbors get a single hit flagged true.
                    adjacentBoardObject.Matched(true, 0f);
                }
            }

            // Runs after every break and hit in this round.
            _context.CreatePendingPieces();
        }
    }
}
