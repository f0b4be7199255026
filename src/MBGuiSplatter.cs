/*
 * Shows a splat sprite for a random time and then fades it out, optionally sliding it down and
 * stretching it, before returning it to the pool. Each OnEnable rolls fresh random timings and
 * size and moves the state to Display. Update moves from Display to Fadeout and destroys the
 * object once its alpha reaches zero, and OnDisable resets the state and removes the sprite.
 */
using UnityEngine;

public class MBGuiSplatter : MBGuiSprite
{
    public enum eSplatState {
        SPLAT_Display,
        SPLAT_Fadeout,
        SPLAT_None
    };

    public float    displayTimeMin  = 0.5f;
    public float    displayTimeMax  = 0.6f;

    public float    slideChance     = 1.0f;
    public float    slideSpeedMin   = 0.003125f;
    public float    slideSpeedMax   = 0.00625f;
    public float    yStretchMin     = 1.5f;
    public float    yStretchMax     = 2f;


    public float    fadeTimeMin     = 1.0f;
    public float    fadeTimeMax     = 1.1f;

    public float    sizeScaleMin    = 0.9f;
    public float    sizeScaleMax    = 1.5f;

    protected float displayTime;
    protected bool  doSlide;
    protected float slideSpeed;
    protected float yStretch;
    /// <summary>
    /// Stored as a reciprocal so Update multiplies by it instead of dividing.
    /// </summary>
    protected float invFadeTime;

    protected Transform objectTransform;

    protected eSplatState currentState = eSplatState.SPLAT_None;
    
    void OnEnable()
    {
        objectTransform = gameObject.transform;

        displayTime = Random.Range(displayTimeMin, displayTimeMax);

        float fadeTime = Random.Range(fadeTimeMin, fadeTimeMax);
        invFadeTime = 1f/fadeTime;

        // With slideChance 1 the check always passes, because Range(0, 1) never exceeds 1.
        if( Random.Range(0f, 1f) <= slideChance )
        {
            doSlide = true;
            
            slideSpeed = Random.Range(slideSpeedMin, slideSpeedMax);

            float normSpeedDiff = 1f;
            if( slideSpeedMin < slideSpeedMax )
            {
                // Maps the speed into 0–1 so faster slides stretch more: with the defaults, a
                // speed of 0.0046875 gives 0.5 and a yStretch of 1.75. When min equals max the
                // value stays 1 and yStretchMax is used.
                normSpeedDiff = (slideSpeed - slideSpeedMin) / (slideSpeedMax - slideSpeedMin);
            }

            yStretch = Mathf.Lerp(yStretchMin, yStretchMax, normSpeedDiff);
        }
        else
        {
            doSlide = false;
            slideSpeed = 0;
            yStretch = 0;
        }

        timeStamp = Time.time;

        float sizeScale = Random.Range(sizeScaleMin, sizeScaleMax);
        // A single factor scales both sides, so the aspect ratio of sizeW and sizeH is kept.
        sprite = spriteManager.AddSprite(gameObject, spriteName, sizeScale*sizeW, sizeScale*sizeH);
        
        currentState = eSplatState.SPLAT_Display;
    }

    void OnDisable()
    {
        currentState = eSplatState.SPLAT_None;
        // Reaches the MBGuiSprite Cleanup, which removes the sprite so the next OnEnable can add a
        // fresh one.
        Cleanup();
    }

    void Update()
    {
        if( currentState == eSplatState.SPLAT_None )
        {
            return;
        }

        switch( currentState )
        {
            case eSplatState.SPLAT_Display:
            {
                float elapsed = Time.time - timeStamp;

                if( elapsed >= displayTime )
                {
                    currentState = eSplatState.SPLAT_Fadeout;
                    // The timestamp is reset so fade time is measured from the end of the display
                    // phase.
                    timeStamp = Time.time;
                }

                break;
            }

            case eSplatState.SPLAT_Fadeout:
            {
                float elapsed = Time.time - timeStamp;
                // t is 0 at the start of the fade and 1 after fadeTime; Lerp clamps past that.
                float t = elapsed*invFadeTime;

                // vertical slide effect
                if( doSlide )
                {
                    // Moves at slideSpeed units per second in local space, independent of frame
                    // rate.
                    objectTransform.Translate(0, Time.deltaTime*-slideSpeed, 0, Space.Self);

                    // now add on the squish
                    float yScale = Mathf.Lerp(1f, yStretch, t);
                    objectTransform.localScale = new Vector3(1f, yScale, 1f);
                }
                
                // Fade out the splat
                color.a = Mathf.Lerp(1f, 0f, t);
                sprite.SetColor(color);

                // Lerp clamps, so alpha becomes exactly 0 once t reaches 1, and this test then
                // fires.
                if( color.a == 0 )
                {
                    // kill it
                    ObjectPoolManager.QueueDestroyPooled(gameObject);
                }

                break;
            }
        }
    }
}
