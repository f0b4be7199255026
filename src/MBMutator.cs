/*
 * Base class for pluggable game rules. Its start, stop, pause and resume calls switch the whole
 * GameObject on or off. SetDelegates stores a score callback and an end callback that subclasses
 * call when they want to report.
 */
using UnityEngine;

public class MBMutator : MonoBehaviour
{
	public delegate void OnScoreChange(int deltaScore);
	public delegate void OnMutatorEnd(int result);
    
	protected OnScoreChange scoreDelegate;
    protected OnMutatorEnd  endDelegate;

    public bool startImmediately = true;
    protected bool wasEnabledAtPause = true;
	
    public virtual void _Start()
    {
        gameObject.active = true;
    }
    public virtual void _Stop()
    {
        gameObject.active = false;
    }
    public virtual void _Pause()
    {
        // Remembers whether the object was active, so _Resume leaves an object that was inactive
        // before the pause inactive.
        wasEnabledAtPause = gameObject.active;
        gameObject.active = false;
    }
    public virtual void _Resume()
    {
        gameObject.active = wasEnabledAtPause;
    }
    public void SetDelegates(OnScoreChange inScoreDelegate, OnMutatorEnd inEndDelegate)
    {
        scoreDelegate = inScoreDelegate;
        endDelegate = inEndDelegate;
    }
}
