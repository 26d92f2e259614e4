using System;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// The level is won: post-win effects, recording and the win popup.
    /// </summary>
    public class Success : RGState<BoardManager>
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
