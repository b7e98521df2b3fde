// Unity engine stand-in, event system part: UI and physics raycasts, and the touch input module.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;

        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public float distance;
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; internal set; }
        GameObject enter, press, drag;

        void Awake()
        {
            current = this;
        }

        // UI graphics under the point, topmost first, then colliders along the main camera's ray, nearest first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (GraphicRaycaster r in FindObjectsOfType(typeof(GraphicRaycaster)))
            {
                if (r.enabled)
                {
                    r.Raycast(eventData, raycastResults);
                }
            }
            // Colliders are hit here whenever a main camera exists, and all results stay in the
            // order they were added. Unity hits 3D colliders only when a PhysicsRaycaster
            // component is present, and it sorts all results before returning them.
            Camera cam = Camera.main;
            if (cam)
            {
                foreach (RaycastHit h in Physics.Hits(cam.ScreenPointToRay(eventData.position), cam.farClipPlane - cam.nearClipPlane))
                {
                    raycastResults.Add(new RaycastResult { gameObject = h.collider.gameObject, distance = h.distance });
                }
            }
        }

        // The input module: touch 0 goes to the first hit, as Unity's touch module sends it.
        internal static void Process()
        {
            if (current && current.enabled && current.gameObject.activeInHierarchy && Input.touchCount > 0)
            {
                current.Send(Input.GetTouch(0));
            }
        }

        void Send(Touch t)
        {
            var data = new PointerEventData(this) { position = t.position };
            var hits = new List<RaycastResult>();
            RaycastAll(data, hits);
            GameObject hit = hits.Count > 0 ? hits[0].gameObject : null;
            if (t.phase == TouchPhase.Began)
            {
                enter = hit;
                press = Handler<IPointerDownHandler>(hit);
                Exec<IPointerDownHandler>(press, h => h.OnPointerDown(data));
                press = press ? press : Handler<IPointerClickHandler>(hit);
                drag = Handler<IDragHandler>(hit);
            }
            else if (t.phase == TouchPhase.Ended)
            {
                Exec<IPointerUpHandler>(press, h => h.OnPointerUp(data));
                if (press && press == Handler<IPointerClickHandler>(hit))
                {
                    Exec<IPointerClickHandler>(press, h => h.OnPointerClick(data));
                }
                // A lifted finger leaves what it was over, as on a touch device.
                Exec<IPointerExitHandler>(Handler<IPointerExitHandler>(enter), h => h.OnPointerExit(data));
                enter = press = drag = null;
            }
            else
            {
                GameObject left = Handler<IPointerExitHandler>(enter);
                if (left && left != Handler<IPointerExitHandler>(hit))
                {
                    Exec<IPointerExitHandler>(left, h => h.OnPointerExit(data));
                }
                enter = hit;
                // OnDrag goes out on every Moved phase here. Unity sends it only after the pointer
                // passes the event system's drag threshold, and then after OnBeginDrag.
                if (t.phase == TouchPhase.Moved)
                {
                    Exec<IDragHandler>(drag, h => h.OnDrag(data));
                }
            }
        }

        // The object itself or its nearest parent that has a handler of the event.
        static GameObject Handler<T>(GameObject g)
        {
            for (Transform t = g ? g.transform : null; t; t = t.parent)
            {
                if (Targets<T>(t.gameObject).Any())
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        static IEnumerable<T> Targets<T>(GameObject g) => g.GetComponents<T>().Where(c => !(c is Behaviour b) || b.enabled && b.gameObject.activeInHierarchy);

        static void Exec<T>(GameObject g, Action<T> f)
        {
            foreach (T h in g ? Targets<T>(g).ToArray() : new T[0])
            {
                try
                {
                    f(h);
                }
                catch (Exception e)
                {
                    PlayerLoop.Log(e);
                }
            }
        }
    }
}
