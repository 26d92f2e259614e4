using System.Collections.Generic;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Gathers every match found in one pass, sorting pieces into those to remove and those kept
    /// for special handling.
    /// </summary>
    public class MatchesInfo
    {
        private List<BoardBaseObject> _matchedPieces;
        private List<BoardBaseObject> _unmatchedPieces;
        private List<BonusInfo> _createdBonuses;
        private List<BoardBaseObject> _adjacentPieces;
        private Dictionary<BoardBaseObject, List<MatchInfo>> _affectedMatchList;

        public MatchesInfo()
        {
            _matchedPieces = new List<BoardBaseObject>();
            _unmatchedPieces = new List<BoardBaseObject>();
            _createdBonuses = new List<BonusInfo>();
            _adjacentPieces = new List<BoardBaseObject>();
            _affectedMatchList = new Dictionary<BoardBaseObject, List<MatchInfo>>();
            this.BelongsInMatch = new Dictionary<BoardBaseObject, MatchInfo>();
            this.AllMatchesInfo = new List<MatchInfo>();
        }

        public List<MatchInfo> AllMatchesInfo { get; set; }
        public List<BoardBaseObject> MatchedPieces
        {
            get { return this._matchedPieces; }
        }

        private List<BoardBaseObject> UnmatchedPieces
        {
            get { return this._unmatchedPieces; }
        }

        public List<BonusInfo> CreatedBonuses
        {
            get { return this._createdBonuses; }
        }

        public List<BoardBaseObject> AdjacentPieces
        {
            get { return this._adjacentPieces; }
        }

        public Dictionary<BoardBaseObject, List<MatchInfo>> AffectedMatchList
        {
            get { return this._affectedMatchList; }
        }

        /// <summary>
        /// The first match that claimed a piece keeps it, and a later match does not replace it.
        /// </summary>
        public Dictionary<BoardBaseObject, MatchInfo> BelongsInMatch { get; private set; }

        /// <summary>
        /// Adds new match info of a newly found match (3 or more same color together)
        /// </summary>
        /// <param name="newMatch">The new match information that expands the existing match or creates a new one</param>
        public void AddMatchInfo(MatchInfo newMatch)
        {
            // A match that is already present is ignored, so none of its pieces or neighbors are
            // counted twice.
            if (this.AllMatchesInfo.Contains(newMatch))
            {
                return;
            }

            this.AllMatchesInfo.Add(newMatch);

            List<BoardBaseObject> allmatchedPieces = newMatch.AllMatchedPieces;
            // Pieces of special or combo matches go to the unmatched list rather than being
            // removed as normal pieces.
            if (!newMatch.IsSpecialMatch && !newMatch.IsComboMatch)
            {
                foreach (BoardBaseObject matchedPiece in allmatchedPieces)
                {
                    this.AddMatchedPiece(matchedPiece, newMatch);
                }
            }
            else
            {
                foreach (BoardBaseObject matchedPiece in allmatchedPieces)
                {
                    this.AddUnmatchedPiece(matchedPiece, newMatch);
                }
            }

            // A null bonus is ignored.
            this.AddBonus(newMatch.CreatedBonus);

            List<BoardBaseObject> affectedAdjacentPieces = newMatch.AffectedAdjacentPieces;
            foreach (BoardBaseObject adjacentPieces in affectedAdjacentPieces)
            {
                this.AddNeighbor(adjacentPieces, newMatch);
            }
        }

        /// <summary>
        /// Adds new matched piece with its match information with respoect to the matche group we are working on
        /// </summary>
        /// <param name="piece">A new match piece/type that should be destroyed</param>
        /// <param name="info">Match information that contains the group of pieces that might not be removed in a combo or chain. This can also be a bonus or boost that was created BECAUSE of this match.</param>
        public void AddMatchedPiece(BoardBaseObject piece, MatchInfo info)
        {
            if (!this.MatchedPieces.Contains(piece))
            {
                if (piece != null)
                {
                    this.MatchedPieces.Add(piece);

                    if (!this.BelongsInMatch.ContainsKey(piece))
                    {
                        this.BelongsInMatch.Add(piece, info);
                    }
                }
            }
        }

        /// <summary>
        /// Add a piece that belongs to a match that should not be removed because it's not a normal piece. These include bonuses and boosters and are modified dirrerently than other pieces.
        /// </summary>
        /// <param name="piece">The piece to add</param>
        /// <param name="info">The match associated with that piece</param>
        public void AddUnmatchedPiece(BoardBaseObject piece, MatchInfo info)
        {
            if (!this.UnmatchedPieces.Contains(piece))
            {
                if (piece != null)
                {
                    this.UnmatchedPieces.Add(piece);

                    if (!this.BelongsInMatch.ContainsKey(piece))
                    {
                        this.BelongsInMatch.Add(piece, info);
                    }
                }
            }
        }

        public void AddBonus(BonusInfo bonus)
        {
            if (this.CreatedBonuses.Contains(bonus))
            {
                return;
            }

            if (bonus != null)
            {
                this.CreatedBonuses.Add(bonus);
            }
        }

        public void AddNeighbor(BoardBaseObject neighbor, MatchInfo info)
        {
            // A null neighbor is never added to AdjacentPieces.
            if (!this.AdjacentPieces.Contains(neighbor))
            {
                if (neighbor != null)
                {
                    this.AdjacentPieces.Add(neighbor);
                }
            }

            // A null neighbor is not recorded in the Dictionary.
            if (neighbor == null)
            {
                return;
            }

            if (!this.AffectedMatchList.ContainsKey(neighbor))
            {
                this.AffectedMatchList.Add(neighbor, new List<MatchInfo>());
            }

            // A neighbor may be touched by several matches, so every match is recorded, repeats
            // included.
            this.AffectedMatchList[neighbor].Add(info);
        }
    }
}
