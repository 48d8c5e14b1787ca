/*
 * Animates a troop marker on the board by flipping sprites from frame tables that all instances
 * share, and fades or destroys it with coroutines. Awake loads or drops the tables according to
 * the animation preference, and Start picks a random first frame. Update then steps frames at a
 * fixed rate while the sprite is visible, leaving the idle loop for a random animation by a rising
 * chance. SetOwnerPlayerColor picks the table row, or fixed sprites when animation is off.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class TroopsView : PlayerElementOnBoardView {

    /// <summary>
    /// Frame tables indexed as [player row 0-4, animation 0-3], each cell holding that animation's
    /// sprites in order; being static, they are loaded once for all instances. framesM holds the
    /// miniature frames in the same shape.
    /// </summary>
    private static List<Sprite>[,] frames = null;
    private static List<Sprite>[,] framesM = null;

    [SerializeField]
    private List<ParticleSystem> particleSystems;

    [SerializeField]
    private SpriteRenderer unitLockedIcon;

    [SerializeField]
    private SpriteRenderer elementMainSpriteMiniature;

    /// <summary>
    /// Must match the length of framesCount in loadFrames; animation 0 is the idle loop.
    /// </summary>
    private const int animationsCount = 4;
    private int currentFrameId;
    private int currentAnimationId;
    private int currentPlayerId;

    private const float framesPerSecond = 30.0f;
    private const float deltaTimeBetweenFrames = 1.0f / framesPerSecond;
    private float accumulatedTime;

    /// <summary>
    /// Chance of leaving idle, rolled once per finished idle loop: it starts at 0.07 and grows by
    /// 0.01 per miss, so after three misses the roll uses 0.10; a success resets it.
    /// </summary>
    private const float basicChanceForNewAnimation = 0.07f;
    private const float deltaChanceForNewAnimation = 0.01f;
    private float chanceForNewAnimation = basicChanceForNewAnimation;

    protected const float minTimeBetweenInclusionAnimation = 3.85f;
    protected const float maxTimeBetweenInclusionAnimation = 10.5f;
    private const string triggerNameTemplate = "soldier_{0}";
    private const string swordPrefabPath = "Troops/Sword";
    /// <summary>
    /// Static copy of the preference, refreshed by each instance's Awake and read by Start, Update
    /// and SetOwnerPlayerColor.
    /// </summary>
    public static bool TroopsAnimation = false;

    private Dictionary<string, float> inclusionAnimationsDict = new Dictionary<string, float>();

    public delegate void OnAnimationEndedHandler(TroopsView view);

    /// <summary>
    /// Alpha of the last fade request; FadeBackgroundWithAmountTextToAlpha scales its target by it,
    /// so the amount background stays hidden after a fade-out.
    /// </summary>
    protected float currentMainTargetAlpha = 1.0f;

    public void ResetAlpha() {
    }

    public bool UnitLockedIconIsVisible {
        get {
            return this.unitLockedIcon.enabled;
        }
        set {
            this.unitLockedIcon.enabled = value;
        }
    }

    /// <summary>
    /// Fills both tables from the troops atlas using a 1-based player number, the animation index
    /// and a four-digit frame index; row 0, animation 2, frame 7 gives "soldier_1_2_0007" and
    /// "soldier_m_1_2_0007". The counts 23, 46, 40 and 23 set each list's length.
    /// </summary>
    protected static void loadFrames() {
        int[] framesCount = { 23, 46, 40, 23 };

        frames = new List<Sprite>[5, animationsCount];
        framesM = new List<Sprite>[5, animationsCount];

        for (int i = 0; i < 5; i++) {
            for (int j = 0; j < animationsCount; j++) {
                frames[i, j] = new List<Sprite>();
                framesM[i, j] = new List<Sprite>();
                for (int k = 0; k < framesCount[j]; k++) {
                    string spriteName = string.Format("soldier_{0}_{1}_{2:D4}", i + 1, j, k);
                    string spriteNameM = string.Format("soldier_m_{0}_{1}_{2:D4}", i + 1, j, k);

                    Sprite sprite = QuanovoAtlasesCollector.Instance.TroopsFramesAtlas.GetSpriteByName(spriteName);
                    Sprite spriteM = QuanovoAtlasesCollector.Instance.TroopsFramesAtlas.GetSpriteByName(spriteNameM);

                    frames[i, j].Add(sprite);
                    framesM[i, j].Add(spriteM);
                }
            }
        }
    }

    /// <summary>
    /// Dropping the table references lets Resources.UnloadUnusedAssets free the sprites if nothing
    /// else holds them; skipped when nothing was loaded.
    /// </summary>
    protected static void unloadFrames() {
        if (frames != null || framesM != null) {
            frames = null;
            framesM = null;
            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// Loads the tables only once across instances while animation is on, and releases them when it
    /// is off, before the base setup runs.
    /// </summary>
    protected void Awake() {

        TroopsAnimation = GlobalPrefs.TroopsAnimationOn;
        if (object.ReferenceEquals(frames, null) && TroopsAnimation == true) {
            loadFrames();
        } else if (TroopsAnimation == false) {
            unloadFrames();
        }
        base.Awake();
    }

    protected void Start() {
        base.Start();
        this.gameObject.name = "Troops";

        // Random.Range with ints excludes its upper bound, so the first frame is 0 to 22 of the
        // idle loop, which spreads instances over different frames.
        if (TroopsAnimation) {
            this.currentFrameId = UnityEngine.Random.Range(0, TroopsView.frames[0, 0].Count);
        }
    }

    protected void Update() {
        if (this.elementMainSprite.isVisible && TroopsAnimation) {

            this.accumulatedTime += Time.deltaTime;

            int oldFrameId = this.currentFrameId;
            // Turns elapsed time into whole frame steps at 30 per second and keeps the remainder;
            // e.g. a carried 0.01 plus a 0.05 delta gives 0.06, which is one step and leaves about
            // 0.0267.
            while (this.accumulatedTime > TroopsView.deltaTimeBetweenFrames) {
                this.accumulatedTime -= TroopsView.deltaTimeBetweenFrames;
                this.currentFrameId++;
            }

            if (oldFrameId != this.currentFrameId) {
                // Past the last frame the animation restarts at frame 0. A finished idle loop
                // rolls for a random animation from 1 to 3, and any other finished animation
                // returns to idle.
                if (this.currentFrameId >= TroopsView.frames[this.currentPlayerId, this.currentAnimationId].Count) {
                    this.currentFrameId = 0;

                    if (this.currentAnimationId == 0) {
                        if (UnityEngine.Random.value < this.chanceForNewAnimation) {
                            this.currentAnimationId = UnityEngine.Random.Range(1, TroopsView.animationsCount);
                            this.chanceForNewAnimation = TroopsView.basicChanceForNewAnimation;
                        } else {
                            this.chanceForNewAnimation += TroopsView.deltaChanceForNewAnimation;
                        }
                    } else {
                        this.currentAnimationId = 0;
                    }
                }

                // Both tables were built with the same counts, so the same indices pick matching
                // main and miniature frames.
                this.elementMainSprite.sprite = TroopsView.frames[this.currentPlayerId, this.currentAnimationId][this.currentFrameId];
                this.elementMainSpriteMiniature.sprite = TroopsView.framesM[this.currentPlayerId, this.currentAnimationId][this.currentFrameId];
            }
        }
    }

    public override void SetOwnerPlayerColor(PlayerColor playerColor) {
        base.SetOwnerPlayerColor(playerColor);

        // This index becomes the first table index, so it must lie in 0 to 4.
        this.currentPlayerId = PlayerInfo.GetIndexFromPlayerColor(playerColor);
        
        if (TroopsAnimation == false) {
            this.elementMainSprite.sprite = GlobalConsts.GetTroopsSptiteFromPlayerColor(playerColor);
            this.elementMainSpriteMiniature.sprite = GlobalConsts.GetTroopsSptiteFromPlayerColor(playerColor, true);

        }

    }

    public void FadeOut(bool animated = true, TroopsView.OnAnimationEndedHandler onFadeOutTroopAnimationEnded = null, float delay = 0.0f) {
        this.StartCoroutine(this.fadeToAlpha(0.0f, animated, onFadeOutTroopAnimationEnded, delay));
    }

    public void FadeIn(bool animated = true, TroopsView.OnAnimationEndedHandler onFadeInTroopAnimationEnded = null, float delay = 0.0f) {

         this.StartCoroutine(this.fadeToAlpha(1.0f, animated, onFadeInTroopAnimationEnded, delay));
    }

    /// <summary>
    /// Tweens the amount text and its background to the given alpha times the last fade target;
    /// e.g. 0.5 stays 0.5 after FadeIn but becomes 0 after FadeOut.
    /// </summary>
    public void FadeBackgroundWithAmountTextToAlpha(float alpha, float duration, float delay = 0.0f) {

        alpha *= this.currentMainTargetAlpha;

        Color backgroundTargetColor = this.amountTextBackgroundSprite.color;
        backgroundTargetColor.a = alpha;

        Color amountTextTargetColor = this.amountText.color;
        amountTextTargetColor.a = alpha;

        this.StartCoroutine(iTweenUI.ChangeSpriteColorToColor(this.amountTextBackgroundSprite, backgroundTargetColor, duration, this, delay));
        this.StartCoroutine(iTweenUI.ChangeTextMeshColorToColor(this.amountText, amountTextTargetColor, duration, this, delay));
    }

    public void ShowDestroyTroopAnimation(OnAnimationEndedHandler onDestroyTroopAnimationEnded = null) {
        this.StartCoroutine(this.destroyTroopAnimation(onDestroyTroopAnimationEnded));
    }

    /// <summary>
    /// Spawns the sword as a sibling 0.53 units below the troop and starts the particles after 0.12
    /// s. When Amount is 1 it also fades the troop out with a 0.6 s delay. After 1.88 s more and
    /// the end of that frame, it destroys the sword and invokes the callback, about 2 s in all.
    /// </summary>
    protected IEnumerator destroyTroopAnimation(OnAnimationEndedHandler onDestroyTroopAnimationEnded = null) {

        Vector2 swordPositionDelta = new Vector2(0.0f, -0.53f);

        GameObject swordObject = GameObject.Instantiate(Resources.Load(TroopsView.swordPrefabPath) as GameObject, this.transform.parent);

        Vector2 swordPosition = this.transform.localPosition;

        swordPosition += swordPositionDelta;
        swordObject.transform.localPosition = swordPosition;

        yield return new WaitForSeconds(0.12f);

        if (this.particleSystems != null) {
            for (int i = 0; i < this.particleSystems.Count; i++) {
                this.particleSystems[i].Play();
            }
        }

        if (this.Amount == 1)
        {
            this.FadeOut(true, null, 0.6f);
        }

        yield return new WaitForSeconds(1.88f);

        yield return new WaitForEndOfFrame();

        GameObject.Destroy(swordObject);

        if (onDestroyTroopAnimationEnded != null) {
            onDestroyTroopAnimationEnded(this);
        }
    }

    /// <summary>
    /// Records the target alpha first so later background fades use it; the sprites are tinted
    /// white at that alpha, while the amount text keeps its colour and changes only its alpha.
    /// </summary>
    protected IEnumerator fadeToAlpha(float alpha, bool animated = true, TroopsView.OnAnimationEndedHandler onFadeTroopAnimationEnded = null, float delay = 0.0f) {

        this.currentMainTargetAlpha = alpha;

        Color targetColor = Color.white;

        Color amountTextBackgroundTargetColor = this.amountTextBackgroundSprite.color;
        Color amountTextColor = this.amountText.color;

        float fadeDuration = 0.4f;

        targetColor.a = alpha;
        amountTextBackgroundTargetColor.a = alpha;
        amountTextColor.a = alpha;

        if (animated) {

            // The locked icon and colour-blind marker are tweened only when enabled, whereas the
            // instant branch sets them either way.
            if (this.unitLockedIcon.enabled) {
                this.StartCoroutine(iTweenUI.ChangeSpriteColorToColor(unitLockedIcon, targetColor, fadeDuration, this, delay));
            }

            if (this.colorblindMarker.enabled) {
                this.StartCoroutine(iTweenUI.ChangeSpriteColorToColor(colorblindMarker, targetColor, fadeDuration, this, delay));
            }

            this.StartCoroutine(iTweenUI.ChangeSpriteColorToColor(elementMainSpriteMiniature, targetColor, fadeDuration, this, delay));
            this.StartCoroutine(iTweenUI.ChangeSpriteColorToColor(this.elementMainSprite, targetColor, fadeDuration, this, delay));
            this.StartCoroutine(iTweenUI.ChangeSpriteColorToColor(this.amountTextBackgroundSprite, amountTextBackgroundTargetColor, fadeDuration, this, delay));
            // All tweens share one duration and delay, so waiting on the text tween alone lets the
            // callback run once the whole fade is done.
            yield return this.StartCoroutine(iTweenUI.ChangeTextMeshColorToColor(this.amountText, amountTextColor, fadeDuration, this, delay));

        } else {
            this.elementMainSpriteMiniature.color = targetColor;
            this.elementMainSprite.color = targetColor;
            this.amountTextBackgroundSprite.color = amountTextBackgroundTargetColor;
            this.amountText.color = amountTextColor;
            this.unitLockedIcon.color = targetColor;
            this.colorblindMarker.color = targetColor;
        }

        if (onFadeTroopAnimationEnded != null) {
            onFadeTroopAnimationEnded(this);
        }
    }

    private IEnumerator playInclusionAnimationWithDelay(float delay) {

        yield return new WaitForSeconds(delay);

        int numberOfRandomAnimation = this.getRandomAnimationNumber();

        string triggerName = string.Format(TroopsView.triggerNameTemplate, numberOfRandomAnimation);

        float animationTime = 1.0f;
        this.inclusionAnimationsDict.TryGetValue(triggerName, out animationTime);

        this.StartCoroutine(this.playInclusionAnimationWithDelay(animationTime + UnityEngine.Random.Range(TroopsView.minTimeBetweenInclusionAnimation, TroopsView.maxTimeBetweenInclusionAnimation)));
    }

    private int getRandomAnimationNumber() {
        int randomAnimation = UnityEngine.Random.Range(1, TroopsView.animationsCount + 1);
        return randomAnimation;
    }

    private int getRandomAnimationTriggerId() {
        int randomAnimation = UnityEngine.Random.Range(0, TroopsView.animationsCount);
        return randomAnimation;
    }
}
