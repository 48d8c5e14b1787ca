/*
 * Awake builds one tier view for each gap between point tiers, with separators between them. Setup
 * splits a flat list of collection states into per-tier slices sized by the differences between
 * consecutive tier boundaries and hands each slice to its tier view. SetLayoutGroupEnabled
 * switches this object's layout group and every tier view's layout group together.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

/**
 * Represents player goods collection in troops color in one row if goods are arranged
 * in columns.
 */
public class GoodTiersCollectionView : MonoBehaviour
{

    [SerializeField]
    private GameObject goodSingleTierCollectionViewPrefab;
    [SerializeField]
    private GameObject separatorPrefab;
    [SerializeField]
    private Image goodIcon;

    private List<GoodSingleTierCollectionView> tiersViews;
    private LayoutGroup layoutGroup;


    public CanvasGroup CanvasGroup { get; private set; }
    public LayoutElement LayoutElement { get; private set; }

    /// <summary>
    /// Read-only here; writes go through SetLayoutGroupEnabled, which also reaches the tier views.
    /// </summary>
    public bool LayoutGroupEnabled
    {
        get
        {
            bool enabled = false;
            if(layoutGroup != null)
            {
                enabled = layoutGroup.enabled;
            }
            return enabled;
        }
    }

    private void Awake()
    {
        tiersViews = new List<GoodSingleTierCollectionView>();
        // Creates PointsTiers - 1 tier views and PointsTiers - 2 separators, one after each tier
        // except the last. With 4 tiers the children are tier, separator, tier, separator, tier,
        // in that order.
        for (int i = 0; i < GoodInfo.PointsTiers - 1; i++)
        {
            GameObject tierCollectionObject = Instantiate(goodSingleTierCollectionViewPrefab, transform, false);
            tiersViews.Add(tierCollectionObject.GetComponent<GoodSingleTierCollectionView>());

            if (i < GoodInfo.PointsTiers - 2)
            {
                GameObject separatorObject = Instantiate(separatorPrefab, transform, false);
                Image separatorImage = separatorObject.GetComponent<Image>();
                if (separatorImage != null)
                {
                    separatorImage.enabled = false;
                }
            }
        }

        // These lookups give null when the object lacks the component, and callers of the
        // properties must allow for that.
        CanvasGroup = GetComponent<CanvasGroup>();
        LayoutElement = GetComponent<LayoutElement>();
        layoutGroup = GetComponent<LayoutGroup>();
    }

    private void Start()
    {

    }


    public void SetLayoutGroupEnabled(bool enabled)
    {

        if (layoutGroup != null)
        {
            layoutGroup.enabled = enabled;
        }

        for (int i = 0; i < tiersViews.Count; i++)
        {
            tiersViews[i].LayoutGroupEnabled = enabled;
        }
    }


    public void Setup(GoodType goodType, List<GoodStateInCollection> collectionState)
    {
        int[] tierChangePoints = GoodInfo.GetPointsTiersForGoodType(goodType);
        int currentGoodIndex = 0;

        if(goodIcon != null)
        {
            goodIcon.gameObject.SetActive(true);
            goodIcon.sprite = GlobalConsts.GetGraphicsSpriteOfGood(goodType);
        }

        // Tier i takes the next tierChangePoints[i] - tierChangePoints[i-1] states. Boundaries {0,
        // 3, 7} give the first view states 0 to 2 and the second view states 3 to 6. Indexes past
        // the end of collectionState are filled with NotCollected, and the array may hold at most
        // PointsTiers entries, so that every tiersViews[i - 1] exists.
        for (int i = 1; i < tierChangePoints.Length; i++)
        {
            List<GoodStateInCollection> oneTierCollectionState = new List<GoodStateInCollection>();
            for (int j = 0; j < (tierChangePoints[i] - tierChangePoints[i - 1]); j++)
            {
                if (currentGoodIndex >= collectionState.Count)
                {
                    oneTierCollectionState.Add(GoodStateInCollection.NotCollected);
                }
                else
                {
                    oneTierCollectionState.Add(collectionState[currentGoodIndex]);
                }

                currentGoodIndex++;
            }

            tiersViews[i - 1].Setup(goodType, oneTierCollectionState);

        }

    }
}
