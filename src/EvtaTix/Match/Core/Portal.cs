using System;
using UnityEngine;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// One end of a portal pair. While it is open, pieces pass through without the teleport
    /// effect.
    /// </summary>
    public class Portal : MonoBehaviour
    {
        public bool IsOpened { get; private set; }

        public Transform CachedTransform
        {
            get { return transform; }
        }

        public void Open()
        {
            throw new NotImplementedException();
        }

        public void Emit()
        {
            throw new NotImplementedException();
        }
    }
}
