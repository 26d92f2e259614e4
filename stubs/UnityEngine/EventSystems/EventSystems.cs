// Stand-in for UnityEngine.EventSystems: UIBehaviour, the EventSystem with a raycast over the UI's
// rectangles, and the pointer's event data.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> _systems = new List<EventSystem>();
        /// <summary>
        /// Gives the last enabled EventSystem that has not been destroyed, whereas Unity gives the
        /// first one in its list of enabled systems.
        /// </summary>
        public static EventSystem current { get { return _systems.LastOrDefault(s => s); } }

        protected virtual void OnEnable() { _systems.Add(this); }
        protected virtual void OnDisable() { _systems.Remove(this); }

        private static Camera EventCamera(Canvas canvas)
        {
            Canvas root = canvas.rootCanvas;
            return root.renderMode == RenderMode.ScreenSpaceOverlay ? null : root.worldCamera;
        }

        /// <summary>The raycast-target Graphics under the pointer's screen position, topmost first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var order = new Dictionary<GameObject, int>();
            foreach (GameObject go in Engine.LiveObjects(false)) order[go] = order.Count;
            // Tests every raycast-target Graphic directly, with no GraphicRaycaster needed, unlike
            // Unity, which asks only its registered raycasters and so finds nothing on a canvas
            // that has none.
            var hits = FindObjectsOfType<Graphic>().Where(g => g.isActiveAndEnabled && g.raycastTarget && g.canvas != null && CanvasGroup.BlocksRaycasts(g.transform)
                && RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position, EventCamera(g.canvas)))
                .OrderByDescending(g => g.canvas.rootCanvas.sortingOrder).ThenByDescending(g => order[g.gameObject]).ToList();
            for (int i = 0; i < hits.Count; i++)
                raycastResults.Add(new RaycastResult { gameObject = hits[i].gameObject, index = i, depth = order[hits[i].gameObject], sortingOrder = hits[i].canvas.rootCanvas.sortingOrder, screenPosition = eventData.position });
        }
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is ignored here; Unity keeps it on the event data.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public int index;
        public int depth;
        public int sortingOrder;
        public Vector2 screenPosition;
    }
}
