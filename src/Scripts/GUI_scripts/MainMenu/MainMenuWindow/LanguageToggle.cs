/*
 * Wraps one language option. It exposes the toggle's on state, which reads false and ignores
 * writes when no toggle is assigned, and fills the label and icon from GlobalConsts for a given
 * language. A missing label or icon reference is skipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageToggle : MonoBehaviour {

	[SerializeField]
	private Toggle toggle;

	[SerializeField]
	private Image languageIcon;

	[SerializeField]
	private Text languageNameLabel;

	public bool IsOn
	{
		get
		{
			bool result = false;

			if (toggle != null)
			{
				result = toggle.isOn;
			}

			return result;
		}
		set
		{
			if (toggle != null)
			{
				toggle.isOn = value;
			}
		}
	}

	#region PUBLIC_METHODS
	public void SetLanguage(Language language)
	{
		string languageName = GlobalConsts.GetLanguageName(language);
		Sprite languageIconSprite = GlobalConsts.GetGraphicsSpriteOfLanguageIcon(language);

		if (languageNameLabel != null)
		{
			languageNameLabel.text = languageName;
		}

		if (languageIcon != null)
		{
			languageIcon.sprite = languageIconSprite;
		}
	}
	#endregion
}
