/*
 * Plays a board decoration's idle animations at random intervals, each time at a new random
 * position and scale. Awake collects every clip except the one for the starting state and then
 * starts animatorLoop. The loop waits a random time, waits until the animator is back in the
 * starting state, then picks a position, a scale and a clip. Positions come from a parent
 * PolygonParticleEmiter when one is assigned, and otherwise from the serialized list.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class AnimatedBoardDecoration : MonoBehaviour 
{
    #region variables
    [SerializeField]
    protected Animator animator;

    [SerializeField]
    protected float minTimeBetweenAnimation = 4.0f;
    [SerializeField]
    protected float maxTimeBetweenAnimation = 30.0f;

    [SerializeField]
    protected float minScale = 1.0f;
    [SerializeField]
    protected float maxScale = 1.0f;
    const int animatorLayerIndex = 0;

    [SerializeField]
    protected bool inPolygonEmiter;

    [SerializeField]
    protected List<Vector3> positions = new List<Vector3>();
    List<string> animationNames = new List<string>();
    int currentAnimation;

    protected PolygonParticleEmiter parentEmiter;
    #endregion

    #region Properities

    /// <summary>
    /// A non-null emitter makes positions come from that emitter; null makes them come from the
    /// list again.
    /// </summary>
    public PolygonParticleEmiter ParentEmiter
    {
        get { return parentEmiter; }
        set 
        {
            if (value != null)
            {
                inPolygonEmiter = true;
            }
            else 
            {
                inPolygonEmiter = false;
            }
            parentEmiter = value; 
        }
    }
    #endregion

    #region Mono Behaviour
    protected void Awake()
    {
        RuntimeAnimatorController runtimeAnimatorController = animator.runtimeAnimatorController;
        // The state the animator is in at Awake counts as the rest state. A clip whose name hashes
        // to that state is left out, so only the other clips are picked.
        defaultStateHash = animator.GetCurrentAnimatorStateInfo(animatorLayerIndex).shortNameHash;
        if (runtimeAnimatorController != null)
        {
            AnimationClip[] animationClips = runtimeAnimatorController.animationClips;
            for (int i = 0; i < animationClips.Length; i++)
            {
                if(Animator.StringToHash(animationClips[i].name) != defaultStateHash)
                {
                    animationNames.Add(animationClips[i].name);
                }
            }
        }
        // Starts at maxScale; setupNewScale changes it only when minScale and maxScale differ.
        transform.localScale = Vector3.one * maxScale;

        StartCoroutine(animatorLoop());
    }
    int defaultStateHash;
    IEnumerator animatorLoop()
    {
        float timeToWait = Random.Range(minTimeBetweenAnimation, maxTimeBetweenAnimation);

        while (true)
        {
            yield return new WaitForSeconds(timeToWait);

            yield return new WaitUntil(() => 
            { 
                return animator.GetCurrentAnimatorStateInfo(animatorLayerIndex).shortNameHash == defaultStateHash; }
            );

            setupNewAnimation(0.0f);
            // Waiting for the end of the frame lets the animator apply the Play call before its
            // state length is read.
            yield return new WaitForEndOfFrame();

            timeToWait = Random.Range(minTimeBetweenAnimation, maxTimeBetweenAnimation);
            // The next gap is counted from the end of the clip just started: a random draw of 10
            // seconds and a 2 second clip give a 12 second wait.
            timeToWait += animator.GetCurrentAnimatorStateInfo(animatorLayerIndex).length;
        }
    }

    /// <summary>
    /// Sets a new position, scale and clip, starting the clip at a random normalized time between 0
    /// and 1.
    /// </summary>
    public void InstantlyPlayFromRandomMoment()
    {
        setupNewAnimation(Random.value);
    }
    #endregion

    #region Other methods
    protected virtual void setupNewAnimation(float normalizedTime)
    {
        setupNewPosition();
        setupNewScale();
        playAnimationState(normalizedTime);
    }

    protected void setupNewPosition()
    {
        if (inPolygonEmiter)
        {
            transform.localPosition = parentEmiter.GetRandomLegalParticlePosition();
        }
        else if (positions.Count > 0)
        {
            // Random.Range on ints leaves out the upper bound, so the index is always valid. With
            // no emitter and no positions, the position stays as it is.
            transform.localPosition = positions[Random.Range(0, positions.Count)];
        }
    }

    protected void setupNewScale()
    {
        if (minScale != maxScale)
        {
            float newScale = Random.Range(minScale, maxScale);
            transform.localScale = Vector3.one * newScale;
        }
    }

    protected void playAnimationState(float normalizedTime)
    {
        if (animationNames.Count > 0)
        {
            currentAnimation = Random.Range(0, animationNames.Count);
            animator.Play(animationNames[currentAnimation], animatorLayerIndex, normalizedTime);
        }
    }
    #endregion
}
