using UnityEngine;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// One end of a portal pair. While it is open, pieces pass through without the teleport
    /// effect; it closes again after its open time.
    /// </summary>
    public class Portal : MonoBehaviour
    {
        [SerializeField]
        private float _openDuration = 1f;

        public bool IsOpened { get; private set; }

        public Transform CachedTransform
        {
            get { return transform; }
        }

        public void Open()
        {
            IsOpened = true;
            CancelInvoke("Close");
            Invoke("Close", _openDuration);
        }

        public void Emit()
        {
            foreach (ParticleSystem particles in GetComponentsInChildren<ParticleSystem>())
            {
                particles.Play();
            }
        }

        private void Close()
        {
            IsOpened = false;
        }
    }
}
