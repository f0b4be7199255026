/*
 * Reads input each frame and passes it to a fixed array of slice detectors, one per finger index.
 * Start sets the shared prefab and minimum velocity on MBSliceDetector, then creates the mobile
 * detector kind on iPhone and the editor kind elsewhere.
 */
using UnityEngine;

public class MBPlayer : MonoBehaviour {
    private const int maxTouches = 5;

    public GameObject swipePrefab;

    public float minVelocity = 200f;

    /// <summary>
    /// Indexed by touch fingerId, so its length caps how many fingers can slice at once.
    /// </summary>
    protected MBSliceDetector[] slices = new MBSliceDetector[maxTouches];
    
	// Use this for initialization
	void Start ()
    {
        MBSliceDetector.swipePrefab = swipePrefab;
        MBSliceDetector.minStartVelocity = minVelocity;

        for (int i = 0; i < slices.Length; i++ )
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
                slices[i] = new MBSliceDetectorMobile(i);
            else
                slices[i] = new MBSliceDetectorEditor(i);
        }
	}

    void Restart()
    {
        print("?? Restart");
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Touches drive one detector each on the phone; elsewhere the mouse drives detector 0.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            MobileInputSwipe();
        else
            MouseInputSwipe();
	}

    private void MobileInputSwipe()
    {
        foreach (Touch t in Input.touches)
        {
            // Finger ids of maxTouches or more have no detector and are only logged.
            if (t.fingerId < maxTouches)
                slices[t.fingerId].DetectSlice(t);
            else
                print("Exceed # of touches?" + t.fingerId);
        }
    }

    private void MouseInputSwipe()
    {
        // Mouse input drives detector 0 alone, through its parameterless DetectSlice.
        if (slices[0] != null)
            slices[0].DetectSlice();
    }

    private void CleanupSwipe(GameObject swipe)
    {
        ObjectPoolManager.QueueDestroyPooled(swipe);
    }
}
