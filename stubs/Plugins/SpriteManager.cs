// Stand-in for the sprite manager plug-in (SpriteManager, Sprite, UVAnimation). Nothing is drawn:
// the manager only keeps each sprite's state (size, UVs, colour, hidden flag, draw order) and steps
// UV animations once a frame in Update().
using System.Collections.Generic;
using UnityEngine;

public class SpriteManager : MonoBehaviour
{
	public Material material;	// its mainTexture is the atlas

	// Draw order: the first sprite is drawn first (at the back), the last one on top.
	protected List<Sprite> sprites = new List<Sprite>();
	protected List<Sprite> playing = new List<Sprite>();

	protected int TextureWidth { get { Texture t = material != null ? material.mainTexture : null; return t != null && t.width > 0 ? t.width : 1024; } }
	protected int TextureHeight { get { Texture t = material != null ? material.mainTexture : null; return t != null && t.height > 0 ? t.height : 1024; } }

	public Sprite AddSprite(GameObject client, float width, float height, Vector2 lowerLeftUV, Vector2 UVDimensions, bool billboarded)
	{
		Sprite sprite = new Sprite(this, client, billboarded);
		sprite.SetSizeXY(width, height);
		sprite.SetUVs(lowerLeftUV, UVDimensions);
		sprites.Add(sprite);
		return sprite;
	}

	public void RemoveSprite(Sprite sprite)
	{
		if (sprite == null) return;
		sprite.StopAnim();
		sprites.Remove(sprite);
		sprite.manager = null;
	}

	public void HideSprite(Sprite sprite) { if (sprite != null) sprite.isHidden = true; }

	public void ShowSprite(Sprite sprite) { if (sprite != null) sprite.isHidden = false; }

	public void MoveToFront(Sprite sprite)
	{
		if (sprite != null && sprites.Remove(sprite)) sprites.Add(sprite);
	}

	public void MoveToBack(Sprite sprite)
	{
		if (sprite != null && sprites.Remove(sprite)) sprites.Insert(0, sprite);
	}

	// Pixel coordinates count from the atlas's top-left corner; UVs from its bottom-left.
	public Vector2 PixelCoordToUVCoord(int x, int y)
	{
		return new Vector2(x / (float)TextureWidth, 1f - y / (float)TextureHeight);
	}

	public Vector2 PixelSpaceToUVSpace(int width, int height)
	{
		return new Vector2(width / (float)TextureWidth, height / (float)TextureHeight);
	}

	internal void AnimStarted(Sprite sprite) { if (!playing.Contains(sprite)) playing.Add(sprite); }

	internal void AnimStopped(Sprite sprite) { playing.Remove(sprite); }

	protected virtual void Update()
	{
		if (playing.Count == 0) return;
		// A completion delegate may remove sprites or start animations, so step a copy.
		foreach (Sprite sprite in playing.ToArray())
			sprite.StepAnim(Time.deltaTime);
	}
}

public class Sprite
{
	public delegate void AnimCompleteDelegate();

	internal SpriteManager manager;
	internal bool isHidden;
	public GameObject client;
	public bool billboarded;
	public Color color = Color.white;

	public float width { get; private set; }
	public float height { get; private set; }
	public Vector2 lowerLeftUV { get; private set; }
	public Vector2 uvDimensions { get; private set; }

	// Setting it asks the manager to hide or show the sprite.
	public bool hidden
	{
		get { return isHidden; }
		set
		{
			if (manager == null) isHidden = value;
			else if (value) manager.HideSprite(this);
			else manager.ShowSprite(this);
		}
	}

	AnimCompleteDelegate animCompleteDelegate;
	UVAnimation curAnim;
	int animPos;		// position in the cycle: 0..n-1 forward, then back down when loopReverse
	int cyclesDone;
	float frameTimer;

	internal Sprite(SpriteManager manager, GameObject client, bool billboarded)
	{
		this.manager = manager;
		this.client = client;
		this.billboarded = billboarded;
	}

	public void SetColor(Color c) { color = c; }

	public void SetUVs(Vector2 lowerLeft, Vector2 dimensions)
	{
		lowerLeftUV = lowerLeft;
		uvDimensions = dimensions;
	}

	public void SetSizeXY(float w, float h)
	{
		width = w;
		height = h;
	}

	public void SetAnimCompleteDelegate(AnimCompleteDelegate del) { animCompleteDelegate = del; }

	// Starts the animation from its first frame, whose UVs are applied at once.
	public void PlayAnim(UVAnimation anim)
	{
		StopAnim();
		if (anim == null || anim.FrameCount == 0) return;
		curAnim = anim;
		animPos = 0;
		cyclesDone = 0;
		frameTimer = 0f;
		SetUVs(anim.Frame(0), uvDimensions);
		if (manager != null) manager.AnimStarted(this);
	}

	public void StopAnim()
	{
		curAnim = null;
		if (manager != null) manager.AnimStopped(this);
	}

	// A frame every 1/framerate seconds. One cycle is every frame forward (and back again with
	// loopReverse). loopCycles < 0 loops forever; otherwise the animation stops after
	// max(1, loopCycles) cycles, keeps its last frame and calls the complete delegate once.
	internal void StepAnim(float dt)
	{
		UVAnimation anim = curAnim;
		if (anim == null || anim.framerate <= 0f) return;
		int n = anim.FrameCount;
		int cycleLength = anim.loopReverse && n > 1 ? 2 * n - 1 : n;
		float frameTime = 1f / anim.framerate;
		frameTimer += dt;
		while (frameTimer >= frameTime && curAnim == anim)
		{
			frameTimer -= frameTime;
			animPos++;
			if (animPos >= cycleLength)
			{
				cyclesDone++;
				if (anim.loopCycles >= 0 && cyclesDone >= System.Math.Max(1, anim.loopCycles))
				{
					StopAnim();
					if (animCompleteDelegate != null) animCompleteDelegate();
					return;
				}
				// A bouncing cycle ends on frame 0, so the next one starts from frame 1.
				animPos = cycleLength > n ? 1 : 0;
			}
			SetUVs(anim.Frame(animPos < n ? animPos : 2 * n - 2 - animPos), uvDimensions);
		}
	}
}

public class UVAnimation
{
	public string name;
	public int loopCycles;		// < 0 loops forever, 0 or 1 plays once, N plays N cycles
	public bool loopReverse;	// each cycle runs forward and then back
	public float framerate;		// frames per second

	Vector2[] frames = new Vector2[0];

	internal int FrameCount { get { return frames.Length; } }

	internal Vector2 Frame(int i) { return frames[i]; }

	// Lower-left UVs of the cells of a grid, row by row from the top-left cell, whose lower-left UV
	// is start; stops after totalCells. Also sets framerate to fps.
	public Vector2[] BuildUVAnim(Vector2 start, Vector2 cellSize, int cols, int rows, int totalCells, float fps)
	{
		int count = System.Math.Max(0, System.Math.Min(totalCells, cols * rows));
		Vector2[] result = new Vector2[count];
		for (int i = 0; i < count; i++)
			result[i] = new Vector2(start.x + (i % cols) * cellSize.x, start.y - (i / cols) * cellSize.y);
		framerate = fps;
		return result;
	}

	public void SetAnim(Vector2[] anim) { frames = anim ?? new Vector2[0]; }
}
