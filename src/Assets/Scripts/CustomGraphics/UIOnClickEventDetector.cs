/*
 * Turns clicks on a UI object into a single OnClick event that carries that object. Awake hooks
 * the Button's onClick when the object has a Button. Otherwise it registers a PointerClick entry
 * on an EventTrigger, adding that component if there is none. Both routes end in fireOnClickEvent,
 * and OnDestroy removes whichever hook Awake set up.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIOnClickEventDetector : MonoBehaviour
{
	public delegate void OnClickHandler(GameObject clickedGameObject);
	public event OnClickHandler OnClick;
	
	UnityEngine.Events.UnityAction onClickAction;
	UnityEngine.UI.Button button;

    EventTrigger eventTrigger;
    EventTrigger.Entry eventTriggerEntry;
	
	void Awake()
	{
		button = GetComponent<UnityEngine.UI.Button>();
		if(button != null)
		{
			onClickAction = ()=>
			{
				fireOnClickEvent();
			};
			button.onClick.AddListener(onClickAction);
		}
        else
        {
            eventTrigger = GetComponent<EventTrigger>();
            if (eventTrigger == null)
            {
                eventTrigger = gameObject.AddComponent<EventTrigger>();
            }
            
            eventTriggerEntry = new EventTrigger.Entry();
            eventTriggerEntry.eventID = EventTriggerType.PointerClick;
            eventTriggerEntry.callback.AddListener(
                (eventData) => {
                    fireOnClickEvent();
                });
            eventTrigger.triggers.Add(eventTriggerEntry);
        }
	}

	void fireOnClickEvent()
	{
		if(OnClick != null)
        {
            bool canFireEvent = true;

            // Only the EventTrigger route checks CanvasGroups, because an EventTrigger still gets
            // pointer clicks when an enclosing group has interactable set to false. The walk
            // starts at the nearest group and goes upward. It stops at the first non-interactable
            // group, at a group with ignoreParentGroups set, or at the root. For example, an
            // interactable group nested inside a non-interactable group blocks the click.
            if (eventTrigger != null)
            {
                CanvasGroup canvasGroup = GetComponentInParent<CanvasGroup>();
                while (canFireEvent && canvasGroup != null)
                {
                    canFireEvent = canvasGroup.interactable;
                    if (canvasGroup.ignoreParentGroups || ReferenceEquals(canvasGroup.transform.parent, null))
                    {
                        canvasGroup = null;
                    }
                    else
                    {
                        canvasGroup = canvasGroup.transform.parent.GetComponentInParent<CanvasGroup>();
                    }
                }
            }
            if (canFireEvent)
            {
                OnClick(gameObject);
            }
        }
	}
	void OnDestroy()
	{
		if(button != null)
		{
			button.onClick.RemoveListener(onClickAction);
		}

        if (eventTrigger != null && eventTriggerEntry != null)
        {
            eventTrigger.triggers.Remove(eventTriggerEntry);
        }

    }
}
