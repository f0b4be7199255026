/*
 * Routes touches and mouse clicks on UI colliders to a stack of push handlers. Each frame Update
 * picks the iOS touch path or the editor mouse path. Both raycast from the "GUICamera" camera
 * against the input layer only. On iOS a push needs the tracked finger to start and end on the
 * same element. In the editor a push fires on button down. Only the handler on top of the stack
 * receives the element's pushMessage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PVUIManager : MonoBehaviour 
{
	private const float raycastDist = 20f;
	/// <summary>
	/// Layer 14 is the only one raycast; buttons move to 13 to stop being hit.
	/// </summary>
	public const int guiElementInputLayer = 14; // managed by editor
	public const int guiElementNoInputLayer = 13; // managed by editor
	
	protected static PVUIManager instance = null; // singleton
	
	public delegate void OnPushedDelegate(string pushMsg);
	/// <summary>
	/// Push and Pop work only after Start has created this stack.
	/// </summary>
	protected Stack<OnPushedDelegate> handlers;
	
	private PVUIElement activeElement = null;
	private int activeFingerId = -1; // need to track this because it's possible to have a down event without a valid element
	
	private static Camera uiCam;
	
	public void Start()
	{
		// The first Start claims the singleton; the camera is static and found by name once.
		if(instance == null)
		{
			instance = this;
		}
		
		if(uiCam == null)
		{
			GameObject obj = GameObject.Find("GUICamera");
			if(obj != null)
			{
				uiCam = obj.GetComponent<Camera>();
			}
		}
		
		activeElement = null;
		activeFingerId = -1;
		
		handlers = new Stack<OnPushedDelegate>();
	}
	
	public void Update()
	{
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			Update_iOS();
		}
		else
		{
			Update_Editor();
		}
	}
	
	public PVUIElement GetTouchedUIElement(Vector3 screenPos)
	{
		RaycastHit hitInfo;
		Ray ray = uiCam.ScreenPointToRay(screenPos);
		
		if(Physics.Raycast(ray.origin, ray.direction, out hitInfo, raycastDist, 1 << guiElementInputLayer))
		{
			// This returns null if the hit object has no PVUIElement component.
			return hitInfo.collider.gameObject.GetComponent<PVUIElement>();
		}
		
		return null;
	}
	
	private void Update_iOS()
	{
		if(activeElement == null)
		{
			// Only the first newly begun touch that hits an element is tracked, and other fingers
			// are ignored.
			foreach(Touch touch in Input.touches)
			{
				if(touch.phase == TouchPhase.Began)
				{
					activeElement = GetTouchedUIElement(touch.position);
					if(activeElement != null)
					{
						activeFingerId = touch.fingerId;
						break;
					}
				}
			}
		}
		else
		{
			foreach(Touch touch in Input.touches)
			{
				if(touch.fingerId == activeFingerId)
				{
					// A push fires only if the release lands on the same element; tracking resets
					// either way.
					if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
					{
						PVUIElement endElement = GetTouchedUIElement(touch.position);
						if(endElement != null && endElement == activeElement)
						{
							activeElement.OnPushed(activeFingerId);
							
							// Peek needs at least one pushed handler.
							OnPushedDelegate handler = handlers.Peek();
							if(handler != null)
							{
								handler(activeElement.pushMessage);
							}
							
							Debug.Log("pressed a button " + activeElement.pushMessage);
							
							audio.Play();
						}
						
						activeElement = null;
						activeFingerId = -1;
						break;
					}
					else if(touch.phase == TouchPhase.Moved)
					{
						PVUIElement touchElement = GetTouchedUIElement(touch.position);
						if(touchElement == activeElement)
						{
							// These fire on every Moved event, as the finger stays on or leaves
							// the element.
							activeElement.OnSelected(touch.fingerId); // should be ok to call this repeatedly
						}
						else
						{
							// handle the case when the active touch moves off of the active Element
							activeElement.OnUnselected(touch.fingerId);
						}
					}
				}
			}
		}
	}
	
	private void Update_Editor()
	{
		// There is no release check here; audio plays only when a handler stack exists.
		if(Input.GetButtonDown("Mouse0"))
		{				
			activeElement = GetTouchedUIElement(Input.mousePosition);			
			if(activeElement != null)
			{
				activeElement.OnPushed(0);
				if(handlers.Count > 0)
				{					
					OnPushedDelegate handler = handlers.Peek();
					if(handler != null)
					{
						handler(activeElement.pushMessage);
					}
								
					audio.Play();
				}
				else
				{
					print("problem state in UI manager");
				}	
			}
		}
	}
	
	public void PushOnPushDelegate(OnPushedDelegate inDelegate)
	{
		handlers.Push(inDelegate);
	}
	
	/// <summary>
	/// Returns null on an empty stack instead of throwing.
	/// </summary>
	public OnPushedDelegate PopOnPushDelegate()
	{
		if(handlers.Count > 0)
		{
			return handlers.Pop();
		}
		
		return null;
	}
	
	public static PVUIManager Instance()
	{
		return instance;
	}
	
}
