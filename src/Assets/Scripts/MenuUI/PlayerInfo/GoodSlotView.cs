/*
 * Shows one slot as an empty-slot icon with the good's own icon fading over it. Setting
 * FilledWithGood or GoodType refreshes both sprites and starts a 0.4-second linear fade: in when
 * filled, out otherwise. Each assignment starts another fade, even when the value is unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoodSlotView : MonoBehaviour
{
    [SerializeField]
    private Image emptyIcon;

    [SerializeField]
    private Image goodIcon;

    private bool filled;    

    private GoodType goodType;


    public bool FilledWithGood
    {
        get
        {
            return filled;
        }
        set
        {
            filled = value;
            refreshView();
        }
    }

    public GoodType GoodType
    {
        get
        {
            return goodType;
        }
        set
        {
            goodType = value;
            refreshView();
        }
    }


    private void refreshView()
    {
        emptyIcon.sprite = GlobalConsts.GetGraphicsSpriteOfEmptyGoodIcon(goodType);
        goodIcon.sprite = GlobalConsts.GetGraphicsSpriteOfGood(goodType);

        if(filled)
        {
            StartCoroutine(iTweenUI.FadeInImage(goodIcon, 0.4f, iTween.EaseType.linear));
        }
        else
        {
            StartCoroutine(iTweenUI.FadeOutImage(goodIcon, 0.4f, iTween.EaseType.linear));
        }
    }
}
