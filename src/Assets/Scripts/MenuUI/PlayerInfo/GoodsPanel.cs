/*
 * Fills the player's goods summary: total victory points, points and amounts per basic good, and a
 * detailed panel whose images are half transparent beyond the owned count. Start is a coroutine.
 * It hides the detailed panel and writes the tier point values, then waits for the end of a frame
 * so layout has run. After that it disables the detailed panel's layout groups and reorders the
 * images, so their positions stay fixed. The detailed panel is shown or hidden by setting its
 * anchored x to -2.85 or to minus its own width.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The wrapper class lets a list of image lists be serialized and edited in the Inspector.
/// </summary>
[System.Serializable]
public class ListOfImages
{
    public List<Image> Images;
}

public class GoodsPanel : MonoBehaviour
{
    [SerializeField]
    private RectTransform detailedGoodsPanelRectTransform;

    [SerializeField]
    private Text victoryPointsNumberText;

    [SerializeField]
    private Text[] victoryPointsNumbersFromGoodsTexts;

    [SerializeField]
    private Text[] goodsNumbersTexts;

    [SerializeField]
    private Text[] victoryPointsNumberForTiersTexts;

    [SerializeField]
    private List<ListOfImages> detailedGoodsImages;

    


    //for good images in detailed good panel
    private const float notOwnedAlpha = 0.5f;
    private const float ownedAlpha = 1f;

    private bool detailedGoodsPanelVisible;


    private IEnumerator Start()
    {
        hideDetailedGoodsPanel();

        //filling victory points tiers in table
        for(int i=0;i<victoryPointsNumberForTiersTexts.Length;i++)
        {
            // Text i shows the points for tier i + 1, so index 0 shows GetVictoryPointsForTier(1).
            victoryPointsNumberForTiersTexts[i].text = GoodInfo.GetVictoryPointsForTier(i+1).ToString();
        }

        yield return new WaitForEndOfFrame();

        //turns off layout controller
        LayoutGroup[] layoutGroups = detailedGoodsPanelRectTransform.GetComponentsInChildren<LayoutGroup>();
        for (int i = 0; i < layoutGroups.Length; i++)
        {
            layoutGroups[i].enabled = false;            
        }

        //sort images in tiers to ovveride look from editor
        for(int i=0;i<GoodInfo.NumberOfBasicGoodsTypes;i++)
        {
            for(int j=0;j<detailedGoodsImages[i].Images.Count;j++)
            {
                // Calling SetAsFirstSibling in ascending j moves each image to the front in turn,
                // so the list ends up in reverse sibling order: A, B, C become C, B, A.
                detailedGoodsImages[i].Images[j].rectTransform.SetAsFirstSibling();
            }
        }

    }

    private void Update()
    {

    }


    public void Refresh(PlayerInfo player)
    {
        victoryPointsNumberText.text = player.GetVictoryPointFromOwnedGoods(true).ToString();

        int[] victoryPoints = new int[GoodInfo.NumberOfBasicGoodsTypes];
        int[] amountsOfGoods = new int[GoodInfo.NumberOfBasicGoodsTypes];

        // Each text array and detailedGoodsImages must hold at least NumberOfBasicGoodsTypes
        // entries, indexed in the order that GetGoodTypeFromIndex gives.
        for(int i=0;i<GoodInfo.NumberOfBasicGoodsTypes;i++)
        {
            GoodType goodType = GoodInfo.GetGoodTypeFromIndex(i, false);
            victoryPoints[i] = player.GetVictoryPointsFromGood(goodType);
            amountsOfGoods[i] = player.GetAmountOfGood(goodType, false);

            victoryPointsNumbersFromGoodsTexts[i].text = victoryPoints[i].ToString();
            goodsNumbersTexts[i].text = amountsOfGoods[i].ToString();

            for(int j=0;j<detailedGoodsImages[i].Images.Count;j++)
            {
                Color goodsImageColor = detailedGoodsImages[i].Images[j].color;

                // Example: with 3 owned and 5 images, images 0 to 2 get alpha 1 and images 3 and 4
                // get 0.5. The image's RGB is kept.
                if (j < amountsOfGoods[i])
                {
                    goodsImageColor.a = ownedAlpha;
                }
                else
                {
                    goodsImageColor.a = notOwnedAlpha;
                }

                detailedGoodsImages[i].Images[j].color = goodsImageColor;

            }          
        }
    }

    /// <summary>
    /// The flag starts false after Start's hide, so the first click shows the panel.
    /// </summary>
    public void OnDetailedGoodsPanelVisbleSwitchClicked()
    {
        if(detailedGoodsPanelVisible)
        {
            hideDetailedGoodsPanel();
        }
        else
        {
            showDetailedGoodsPanel();
        }
    }

    private void showDetailedGoodsPanel()
    {
        detailedGoodsPanelVisible = true;

        Vector3 detailedGoodsPanelToMoveAnchorPosition = detailedGoodsPanelRectTransform.anchoredPosition;
        detailedGoodsPanelToMoveAnchorPosition.x = -2.85f;
        detailedGoodsPanelRectTransform.anchoredPosition = detailedGoodsPanelToMoveAnchorPosition;
    }

    private void hideDetailedGoodsPanel()
    {
        detailedGoodsPanelVisible = false;

        Vector3 detailedGoodsPanelToMoveAnchorPosition = detailedGoodsPanelRectTransform.anchoredPosition;
        // Only x changes, and y keeps its current anchored value.
        detailedGoodsPanelToMoveAnchorPosition.x = -detailedGoodsPanelRectTransform.rect.width;
        detailedGoodsPanelRectTransform.anchoredPosition = detailedGoodsPanelToMoveAnchorPosition;
    }
}
