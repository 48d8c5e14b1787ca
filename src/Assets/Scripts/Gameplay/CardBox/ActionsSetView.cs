/*
 * Shows a set of actions as a row of ActionView children with one clickable button. Setup reuses
 * existing views, creates more from a Resources prefab when the set is longer, and hides any extra
 * views. It shows the "and" icon only for sets with more than one action. Clicks are passed on
 * through OnActionsSetViewClicked.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ActionsSetView : MonoBehaviour
{
    public delegate void OnActionsSetViewClickedHandler(ActionsSetView sender);
    public event OnActionsSetViewClickedHandler OnActionsSetViewClicked;

    [SerializeField]
    protected List<ActionView> actionsViews = new List<ActionView>();
    [SerializeField]
    protected Image andIcon;

    [SerializeField]
    protected Button actionsSetButton;

    const string actionViewPrefabPath = "Cards/ActionView";

    bool unaffordable;
    bool selectable = true;

    public bool Selectable
    {
        get
        {
            return selectable;
        }
        // Reapplies the button state, using the affordability stored by the last Setup call.
        set
        {
            selectable = value;
            setupSelectionState(selectable, unaffordable);
        }
    }

    public void Setup(List<ActionInfo> actionsSet, bool unaffordable)
    {
        this.unaffordable = unaffordable;
        for (int i = 0; i < actionsSet.Count; i++)
        {
            // The list grows by one view each time the index reaches its end, so each view stays
            // matched to the action at the same index.
            if (i == actionsViews.Count)
            {
                GameObject newActionViewGameObject = Instantiate(Resources.Load(actionViewPrefabPath)) as GameObject;
                newActionViewGameObject.transform.SetParent(transform, false);
                actionsViews.Add(newActionViewGameObject.GetComponent<ActionView>());
            }
            actionsViews[i].gameObject.SetActive(true);
            actionsViews[i].Setup(actionsSet[i]);
        }

        if (andIcon != null)
        {
            andIcon.gameObject.SetActive(actionsSet.Count > 1);
        }

        for (int i = actionsSet.Count; i < actionsViews.Count; i++)
        {
            actionsViews[i].gameObject.SetActive(false);
        }

        setupSelectionState(selectable, unaffordable);
    }

    /// <summary>
    /// An unaffordable set gets a button that is non-interactable but still enabled, so the button
    /// keeps its non-interactable look. An affordable set's button is enabled only while the set is
    /// selectable.
    /// </summary>
    void setupSelectionState(bool selectable, bool unaffordable)
    {
        if (actionsSetButton != null)
        {
            actionsSetButton.interactable = !unaffordable;
            if (actionsSetButton.interactable)
            {
                actionsSetButton.enabled = selectable;
            }
            else
            {
                actionsSetButton.enabled = true;
            }
        }
    }

    public void OnButtonClick()
    {
        if (!ReferenceEquals(OnActionsSetViewClicked, null))
        {
            OnActionsSetViewClicked(this);
        }
    }
}
