/*
 * Tracks one touch through its phases to drive a slice. On Began it raycasts, cutting a roach
 * immediately or remembering another hit object. The first Moved starts the swipe and cuts the
 * remembered object. Ended, Canceled, or staying stationary past a short limit stops the slice and
 * clears the state.
 */
using UnityEngine;

public class MBSliceDetectorMobile : MBSliceDetector
{ 
    /// <summary>
    /// This is the minimum time between the first Stationary report and a later one for a
    /// held-still touch to stop the slice.
    /// </summary>
    private const float stationaryTimeLimit = 0.033f;
    private GameObject startHitObj;
    private Vector3 touchPos;
    private Vector3 direction;
    private float stationaryTimeStamp = 0;
    private bool isStationary = false;

    public MBSliceDetectorMobile(int id) : base(id)
    {
    }

   public override void DetectSlice(Touch touch)
    {
        Profiler.StartProfile("SwipeDetector_DetectSlice");

        touchPos = touch.position;
        direction = touch.deltaPosition;

        if (touch.phase == TouchPhase.Moved)
        {
            // Only the first Moved after a stop starts a swipe. Later moves just update the
            // position and direction.
            if (!isTracking)
            {
                slice.PlayAudio = true;

                isTracking = true;
                StartSlice(touch);
                // in this instance we want to process the very first detected hit after the touch begins
                if (startHitObj != null)
                {
                    // A critter or meat object hit on Began is cut here, using the first movement
                    // delta as the cut direction.
                    slice.DoCut(startHitObj, touch.deltaPosition);
                    startHitObj = null;
                }
            }

            isStationary = false;
        }
        else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
        {
            if (isTracking)
            {
                StopSlice();
            }

            // Reset clears tracking even when no slice was started, and startHitObj is dropped so
            // it cannot carry over to the next touch.
            Reset();
            startHitObj = null;
        }
        else if (touch.phase == TouchPhase.Began)
        {
            Ray ray = Camera.main.ScreenPointToRay(touchPos);
            RaycastHit hit;
            // Critters, roaches and meat are tested, but only a roach is cut on Began.
            int mask = (1 << MBGameManager.critterLayer | 1 << MBGameManager.roachLayer | 1 << MBGameManager.meatLayer);
            if(Physics.Raycast(ray, out hit, 30, mask))
            {
                startHitObj = hit.collider.gameObject;
                Debug.Log(string.Format("first hit: {0} {1} 0x{2:x}", startHitObj.name, startHitObj.layer, 1 << startHitObj.layer & mask));
                // A roach is cut immediately and startHitObj is cleared so the first Moved does
                // not cut it again. Its object must have an MBCutable component.
                if (startHitObj.layer == MBGameManager.roachLayer)
                {
                    MBCutable obj = startHitObj.GetComponent<MBCutable>();
                    Debug.Log("hit a roach "+obj);
                    obj.OnCut();
                    startHitObj = null;
                }
            }
        }
        else if (touch.phase == TouchPhase.Stationary)
        {
            // The first Stationary frame sets a deadline, later ones compare against it, and any
            // Moved clears the flag. With a stamp at t=1.000, a Stationary frame at 1.040 passes
            // the 1.033 deadline and stops the slice.
            if(isStationary)
            {
                if(Time.time >= stationaryTimeStamp && isTracking)
                {
                    // if sitting still for too long, comletely stop the drag
                    StopSlice();
                    Reset();
                    startHitObj = null;
                }
            }
            else
            {
                isStationary = true;
                stationaryTimeStamp = Time.time + stationaryTimeLimit;
            }  
        }

        Profiler.EndProfile("SwipeDetector_DetectSlice");
    }

    private void StartSlice(Touch touch)
    {
        // The detector's id is replaced by this touch's fingerId.
        id = touch.fingerId;
        isTracking = true;
        sliceObj.active = true;
        slice.StartSwipe(touch.position);
    }


    public override Vector3 GetScreenPosition()
    {
        return touchPos;
    }

    public override Vector3 GetDirection()
    {
        return direction;
    }
}
