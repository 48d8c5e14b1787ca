using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class TooltipTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private string localizationKey;
    [SerializeField] private Pivot tooltipPinnedPivot;

    private RectTransform rectTransform;
    private Button button;
    private UnityAction onClickAction;

    void Start()
    {
        rectTransform = GetComponent<RectTransform>();

        button = GetComponentInChildren<Button>();
        if (button != null)
        {
            onClickAction = () => { OnButtonClicked(); };
            button.onClick.AddListener(onClickAction);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (Tooltip.Instance != null)
        {
            Vector3[] corners = new Vector3[4];
            Vector2 newPivot = Vector2.one * 0.5f;

            rectTransform.GetWorldCorners(corners);
            Vector3 newPosition = (corners[0] + corners[2]) / 2;

            switch (tooltipPinnedPivot)
            {
                case Pivot.Up:
                    newPosition.y = corners[1].y;
                    newPivot.y = 0f;
                    break;
                case Pivot.Right:
                    newPosition.x = corners[2].x;
                    newPivot.x = 0f;
                    break;
                case Pivot.Bottom:
                    newPosition.y = corners[0].y;
                    newPivot.y = 1f;
                    break;
                case Pivot.Left:
                    newPosition.x = corners[0].x;
                    newPivot.x = 1f;
                    break;
            }

            Tooltip.Instance.Show(Localization.Get(localizationKey), newPosition, newPivot, GetComponent<RectTransform>());
        }
    }

    private void OnButtonClicked()
    {
        if (Tooltip.Instance != null)
        {
            Tooltip.Instance.Dismiss();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (Tooltip.Instance != null)
        {
            Tooltip.Instance.Dismiss();
        }
    }
}
