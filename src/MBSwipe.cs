/*
 * Draws a fading ribbon trail that follows one finger or the mouse, using positions read from an
 * MBSliceDetector. It also moves a trigger rigidbody along with the finger, so that overlapping
 * MBCutable objects are cut. Initialize must run before anything else, because it creates the
 * sample list, the mesh and the cached references. StartSwipe resets counters and posts a
 * swipe-start message. Update ages out and appends samples and ends combos, FixedUpdate moves the
 * body, and LateUpdate rebuilds the mesh. StopSwipe reports any pending combo, posts swipe-end
 * with the total hit count, and releases audio. Once every sample has expired, the object
 * deactivates itself.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent (typeof (MeshFilter))]
public class MBSwipe : MonoBehaviour
{
    #region Structures
    /// <summary>
    /// A single trail sample holding the raw screen position, its world position and the time it
    /// was taken.
    /// </summary>
    public class MBSwipePoint
    {
        public Vector3 screenPoint;
        public Vector3 worldPoint;

        public float timeStamp;

        private MBSwipePoint() {}
        public MBSwipePoint(Vector3 inScreenPoint)
        {
            Init( inScreenPoint );
        }

        public void Init(Vector3 inScreenPoint)
        {
            screenPoint = inScreenPoint;
            // Only the local copy gets z = 5, so screenPoint keeps the caller's z while worldPoint
            // lies 5 units in front of the camera.
            inScreenPoint.z = 5.0f;
            worldPoint = Camera.main.ScreenToWorldPoint( inScreenPoint );

            timeStamp = Time.time;
        }
    }
    #endregion

    #region Member variables.
    private const float distanceToWall = 25.0f;

    /// <summary>
    /// Minimum gap in seconds between two slice sprites, enforced through sliceTimeStamp in DoCut.
    /// </summary>
    protected const float sliceTimeLimit = 0.03f;

    private const float comboTimeout = 0.25f;
    private const int comboMinCount = 3;

    /// <summary>
    /// Compared with the dot product of the first and latest trail directions. 0.2 is reached when
    /// the swipe has turned roughly 78 degrees from where it started.
    /// </summary>
    protected const float maxComboAngle = 0.2f;
    protected const float maxSwipeAngle = 0.7f;

    protected LinkedList< MBSwipePoint >    points;
    protected MBSwipePoint                  nosePoint;

    public float                            minSampleDistance = 2.5f;
    public float                            pointLifeSpan = 0.5f;
    public float                            maxThickness = 0.25f;

    /// <summary>
    /// The cached reciprocal turns a sample's age into a 0..1 fraction of its lifespan. With
    /// pointLifeSpan 0.5 it is 2, so a sample 0.25 s old has t = 0.5.
    /// </summary>
    protected float                         invPointLifeSpan;

    public Color                            startColor    = Color.white;
    public Color                            endColor      = new Color( 1.0f, 1.0f, 1.0f, 0.0f );

    public int                              fingerId;

    public MBSliceDetector                  detector;
    public GameObject                       sliceImg;

    protected float                         sliceTimeStamp;

    protected int                           comboHitCounter;
    protected int                           totalHitCounter;

    protected float                         comboTimeStamp;
    
    protected Vector3                       comboLastHitPos;

    protected Camera mainCamera;
    protected Rigidbody objectRigidBody;
    protected Transform objectTransform;

    protected Vector3 cameraPosition;

    protected Mesh mesh;

    protected GameObject audioSourcePrefab;
    public AudioClip[] audioClips;
    public int audioPriority = 200;
	protected MBAudioSource audioSource;
    protected bool playAudio = false;

    protected bool updatePoints = false;
	#endregion

    #region Interface
    public void Initialize()
    {
        points = new LinkedList<MBSwipePoint>();
        nosePoint = new MBSwipePoint(Vector3.zero);

        mainCamera = Camera.main;
        objectRigidBody = gameObject.rigidbody;
        objectTransform = gameObject.transform;

        cameraPosition = mainCamera.transform.position;

        invPointLifeSpan = 1.0f / pointLifeSpan;

        mesh = gameObject.GetComponent<MeshFilter>().mesh;

        audioSourcePrefab = MBGameManager.Instance().audioSourcePrefab;
    }

    public virtual void StartSwipe( Vector3 screenCoord )
    {
        ResetCounters();

        Restart();

        var lsP = new MBSwipePoint(screenCoord);
        points.AddLast(lsP);

        // The body is placed 25 units from the camera, which is deeper than the trail samples at
        // 5.
        screenCoord.z = distanceToWall;
        Vector3 pos = Camera.main.ScreenToWorldPoint(screenCoord);
        objectTransform.position = pos;
        objectTransform.rotation = Quaternion.LookRotation(-Vector3.forward, Vector3.up);

        updatePoints = true;

        MBMessageSystem.Post(new MBMessageSwipe(true, fingerId, 0));
    }
			
    public virtual void StopSwipe()
    {
        // Any combo still running is posted before the swipe-end message, so both land in their
        // depots in that order.
        CheckCombo();

        MBMessageSystem.Post(new MBMessageSwipe(false, fingerId, totalHitCounter));

		playAudio = false;
        if (audioSource != null)
        {
            audioSource.SendMessage("Detach", SendMessageOptions.DontRequireReceiver);
            audioSource = null;
        }

        updatePoints = false;
    }

    public void Restart()
    {
        if( points != null )
        {
            points.Clear();

            mesh.Clear();
        }
    }

    public void ResetCounters()
    {
        // Pushing the combo time 60 s ahead keeps the timeout branch in Update from firing until
        // the first root hit sets a real time.
        comboTimeStamp = Time.time + 60.0f;
        comboHitCounter = 0;
        totalHitCounter = 0;
    }
    #endregion
    #region Messages.
    public void Update()
    {
        Profiler.StartProfile("Swipe_Update");

        // Samples are appended in time order, so expired ones always sit at the front. The loop
        // also runs after StopSwipe, which lets the trail fade out.
        while (points.First != null && ((points.First.Value.timeStamp + pointLifeSpan) < Time.time))
        {
            points.RemoveFirst();
        }

        if (updatePoints)
        {
            var screenCoord = detector.GetScreenPosition();
            
            // The angle is measured before this frame's sample is added or refreshed.
            float swipeAngle = CalcSwipeAngle();

            // A new sample is added only after the finger moves at least minSampleDistance from
            // the last one. Otherwise the last sample is refreshed in place, which moves the tip
            // and renews its timestamp. With the default 2.5, a move of 2 screen units (4 < 6.25
            // squared) only updates the tip.
            if( points.Count <= 1 ||  CheckSwipeMovedEnough( screenCoord ) )
            {
                var lsP = new MBSwipePoint(screenCoord);
                points.AddLast(lsP);
            }
            else
            {
                var lsP = points.Last.Value;
                lsP.Init(screenCoord);  //NOTE: This modifies the contents of the value of the node. 
            }

            // A combo ends when the swipe has turned sharply, or when more than 0.25 s has passed
            // since the last root hit. CheckCombo zeroes the counter, so after a timeout it runs
            // every frame without posting anything.
            if( (swipeAngle < maxComboAngle) || (Time.time > (comboTimeStamp + comboTimeout)) )
            {
                CheckCombo();
            }
        }
        else if (points.Count == 0)
        {
            // After a stop, the trail has fully faded, so the swipe object switches itself off.
            gameObject.active = false;
        }

        Profiler.EndProfile("Swipe_Update");
    }

    protected void FixedUpdate()
    {
        Profiler.StartProfile("Swipe_FixedUpdate");

        var screenCoord = detector.GetScreenPosition();
        screenCoord.z = distanceToWall;
        var worldCoord = mainCamera.ScreenToWorldPoint(screenCoord);

        // MovePosition in the physics step lets the trigger sweep through objects and raise
        // OnTriggerStay.
        objectRigidBody.MovePosition(worldCoord);

        Profiler.EndProfile("Swipe_FixedUpdate");
    }

    protected void LateUpdate()
    {
        // At least two samples are needed to form a strip, since the mesh joins consecutive pairs.
        if (points.Count >= 2)
        {   
            UpdateMesh();
        }
    }
    #endregion

    #region Logic
    protected void UpdateMesh()
    {
        Profiler.StartProfile("Swipe_UpdateMesh");

        mesh.Clear();

        var lsLastP = points.Last.Value;

        var lsMostRecentAt = lsLastP.screenPoint;

        // The nose sits 12 screen units ahead of the newest sample, along the detector's
        // direction, which gives the trail a pointed tip.
        Vector3 lsNosePos = 12.0f * detector.GetDirection().normalized + lsMostRecentAt;

        nosePoint.Init(lsNosePos);
        // The nose takes the newest sample's timestamp, so its age and colour match the head of
        // the trail.
        nosePoint.timeStamp = lsLastP.timeStamp;

        // The nose is appended only while the arrays are built and is removed at the end of this
        // method, so count includes it.
        points.AddLast( nosePoint );

        //NOTE: we are going to keep putting a sample that is always the nose pos idea in the thing, 
        //NOTE: so we have points.Count +1 points.

        int count = points.Count;

        Vector3[] vertices = new Vector3[ count * 2 ];
        Color[] colors = new Color[count * 2 ]; 
        Vector2[] uvs = new Vector2[ count * 2 ];

        Matrix4x4 lsMatrix = objectTransform.worldToLocalMatrix;

        int i = 0;

        Vector3 dir = Vector3.up;

        for (var ls = points.First; ls != null; ls = ls.Next)
        {
            var currentPoint = ls.Value;

            if (ls.Next != null)
            {
                var nextPoint = ls.Next.Value;

                dir = (nextPoint.worldPoint - currentPoint.worldPoint); 
                dir.Normalize();
                // Crossing the segment with -forward gives a sideways vector in the screen plane.
                // The last node has no next node, so it reuses the previous node's direction.
                dir = Vector3.Cross( dir, -Vector3.forward );
            }
            
            // This age drives both the taper and the colour fade.
            float t = (Time.time - currentPoint.timeStamp) * invPointLifeSpan;  //NOTE: this is the 'age' of this sample. 

            //NOTE: this is the thickness. 
            float width = maxThickness * Mathf.Clamp01(2.0f * ((1.0f - t)) * i / (points.Count - 1));

            // Each sample becomes a pair of vertices, offset to either side by a width that grows
            // from the tail and shrinks with age. For example, with 5 nodes, i = 2 and t = 0.25,
            // the factor is 2 * 0.75 * 2 / 4 = 0.75, giving a width of 0.1875 when maxThickness is
            // 0.25.
            vertices[i *2+0]        = lsMatrix.MultiplyPoint( currentPoint.worldPoint - dir * width );
            vertices[i *2+1]        = lsMatrix.MultiplyPoint( currentPoint.worldPoint + dir * width ); 

            float uvTime = 0.0f;
            // The oldest sample always gets u = 0 and the start colour.
            if( i > 0)
            {
                uvTime = Mathf.Clamp01(t);
            } 

            uvs[i * 2 + 0] = new Vector2(uvTime, 0.0f);
            uvs[i * 2 + 1] = new Vector2(uvTime, 1.0f);

            Color c = Color.Lerp(startColor, endColor, uvTime);
            
            colors[i * 2 + 0] = c;
            colors[i * 2 + 1] = c;

            i++;
        }

        // Consecutive vertex pairs form a quad of two triangles, which takes 6 indices for each of
        // the count - 1 gaps.
        int[] trianglesArr = new int[(count - 1) * 6];
        // Basic idea is that the slice is made up of pairs of vertices that are added as the finger/mouse scrubs.
        // The following vertices represent the next sample of the finger's scrub action.
        // We need to make the connection between the previous pair and these new vertices when we sweep.

        for( int arrIdx = 0; arrIdx < trianglesArr.Length/6; arrIdx++ )
        {
            trianglesArr[arrIdx*6+0] = arrIdx*2+0;
            trianglesArr[arrIdx*6+1] = arrIdx*2+1;
            trianglesArr[arrIdx*6+2] = arrIdx*2+2;

            trianglesArr[arrIdx*6+3] = arrIdx*2+2;
            trianglesArr[arrIdx*6+4] = arrIdx*2+1;
            trianglesArr[arrIdx*6+5] = arrIdx*2+3;
        }

        // Both nose vertices are collapsed onto the nose point, so the last quad narrows to a tip.
        vertices[ (count-1) * 2 + 0 ] = lsMatrix.MultiplyPoint( nosePoint.worldPoint );
        vertices[ (count-1) * 2 + 1 ] = lsMatrix.MultiplyPoint( nosePoint.worldPoint ); 

        mesh.vertices = vertices;
        mesh.colors = colors;
        mesh.uv = uvs; 
        mesh.triangles = trianglesArr;
        
        // Removes the temporary nose so it never ages or counts as a real sample.
        points.RemoveLast();

        Profiler.EndProfile("Swipe_UpdateMesh");
    }

    protected float CalcSwipeAngle()
    {
        // With two or fewer samples, the method returns 1, which counts as a straight swipe and
        // never ends a combo.
        if( points.Count > 2 )
        {
            Vector3 latestPointDiff = points.Last.Value.screenPoint - points.Last.Previous.Value.screenPoint;
            latestPointDiff.Normalize();

            Vector3 firstPointDiff = points.First.Next.Value.screenPoint - points.First.Value.screenPoint;
            firstPointDiff.Normalize();

            float result = Vector3.Dot( firstPointDiff, latestPointDiff );

            return result;                  
        }                 

        return 1.0f;
    }

    protected bool CheckSwipeMovedEnough(Vector3 refPoint)
    {
        var lsLastP = points.Last.Value;

        var diff = refPoint - lsLastP.screenPoint;

        // Squared lengths are compared, which avoids a square root.
        return (diff.sqrMagnitude >= (minSampleDistance * minSampleDistance));
    }
	
	/// <summary>
	/// Checks to see if a combo has ended or timed out.
	/// </summary>
    protected void CheckCombo()
    {
        // Runs of fewer than three root hits are dropped without a message.
        if( comboHitCounter >= comboMinCount ) 
        {
            MBMessageSystem.Post(new MBMessageCutCombo(fingerId, comboHitCounter, comboLastHitPos));
        }

        comboHitCounter = 0;
    }

    protected void OnTriggerStay( Collider otherCollider )
    {
        OnSwipeObject( otherCollider );
    }

    protected void OnSwipeObject( Collider otherCollider )
    {
        DoCut( otherCollider.gameObject, Vector3.right );
    }

    public void DoCut( GameObject obj, Vector3 fallbackSwipeDir )   //fallback free directionless touches 
    {
        var cutable = obj.GetComponent<MBCutable>();
        // Only cuts that OnCut accepts are counted. Every accepted cut raises the total, and only
        // root items add to the combo and restart its timeout.
        if( cutable && cutable.OnCut() )
        {
            if( cutable.isRoot )
            {
                comboHitCounter++;
                comboTimeStamp = Time.time;
            }
            totalHitCounter++;

            comboLastHitPos = cutable.transform.position;

            // At most one slice sprite is drawn per 0.03 s window. Hits inside that window still
            // count.
            if( Time.time > sliceTimeStamp )
            {
                Vector3 swipeDir;
                if (points.Count > 1)
                {
                    Vector3 latest = points.Last.Value.worldPoint;
                    Vector3 previous = points.Last.Previous.Value.worldPoint;
                    // The direction comes from the last two world samples, and its squared length
                    // is passed on to DoSlice.
                    swipeDir = latest - previous;
                }
                else
                {   // Allow for cutting when we don't have enough swipe points to work with, e.g. when multi-touch is on.
                    swipeDir = fallbackSwipeDir;
                }

                DrawSliceSprite( comboLastHitPos, swipeDir, cutable.isRoot );
            }
        }
    }
    
    public void DrawSliceSprite( Vector3 position, Vector3 direction, bool isRoot )
    {
        sliceTimeStamp = Time.time + sliceTimeLimit;

        Vector3 guiPos = MBResolutionManager.WorldToScreenPoint(position);

        // Turns the sprite so its up axis lines up with the swipe.
        Quaternion sliceRotation = Quaternion.FromToRotation(Vector3.up, direction);

        var sliceObj = ObjectPoolManager.CreatePooled( sliceImg, guiPos, sliceRotation );

        var spriteSlice = sliceObj.GetComponent<MBGuiSpriteSlice>();

        spriteSlice.DoSlice( direction.sqrMagnitude, isRoot );
    }
    #endregion
    public bool PlayAudio
    {
        get { return playAudio; }
        set
        {
            playAudio = value;

            // Only the first switch-on creates an audio source. Later clips are chained through
            // the PlayKnifeSound callback.
            if (playAudio && audioSource == null)
            {
                GameObject obj = ObjectPoolManager.CreatePooled(audioSourcePrefab, objectTransform.position, objectTransform.rotation);
                audioSource = obj.GetComponent<MBAudioSource>();
                audioSource.Play(objectTransform, audioClips, audioPriority, new MBAudioSource.OnAudioClipFinished(PlayKnifeSound));
            }
        }

    }
    protected void PlayKnifeSound()
    {
        // Called when a clip ends. It plays again while playAudio is set; otherwise it queues the
        // pooled source for destruction and drops the reference.
        if (playAudio)
        {
            audioSource.Play(objectTransform, audioClips, audioPriority, new MBAudioSource.OnAudioClipFinished(PlayKnifeSound));
        }
        else if (audioSource != null)
        {
            ObjectPoolManager.QueueDestroyPooled(audioSource.gameObject);
            audioSource = null;
        }
    }
}
