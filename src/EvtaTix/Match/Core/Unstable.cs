using System;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// The board after a turn: post-turn actions and collectors run until the board settles.
    /// </summary>
    public class Unstable : RGState<BoardManager>
    {
        public override void Begin()
        {
            throw new NotImplementedException();
        }

        public override void Update(float deltaTime)
        {
            throw new NotImplementedException();
        }
    }
}
