/*
 * Builds three lists of achievement entries from AchievementsManager data and lets the player
 * switch between them with tab buttons. Awake wires the tab buttons and instantiates one prefab
 * element per entry into the All, Unlocked and New containers, keeping each element in a matching
 * list. OnEnable re-runs Setup on those elements with fresh data and updates the counter text.
 * switchTab swaps tab sprites and colors, shows one panel, and sets the counter to unlocked/total
 * or, on the New tab, to the New entry count/total.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class AchievementsWindow : MainMenuWindowTemplate
{
    [SerializeField] protected GameObject achievementListElementPrefab;

    [SerializeField] protected RectTransform allAchievementsListContainerTransform;
    [SerializeField] protected RectTransform unlockedAchievementsListContainerTransform;
    [SerializeField] protected RectTransform newAchievementsListContainerTransform;

    [SerializeField] protected Text achievementsCounter;

    [SerializeField] protected Sprite selectedTabSprite;
    [SerializeField] protected Sprite normalTabSprite;

    [SerializeField] protected Button allTabButton;
    [SerializeField] protected Button unlockedTabButton;
    [SerializeField] protected Button newTabButton;

    [SerializeField] protected GameObject AllPanel;
    [SerializeField] protected GameObject UnlockedPanel;
    [SerializeField] protected GameObject NewPanel;

    /// <summary>
    /// Elements instantiated into the All container; refreshAchievementsListElements re-runs Setup
    /// on each of them, and likewise on the Unlocked and New lists below.
    /// </summary>
    private List<AchievementListElement> allAchievementsList = new List<AchievementListElement>();

    private List<AchievementListElement> unlockedAchievementsList = new List<AchievementListElement>();

    private List<AchievementListElement> newAchievementsList = new List<AchievementListElement>();

    private AchievementType currentAchievemenTab = AchievementType.All;

    /// <summary>
    /// Lower bound on New tab entries: entries outside the day threshold are still added, in sorted
    /// order, until this many entries exist.
    /// </summary>
    private const int minAchievementsCountOnNewTab = 5;

    /// <summary>
    /// Day threshold used by fillAchievementsListSortedByDate to decide which unlocks are added
    /// regardless of the lower bound.
    /// </summary>
    private const int newAchievementsTimeSpan = 14;

    /// <summary>
    /// Number of entries placed on the New tab; shown as the counter numerator when that tab is
    /// selected.
    /// </summary>
    private int achievementsCountOnNewTab = 0;

    protected enum AchievementType
    {
        All = 0, Unlocked, New
    }

    protected void Awake()
    {
        base.Awake();

        if (allTabButton != null)
        {
            allTabButton.onClick.AddListener(() => 
            {
                OnAllTabButtonClicked();
            });
        }

        if (unlockedTabButton != null)
        {
            unlockedTabButton.onClick.AddListener(() =>
            {
                OnUnlockedTabButtonClicked();
            });
        }

        if (newTabButton != null)
        {
            newTabButton.onClick.AddListener(() =>
            {
                OnNewTabButtonClicked();
            });
        }

        // Elements are created only while the All list is empty, so they are instantiated once.
        // Which achievements appear on the Unlocked and New tabs is decided from the data at this
        // moment; later refreshes only update the existing elements.
        if (allAchievementsList.Count == 0)
        {
            fillAchievementsList(allAchievementsListContainerTransform);

            fillAchievementsList(unlockedAchievementsListContainerTransform, true);

            fillAchievementsListSortedByDate(newAchievementsListContainerTransform);
        }
    }

    protected void OnEnable()
    {
        base.OnEnable();

        // Only the All container's vertical anchored position is reset each time the window is
        // enabled; the Unlocked and New containers keep theirs.
        Vector2 anchoredPos = allAchievementsListContainerTransform.anchoredPosition;

        anchoredPos.y = 0.0f;

        allAchievementsListContainerTransform.anchoredPosition = anchoredPos;

        refreshAchievementsListElements();

        refreshCount();
    }
           
    /// <summary>
    /// A newCount of 0 means no override, so the counter shows unlocked/total; any other value
    /// replaces the unlocked figure. A New tab with zero entries therefore shows the unlocked
    /// count, e.g. 12/40 rather than 0/40.
    /// </summary>
    protected void refreshCount(int newCount = 0)
    {
        if (newCount == 0)
        {
            achievementsCounter.text = string.Format("{0}/{1}", AchievementsManager.GetNumberOfUnlockedAchievements(), AchievementsManager.AchievementsCount);
        }
        else
        {
            achievementsCounter.text = string.Format("{0}/{1}", newCount, AchievementsManager.AchievementsCount);
        }

    }

    protected void fillAchievementsListSortedByDate(RectTransform tabTransform)
    {
        List<string> allAchievementsIdsList = AchievementsManager.GetAllAchievementsIDs();
        // Collects the data of every unlocked achievement; GetAchievementDataForAchievementID is
        // called once for the check and again for the add.
        List<ComplexAchievementData> unlocedAchievementsList = new List<ComplexAchievementData>();

        for (int i = 0; i < allAchievementsIdsList.Count; i++)
        {
            if (AchievementsManager.GetAchievementDataForAchievementID(allAchievementsIdsList[i]).Unlocked)
            {
                unlocedAchievementsList.Add(AchievementsManager.GetAchievementDataForAchievementID(allAchievementsIdsList[i]));
            }
        }

        // Comparing q to p sorts by unlock date in descending order, so the most recently unlocked
        // come first and the lower-bound branch below fills the remaining slots with the newest of
        // the rest.
        unlocedAchievementsList.Sort(delegate (ComplexAchievementData p, ComplexAchievementData q)
        {
            return (q.UnlockDate.CompareTo(p.UnlockDate));
        });

        int counter = 0;

        for (int i = 0; i < unlocedAchievementsList.Count; i++)
        {
            TimeSpan span = GlobalConsts.GetTimeSpan(unlocedAchievementsList[i].UnlockDate);

            // Entries whose span is under newAchievementsTimeSpan days are added regardless of
            // counter; others only while counter is below minAchievementsCountOnNewTab. Example:
            // if the first 2 sorted entries have spans under 14 days and the remaining 10 do not,
            // the 2 are added, 3 more bring counter to 5 and the last 7 are skipped.
            if (span.Days < newAchievementsTimeSpan)
            {
                addAchievementToList(unlocedAchievementsList[i], tabTransform, AchievementType.New);
                counter++;
            }
            else
            {
                if (counter < minAchievementsCountOnNewTab)
                {
                    addAchievementToList(unlocedAchievementsList[i], tabTransform, AchievementType.New);
                    counter++;
                }
            }
        }

        achievementsCountOnNewTab = counter;
    }

    /// <summary>
    /// With onlyUnlocked false every achievement becomes an All element; with true only those
    /// currently unlocked become Unlocked elements, both in the order GetAllAchievementsIDs
    /// returns.
    /// </summary>
    protected void fillAchievementsList(RectTransform tabTransform, bool onlyUnlocked = false)
    {
        List<string> allAchievementsIdsList = AchievementsManager.GetAllAchievementsIDs();

        for (int i = 0; i < allAchievementsIdsList.Count; i++)
        {
            ComplexAchievementData achievementData = AchievementsManager.GetAchievementDataForAchievementID(allAchievementsIdsList[i]);

            if (onlyUnlocked == true)
            {
                if (achievementData.Unlocked == true)
                {
                    addAchievementToList(achievementData, tabTransform, AchievementType.Unlocked);
                }
            }
            else
            {
                addAchievementToList(achievementData, tabTransform, AchievementType.All);
            }
        }
    }

    /// <summary>
    /// Instantiates under tabTransform with worldPositionStays false, so the element keeps its
    /// prefab's local layout inside the container. The switch then stores its
    /// AchievementListElement in the list for the given type and calls Setup, so which list
    /// refreshes it depends on type, not on the container passed.
    /// </summary>
    protected void addAchievementToList(ComplexAchievementData achievementData, RectTransform tabTransform, AchievementType type)
    {
        GameObject achievementListElementObject;

        achievementListElementObject = GameObject.Instantiate(achievementListElementPrefab, tabTransform, false);

        switch (type)
        {
            case AchievementType.All:
                allAchievementsList.Add(achievementListElementObject.GetComponent<AchievementListElement>());
                allAchievementsList[allAchievementsList.Count - 1].Setup(achievementData);
                break;
            case AchievementType.Unlocked:
                unlockedAchievementsList.Add(achievementListElementObject.GetComponent<AchievementListElement>());
                unlockedAchievementsList[unlockedAchievementsList.Count - 1].Setup(achievementData);
                break;
            case AchievementType.New:
                newAchievementsList.Add(achievementListElementObject.GetComponent<AchievementListElement>());
                newAchievementsList[newAchievementsList.Count - 1].Setup(achievementData);
                break;
        }
    }

    protected void refreshAchievementsListElements()
    {
        for (int i = 0; i < this.allAchievementsList.Count; i++)
        {
            // Re-fetches data by the element's own AchievementID, so each element keeps showing
            // the achievement it was created for while its data is brought up to date.
            allAchievementsList[i].Setup(AchievementsManager.GetAchievementDataForAchievementID(allAchievementsList[i].AchievementID));
        }
        for (int i = 0; i < this.unlockedAchievementsList.Count; i++)
        {
            unlockedAchievementsList[i].Setup(AchievementsManager.GetAchievementDataForAchievementID(unlockedAchievementsList[i].AchievementID));
        }
        for (int i = 0; i < this.newAchievementsList.Count; i++)
        {
            newAchievementsList[i].Setup(AchievementsManager.GetAchievementDataForAchievementID(newAchievementsList[i].AchievementID));
        }
    }

    private void OnAllTabButtonClicked()
    {
        switchTab(AchievementType.All);
    }

    private void OnUnlockedTabButtonClicked()
    {
        switchTab(AchievementType.Unlocked);
    }

    private void OnNewTabButtonClicked()
    {
        switchTab(AchievementType.New);
    }

    private void switchTab(AchievementType tab)
    {
        // Both ColorBlocks are copied from the All tab button and differ only in normalColor:
        // white for the selected tab, grey of 180/255 per channel for the others. ColorBlock is a
        // struct, so edits reach a button only once assigned back to its colors.
        Color selectedColor = Color.white;
        Color normalColor = new Color(180f / 255f, 180f / 255f, 180f / 255f, 1);

        ColorBlock allTabColors = allTabButton.colors;
        ColorBlock unlockedTabColors = allTabButton.colors;

        allTabColors.normalColor = selectedColor;
        unlockedTabColors.normalColor = normalColor;

        switch (tab)
        {
            case AchievementType.All:

                // Each case gives the selected sprite and white normal color to one tab, the
                // normal sprite and grey to the other two, and activates only the matching panel.
                allTabButton.targetGraphic.GetComponent<Image>().sprite = selectedTabSprite;
                unlockedTabButton.targetGraphic.GetComponent<Image>().sprite = normalTabSprite;
                newTabButton.targetGraphic.GetComponent<Image>().sprite = normalTabSprite;

                allTabButton.colors = allTabColors;
                unlockedTabButton.colors = unlockedTabColors;
                newTabButton.colors = unlockedTabColors;

                AllPanel.SetActive(true);
                UnlockedPanel.SetActive(false);
                NewPanel.SetActive(false);

                refreshCount();

                break;
            case AchievementType.New:

                allTabButton.targetGraphic.GetComponent<Image>().sprite = normalTabSprite;
                unlockedTabButton.targetGraphic.GetComponent<Image>().sprite = normalTabSprite;
                newTabButton.targetGraphic.GetComponent<Image>().sprite = selectedTabSprite;

                allTabButton.colors = unlockedTabColors;
                unlockedTabButton.colors = unlockedTabColors;
                newTabButton.colors = allTabColors;

                AllPanel.SetActive(false);
                UnlockedPanel.SetActive(false);
                NewPanel.SetActive(true);

                // Uses the entry count recorded when the New list was built; if that is 0,
                // refreshCount falls back to the unlocked count.
                refreshCount(achievementsCountOnNewTab);

                break;
            case AchievementType.Unlocked:

                allTabButton.targetGraphic.GetComponent<Image>().sprite = normalTabSprite;
                unlockedTabButton.targetGraphic.GetComponent<Image>().sprite = selectedTabSprite;
                newTabButton.targetGraphic.GetComponent<Image>().sprite = normalTabSprite;

                allTabButton.colors = unlockedTabColors;
                unlockedTabButton.colors = allTabColors;
                newTabButton.colors = unlockedTabColors;

                AllPanel.SetActive(false);
                UnlockedPanel.SetActive(true);
                NewPanel.SetActive(false);

                refreshCount();

                break;
        }
    }
}
