/*
 * Shows a countdown or count-up clock with OnGUI and calls a callback once the time limit is
 * reached. The component stays disabled until StartTimer sets the reference time and enables it.
 * Update then computes the shown time, turns the label red inside the warning window, and on
 * expiry disables itself and fires the callback.
 */
using UnityEngine;

public class PVTimer : MonoBehaviour 
{
	public GUISkin skin;
	public Rect rect;
	public float timeLimit = 180; // 3 mins
	public float warnLimit = 10; // 10 seconds
	public bool countDown = true;

	protected float referenceTime;
	protected float displayTime;
	protected bool displayWarning;
	
	public delegate void TimerCallback();
	protected TimerCallback callback;
	
	void Awake()
	{
		useGUILayout = false;
	}
	
	void Start () 
	{	
		enabled = false;
	}
	
	public void StartTimer(TimerCallback inCallback) 
	{
		if(countDown)
		{
			// Counting down stores the end time, while counting up stores the start.
			referenceTime = Time.time + timeLimit;
		}
		else
		{
			referenceTime = Time.time;
		}
	
		enabled = true;
		displayWarning = false;
		callback = inCallback;
	}
	
	void Update () 
	{	
		if(countDown)
		{
			displayTime = referenceTime - Time.time;
			if(displayTime <= 0.0)
			{
				displayTime = 0.0f;
				// Disabling stops both Update and OnGUI, so the callback fires only once per
				// StartTimer.
				enabled = false;
				if(callback != null)
				{
					callback();
				}
			}
			else if(displayTime <= warnLimit)
			{
				displayWarning = true;
			}
		}
		else
		{
			displayTime = Time.time - referenceTime;
			if(displayTime >= timeLimit)
			{
				displayTime = timeLimit;
				enabled = false;
				if(callback != null)
				{
					callback();
				}
			}
			else if(displayTime >= timeLimit - warnLimit)
			{
				displayWarning = true;
			}
			
		}
	}
	
	void OnGUI()
	{
		GUI.skin = skin;	
		string text = FormatString(displayTime);
		
		if(displayWarning)
		{
			GUI.color = Color.red;
		}
		else
		{
			GUI.color = Color.yellow;
		}
		GUI.Label(rect, text);
	}

	public string FormatString(float value)
	{
		// For example, 125.7 gives 2 minutes and 5 seconds, formatted as "2:05".
		int mins = Mathf.FloorToInt(value / 60.0f);
		int secs = Mathf.FloorToInt(value - (mins*60));
		return string.Format("{0}:{1:00}", mins, secs);
	}
}
