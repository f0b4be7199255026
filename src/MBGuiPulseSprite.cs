/*
 * Makes a GUI sprite pulse in size. DoPulse sets a deadline of numBeats pulse periods and starts
 * UpdatePulse only when no pulse is running. A second call while one runs just moves the deadline,
 * and Cleanup stops the coroutine and resets the scale.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MBGuiPulseSprite: MBGuiSprite
{
    public float pulseTime = 0.25f;
    public float sizeScale = 1.5f;

    private float sinConstant;
    private Transform objTransform;
    private float targetTimeStamp;
    private bool isUpdating;

    private void Start()
    {
        // Angular frequency, so one full sine cycle lasts pulseTime seconds.
        sinConstant = (2 * Mathf.PI) / pulseTime;
        objTransform = gameObject.transform;
    }


    /// <summary>
    /// Hides the base Cleanup without overriding it, so it runs only when called through an
    /// MBGuiPulseSprite reference.
    /// </summary>
    public void Cleanup()
    {
        if (sprite != null)
        {
            sprite.hidden = false;
            spriteManager.RemoveSprite(sprite);
            sprite = null;
        }

        StopAllCoroutines();
        isUpdating = false;

        objTransform.localScale = Vector3.one;
    }

    IEnumerator UpdatePulse()
    {
        isUpdating = true;

        Vector3 vScale = Vector3.one;
        while( Time.time < targetTimeStamp )
        {
            float elapsed = Time.time - timeStamp;
            // s swings between -0.5 and 0.5, and Lerp clamps negative values to 1, so the sprite
            // grows only during half of each cycle, peaking at halfway to sizeScale: 1.25 with the
            // default 1.5.
            float s = 0.5f * Mathf.Sin(sinConstant*elapsed - 0.5f);
            float scale = Mathf.Lerp(1f, sizeScale, s);
            vScale.x = scale;
            vScale.y = scale;

            objTransform.localScale = vScale;

            yield return null;
        }

        isUpdating = false;

        yield break;
    }

    public void DoPulse(int numBeats)
    {
        timeStamp = Time.time;
        // With pulseTime 0.25 and numBeats 3, the pulse runs for 0.75 seconds.
        targetTimeStamp = timeStamp + numBeats*pulseTime;

        if( !isUpdating )
        {
            StartCoroutine(UpdatePulse());
        }
    }
}
