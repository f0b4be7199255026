/*
 * A UI button drawn as one sprite whose image follows a BtnState index. It also controls whether
 * raycasts hit it by switching its layer. Awake finds the sprite manager, optionally adds a
 * collider, and starts on the no-input layer. Display creates the sprite for the current state,
 * and Cleanup removes it. The Visible and Enabled setters move the object to the input layer only
 * while both flags are true.
 */
using UnityEngine;

public class PVUIElementSpriteButton : PVUIElement
{
	public float sizeW;
	public float sizeH;
	
	public enum ColliderShape { Circle, Rectangle, None }
	public ColliderShape buttonCollider = ColliderShape.None;
	
	protected Sprite sprite;
	public int spriteManagerId;
	protected PVMappedSpriteManager spriteManager;
	
	public enum BtnState { Normal=0, Selected=1, Pressed=2, Disabled=3 };
	
	/// <summary>
	/// Entry i names the sprite for the BtnState value i; states without an entry leave the sprite
	/// unchanged.
	/// </summary>
	public string[] stateSprites; // should be set in fixed order based on BtnState enum
	
	protected SpriteRect[] stateRects; // corresponds to stateSprites but with UV data
	
	protected BtnState buttonState;
	
	protected void Awake() 
	{
		spriteManager = (PVMappedSpriteManager)MBGameManager.GetSpriteManager(spriteManagerId);
		if(stateSprites.Length > 0)
		{
			// With no names, stateRects stays null and SetStateSprite returns at once.
			stateRects = new SpriteRect[stateSprites.Length];
		}
		
		// An existing collider is kept. Otherwise Circle gets a radius of half the larger side,
		// e.g. 40x20 gives 20, Rectangle gets a zero-depth box, and None adds nothing.
		if(gameObject.collider == null)
		{
			switch(buttonCollider)
			{
			case ColliderShape.Rectangle:
				BoxCollider box = (BoxCollider)gameObject.AddComponent(typeof(BoxCollider));				
				box.size = new Vector3(sizeW, sizeH, 0);
				break;
			case ColliderShape.Circle:
				SphereCollider sphere = (SphereCollider)gameObject.AddComponent(typeof(SphereCollider));				
				sphere.radius = 0.5f * Mathf.Max(sizeW, sizeH);
				break;
			}
		}
		
		gameObject.layer = PVUIManager.guiElementNoInputLayer; // disable by default, Visible property will enable collision correctly later
	}
	
	public void Display()
	{
		enabled = true;
		if(sprite == null)
		{
			SetStateSprite((int)buttonState);
		}
		// This goes through the setter below, which shows the sprite and sets the layer.
		Visible = true;
	}
	
	public void Cleanup()
	{
		// This needs a sprite from an earlier Display.
		sprite.hidden = false;
		spriteManager.RemoveSprite(sprite); // doesn't destroy gameobject, just MBMesh	
		sprite = null;
		_visible = false;
		enabled = false; // will be set to true again when put on lattice	
	}
	
	protected void SetStateSprite(int state)
	{
		if(stateRects == null || state < 0 || state >= stateRects.Length)
		{
			// no corresponding sprite, remain unchanged...
			return;
		}
	
		SpriteRect rect = stateRects[state];
		// Each rect is looked up once and cached.
		if(rect == null)
		{
			// initialize this if it's the 1st time
			rect = spriteManager.GetSpriteRect(stateSprites[state]);
			stateRects[state] = rect;
		}
		
		if(sprite != null)
		{
			sprite.SetUVs(spriteManager.PixelCoordToUVCoord(rect.x, rect.y + rect.height),
						   spriteManager.PixelSpaceToUVSpace(rect.width, rect.height));
		}
		else 
		{
			// Only the first call creates the sprite by name; later state changes only swap its
			// UVs.
			sprite = spriteManager.AddSprite(gameObject, stateSprites[state], sizeW, sizeH);
		}
		
		// The field is set directly, so the collision layer is not changed here.
		_visible = true; // make sure it's visible
		spriteManager.MoveToFront(sprite);
	}
	
	//---- Public Access Variables
	public new bool Visible 
	{ 
		get { return _visible; } 
		set
		{
			_visible = value; 
			
			if(sprite != null)
			{
				if(_visible)
				{
					spriteManager.ShowSprite(sprite);
				}
				else
				{
					spriteManager.HideSprite(sprite);
				}
			}
			
			EnableCollision(_visible && _enabled);
		} 
		
	}
	
	public new bool Enabled
	{
		get { return _enabled; }
		set 
		{ 
			if(_enabled != value)
			{
				// This only records buttonState; the sprite image follows it only when Display
				// next creates a sprite.
				_enabled = value;
				if(_enabled)
				{
					buttonState = BtnState.Normal;
				}
				else
				{
					buttonState = BtnState.Disabled;
				}
				
				EnableCollision(_visible && _enabled);
			}
		}	
	}
	
	protected void EnableCollision(bool isEnabled)
	{
		if(isEnabled)
		{
			gameObject.layer = PVUIManager.guiElementInputLayer;
		}
		else
		{
			gameObject.layer = PVUIManager.guiElementNoInputLayer;
		}
	}
}
