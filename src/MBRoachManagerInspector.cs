/*
 * Timed roach round. _Start resets the delays and rating and runs SpawnRoaches, which spawns
 * roaches after random delays that shrink with each spawn and waits whenever alive reaches
 * roachCap. The round ends once hits plus misses reach totalRoaches, either in the coroutine or in
 * OnMiss; OnGameOver then grades the hit ratio against ratingChecklist, reports it through
 * endDelegate and hides the remaining roaches. OnGUI draws the running counts and the rating in a
 * centred box.
 */
using UnityEngine;
using System.Collections;

public class MBRoachManagerInspector : MBRoachManager
{
    private const float rectW = 120;
    private const float rectH = 80;

    public float timeLimit = 30.0f;
    public int totalRoaches = 30;

    public float delayMin = 0.0f;

    public float delayMax = 0.5f;
    public float delayDecayRate = 0.05f;

    protected float curDelayMin;
    protected float curDelayMax;

    public enum eRoachRating
    {
        RATE_Aplus,
        RATE_A,
        RATE_B,
        RATE_C,
        RATE_F,
        RATE_None
    }

    private struct RatingData
    {
        private float percentage;
        private readonly string displayString;

        public RatingData(float inPercent, string inString)
        {
            this.percentage = inPercent;
            this.displayString = inString;
        }

        public float Percentage
        {
            get { return this.percentage; }
        }

        public string DisplayString
        {
            get { return this.displayString; }
        }
    }

    /// <summary>
    /// Entries follow the first five eRoachRating values in order, so (int)rating picks the
    /// threshold and label.
    /// </summary>
    private static readonly RatingData[] ratingChecklist = new RatingData[]
    {
        new RatingData(0.98f, "Rating: A+"),
        new RatingData(0.88f, "Rating: A"),
        new RatingData(0.75f, "Rating: B"),
        new RatingData(0.51f, "Rating: C"),
        new RatingData(0f, "Rating: F")
    };

    private string ratingString;
    private eRoachRating curRating = eRoachRating.RATE_None;

    private Rect rect;

    //  Functions

    void Awake()
    {
        // Called explicitly so the roach map and launcher set exist before use.
        base.Awake();
        useGUILayout = false;
        // Centres the box using the screen size read once at load.
        rect.x = (Screen.width - rectW) * 0.5f;
        rect.y = (Screen.height - rectH) * 0.5f;
        rect.width = rectW;
        rect.height = rectH;
    }

    public override void _Start()
    {
        base._Start();

        curDelayMin = delayMin;
        curDelayMax = delayMax;
        curRating = eRoachRating.RATE_None;
        ratingString = string.Empty;

        StartCoroutine(SpawnRoaches());
    }
    
    protected override void OnMiss(GameObject obj)
    {
        base.OnMiss(obj);

        // A final miss ends the round here at once, without waiting for the spawn loop to check.
        if (hits + misses >= totalRoaches)
        {
            OnGameOver();
        }
    }

    private void OnGameOver()
    {
        curRating = CalculateRank();
        ratingString = ratingChecklist[(int)curRating].DisplayString;

        if (endDelegate != null)
            endDelegate((int)curRating);

        CleanupNicely();
    }

    private eRoachRating CalculateRank()
    {
        int total = hits + misses;

        // Walks from A+ downward and returns the first grade whose threshold, floored to whole
        // roaches, the hits reach. Example: 30 total and 27 hits; A+ needs floor(29.4)=29, A needs
        // floor(26.4)=26, so A.
        for (eRoachRating e = eRoachRating.RATE_Aplus; e < eRoachRating.RATE_F; e++)
        {
            if (hits >= Mathf.FloorToInt(ratingChecklist[(int)e].Percentage * total))
                return e;
        }

        // F has threshold 0 and is not tested in the loop; every other case falls through to it.
        return eRoachRating.RATE_F;
    }

    private IEnumerator SpawnRoaches()
    {
        while (hits + misses < totalRoaches)
        {
            // At the cap, checks again every curDelayMax seconds until alive drops below roachCap.
            while (alive >= roachCap)
            {
                yield return new WaitForSeconds(curDelayMax);
            }
            
            float delay = Random.Range(curDelayMin, curDelayMax);

            yield return new WaitForSeconds(delay);
            
            SpawnRoach();

            // Each spawn shortens both bounds by delayDecayRate, flooring the minimum at 0 and the
            // maximum at 0.5. With the defaults 0 and 0.5, both stay put and every delay falls
            // between 0 and 0.5.
            curDelayMin -= delayDecayRate;
            curDelayMin = Mathf.Max(curDelayMin, 0f);

            curDelayMax -= delayDecayRate;
            curDelayMax = Mathf.Max(curDelayMax, 0.5f);
        }

        OnGameOver();
    }

    void OnGUI()
    {
        string s = string.Format("Smash Roaches!\nhit: {0}\nmiss: {1}\ntotal: {2}\n{3}", hits, misses, hits+misses, ratingString);
        GUI.color = Color.white;
        GUI.Box(rect, s);
    }
}
