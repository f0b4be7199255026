using UnityEngine;

public class MBSliceDetectorEditor : MBSliceDetector
{
    private Vector3 lastPos;

    public MBSliceDetectorEditor(int id) : base(id)
    {
        lastPos = Vector3.zero;
    }

    /// <summary>
    /// The press that starts a drag raycasts against the roach layer only, up to 30 units, and cuts the hit
    /// object right away.
    /// </summary>
    public override void DetectSlice()
    {
        if (Input.GetButtonDown("Mouse0"))
        {
            lastPos = Input.mousePosition;

            StartSlice();

            Ray ray = Camera.main.ScreenPointToRay(lastPos); 
            RaycastHit hit;
            int mask = 1 << MBGameManager.roachLayer;
            if(Physics.Raycast(ray, out hit, 30, mask))
            {
                GameObject target = hit.collider.gameObject;
                MBCutable obj = target.GetComponent<MBCutable>();
                // Every collider on the roach layer needs an MBCutable component.
                obj.OnCut();
            }
        }
        else if (Input.GetButton("Mouse0"))
        {
            if (MouseInBounds())
            {
                // Only update the position if we are tracking a slice
                // Otherwise the position will get fixed the next frame we track a slice
                if (isTracking)
                {
                    lastPos = Input.mousePosition;
                }
            }
            else
            {
                if (isTracking)
                {
                    StopSlice();
                }
            }
        }
        else if (Input.GetButtonUp("Mouse0"))
        {
            // Runs even when not tracking.
            StopSlice();
        }
    }

    private void StartSlice()
    {
        isTracking = true;
        slice.PlayAudio = true;
        sliceObj.active = true;
        slice.StartSwipe(Input.mousePosition);
    }

    public override Vector3 GetScreenPosition()
    {
        return Input.mousePosition;
    }

    public override Vector3 GetDirection()
    {
        // This is the change since the last tracked position, which is updated only while tracking
        // and in bounds.
        return Input.mousePosition - lastPos;
    }

    protected bool MouseInBounds()
    {
        Vector3 pos = Input.mousePosition;
        return pos.x >= 0 && pos.x <= Screen.width && pos.y >= 0 && pos.y <= Screen.height;
    }
}
