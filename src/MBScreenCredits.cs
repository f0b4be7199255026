/*
 * Scrolls the credits upward in a loop using a fixed pool of numLines GUIText objects. Awake loads
 * the line prefab, picking the high-res variant on a high-res screen, splits creditsTxt into lines
 * and queues the pool. StartState lays the lines out one below another and starts UpdateScroll.
 * Each frame the coroutine moves every line up, fades it in or out within the margin bands above
 * the lower and upper bounds, and recycles the top line to the bottom with the next credits text
 * once it passes the upper band.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MBScreenCredits : MBScreenShell
{
    private const int numLines = 14;
    /// <summary>
    /// Viewport units, so twenty lines span the screen height.
    /// </summary>
    private const float lineSpacing = 1 / 20f;

    public GameObject musicObj;
    public GameObject textObj;

    public TextAsset creditsTxt;

    public float scrollSpeed = 1 / 4f;
    public float scrollUpperBound = 0.85f;
    public float scrollLowerBound = 0.2f;
    public float scrollMargin = 0.05f;
    /// <summary>
    /// Reciprocal of scrollMargin, turning a position inside a margin band into a 0 to 1 lerp
    /// factor.
    /// </summary>
    private float scrollInvMargin;

    private string[] creditsLines;
    private Queue<GUIText> creditsGuiLines;

    /// <summary>
    /// The bottom line of the queue; a recycled line is placed one lineSpacing below it and then
    /// takes its place.
    /// </summary>
    private GUIText lastGuiLine;

    public string prefabName;

    /// <summary>
    /// Index of the next credits line to show; Awake also uses it as its loop counter.
    /// </summary>
    private int curLine;

    private Color textInitColor = new Color(1f, 1f, 1f, 0f);
    private Color textFinalColor = Color.white;

    private void Awake()
    {
        base.Awake();

        string textName = prefabName;
        if (MBResolutionManager.IsHires())
        {
            textName = prefabName + MBResolutionManager.highresSuffix;
        }

        GameObject prefab = Resources.Load(textName, typeof(GameObject)) as GameObject;
        creditsLines = creditsTxt.text.Split('\n');

        creditsGuiLines = new Queue<GUIText>(numLines);
        for (curLine = 0; curLine < numLines; curLine++)
        {
            GameObject txtObj = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
            txtObj.transform.parent = transform;
            lastGuiLine = txtObj.guiText;
            creditsGuiLines.Enqueue(lastGuiLine);
            lastGuiLine.enabled = false;
        }

        scrollInvMargin = 1f / scrollMargin;
    }

    public override void StartState()
    {
        base.StartState();

        Vector3 screenPos = Vector3.zero;
        screenPos.x = 0.5f;

        // Fills the pool from the first credits line, so creditsLines needs at least numLines
        // entries; lines start at y 0 and scroll in from the bottom.
        curLine = 0;
        foreach (GUIText txtObj in creditsGuiLines)
        {
            txtObj.transform.position = screenPos;
            txtObj.text = creditsLines[curLine++];
            // Lines start transparent and gain alpha only inside the lower band.
            txtObj.material.color = textInitColor;

            screenPos.y -= lineSpacing;
            txtObj.enabled = true;
        }

        StartCoroutine(UpdateScroll());
    }

    protected void OnBack()
    {
        base.OnBack();

        StopAllCoroutines();
        foreach (GUIText txtObj in creditsGuiLines)
        {
            txtObj.enabled = false;
        }
    }

    private IEnumerator UpdateScroll()
    {
        while (true)
        {
            Transform txtTransform;

            foreach (GUIText txtObj in creditsGuiLines)
            {
                txtTransform = txtObj.transform;
                txtTransform.Translate(0f, Time.deltaTime * scrollSpeed, 0f);

                Vector3 pos = txtTransform.position;
                float yPos = pos.y;

                //  Gradually transition colors
                if (yPos >= scrollLowerBound && yPos < (scrollLowerBound + scrollMargin))
                {
                    // Example with defaults: at y 0.225 the factor is (0.225-0.2)*20 = 0.5,
                    // halfway to white.
                    txtObj.material.color = Color.Lerp(textInitColor, textFinalColor, (yPos - scrollLowerBound) * scrollInvMargin);
                }
                else if (yPos >= scrollUpperBound && yPos < (scrollUpperBound + scrollMargin))
                {
                    // Past the upper bound the line fades back to transparent over the same
                    // margin.
                    txtObj.material.color = Color.Lerp(textFinalColor, textInitColor, (yPos - scrollUpperBound) * scrollInvMargin);
                }
            }

            GUIText topLine = creditsGuiLines.Peek();

            txtTransform = topLine.transform;
            Vector3 topPos = txtTransform.position;
            // The queue head is the highest line, so it is the first to leave the top band.
            if (topPos.y > scrollUpperBound + scrollMargin)
            {
                creditsGuiLines.Dequeue();

                Vector3 newPos = lastGuiLine.transform.position;
                newPos.y -= lineSpacing;
                txtTransform.position = newPos;

                lastGuiLine = topLine;

                // Wraps to the first credits line so the scroll repeats.
                if (curLine == creditsLines.Length)
                    curLine = 0;

                lastGuiLine.text = creditsLines[curLine++];

                creditsGuiLines.Enqueue(lastGuiLine);
            }

            // Waits one frame; scaling by Time.deltaTime moves lines scrollSpeed viewport heights
            // per second, four seconds across with the default.
            yield return null;
        }
    }

    private void OnPV()
    {
        Application.OpenURL("http://www.studio.example/makin-bacon");
    }
}
