/*
 * Shows a row of identical good icons, one per unit of a good. The goods and separators lists grow
 * together by cloning their first entries and shrink together by destroying clones, so index 0 of
 * each stays as a template. Setup sets a sprite for each unit, trims the extras and hides all
 * separators.
 */
using System.Collections.Generic;


using UnityEngine;
using UnityEngine.UI;


public class GoodsGrid : MonoBehaviour
{
    [SerializeField]
    private List<Image> goods;

    [SerializeField]
    private List<Image> separators;
    
    
    public void Setup(GoodInfo goodInfo)
    {       
        for (int i = 0; i < goodInfo.Amount; i++)
        {
            setGood(i, goodInfo.GoodType);
        }
        // With an amount of zero no sprite is set, and the template image is hidden rather than
        // destroyed.
        goods[0].enabled = goodInfo.Amount > 0;

        // An amount of 0 passes -1, which removes every clone and leaves only index 0.
        removeGoodsWithGreaterIndexThan(goodInfo.Amount - 1);

        setupSeparators(false);
    }

    public List<Image> GetGoodsImagesList()
    {
        List<Image> retList = new List<Image>();
        for(int i=0;i<goods.Count;i++)
        {
            retList.Add(goods[i].GetComponent<Image>());
        }
        return retList;
    }

    private void setGood(int index, GoodType goodType)
    {
        if(index >= goods.Count)
        {
            // Setup calls this with consecutive indexes, so index equals goods.Count here and the
            // new clone lands exactly at that index.
            index = goods.Count;
            GameObject goodObject = Instantiate(goods[0].gameObject);
            goodObject.transform.SetParent(goods[0].transform.parent,false);
            goods.Add(goodObject.GetComponent<Image>());

            GameObject separatorObject = Instantiate(separators[0].gameObject);
            separatorObject.transform.SetParent(separators[0].transform.parent, false);
            separators.Add(separatorObject.GetComponent<Image>());

        }

        goods[index].sprite = GlobalConsts.GetGraphicsSpriteOfGood(goodType);
    }

    private void removeGoodsWithGreaterIndexThan(int maxIndex)
    {
        for(int i=goods.Count-1;i>maxIndex && i>0;i--) // the first good and separator stay as templates
        {
            GameObject objectToDestroy = goods[i].gameObject;
            
            goods.RemoveAt(i);
            Destroy(objectToDestroy);

            objectToDestroy = separators[i].gameObject;
            separators.RemoveAt(i);
            Destroy(objectToDestroy);
        }
    }

    private void setupSeparators(bool visible)
    {
        for(int i=0;i<separators.Count - 1;i++)
        {
            separators[i].enabled = visible;
        }
        // The trailing separator stays hidden even when visible is true.
        separators[separators.Count - 1].enabled = false;
    }

}
