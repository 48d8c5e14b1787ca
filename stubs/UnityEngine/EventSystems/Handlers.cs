// Stand-in for Unity's UnityEngine.EventSystems handler interfaces and the event dispatch (ExecuteEvents).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    public interface ISubmitHandler : IEventSystemHandler
    {
        void OnSubmit(BaseEventData eventData);
    }

    // What Unity's ExecuteEvents does: find the active and enabled components handling an event.
    internal static class UIEvents
    {
        internal static List<T> Handlers<T>(GameObject go) where T : class
        {
            List<T> result = new List<T>();
            if (go == null || !go.activeInHierarchy)
                return result;
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
            {
                if (b != null && b is T && b.isActiveAndEnabled)
                    result.Add(b as T);
            }
            return result;
        }

        // The object itself or its nearest parent that handles the event (Unity's GetEventHandler).
        internal static GameObject HandlerObject<T>(GameObject go) where T : class
        {
            Transform t = go == null ? null : go.transform;
            while (t != null)
            {
                if (Handlers<T>(t.gameObject).Count > 0)
                    return t.gameObject;
                t = t.parent;
            }
            return null;
        }

        internal static bool Execute<T>(GameObject go, System.Action<T> send) where T : class
        {
            List<T> handlers = Handlers<T>(go);
            foreach (T h in handlers)
                send(h);
            return handlers.Count > 0;
        }
    }
}
