using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIOnClickEventDetector : MonoBehaviour
{
	public delegate void OnClickHandler(GameObject clickedGameObject);
	public event OnClickHandler OnClick;
	
	UnityEngine.Events.UnityAction onClickAction;
	UnityEngine.UI.Button button;

    EventTrigger eventTriger;
    EventTrigger.Entry eventTrigerEntry;
	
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
            eventTriger = GetComponent<EventTrigger>();
            if (eventTriger == null)
            {
                eventTriger = gameObject.AddComponent<EventTrigger>();
            }
            
            eventTrigerEntry = new EventTrigger.Entry();
            eventTrigerEntry.eventID = EventTriggerType.PointerClick;
            eventTrigerEntry.callback.AddListener(
                (eventData) => {
                    fireOnClickEvent();
                });
            eventTriger.triggers.Add(eventTrigerEntry);
        }
	}

	void fireOnClickEvent()
	{
		if(OnClick != null)
        {
            bool canFireEvent = true;

            if (eventTriger != null)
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

        if (eventTriger != null && eventTrigerEntry != null)
        {
            eventTriger.triggers.Remove(eventTrigerEntry);
        }

    }
}
