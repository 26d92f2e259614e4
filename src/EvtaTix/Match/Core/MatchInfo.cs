/*
 * Collects one match: its origin piece, the other matched pieces and the neighboring pieces it
 * affects, each list kept free of duplicates. It also holds the bonus the match creates and flags
 * for special and combo matches.
 */
using System.Collections.Generic;

namespace EvtaTix.Match.Core
{
    public class MatchInfo
    {
        private BoardBaseObject _origin;
        private List<BoardBaseObject> _affectedAdjacentPieces;
        private List<BoardBaseObject> _allMatchedPieces;

        public BonusInfo CreatedBonus;
        public bool IsComboMatch;
        public bool IsSpecialMatch;

        public ComboMatchType ComboType;
        public List<BoardBaseObject> BonusComboOrigins;

        /// <summary>
        /// The lists are created before Origin is assigned because the Origin setter adds the
        /// origin to the matched list.
        /// </summary>
        public MatchInfo(BoardBaseObject origin)
        {
            _allMatchedPieces = new List<BoardBaseObject>();
            _affectedAdjacentPieces = new List<BoardBaseObject>();
            BonusComboOrigins = new List<BoardBaseObject>();

            Origin = origin;
        }

        public MatchInfo(BoardBaseObject origin, bool isSpecialMatch) : this(origin)
        {
            IsSpecialMatch = isSpecialMatch;
        }

        /// <summary>
        /// A null origin is stored but not added to the list. A non-null origin is added, and a
        /// BonusCombo origin sets IsComboMatch. Assigning a new origin later neither removes the
        /// old one nor clears IsComboMatch.
        /// </summary>
        public BoardBaseObject Origin
        {
            set
            {
                _origin = value;
                if (value == null)
                {
                    return;
                }

                AddMatchedPiece(_origin);

                if (_origin.Info.Type.Equals(BoardPieceType.BonusCombo))
                {
                    IsComboMatch = true;
                }
            }

            get { return _origin; }
        }

        public List<BoardBaseObject> AffectedAdjacentPieces
        {
            get { return _affectedAdjacentPieces; }
        }

        public List<BoardBaseObject> AllMatchedPieces
        {
            get { return _allMatchedPieces; }
        }

        /// <summary>
        /// Contains turns a duplicate add into a no-op, at the cost of a linear scan on each add.
        /// </summary>
        public void AddMatchedPiece(BoardBaseObject obj)
        {
            if (_allMatchedPieces.Contains(obj))
            {
                return;
            }

            _allMatchedPieces.Add(obj);
        }

        public void AddAffectedNeighbor(BoardBaseObject obj)
        {
            if (_affectedAdjacentPieces.Contains(obj))
            {
                return;
            }

            _affectedAdjacentPieces.Add(obj);
        }
    }
}
