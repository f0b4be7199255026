/*
 * Base class for touchable UI elements: holds the message passed to push handlers and visible and
 * enabled flags, with selection callbacks that only print.
 */
using UnityEngine;

public class PVUIElement : MonoBehaviour 
{
	public string pushMessage;
	
	public bool _visible = true;
	public bool _enabled = true;
	
	/// <summary>
	/// PVSpriteText hides this with its own Start.
	/// </summary>
	protected void Start () 
	{
		
	}
	
	public void OnSelected(int fingerId)
	{
		print(string.Format("OnSelected {0}", fingerId));
	}
	
	public void OnUnselected(int fingerId)
	{
		print(string.Format("OnUnselected {0}", fingerId));
	}
	
	public void OnPushed(int fingerId)
	{
	}
	
	//---- Public Access Variables
	public bool Visible { get { return _visible; } set{ _visible = value; } }
	public bool Enabled { get { return _enabled; } set{ _enabled = value; } }
}
