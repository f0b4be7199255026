/*
 * Shows a string as a row of pooled child objects, each carrying one font sprite, and keeps the
 * row aligned around originalPos. Setting CurText while the component is enabled calls
 * UpdateSprites. It keeps the unchanged prefix, retargets reused characters, creates objects for
 * new ones, re-aligns the row and hides leftovers. Display enables the component, and Cleanup
 * removes the sprites, returns the objects to the pool and disables it.
 */
using UnityEngine;
using System.Collections.Generic;

public class PVSpriteText : PVUIElement 
{
	public GameObject fontObj;
	
	protected PVSpriteFont font;
	protected List<GameObject> charObjs;
	protected List<Sprite> charSprites;
	
	protected string curText;
	
	public enum eTextAlign { Left, Center, Right }
	public eTextAlign alignment = eTextAlign.Left;
	
	protected Vector3 originalPos;
	
	/// <summary>
	/// The template is shared by all instances: the first Start creates it under its own transform
	/// and preallocates 16 pooled copies.
	/// </summary>
	protected static GameObject charPrefab;
	
	// Use this for initialization
	void Awake () 
	{	
		font = fontObj.GetComponent<PVSpriteFont>();
		originalPos = transform.position;
			
		charObjs = new List<GameObject>();
		charSprites = new List<Sprite>();
	}
	
	void OnEnable()
	{
		// An empty curText makes the next update treat every character as changed.
		curText = string.Empty;
	}
	
	protected new void Start()
	{
		if(charPrefab == null)
		{
			charPrefab = new GameObject("SpriteText Char");
			charPrefab.transform.parent = transform;
			ObjectPoolManager.PreallocPool(charPrefab, 16);
		}
	}
	
	public void Display()
	{
		enabled = true;
	}
	
	public void Cleanup()
	{	
		foreach(Sprite sprite in charSprites)
		{
			// Each sprite is unhidden before removal, as the button's Cleanup also does.
			sprite.hidden = false;
			font.RemoveCharSprite(sprite);
		}
		charSprites.Clear();
	
		foreach(GameObject obj in charObjs)
		{
			ObjectPoolManager.QueueDestroyPooled(obj);
		}
		charObjs.Clear();
		
		transform.position = originalPos;
		
		enabled = false;
	}
	
	public string CurText
	{
		get{ return curText; }
		// Assignments while disabled are dropped, and curText is left unchanged.
		set{ if(enabled) { UpdateSprites(value); curText = value; } }
	}
	
	public void Show(bool show)
	{
		foreach(Sprite sprite in charSprites)
		{
			sprite.hidden = !show;
		}
	}
	
	protected void UpdateSprites(string newText)
	{
		int i=0;
		float indentX = 0;
		
		// first update existing characters
		for(; i < curText.Length && i < newText.Length && newText[i]==curText[i]; ++i) 
		{
			indentX += charSprites[i].width;
			charSprites[i].hidden = false;
			charSprites[i].SetColor(Color.white);
		}
		
		// next, add or update new characters
		for(; i < newText.Length && i < charObjs.Count && charObjs[i] != null; ++i)
		{
			Vector3 charPos = gameObject.transform.position;
			charPos.x += indentX;
			charObjs[i].transform.position = charPos;
			
			charSprites[i].hidden = false;
			charSprites[i].SetColor(Color.white);
			font.UpdateCharacterSprite(charSprites[i], newText[i]);
			indentX += charSprites[i].width;
		}
		
		// Any characters beyond the existing objects get new pooled children placed at the running
		// x offset.
		for(; i < newText.Length; i++)
		{
			GameObject obj = ObjectPoolManager.CreatePooled(charPrefab, transform.position, Quaternion.identity);
			obj.name = gameObject.name + i;
			obj.transform.parent = gameObject.transform;
			
			Vector3 charPos = gameObject.transform.position;
			charPos.x += indentX;
			obj.transform.position = charPos;
			
			obj.layer = gameObject.layer;
			
			charObjs.Add(obj);
			
			Sprite sprite = font.GetCharSprite(obj, newText[i]);
			charSprites.Add(sprite);
			indentX += charSprites[i].width;
		}
		
		if(newText.Length > 0)
		{
			Vector3 pos = originalPos;
			// The children follow this parent move. With three glyphs 10 wide and Center, indentX
			// is 30, so x = original + 5 - 15 = original - 10.
			pos.x += 0.5f * charSprites[0].width;
			
			if(alignment == eTextAlign.Center)
			{
				pos.x -= 0.5f * indentX;
			}
			else if(alignment == eTextAlign.Right)
			{
				pos.x -= indentX;
			}
			
			transform.position = pos;
		}
		else
		{
			transform.position = originalPos;
		}
		
		// finally, hide any remaining characters
		for(; i < charSprites.Count; ++i)
		{
			charSprites[i].hidden = true;
		}
	}
	
	public Vector3 OriginalPos
	{
		get{ return originalPos; }
		set{ originalPos = value; }
	}
}
