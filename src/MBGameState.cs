/*
 * Base for game states. Each of the four state calls toggles the component's enabled flag and its
 * AudioSource to match. The first instance that wakes finds the game manager by tag and stores it
 * in a static field that every state then shares.
 */
using UnityEngine;

public class MBGameState: MonoBehaviour
{
    /// <summary>
    /// Static, so the tag lookup in Awake runs only until one instance has found the manager.
    /// </summary>
    protected static MBGameManager gameManager = null;

    protected void Awake()
    {
        // Lets OnGUI skip Unity's layout pass; subclasses must draw only with fixed Rects.
        useGUILayout = false;

        if (gameManager == null)
        {
            GameObject gameManagerObj = GameObject.FindGameObjectWithTag("GameManager");
            // Needs an object tagged GameManager in the scene; without one, gameManagerObj is null
            // and this line throws.
            gameManager = gameManagerObj.GetComponent<MBGameManager>();
        }
    }


    // When the state is entered
    public virtual void StartState()
    {
        this.enabled = true;

        if (audio != null && audio.clip != null)
        {
            audio.Play();
        }
    }

    // when the state is exited
    public virtual void StopState()
    {
        if (audio != null)
        {
            audio.Stop();
        }

        this.enabled = false;
    }

    // state not visible, but not exited
    public virtual void PauseState()
    {
        this.enabled = false;

        if (audio != null)
        {
            audio.Pause();
        }
    }

    // state resuming
    public virtual void ResumeState()
    {
        this.enabled = true;

        if (audio != null)
        {
            audio.Play();
        }
    }

	protected void UIHandler(string message)
	{
		// Calls the method named by message on this GameObject's components, with no error when
		// none has it.
		SendMessage(message, SendMessageOptions.DontRequireReceiver);
	}
}
