using System.Collections;
using UnityEngine;

/// <summary>
/// A chest of coins lying in a region. When the coins are taken it bursts (grows and fades away).
/// </summary>
public class CoinsChest : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer chestSprite;

    private Vector3 initialScale = Vector3.one;
    private bool visible = true;
    private bool explosionProceeding = false;

    private void Awake()
    {
        initialScale = transform.localScale;
    }

    /// <summary>
    /// Hiding waits for a running explosion to end.
    /// </summary>
    public void SetVisible(bool visible)
    {
        this.visible = visible;

        if (!explosionProceeding)
        {
            chestSprite.enabled = visible;
        }
    }

    public void ShowCoinsExplosionAnimation()
    {
        if (!explosionProceeding && chestSprite.enabled)
        {
            StartCoroutine(coinsExplosionAnimation());
        }
    }

    private IEnumerator coinsExplosionAnimation()
    {
        float duration = AnimationsConsts.CoinsChestExplosionAnimationDuration;
        explosionProceeding = true;

        iTween.ScaleTo(gameObject, iTween.Hash("scale", initialScale * 1.5f, "time", duration, "easetype", iTween.EaseType.easeOutExpo));
        iTween.FadeTo(gameObject, iTween.Hash("alpha", 0f, "time", duration, "easetype", iTween.EaseType.linear));

        yield return new WaitForSeconds(duration);

        iTween.Stop(gameObject);
        iTween.Stop(chestSprite.gameObject);
        transform.localScale = initialScale;
        Color chestColor = chestSprite.color;
        chestColor.a = 1f;
        chestSprite.color = chestColor;

        explosionProceeding = false;
        chestSprite.enabled = visible;
    }
}
