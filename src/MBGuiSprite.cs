/*
 * Base component that places one sprite from a shared sprite manager on its GameObject. Awake
 * resolves the manager by id and, when no width is set, sizes the sprite from its pixel rect.
 * Display adds the sprite on first use and Cleanup removes it, with the remaining calls acting
 * only while a sprite exists. SetStateSprite swaps the sprite's UVs to one of the stateSprites,
 * looking each rect up once and caching it.
 */
using UnityEngine;

public class MBGuiSprite: MonoBehaviour
{
    public  string      spriteName;                 // the sprite to use
    public  float       sizeW;                      // Width of the sprite to display
    public  float       sizeH;                      // Height of the sprite to display
    public  int         spriteManagerId = 0;        // which sprite manager do you want it on?

    public  string[]    stateSprites;
    public  Color       color = Color.white;


    protected PVMappedSpriteManager spriteManager;
    protected Sprite                sprite;
    protected float                 timeStamp;

    protected SpriteRect[] stateRects;


    protected void Awake()
    {
        // The cast throws if the manager for spriteManagerId is of another type.
        spriteManager = (PVMappedSpriteManager)MBGameManager.GetSpriteManager(spriteManagerId);

        // stateRects stays null when there are no stateSprites, and SetStateSprite then ignores
        // every state.
        if(stateSprites.Length > 0 ) 
        {
            stateRects = new SpriteRect[stateSprites.Length];
        }

        // Set the size to be the sprite size in pixels
        if( sizeW <= 0 )
        {
            SpriteRect spriteRect = spriteManager.GetSpriteRect(spriteName);
            // A width of zero or less means the size is taken from the sprite's pixel rect scaled
            // by the resolution factor; a preset height is then overwritten as well.
            sizeW = spriteRect.width*MBResolutionManager.resolutionFactor;
            sizeH = spriteRect.height*MBResolutionManager.resolutionFactor;
        }
    }

    public void Display()
    {
        if( sprite == null )
        {
            sprite = spriteManager.AddSprite(gameObject, spriteName, sizeW, sizeH);
        }

        // Reapplying color also restores a color changed while no sprite existed.
        sprite.SetColor(color);
    }

    public void Cleanup()
    {
        if( sprite != null )
        {
            // Clears hidden before the sprite is removed, so a sprite hidden through Show leaves
            // no hidden flag behind.
            sprite.hidden = false;
            spriteManager.RemoveSprite(sprite);
            sprite = null;
        }

        // Stops any iTween on this object, such as a running scale tween.
        iTween.Stop(gameObject);
    }

    public void SetStateSprite(int state)
    {
        // Out-of-range or negative states are ignored.
        if( stateRects == null || state < 0 || state >= stateRects.Length ) { return; }

        SpriteRect rect = stateRects[state];

        if( rect == null )
        {
            // Each state's rect is looked up on first use and cached for later calls.
            rect = spriteManager.GetSpriteRect(stateSprites[state]);
            stateRects[state] = rect;
        }

        if (sprite != null )
        {
            // Set it to the right one
            sprite.SetUVs( spriteManager.PixelCoordToUVCoord(rect.x, rect.y + rect.height), 
                           spriteManager.PixelSpaceToUVSpace(rect.width, rect.height) );
        }
    }

    public void Show(bool show)
    {
        if( sprite != null )
        {
            if( show )
            {
               spriteManager.ShowSprite(sprite);
            }
            else
            {
                spriteManager.HideSprite(sprite);
            }
        }
    }

    public void MoveToFront()
    {
        if( sprite != null )
        {
            spriteManager.MoveToFront(sprite);
        }
    }

    public void MoveToBack()
    {
        if( sprite != null )
        {
            spriteManager.MoveToBack(sprite);
        }
    }

    public Color SpriteColor
    {
        get { return color; }
        set 
        {
            // The value is stored even without a sprite, and Display applies it later.
            color = value;
            if( sprite != null )
            {
                sprite.SetColor(color);
            }
        }
    }
}
