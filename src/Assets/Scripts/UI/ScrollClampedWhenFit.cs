using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This is attached to a Scroll Rect, which is set up correctly, and ensures that if you make a named list item
/// active and deactive, that doesn't result in a list item appearing back in the middle of the list.
/// </summary>
public class ScrollClampedWhenFit : MonoBehaviour
{
    private ScrollRect scrollRect;
    private RectTransform scrollRectTransform;
    private bool clamped;

    private void Start()
    {
        // Find the ScrollRect and its RectTransform
        scrollRect = GetComponent<ScrollRect>();
        scrollRectTransform = GetComponent<RectTransform>();
    }
    // Update is called once per frame
    void Update()
    {
        if (scrollRect != null && scrollRectTransform != null)
        {
            // If it has some edges that are not pinned disabling child items will cause the entire list to slide into new position
            // Add a LayoutElement and set the min size so that doesn't happen
            LayoutElement layoutElement = scrollRect.content.GetComponent<LayoutElement>();
            if (layoutElement != null)
            {
                // If it is in only one fixed dimension (e.g. vertical scroll), then you can just take the rectTransform's height:
                if (scrollRect.vertical)
                {
                    layoutElement.minHeight = scrollRectTransform.rect.height;
                }
                // If it is in only one fixed dimension (e.g. horizontal scroll)
                if (scrollRect.horizontal)
                {
                    layoutElement.minWidth = scrollRectTransform.rect.width;
                }
            }

            clamped = false;
            bool contentWidthFitsInsideScrollRect = scrollRectTransform.rect.width >= scrollRect.content.rect.width;
            bool contentHeigthFitsInsideScrollRect = scrollRectTransform.rect.height >= scrollRect.content.rect.height;

            if (scrollRect.vertical && scrollRect.horizontal)
            {
                clamped = contentHeigthFitsInsideScrollRect && contentWidthFitsInsideScrollRect;
            }
            else if (scrollRect.horizontal)
            {
                clamped = contentWidthFitsInsideScrollRect;
            }
            else if (scrollRect.vertical)
            {
                clamped = contentHeigthFitsInsideScrollRect;
            }

            if (clamped)
            {
                // When I did this it was still apparently letting the user drag it a little so I added this to stop it
                scrollRect.StopMovement();
                // set the position of the content to zero
                scrollRect.content.anchoredPosition = Vector2.zero;
            }
        }
    }
}
