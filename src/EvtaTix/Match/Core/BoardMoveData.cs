using System.Collections.Generic;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// This is a helper class that assists our analytics to track each attempt at a level and the boards information that is passed with it.
    /// There is no need to have analytics built in, but it would be expected to not include things like rewind, and swap when testing.
    /// The purpose of this class is to track the information about each move as they are occurring within a single level,
    /// so it can be appended to a message without breaking the analytic queue.
    /// After the message is sent then we reset the values and start the string over.
    /// </summary>
    public class BoardMoveData
    {
        /// <summary>
        /// Data for one match that is sent to analytics.
        /// </summary>
        public List<BoardBaseObject> MatchedPieces;
        public List<BoardBaseObject> AffectedNeighbors;
        public BonusInfo CreatedBonus;
        public bool BonusBroken;

        public BoardMoveData(MatchInfo matchInfo)
        {
            this.Init();
            foreach (var matchedPiece in matchInfo.AllMatchedPieces)
            {
                // Marks the move as having broken a bonus if any matched piece is a bonus.
                if (matchedPiece.Info.Type.IsBonusPiece())
                {
                    this.BonusBroken = true;
                }

                this.MatchedPieces.Add(matchedPiece);
            }

            this.CreatedBonus = matchInfo.CreatedBonus;
            // This shares the match's list rather than copying it, so later changes to that list
            // show up here.
            this.AffectedNeighbors = matchInfo.AffectedAdjacentPieces;
        }

        private void Init()
        {
            this.MatchedPieces = new List<BoardBaseObject>();
        }
    }
}
