/*
 * On high-resolution screens, swaps the GUI texture and the text font for the same-named hires
 * resources, using the new font's material tinted black.
 */
using UnityEngine;

public class MBTutorialChef : MonoBehaviour
{
    public GameObject textObj; 

    private void Awake()
    {
        if (MBResolutionManager.IsHires())
        {
            guiTexture.texture = (Texture2D)MBResolutionManager.LoadResource(guiTexture.texture.name, typeof(Texture2D));
            
            GUIText guiText = textObj.guiText;
            guiText.font = (Font)MBResolutionManager.LoadResource(guiText.font.name, typeof(Font));
            guiText.material = guiText.font.material;
            guiText.material.color = Color.black;
        }
    }

}
