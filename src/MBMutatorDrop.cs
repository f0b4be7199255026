/*
 * Tracks up to three strikes, shown as a row of pulsing icons, from root drops and whammies. Each
 * strike spawns a pooled marker, flips the next icon to its struck state and pulses it. The third
 * strike unsubscribes and calls the end callback after half a second. RecoverStrike turns icons
 * back one at a time, and _Stop removes the icons and markers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MBMutatorDrop: MBMutator {

    private const int maxStrikes = 3;
    private const float spriteOverlap = 0.2f;
    
	public GameObject dropArrow;
	public GameObject whammyMarker;

    public   AudioClip strikeSound;
    public   AudioClip recoverySound;
    public   AudioClip noStrikesSound;
    private  int   curStrikes;
    public   GameObject[] strikeObjs;
    private  MBGuiPulseSprite[] strikes;

    protected List<GameObject> dropArrows = new List<GameObject>();	

    void Awake()
    {
        strikes = new MBGuiPulseSprite[maxStrikes];
        
        Vector3 startPos = transform.position;
        float baseLine = startPos.y;

        // Lays the icons out leftwards from this object, overlapping each by 0.2 of its width.
        // With a width of 40 from x = 400, centres fall at 380, 352 and 324, each hung half its
        // height below the baseline. strikeObjs must not hold more than maxStrikes entries, and
        // _Start expects every slot to be filled.
        for( int i = 0; i < strikeObjs.Length; ++i )
        {
            strikes[i] = strikeObjs[i].GetComponent<MBGuiPulseSprite>();
            float sizeX = strikes[i].sizeW;
            float sizeH = strikes[i].sizeH;
            startPos.x -= 0.5f * sizeX;
            startPos.y = baseLine - 0.5f * sizeH;
            strikes[i].gameObject.transform.position = startPos;
            startPos.x -= spriteOverlap*sizeX;
        }
	}
    
    public override void _Start()
    {
        base._Start();

        curStrikes = 0;

        MBMessageSystem.Subscribe<MBMessageObjectDropped>(OnObjectDropped);
        MBMessageSystem.Subscribe<MBMessageWhammy>(OnWhammy);

        for( int i = 0; i < maxStrikes; ++i )
        {
            strikes[i].enabled = true;
            // State 0 is the unstruck icon and state 1 the struck one.
            strikes[i].SetStateSprite(0);
            strikes[i].gameObject.transform.localScale = Vector3.one;
            strikes[i].Display();
        }
    }
    
    public override void _Stop()
    {
        base._Stop();
            
        MBMessageSystem.Unsubscribe<MBMessageObjectDropped>(OnObjectDropped);
        MBMessageSystem.Unsubscribe<MBMessageWhammy>(OnWhammy);

        // Kill our sprites, if we haven't already
        if( strikes[0].enabled )
        {
            // Checking the first icon stops a second _Stop from removing sprites twice.
            for( int i = 0; i < maxStrikes; ++i )
            {
                strikes[i].Show(true);
                strikes[i].Cleanup();
                strikes[i].enabled = false;
            }
        }

        // and the arrows
        foreach( GameObject arrow in dropArrows )
        {
            // Only active markers get Cleanup; inactive ones have presumably gone back to the pool
            // already.
            if( arrow.active )
            {
                arrow.SendMessage("Cleanup");
            }
        }
        dropArrows.Clear();

    }

    public void Show(bool show)
    {
        for( int i = 0; i < maxStrikes; ++i )
        {
            strikes[i].Show(show);
        }
    }

    protected void OnObjectDropped(PVMessage msg)
    {
        MBMessageObjectDropped dropMsg = msg as MBMessageObjectDropped;
        // Only root drops count as strikes.
        if( dropMsg.IsRoot )
        {
            RegisterStrike(dropMsg.Obj, dropArrow);
        }
    }
    
    protected void OnWhammy(PVMessage msg)
    {
        MBMessageWhammy whammyMsg = msg as MBMessageWhammy;
        RegisterStrike(whammyMsg.Obj, whammyMarker);
    }

    protected void RegisterStrike(GameObject obj, GameObject indicatorPrefab)
    {
        print(string.Format("On Dropped {0}", obj.name));
        GameObject arrowObject = ObjectPoolManager.CreatePooled(indicatorPrefab, obj.transform.position, Quaternion.identity);
        dropArrows.Add(arrowObject);		

        curStrikes++;

        // Strikes fill from the last icon placed towards the first: strike 1 uses index 2, strike
        // 2 index 1 and strike 3 index 0.
        int strikeInd = maxStrikes - curStrikes;

        strikes[strikeInd].SetStateSprite(1);
        strikes[strikeInd].DoPulse(3);
        audio.PlayOneShot(strikeSound);
        if( curStrikes == maxStrikes )
        {
            // Unsubscribing at three strikes stops further messages from pushing strikeInd below
            // zero.
            MBMessageSystem.Unsubscribe<MBMessageObjectDropped>(OnObjectDropped);
            MBMessageSystem.Unsubscribe<MBMessageWhammy>(OnWhammy);
            
            if( endDelegate != null )
            {
                StartCoroutine(DelayDelegateCall());
            }
        }
	}
    
    IEnumerator DelayDelegateCall()
    {
        // The half-second delay lets the third strike's pulse and sound play before the round
        // ends.
        yield return new WaitForSeconds(0.5f);

        endDelegate(0);
    }

    public void RecoverStrike(int numStrikes)
    {
        if( curStrikes > 0 )
        {
            StartCoroutine(DoRecoverStrikes(numStrikes));
        }
        else
        {
            audio.PlayOneShot(noStrikesSound);
        }
    }

    IEnumerator DoRecoverStrikes(int numStrikes)
    {
        // The clamp keeps the result within 0 to 3. Recovery clears icons in the reverse order
        // they were struck, one every half second; it counts the icons to clear, so a strike
        // registered meanwhile stays.
        int newStrikes = curStrikes - numStrikes;
        newStrikes = Mathf.Clamp(newStrikes, 0, maxStrikes);

        // From 3 strikes, recovering 2 gives newStrikes 1 and two passes, which reset index 0 and
        // then index 1.
        for( int numLeft = curStrikes - newStrikes; numLeft > 0 && curStrikes > 0; --numLeft )
        {
            audio.PlayOneShot(recoverySound);

            strikes[maxStrikes-curStrikes].SetStateSprite(0);
            strikes[maxStrikes-curStrikes].DoPulse(2);

            curStrikes--;
            
            yield return new WaitForSeconds(0.5f);
        }
        yield break;
    }

    public int CurStrikes
    {
        get { return curStrikes; }
    }
}
