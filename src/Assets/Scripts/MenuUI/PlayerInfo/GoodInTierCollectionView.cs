using UnityEngine;
using UnityEngine.UI;

/**
 * Good icon for presenting in detailed good panel.
 **/
public class GoodInTierCollectionView : MonoBehaviour
{
    [SerializeField]
    private Image mainImage;    

    [SerializeField]
    private Image universalGoodIcon;
    
    /// <summary>
    /// Collected and universal states use the full graphic tinted with the good colour, temporary
    /// uses the textured graphic, and any other state uses the untinted background.
    /// </summary>
    public void Setup(GoodType goodType, GoodStateInCollection stateInCollection)
    {       
       
        //setting up color for good image.
        //color must be chanege before other components are setup because for tropical fruit collapsed exposing good color must be overwrite.
        Color goodColor = GlobalConsts.GetColorFromGoodType(goodType);
        
        // The universal marker is shown only for goods collected as universal.
        universalGoodIcon.gameObject.SetActive(stateInCollection == GoodStateInCollection.CollectedAsUniversal);


        //decide about good image texture
        //temporary collapsed tropical fruit good in good tiers collection is displayed in one of the smallest views that are filled with partly transparent
        //version of coresponding good.
        string graphicsName;
        if(stateInCollection == GoodStateInCollection.Collected || stateInCollection == GoodStateInCollection.CollectedAsUniversal)
        {
            graphicsName = "goods_progress";
        }
        else if (stateInCollection == GoodStateInCollection.CollectedAsTemporary)
        {
            graphicsName = "goods_progress_texture";
        }
        else
        {
            graphicsName = "goods_progress_background";
            // The background graphic is never tinted, so the good colour read above is overridden
            // here.
            goodColor = Color.white;
        }

        mainImage.sprite = QuanovoAtlasesCollector.Instance.UIAtlas.GetSpriteByName(graphicsName);
        mainImage.color = goodColor;
    }
}
