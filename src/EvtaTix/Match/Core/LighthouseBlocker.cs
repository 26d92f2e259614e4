using System;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// A blocker that is switched on by matches; when every lighthouse of the board is on, they are
    /// all collected.
    /// </summary>
    public class LighthouseBlocker : BoardBaseObject
    {
        public bool IsOn { get; private set; }

        public void CollectBlocker(float delay)
        {
            throw new NotImplementedException();
        }
    }
}
