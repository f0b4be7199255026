/*
 * Maps the characters 0-9, '.' and ':' to rectangles in a sprite atlas and builds or updates
 * sprites showing them. Start looks each rectangle up by name through PVMappedSpriteManager.
 * GetCharSprite then adds a new sprite for a character, and UpdateCharacterSprite retargets an
 * existing one, both scaled by MBResolutionManager.resolutionFactor.
 */
using UnityEngine;

public class PVSpriteFont : MonoBehaviour 
{
	/// <summary>
	/// These are indices into charRects: digits take 0-9 by their value, so period and colon follow
	/// at 10 and 11.
	/// </summary>
	public const int period = 10;
	public const int colon = 11;
	protected const int numChars = 12;
	
	public GameObject spriteManagerObj;
	public string fontPrefix;
	
	protected PVMappedSpriteManager spriteManager;
	
	protected SpriteRect[] charRects;
	
	void Start () 
	{
		spriteManager = spriteManagerObj.GetComponent<PVMappedSpriteManager>();
		
		if(spriteManager != null)
		{
			charRects = new SpriteRect[numChars];
			
			for(int i=0; i <= 9; ++i)
			{	
				// Names are fontPrefix followed by the digit, "." or "colon", e.g. prefix "score"
				// gives "score7".
				charRects[i] = spriteManager.GetSpriteRect(fontPrefix + i);
			}
			charRects[period] = spriteManager.GetSpriteRect(fontPrefix + ".");
			charRects[colon] = spriteManager.GetSpriteRect(fontPrefix + "colon");	
		}
	}
	
	public Sprite GetCharSprite(GameObject obj, char c)
	{
		int code = GetCharacterCode(c);
		
		if(code > -1)
		{
			SpriteRect charRect = charRects[code];
			// The UV corner is taken at the rect's y plus its height, and the size in world units
			// is the pixel size times the resolution factor.
			return spriteManager.AddSprite(obj, 
									charRect.width * MBResolutionManager.resolutionFactor,
									charRect.height * MBResolutionManager.resolutionFactor,
									spriteManager.PixelCoordToUVCoord(charRect.x, charRect.y + charRect.height),
									spriteManager.PixelSpaceToUVSpace(charRect.width, charRect.height),
									false);
		}
		
		// Unsupported characters give null after the message printed by GetCharacterCode.
		return null;
	}
	
	public void RemoveCharSprite(Sprite sprite)
	{
		spriteManager.RemoveSprite(sprite);
	}
	
	public void UpdateCharacterSprite(Sprite sprite, char c)
	{	
		int code = GetCharacterCode(c);
		
		if(code > -1)
		{
			SpriteRect charRect = charRects[code];
			
			// update UVs
			sprite.SetUVs(spriteManager.PixelCoordToUVCoord(charRect.x, charRect.y + charRect.height),
						   spriteManager.PixelSpaceToUVSpace(charRect.width, charRect.height));
			
			// update size
			if(sprite.width != charRect.width * MBResolutionManager.resolutionFactor 
				|| sprite.height != charRect.height * MBResolutionManager.resolutionFactor)
			{
				sprite.SetSizeXY(charRect.width * MBResolutionManager.resolutionFactor, charRect.height * MBResolutionManager.resolutionFactor);
			}
		}
	}
	
	public SpriteRect GetSpriteRect(int index)
	{
		// Out-of-range indices clamp to the nearest valid one, e.g. 15 gives 11 and -1 gives 0.
		index = Mathf.Clamp(index, 0, charRects.Length - 1);
	    return charRects[index];
	}
	
	protected int GetCharacterCode(char c)
	{
		int code = -1;
		if(char.IsDigit(c))
		{	
			// For example, '7' - '0' gives 7.
			code = c - '0';
		}
		else if(c == ':')
		{
			code = colon;
		}
		else if(c == '.')
		{
			code = period;
		}
		else
		{
			MonoBehaviour.print(string.Format("PVSpriteFont: unsupported char {0}", c));
		}
		
		return code;
		
	}
	
}
