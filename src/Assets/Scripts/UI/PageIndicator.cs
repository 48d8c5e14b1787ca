/*
 * Shows a centred row of page dots made by cloning one template Image. The active page is drawn
 * opaque and the rest at 60% alpha. SetNumberOfPages grows or shrinks the row, lays it out and
 * recolours it; setting ActivePageId clamps the page and recolours. The template is taken over in
 * Awake, or on the first SetNumberOfPages if that comes earlier.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class PageIndicator : MonoBehaviour {
    [SerializeField] private Image firstPageIcon;
    [SerializeField] private float spacing;
    int activePageId;
    /// <summary>
    /// Index 0 is always the template icon. It is never removed, because the page count is clamped
    /// to at least 1.
    /// </summary>
    List<Image> pagesIcons = new List<Image>();
    Color activePageIconColor = Color.white;
    Color inactivePageIconColor = new Color(1f, 1f, 1f, 0.6f);

    private void Awake()
    {
        init();
    }

    public int ActivePageId {
        get { return activePageId; }
        set
        {
            // With no icons the clamp yields -1, which updatePagesIcons treats as no active page.
            activePageId = getValidPageId(value);
            updatePagesIcons();
        }
    }

    public void SetNumberOfPages(int numberOfPages) {
        if (pagesIcons.Count == 0) {
            init();
        }

        if (pagesIcons.Count > 0) {
            if (numberOfPages < 1) {
                numberOfPages = 1;
            }

            for (int i = pagesIcons.Count; i < numberOfPages; i++) {
                // Clones keep their world position here; repositionPagesIcons then sets their
                // final places.
                GameObject newPageIcon = Instantiate(pagesIcons[0].gameObject, transform, true);
                pagesIcons.Add(newPageIcon.GetComponent<Image>());
            }

            // Surplus icons are removed from the end, so existing indices stay stable.
            for (int i = pagesIcons.Count - 1; i >= numberOfPages; i--) {
                GameObject toDestroy = pagesIcons[i].gameObject;
                pagesIcons.RemoveAt(i);
                Destroy(toDestroy);
            }

            repositionPagesIcons();
            updatePagesIcons();
        }
    }

    void init() {
        // Guards against adding the template twice. Without an assigned template the list stays
        // empty and SetNumberOfPages does nothing.
        if (firstPageIcon != null && pagesIcons.Count == 0) {
            firstPageIcon.transform.SetParent(transform, true);
            (firstPageIcon.transform as RectTransform).anchoredPosition = Vector2.zero;
            pagesIcons.Add(firstPageIcon);
        }
    }

    void repositionPagesIcons() {
        float singlePageIconWidth = (firstPageIcon.transform as RectTransform).rect.width;
        // Example: icons 20 wide, spacing 10 and three pages give a total of 80, a start x of -40
        // + 10 = -30, and positions -30, 0 and 30, centred on this transform.
        float totalWidth = singlePageIconWidth * pagesIcons.Count + spacing * (pagesIcons.Count - 1);
        Vector2 position = Vector2.zero;
        position.x = -totalWidth / 2f + singlePageIconWidth / 2f;

        for (int i = 0; i < pagesIcons.Count; i++) {
            (pagesIcons[i].transform as RectTransform).anchoredPosition = position;
            position.x += singlePageIconWidth + spacing;
        }
    }

    int getValidPageId(int pageId) {
        if (pageId < 0) {
            pageId = 0;
        } else if (pageId >= pagesIcons.Count) {
            pageId = pagesIcons.Count - 1;
        }
        return pageId;
    }

    void updatePagesIcons() {
        for (int i = 0; i < pagesIcons.Count; i++) {
            pagesIcons[i].color = inactivePageIconColor;
        }

        // An id beyond the current count, left over after shrinking, leaves every icon inactive.
        if (activePageId >= 0 && activePageId < pagesIcons.Count) {
            pagesIcons[activePageId].color = activePageIconColor;
        }
    }
}
