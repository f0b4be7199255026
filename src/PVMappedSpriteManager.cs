using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A sprite's region of the atlas, in pixels.
/// </summary>
public class SpriteRect
{
    public int x;
    public int y;
    public int width;
    public int height;

    public SpriteRect(int inX, int inY, int inWidth, int inHeight)
    {
        x = inX;
        y = inY;
        width = inWidth;
        height = inHeight;
    }
}

/// <summary>
/// A SpriteManager whose sprites are looked up by name in a text map loaded from Resources: one
/// sprite a line, "name x y width height"; blank lines and lines starting with # are ignored.
/// </summary>
public class PVMappedSpriteManager : SpriteManager
{
    public string mapName = "SpriteMap";

    protected Dictionary<string, SpriteRect> rects;

    protected void Awake()
    {
        LoadMap();
    }

    protected void LoadMap()
    {
        rects = new Dictionary<string, SpriteRect>();

        TextAsset map = Resources.Load(mapName, typeof(TextAsset)) as TextAsset;
        if (map == null)
        {
            Debug.LogError("PVMappedSpriteManager: sprite map not found: " + mapName);
            return;
        }

        foreach (string rawLine in map.text.Split('\n'))
        {
            string line = rawLine.Trim();
            if (line.Length == 0 || line.StartsWith("#")) { continue; }

            string[] f = line.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
            int x, y, w, h;
            if (f.Length < 5 || !int.TryParse(f[1], out x) || !int.TryParse(f[2], out y)
                || !int.TryParse(f[3], out w) || !int.TryParse(f[4], out h))
            {
                Debug.LogWarning("PVMappedSpriteManager: bad line in " + mapName + ": " + line);
                continue;
            }
            rects[f[0]] = new SpriteRect(x, y, w, h);
        }
    }

    /// <summary>
    /// Null for an unknown name.
    /// </summary>
    public SpriteRect GetSpriteRect(string name)
    {
        // Other objects' Awake may ask before this one's Awake has run.
        if (rects == null) { LoadMap(); }

        SpriteRect rect;
        if (name != null && rects.TryGetValue(name, out rect))
        {
            return rect;
        }
        return null;
    }

    /// <summary>
    /// Adds a sprite showing the named atlas region; null for an unknown name.
    /// </summary>
    public Sprite AddSprite(GameObject client, string name, float width, float height)
    {
        SpriteRect rect = GetSpriteRect(name);
        if (rect == null) { return null; }

        return AddSprite(client, width, height,
                         PixelCoordToUVCoord(rect.x, rect.y + rect.height),
                         PixelSpaceToUVSpace(rect.width, rect.height),
                         false);
    }
}
