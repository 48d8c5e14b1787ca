/*
 * Draws one game action. Setup sets the action's icon and amount, an optional localized
 * description and an optional red glow. The description key comes from a switch over ActionType; a
 * type with no case there logs an error and returns an empty key.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActionView : MonoBehaviour 
{
    [SerializeField]
    private Image actionIcon;
    [SerializeField]
    private Text amountText;
    [SerializeField]
    private Text descriptionText;
    [SerializeField]
    private bool amountLabelAlwaysVisible = false;

    [SerializeField]
    private Image soldierIcon;
    [SerializeField]
    private Image cityIcon;
    [SerializeField]
    private Image destroyArmyImage;
    [SerializeField]
    private Image middleRightImage;
    [SerializeField]
    private Image bottomRightImage;
    [SerializeField]
    private Image redGlowImage;

    public void Setup(ActionInfo actionInfo, bool redGlowVisible = false)
    {
        actionIcon.sprite = GlobalConsts.GetMainGraphicsSpriteOfAction(actionInfo.ActionType);
        amountText.text = actionInfo.Amount.ToString();
        // The amount is hidden for a single action unless amountLabelAlwaysVisible is set: an
        // amount of 1 is hidden, while 2 is shown.
        amountText.gameObject.SetActive(actionInfo.Amount > 1 || amountLabelAlwaysVisible);
        if (descriptionText != null)
        {
            // The key goes through the label's Localize component instead of setting the text
            // directly. Whether the label is visible follows the global descriptions setting.
            descriptionText.GetComponent<Localize>().SetKey(GetActionDescriptionLocalizationKeyForType(actionInfo.ActionType));
            descriptionText.gameObject.SetActive(GlobalPrefs.ActionCardsDescriptionsEnabled);
        }

        if(redGlowImage != null)
        {
            // Every Setup call fades the glow in or out over the quick fade duration, whatever
            // state it is in.
            if(redGlowVisible)
            {
                StartCoroutine(iTweenUI.FadeInImage(redGlowImage, AnimationsConsts.QuickFadeAnimationDuration, iTween.EaseType.linear));
            }
            else
            {
                StartCoroutine(iTweenUI.FadeOutImage(redGlowImage, AnimationsConsts.QuickFadeAnimationDuration, iTween.EaseType.linear));
            }
        }
    }

    /// <summary>
    /// Returns the localized text for the same key that the label uses.
    /// </summary>
    static string GetActionDescriptionStringForType(ActionType actionType)
    {
        string description = Localization.Get(GetActionDescriptionLocalizationKeyForType(actionType));
        return description;
    }

    static string GetActionDescriptionLocalizationKeyForType(ActionType actionType)
    {
        string descriptionLocKey = string.Empty;
        switch (actionType)
        {
            case ActionType.PlaceNewArmies:
                descriptionLocKey = "PlaceNewArmiesDesc";
                break;
            case ActionType.MoveArmies:
                descriptionLocKey = "MoveArmiesDesc";
                break;
            case ActionType.MoveArmiesOverWater:
                descriptionLocKey = "MoveArmiesOverWaterDesc";
                break;
            case ActionType.BuildCity:
                descriptionLocKey = "BuildCityHintDesc";
                break;
            case ActionType.DestroyArmies:
                descriptionLocKey = "DestroyArmiesHintDesc";
                break;
            case ActionType.AddSettlersToActions:
                descriptionLocKey = "SettlersActionDesc";
                break;
            default:
                Debug.LogError("Brak zlokalizowanego opisu dla podanej akcji");
                break;
        }

        return descriptionLocKey;
    }
}
