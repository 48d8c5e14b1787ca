/*
 * Shows a card's coin cost: Setup loads the UI atlas sprite named by the cost, e.g. cost 3 gives
 * "coin_value3". It fades the red glow image in when the cost is unaffordable and out otherwise,
 * using a quick linear fade.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardCostIcon : MonoBehaviour {


	[SerializeField]
	private Image coinImage;
	[SerializeField]
	private Image redGlowImage;
	[SerializeField]
	private Image valueIcon;
	
	private const string coinValueSpriteName = "coin_value{0}";

	public void Setup(int cost, bool unaffordable = false) {

		if (coinImage != null) {
			valueIcon.sprite = QuanovoAtlasesCollector.Instance.UIAtlas.GetSpriteByName(string.Format(coinValueSpriteName, cost));
			if (unaffordable) {
				StartCoroutine(iTweenUI.FadeInImage(redGlowImage, AnimationsConsts.QuickFadeAnimationDuration, iTween.EaseType.linear));
			} else {
				StartCoroutine(iTweenUI.FadeOutImage(redGlowImage, AnimationsConsts.QuickFadeAnimationDuration, iTween.EaseType.linear));
			}
		}
	}
}
