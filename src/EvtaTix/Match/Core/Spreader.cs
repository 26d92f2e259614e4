using System;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// A piece that spreads into a neighbouring piece after each turn.
    /// </summary>
    public class Spreader : BoardBaseObject
    {
        public void Spread()
        {
            throw new NotImplementedException();
        }
    }
}
