/*
 * Shows an animated face for a player color and plays random animations on it at random intervals.
 * SetPlayerColor swaps in the face prefab loaded from Resources, scales it to this rect and starts
 * a self-rescheduling coroutine that fires animator triggers. OnEnable restarts that loop, which
 * Unity halts while the object is inactive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerAvatar : MonoBehaviour
{
	[SerializeField]
	private PlayerColor playerColor;

	private Animator currentAvatarAnimator;
	private RectTransform rectTransform;

	/// <summary>
	/// Animation clip name mapped to length in seconds, filled from the current avatar's
	/// controller; trigger names are looked up here to know how long to wait.
	/// </summary>
	private Dictionary<string, float> inclusionAnimationsDict = new Dictionary<string, float>();

	protected const float minTimeBetweenInclusionAnimation = 1.5f;
	protected const float maxTimeBetweenInclusionAnimation = 6.5f;

	/// <summary>
	/// Chance out of 100 for the second animation; reset to 0 when it plays and raised by 4 each
	/// time the third plays instead.
	/// </summary>
	private float sleepPercentChance;
	private const float sleepPercentChanceGrowPerRandom = 4.0f;

	private const string playersAvatarsPrefabsFolderPath = "Animation Prefabs/Avatars/";
	private const string triggerNameTemplate = "player{0}_{1}";

	public PlayerColor PlayerColor { get { return playerColor; } }

	#region Unity methods

	private void Awake()
	{
		this.rectTransform = transform as RectTransform;
	}

	private void Start()
	{
		SetPlayerColor(playerColor);
	}

	private void OnEnable()
	{
		if(currentAvatarAnimator != null)
		{

			StartCoroutine(playInclusionAnimationWithDelay(currentAvatarAnimator
			                                               , Random.Range(minTimeBetweenInclusionAnimation
			                                                              , maxTimeBetweenInclusionAnimation)));
		}
	}
	#endregion

	#region Public methods
	
	public void SetPlayerColor(PlayerColor newPlayerColor)
	{
		// Also runs for an unchanged color when no avatar exists yet, which is how Start builds
		// the first one.
		if(playerColor != newPlayerColor || currentAvatarAnimator == null)
		{
			if(currentAvatarAnimator != null)
			{
				Destroy(currentAvatarAnimator.gameObject);
				currentAvatarAnimator = null;
			}
			
			GameObject playerAvatarPrefab = GetPlayerAvatarPrefab(newPlayerColor);
			if(playerAvatarPrefab != null)
			{
				playerColor = newPlayerColor;
				GameObject avatarGameObject = Instantiate(playerAvatarPrefab, transform, false) as GameObject;
				RectTransform avatarRectTransform = avatarGameObject.GetComponent<RectTransform>();
				
				//scale Uer avatar to current view size
				Vector3 newScale = Vector3.one;
				// Stretches the prefab to fill this rect: a 200×200 slot with a 400×300 prefab
				// gives scale (0.5, 0.667).
				newScale.x = rectTransform.rect.size.x / avatarRectTransform.rect.width;
				newScale.y = rectTransform.rect.size.y / avatarRectTransform.rect.height;
				avatarRectTransform.localScale = newScale;
				
				currentAvatarAnimator = avatarGameObject.GetComponent<Animator>();
				if(currentAvatarAnimator != null)
				{
					refreshInclusionAnimationsDict();

					StartCoroutine(playInclusionAnimationWithDelay(currentAvatarAnimator
				                                               , Random.Range(minTimeBetweenInclusionAnimation
				                                                              , maxTimeBetweenInclusionAnimation)));
				}
			}
			else
			{
				// Colors without a prefab leave no avatar and are recorded as NoColor.
				playerColor = PlayerColor.NoColor;
			}
		}
	}
	
	#endregion
	#region Private methods

	private void refreshInclusionAnimationsDict()
	{
		inclusionAnimationsDict.Clear();
		RuntimeAnimatorController runtimeAnimatorController = currentAvatarAnimator.runtimeAnimatorController;

		if(runtimeAnimatorController != null)
		{
			AnimationClip[] clips = runtimeAnimatorController.animationClips;
			for(int i = 0; i < clips.Length; i++)
			{
				// Dictionary.Add throws if two clips share a name.
				inclusionAnimationsDict.Add(clips[i].name, clips[i].length);
			}
		}
	}

	private IEnumerator playInclusionAnimationWithDelay(Animator animator, float delay)
	{
		yield return new WaitForSeconds(delay);

		// Loops started for an avatar that has since been replaced or cleared stop here, since
		// only the current animator passes this check.
		if(ReferenceEquals(animator, currentAvatarAnimator))
		{
			int randomAnimationNumber = getRandomAnimationNumberForPlayer(playerColor);
			// Trigger names follow player{color}_{n}, so color 3 and animation 2 give player3_2;
			// the same string keys the clip lengths, and 1 s is used when no clip matches.
			string triggerName = string.Format(triggerNameTemplate, (int)playerColor, randomAnimationNumber);

			float animationLenght;
			if(!inclusionAnimationsDict.TryGetValue(triggerName, out animationLenght))
			{
				animationLenght = 1f;
			}
			animator.SetTrigger(triggerName);

			// The next animation waits out this one's length plus a fresh 1.5–6.5 s pause.
			StartCoroutine(playInclusionAnimationWithDelay(currentAvatarAnimator
				, animationLenght + Random.Range(minTimeBetweenInclusionAnimation, maxTimeBetweenInclusionAnimation)));
		}
	}

	#endregion

	#region Callbacks

	protected void OnDestroy()
	{
		currentAvatarAnimator = null;
	}
	
	#endregion

	#region Static methods

	private static GameObject GetPlayerAvatarPrefab(PlayerColor playerColor)
	{
		string playerAvatarPrefabPath = GetPathToPlayerAvatarPrefab(playerColor);
		GameObject playerAvatarPrefab = null;
		if(!string.IsNullOrEmpty(playerAvatarPrefabPath))
		{
			playerAvatarPrefab = Resources.Load(playerAvatarPrefabPath) as GameObject;
		}
		
		return playerAvatarPrefab;
	}
	
	private static string GetPathToPlayerAvatarPrefab(PlayerColor playerColor)
	{
		int playerColorAsNumber = (int)playerColor;
		string playerAvatarPrefabPath = string.Empty;
		// Only color values 1 to 5 map to PlayerFace1 to PlayerFace5; anything else returns an
		// empty path and so a null prefab.
		if(playerColorAsNumber > 0 && playerColorAsNumber <= 5)
		{
			playerAvatarPrefabPath = playersAvatarsPrefabsFolderPath + "PlayerFace" + playerColorAsNumber;
		}
		return playerAvatarPrefabPath;
	}

	/// <summary>
	/// Returns 1 half the time; otherwise 2 with sleepPercentChance percent odds, else 3. The
	/// chance starts at 0, so after five 3s in a row it is 20%.
	/// </summary>
	private int getRandomAnimationNumberForPlayer(PlayerColor playerColor)
	{
		int animationNumber = 1;
		float randomNumber = Random.Range(0f, 100f);

		if(randomNumber > 50f)
		{
			randomNumber = Random.Range(0f, 100f);

			if(randomNumber < sleepPercentChance)
			{
				animationNumber = 2;
				sleepPercentChance = 0;
			}
			else
			{
				animationNumber = 3;
				sleepPercentChance += sleepPercentChanceGrowPerRandom;
			}
		}

		return animationNumber;
	}
	
	#endregion
}
