using UnityEngine;
using UnityEngine.UI;

public class ScrollRectAutoScroll : MonoBehaviour
{
    private ScrollRect scrollRect;
    public float scrollSpeed = 1;
    bool scrollActive = true;

    private void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
    }

    void OnEnable()
    {
        scrollActive = true;
        if (scrollRect != null)
        {
            scrollRect.verticalNormalizedPosition = 1;
        }
    }

    void Update()
    {
        if (Input.GetMouseButton(0) || Input.GetAxis("Mouse ScrollWheel") != 0)
        {
            scrollActive = false;
        }
        if (scrollActive && scrollRect.verticalNormalizedPosition > 0)
        {
            scrollRect.verticalNormalizedPosition -= scrollSpeed * Time.deltaTime;
        }
    }
}
