/*
 * Fills one achievement list entry from ComplexAchievementData: title, description, the unlocked
 * or locked icon, and dimmed colours for locked entries. The ID is stored for later lookup.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementListElement : AchievementView 
{
	public string AchievementID { get; protected set; }

	[SerializeField]
	private Image backgroundImage = null;

	public void Setup(ComplexAchievementData achievementData)
	{
		this.titleLabel.text = achievementData.Title;
		this.descriptionLabel.text = achievementData.Description;

		Color titleColor = titleLabel.color;
		Color additionalSpritesColor = Color.white;

		if(achievementData.Unlocked)
		{
			titleColor.a = 1.0f;
			icon.sprite = achievementData.IconSprite;
		}
		else
		{
			// Multiplying white by 0.8 gives grey, and alpha is then set to 0.6. The labels keep
			// their own colour with alpha 0.6.
			additionalSpritesColor *= 0.8f;

			titleColor.a = 0.6f;
			additionalSpritesColor.a = 0.6f;
			icon.sprite = achievementData.IconLockedSprite;
		}

		titleLabel.color = titleColor;
		descriptionLabel.color = titleColor;
		icon.color = additionalSpritesColor;
		backgroundImage.color = additionalSpritesColor;

		if(this.canvasGroup != null)
		{
			this.canvasGroup.alpha = 1.0f;
		}

		this.AchievementID = achievementData.ID;
	}

}
