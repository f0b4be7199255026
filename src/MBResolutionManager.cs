using System;
using UnityEngine;

public class MBResolutionManager : MonoBehaviour
{
    public const string highresSuffix = "@2x";
    public const string highresDirectory = "Sprites@2x";

    private static Camera mainCamera;

    public GameObject[] spriteManagerObjs;

    /// <summary>
    /// Sprite = 1.0 pixel, and sprite.y height factor
    /// In low resolution devices, screen height 320
    /// In highres, screen height 640
    /// </summary>
    public static float resolutionFactor = 0f;

    private static bool isHighres;
    
    /// <summary>
    /// Called when the script instance is being loaded
    /// </summary>
    void Awake()
    {
        // Multiplying a pixel position by this maps screen height to 0..1; for example 160 px on a
        // 320 px screen gives 0.5.
        resolutionFactor = 1.0f / Screen.height;

        // Any screen taller than 320 px counts as high resolution.
        isHighres = (Screen.height > 320);

        mainCamera = Camera.main;
    }

    /// <summary>
    /// Converts a world position to its corresponding sprite (gui) position
    /// </summary>
    /// <param name="input">A world position</param>
    public static Vector3 WorldToScreenPoint(Vector3 input)
    {
        // Needs Awake to have run first, or mainCamera is null.
        Vector3 screenPt = mainCamera.WorldToScreenPoint(input);

        return resolutionFactor * screenPt;
    }

    public static UnityEngine.Object LoadResource(string srcName, System.Type type)
    {
        // Example: "bacon" loads "Sprites@2x/bacon@2x"; the high-res path is used whatever the
        // screen size.
        string resName = string.Format("{0}/{1}{2}", highresDirectory, srcName, highresSuffix);

        return Resources.Load(resName, type);
    }

    public static bool IsHires()
    {
        return isHighres;
    }
}
