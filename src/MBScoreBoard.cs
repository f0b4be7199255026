/*
 * Shows a score as a pulsing icon plus sprite text, both found among the children in Awake and
 * offset by the icon's size. Init sets the value without touching the text, which Display then
 * shows; AddScore and the CurScore setter update the text at once, and AddScore also pulses the
 * icon when pulseIcon is on.
 */
using UnityEngine;

public class MBScoreBoard : MonoBehaviour
{
    public float scoreIncrementRate = 0.125f;
    public bool pulseIcon = true;

    protected int curScore;
    
    protected MBGuiPulseSprite icon;
    protected PVSpriteText scoreText;

    protected Vector3 originalPosition;

    private void Awake()
    {
        icon = GetComponentInChildren<MBGuiPulseSprite>();
        // Offsets are in icon-size units; the text is moved 1.1 icon widths right, leaving a gap
        // after the icon.
        icon.gameObject.transform.Translate(icon.sizeW * 0.5f, -0.5f * icon.sizeH, 0f);

        scoreText = GetComponentInChildren<PVSpriteText>();
        scoreText.gameObject.transform.Translate(1.1f * icon.sizeW, -0.5f * icon.sizeH, 0f);

        // Stores the shifted position as the text's original position.
        scoreText.OriginalPos = scoreText.gameObject.transform.position;

        originalPosition = transform.position;
    }

    public void Init(int value)
    {
        curScore = value;
    }

    public void Display()
    {
        icon.enabled = true;
        icon.Display();

        scoreText.enabled = true;
		scoreText.CurText = curScore.ToString();
    }

    public void Cleanup()
    {
        icon.Cleanup();
        icon.enabled = false;

        scoreText.Cleanup();
        scoreText.enabled = false;
    }

    public void AddScore(int delta)
    {
        curScore += delta;
        scoreText.CurText = curScore.ToString();

        if (icon != null && pulseIcon)
        {
            icon.DoPulse(1);
        }
    }

    public void Show(bool show)
    {
        icon.Show(show);
        scoreText.Show(show);
    }
    
    //  Properties

    public int CurScore
    {
        get
        { return curScore; }

        set
        {
            curScore = value;
            scoreText.CurText = curScore.ToString();
        }
    }
}
