/*
 * Pops a slice sprite by tweening its y scale to a size set by the cut speed. It then waits
 * displayTime and fades it out over shrinkTime before returning it to the pool. DoSlice starts the
 * tween, iTween calls OnGrowComplete when it ends, and that starts DoFadeout. Each enable restores
 * full alpha and adds the sprite again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MBGuiSpriteSlice: MBGuiSprite
{
    public float finalScaleMin  = 0.8f;
    public float finalScaleMax  = 1.5f;
    public float displayTime    = 1f;
    public float growTime       = 0.12f;
    public float shrinkTime     = 0.06f;
    public float nonRootFactor  = 0.75f;

    protected float invShrinkTime;
    
    /// <summary>
    /// Reused tween settings, created in Awake; DoSlice replaces only the "y" target, so the 10
    /// here never takes effect.
    /// </summary>
    protected Hashtable growHt = new Hashtable();

    private const float minSpeedSq = 0.25f;
    private const float maxSpeedSq = 0.9f;

    protected void Awake()
    {
        base.Awake();
        
        growHt.Add("time", growTime);
        growHt.Add("easetype", iTween.EaseType.easeInCubic);
        growHt.Add("oncomplete", "OnGrowComplete");
        growHt.Add("oncompletetarget", gameObject);
        growHt.Add("y", 10f);

        // Stored as a reciprocal so the fade loop can multiply by it.
        invShrinkTime = 1f/shrinkTime;
    }

    void OnEnable()
    {
        // Earlier fades leave alpha at 0, so a pooled object is reset before it is shown.
        color.a = 1f;
        Display();
    }
    void OnDisable()
    {
        Cleanup();
    }

    public void DoSlice(float inSpeedSq, bool isRoot)
    {
        // Divides by the range, so 0.9 gives finalScaleMax. Lerp clamps the result, so speeds of
        // 0.25 or less give finalScaleMin.
        float normSlope = (inSpeedSq - minSpeedSq) / (maxSpeedSq - minSpeedSq);

        // A speed of 0.575 gives normSlope 0.5 and an upScale of 1.15 with the defaults; for a
        // non-root piece that becomes 0.8625.
        float upScale = Mathf.Lerp(finalScaleMin, finalScaleMax, normSlope);

        if( !isRoot )
        {
            upScale *= nonRootFactor;
        }

        // Hashtable.Add throws if the key already exists, so the old value is removed first.
        growHt.Remove("y");
        growHt.Add("y", upScale);

        iTween.ScaleTo(gameObject, growHt);
    }

    protected void OnGrowComplete()
    {
        timeStamp = Time.time;
        StartCoroutine(DoFadeout());
    }

    protected IEnumerator DoFadeout()
    {
        yield return new WaitForSeconds(displayTime);

        // The timestamp is reset so the fade is timed from the end of the wait.
        timeStamp = Time.time;

        float scale = 1f;
        while( scale > 0 )
        {
            float t = (Time.time - timeStamp)*invShrinkTime;
            // Despite its name, scale drives only alpha; the loop ends once Lerp reaches 0 at t ≥
            // 1, which takes 0.06 seconds by default.
            scale = Mathf.Lerp(1f, 0f, t);

            color.a = scale;
            sprite.SetColor(color);

            yield return null;
        }


        ObjectPoolManager.QueueDestroyPooled(gameObject);
    }
}
