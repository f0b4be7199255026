/*
 * Base class for per-finger slice trackers. Each instance instantiates its own swipe object from
 * the static swipePrefab, links that swipe back to itself, and leaves it inactive until a subclass
 * starts tracking. Subclasses supply the screen position and direction that the swipe reads.
 */
using UnityEngine;

public abstract class MBSliceDetector
{
    public static GameObject swipePrefab;
    public static float minStartVelocity = 180f;
    public static float falloffVelocity = 100f;
    public static float minAudioVelocity = 300f;
    public static float minAudioDistance = 175f;
   
    protected bool isTracking = false;
    protected int id;
    protected GameObject sliceObj;
    protected MBSwipe slice;

    public void Reset()
    {
        isTracking = false;
    }
    
    public virtual void DetectSlice(Touch touch)
    {
    }

    public virtual void DetectSlice()
    {
    }

    protected void StopSlice()
    {
        isTracking = false;
        slice.StopSwipe();
    }

    /// <summary>
    /// swipePrefab must be assigned before any detector is constructed, because each one
    /// instantiates it here.
    /// </summary>
    public MBSliceDetector(int inId)
    {
        this.id = inId;

        sliceObj = (GameObject)GameObject.Instantiate(swipePrefab, Vector3.zero, Quaternion.identity);
        slice = sliceObj.GetComponent<MBSwipe>();
        slice.fingerId = id;
        slice.detector = this;
        slice.Initialize();
        sliceObj.active = false;
        Reset();
    }
    
    public int Id
    {
        get
        {
            return id;
        }
    }
    
    public abstract Vector3 GetScreenPosition();
    public abstract Vector3 GetDirection();
}
