/*
 * Shows one tier of a good's collection by driving a fixed list of slot views assigned in the
 * editor. Setup configures one slot per given state, in order, and hides the rest.
 * LayoutGroupEnabled lets a parent switch off the LayoutGroup this object finds in Start.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

/**
 * Single tier of goods only.
 **/
public class GoodSingleTierCollectionView : MonoBehaviour
{

    [SerializeField]
    private List<GoodInTierCollectionView> goodViewsInTierCollection;

    private LayoutGroup layoutGroup;

    public bool LayoutGroupEnabled
    {
        get
        {
            bool enabled = false;
            // Before Start has run, or on an object without a LayoutGroup, the getter reads false
            // and the setter is ignored.
            if(layoutGroup!=null)
            {
                enabled = layoutGroup.enabled;
            }
            return enabled;
        }
        set
        {
            if(layoutGroup!=null)
            {
                layoutGroup.enabled = value;
            }
        }
    }

    private void Start()
    {
        layoutGroup = GetComponent<LayoutGroup>();
    }

    public void Setup(GoodType goodType, List<GoodStateInCollection> collectionState)
    {
        for (int i = 0; i < goodViewsInTierCollection.Count; i++)
        {
            // Example: five slots and three states show slots 0 to 2 and hide slots 3 and 4.
            // States beyond the slot count are ignored.
            if (i >= collectionState.Count)
            {
                goodViewsInTierCollection[i].gameObject.SetActive(false);
            }
            else
            {
                goodViewsInTierCollection[i].gameObject.SetActive(true);
                goodViewsInTierCollection[i].Setup(goodType, collectionState[i]);
            }
        }       
    }
    
}
