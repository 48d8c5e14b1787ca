/*
 * Queues unlocked achievements and shows up to four at once in fixed slots stacked downward. Each
 * unlock event adds to the queue and starts displayerLoop unless it is already running. Every half
 * second the loop moves the head of the queue into the first empty slot, until the queue is empty.
 * When a view reports it has hidden, its object is destroyed and its slot is freed for the next
 * queued item.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AchievementsPanel : MonoBehaviour
{
    [SerializeField]
    ChatPanel chatPanel;

    [SerializeField]
    AchievementsManager achievementsManager;
    [SerializeField]
    GameObject achievementViewPrefab;

    const int maxAchievementsAmountOnScreen = 4;

    AchievementView[] achievementsViews = new AchievementView[maxAchievementsAmountOnScreen];
    List<ComplexAchievementData> achievementsToDisplayData = new List<ComplexAchievementData>();
    const float displayerLoopWaitTime = 0.5f;
    /// <summary>
    /// Stops a second loop from starting; only displayerLoop sets and clears it.
    /// </summary>
    bool displayerLoopRunning;

    void Start () 
    {
        achievementsManager.OnAnchievementUnlocked += OnAnchievementUnlocked;

        for (int i = 0; i < achievementsViews.Length; i++)
        {
            achievementsViews[i] = null;
        }
    }

    void OnAnchievementUnlocked(object sender, ComplexAchievementData achievmentData)
    {
        achievementsToDisplayData.Add(achievmentData);
        startDisplayerLoopIfNeeded();
    }

    void startDisplayerLoopIfNeeded()
    {
        if(!displayerLoopRunning && achievementsToDisplayData.Count > 0)
        {
            StartCoroutine(displayerLoop());
        }
    }

    IEnumerator displayerLoop()
    {
        displayerLoopRunning = true;
        while(achievementsToDisplayData.Count > 0)
        {
            showAchievementInFreeSlot();

            // When all slots are full, the item stays queued and is tried again after this wait.
            yield return new WaitForSeconds(displayerLoopWaitTime);
        }
        displayerLoopRunning = false;
    }

    void showAchievementInFreeSlot()
    {
        bool achievementToDisplayAndFreeSlotFound = false;
        if(achievementsToDisplayData.Count > 0)
        {
            for (int i = 0; i < achievementsViews.Length; i++)
            {
                if (ReferenceEquals(achievementsViews[i], null))
                {
                    GameObject achievementViewGameObject = Instantiate(achievementViewPrefab, transform, false);
                    achievementsViews[i] = achievementViewGameObject.GetComponent<AchievementView>();
                    achievementsViews[i].Setup(achievementsToDisplayData[0]);
                    achievementsViews[i].Show(getPositionForAchievementViewId(i), OnAchievementViewHide);
                    achievementToDisplayAndFreeSlotFound = true;
                    break;
                }
            }

            // Items leave the queue only after a slot has taken them.
            if (achievementToDisplayAndFreeSlotFound)
            {
                achievementsToDisplayData.RemoveAt(0);
            }
        }   
    }

    void OnAchievementViewHide(AchievementView sender)
    {
        if (sender != null)
        {
            for (int i = 0; i < achievementsViews.Length; i++)
            {
                if (ReferenceEquals(achievementsViews[i], sender))
                {
                    DestroyObject(achievementsViews[i].gameObject);
                    achievementsViews[i] = null;
                }
            }
        }
    }

    /// <summary>
    /// Slot 0 sits 15 units below the top, and each later slot adds 15 units plus one view height.
    /// Example: slot 2 with views 80 high gives y = -15 - 30 - 160 = -205. This reads the height of
    /// the view already stored in that slot, so it must run after the slot is filled.
    /// </summary>
    Vector2 getPositionForAchievementViewId(int id)
    {
        Vector2 result = Vector2.zero;
        result.y = -15f; //start offset
        result.y -= 15f * id; //offset between achievements
        result.y -= achievementsViews[id].Height * id; //offset according to elements height
        return result;
    }
}
