/*
 * Shows a GUI sprite that grows from zero to full size, stays for displayTime, then shrinks and
 * asks the pool to recycle it. OnEnable first pushes the sprite inside a 1.5 by 1.0 screen area,
 * optionally turning it toward the edge it hit. Update then runs the size state machine from a
 * time stamp that is reset at each change of state.
 */
using UnityEngine;

public class MBGUIPopUpIcon : MBGuiSprite
{
	protected const float		screenWidth = 1.5f;
	protected const float		screenHeight = 1.0f;
	
	protected float				invGrowTime;
	protected float				invShrinkTime;
	
	public float				displayTime = 1.0f;
	public float				growTime = 0.12f;
	public float 				shrinkTime = 0.06f;
	
	public bool					rotateWhenOutOfBounds;

	protected enum ePopupState
	{
		POPUP_Grow,
		POPUP_Show,
		POPUP_Shrink,
		POPUP_None,
	}

	protected ePopupState		curState = ePopupState.POPUP_None;
	
	protected Transform			localTransform;
	protected Vector3			newScale;
		
	protected void Awake()
	{
		base.Awake();
		
		// Reciprocals let Update turn elapsed time into a 0..1 fraction with a single multiply.
		invGrowTime = 1.0f / growTime;
		invShrinkTime = 1.0f / shrinkTime;
	}
	
	void OnEnable()
	{
		MovePopupWithinScreenBounds();
		
		curState = ePopupState.POPUP_Grow;
		timeStamp = Time.time;
		localTransform = gameObject.transform;
		
		newScale = Vector3.zero;
				
		Display();
	}
	
	void OnDisable()
	{
		curState = ePopupState.POPUP_None;
		
		Cleanup();
	}
	
	protected void Update()
	{
		if( curState == ePopupState.POPUP_None )
		{
			return;
		}

		float timeDelta = Time.time - timeStamp;

		if( curState == ePopupState.POPUP_Grow )
		{
			float delta = timeDelta * invGrowTime;
			float curScale = Mathf.Lerp( 0.0f, 1.0f, delta );
			
			newScale.x = curScale;
			newScale.y = curScale;
			newScale.z = curScale;
				
			localTransform.localScale = newScale;
			
			// Mathf.Lerp clamps its fraction, so the scale lands exactly on 1 once elapsed time
			// reaches growTime; with growTime 0.12, after 0.06 seconds the scale is 0.5.
			if( curScale == 1.0f )
			{
				timeStamp = Time.time;
				curState = ePopupState.POPUP_Show;
			}
		}
		else if( curState == ePopupState.POPUP_Show )
		{
			if( timeDelta >= displayTime )
			{
				timeStamp = Time.time;
				curState = ePopupState.POPUP_Shrink;
			}
		}
		else // shrink
		{
			// The fraction counts down from 1: with shrinkTime 0.06, after 0.03 seconds the scale
			// is 0.5, and from 0.06 on the clamped result is 0 and the recycle is requested.
			float delta = 1.0f - (timeDelta * invShrinkTime);
			float curScale = Mathf.Lerp( 0.0f, 1.0f, delta );
			
			if( curScale > 0.0f )
			{			
				newScale.x = curScale;
				newScale.y = curScale;
				newScale.z = curScale;
								
				localTransform.localScale = newScale;
			}
			else
			{
				ObjectPoolManager.QueueDestroyPooled( gameObject );
			}
		}
	}
	
	void MovePopupWithinScreenBounds()
	{
		Vector3 screenPos = MBResolutionManager.WorldToScreenPoint( gameObject.transform.position );
	
		// force popup onto screen
		float halfSizeW = 0.5f * sizeW;
		float halfSizeH = 0.5f * sizeH;
		
		if( rotateWhenOutOfBounds )
		{
			float rotateY = 0.0f;
			
			// Only the first overflowing edge, checked in the order right, left, top, bottom, is
			// corrected. This branch measures half the height on both axes and turns the sprite
			// about z by 90, -90 or 180 degrees; hitting the bottom causes no turn.
			if( screenPos.x + halfSizeH > screenWidth )
			{
				screenPos.x = screenWidth - halfSizeH;
				rotateY = 90.0f;
			}
			else if( screenPos.x - halfSizeH < 0.0f )
			{
				screenPos.x = halfSizeH;
				rotateY = -90.0f;
			}
			else if( screenPos.y + halfSizeH > screenHeight )
			{
				screenPos.y = screenHeight - halfSizeH;
				rotateY = 180.0f;
			}
			else if( screenPos.y - halfSizeH < 0.0f )
			{
				screenPos.y = halfSizeH;
			}
			
			if( rotateY != 0.0f )
			{
				gameObject.transform.Rotate( 0.0f, 0.0f, rotateY );
			}
		}
		else
		{
			if( screenPos.x + halfSizeW > screenWidth )
			{
				screenPos.x = screenWidth - halfSizeW;
			}
			else if( screenPos.x - halfSizeW < 0.0f )
			{
				screenPos.x = halfSizeW;
			}
			else if( screenPos.y + halfSizeH > screenHeight )
			{
				screenPos.y = screenHeight - halfSizeH;
			}
			else if( screenPos.y - halfSizeH < 0.0f )
			{
				screenPos.y = halfSizeH;
			}
		}
		
		screenPos.z = 0;
		
		gameObject.transform.position = screenPos;
	}
}
