/*
 * Plays a sprite-sheet animation on a pooled sprite and returns the object to the pool when the
 * animation completes. The UVAnimation is built on first enable and kept for later reuses, so
 * later changes to rows, columns or framerate have no effect. OnDisable removes the sprite.
 */
using UnityEngine;

public class MBGuiSpriteAnimated: MBGuiSprite
{
    public float    framerate = 0.5f;
    public int      rows;
    public int      columns;
    public int      numFrames;
    public int      cycles = 2;
    public bool     bounce;

    protected UVAnimation spriteAnim;

    protected void OnEnable()
    {
        // Runs after the base Awake, so spriteManager is already set.
        SpriteRect rect = spriteManager.GetSpriteRect(spriteName);

        if (spriteAnim == null)
        {
            spriteAnim = new UVAnimation();
            spriteAnim.name = spriteName;
            spriteAnim.loopCycles = cycles;
            spriteAnim.loopReverse = bounce;

            // Frames are laid out columns by rows inside the sprite's rect, starting from the
            // corner at y + height.
            Vector2[] uvAnim = spriteAnim.BuildUVAnim( spriteManager.PixelCoordToUVCoord(rect.x, rect.y + rect.height), 
                                                       spriteManager.PixelSpaceToUVSpace(rect.width, rect.height), 
                                                       columns, rows, numFrames, framerate);
            spriteAnim.SetAnim(uvAnim);
        }
        
        Display();

        // Rebinding each enable ties completion to this object's current use from the pool.
        sprite.SetAnimCompleteDelegate(AnimationComplete);
        sprite.PlayAnim(spriteAnim);
    }

    /// <summary>
    /// Removing the sprite here lets the next enable add a new one through Display.
    /// </summary>
    void OnDisable()
    {
        Cleanup();
    }
    
    void AnimationComplete()
    {
        ObjectPoolManager.QueueDestroyPooled(gameObject);
    }
}
