using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MBGameManager : MonoBehaviour {

	// Constants
	protected const int numCritters = 5;	// max simultaneous critters
	
	// defined to be compatible with SpriteManager (no default layer in that API)
	public const int defaultLayer = 0;
	/// <summary>
	/// Physics layer numbers; they must match the layers set on the prefabs.
	/// </summary>
	public const int critterLayer = 8;
	public const int roachLayer = 9;
	public const int meatLayer = 10;
	public const int sliceLayer = 15;
	
	// Game objects (GUI)
	public GameObject guiCamObj;
	
	public static Camera guiCam;
	
	// Game objects (states)
	public GameObject[] gameStates;
	private MBGameState[] stateList;
	private Stack<MBGameState> stateStack;

	public String initialState;
	public GUISkin skin;
	
	// Game objects (sprites)
	public GameObject[] spriteManagers;	// expects 5 sprite managers
	protected SpriteManager[] spriteManagerComponents;
	
	// Game objects (audio)
	public GameObject audioSourcePrefab;

	// Game physics
	public Vector3 gravity = new Vector3(0.0f, -13.0f, 0.0f);
	
	// Object preallocation
	protected ObjectPoolPrealloc[] prealloc = new ObjectPoolPrealloc[] {
		new ObjectPoolPrealloc("Prefabs/Pig01", numCritters),
		new ObjectPoolPrealloc("Prefabs/Chicken", numCritters),
		new ObjectPoolPrealloc("Prefabs/Cat", numCritters),
		new ObjectPoolPrealloc("Prefabs/Sausage01", 10),
		new ObjectPoolPrealloc("Prefabs/Bacon", 20),
		new ObjectPoolPrealloc("Prefabs/Egg", 10),
		new ObjectPoolPrealloc("Prefabs/Egg_Broken", 10),
		
 		new ObjectPoolPrealloc("Prefabs/GUI/DropArrow", 5),
		new ObjectPoolPrealloc("Prefabs/GUI/WhammyMarker", 5),
		new ObjectPoolPrealloc("Prefabs/GUI/Popup3", 2),
		new ObjectPoolPrealloc("Prefabs/GUI/Popup4", 2),
		new ObjectPoolPrealloc("Prefabs/GUI/Popup5", 2),
		new ObjectPoolPrealloc("Prefabs/GUI/PopupMax", 1),
		new ObjectPoolPrealloc("Prefabs/GUI/PopupMakinBacon", 1),
		new ObjectPoolPrealloc("Prefabs/GUI/SliceBasic", 15),
		new ObjectPoolPrealloc("Prefabs/GUI/Splatter01", 12),
		new ObjectPoolPrealloc("Prefabs/Particles/Particle Globs", 12),
		new ObjectPoolPrealloc("Prefabs/Roach", 6),
		
		new ObjectPoolPrealloc("Prefabs/Particles/ParticleSpritePig", 5),
		new ObjectPoolPrealloc("Prefabs/Particles/ParticleSpriteChicken", 5),
		new ObjectPoolPrealloc("Prefabs/Particles/ParticleSpriteMeat", 10),
		new ObjectPoolPrealloc("Prefabs/Particles/Particle Stars", 5),

		new ObjectPoolPrealloc("Prefabs/AudioSource", 32)
	};
	
	// Singleton
	protected static MBGameManager instance = null;
	private void Awake() {
		// un-use the GUI layout
		useGUILayout = false;
		
		// initialize the physics
		Physics.gravity = gravity;

		// ignore specified layers
		Physics.IgnoreLayerCollision(roachLayer, roachLayer);
		// Roaches never collide with each other or with slice objects, and critters pass through
		// meat.
		Physics.IgnoreLayerCollision(roachLayer, sliceLayer);
		Physics.IgnoreLayerCollision(critterLayer, meatLayer);
	}
	
	private void Start() {
		// Pre-allocate objects
		for (int i = 0; i < prealloc.Length; ++i) {
			ObjectPoolPrealloc entry = prealloc[i];
			GameObject g = (GameObject)Resources.Load(entry.path, typeof(GameObject));
			// Each path must load a GameObject from Resources; a missing prefab passes null to the
			// pool.
			ObjectPoolManager.PreallocPool(g, entry.count);
		}
		
		// build state stack from scene (on a simple stack)
		stateStack = new Stack<MBGameState>(4);

		// build list
		stateList = new MBGameState[gameStates.Length];
		for (int i = 0; i < gameStates.Length; ++i) {
			stateList[i] = gameStates[i].GetComponent<MBGameState>();	
		}
		
		// transition to boot state (expects state 0 to be the boot state)
		PushState(0);
		
		// Push additional initial state if valid
		if ( initialState != String.Empty )
			PushState(initialState);
		
		if(PVReviewRequest.ShouldAskForReviewAtLaunch()) {
			PVReviewRequest.AskForReview();
		}
	}

	private void LateUpdate () {
		// Process saved messages at end of frame...give object a chance to subscribe
		MBMessageSystem.Instance.ProcessMessages();
		
		ObjectPoolManager.DestroyPending();
		
		// Forces a collection every 30 frames, e.g. about twice a second at 60 fps.
		if (Time.frameCount % 30 == 0) GC.Collect();
	}
	
	/// <summary>
	/// Looks states up by GameObject name; the first match wins and an unknown name does nothing.
	/// </summary>
	public void PushState( String newState ) {
		int newIndex = -1;
		for( int i = 0; i < gameStates.Length; ++i ) {
			if ( gameStates[i].name == newState ) {
				newIndex = i;
				break;
			}
		}
		
		if ( newIndex >= 0 ) 
			PushState(newIndex);
	}
	
	private void PushState( int stateIndex ) {
		MBGameState state = stateList[ stateIndex ];
		// The state beneath is paused, not stopped, so PopState can resume it.
		if( stateStack.Count > 0 ) {
			MBGameState current = stateStack.Peek();
			current.PauseState();
		}
		
		stateStack.Push( state );
		state.StartState();
	}

	public void PopState() {
		// Never pops the last state.
		if ( stateStack.Count > 1 ) {
			MBGameState current = stateStack.Pop();
			current.StopState();
			stateStack.Peek().ResumeState();
		}
	}

	/// <summary>
	/// Stops every state above the target; if the target is absent it stops at the bottom state and
	/// resumes that.
	/// </summary>
	public void PopState( string targetStateName ) {
		// pop off states until we get to either the base last state, or until we
		// find the state requested 
		while ( stateStack.Count > 1 && stateStack.Peek().gameObject.name != targetStateName ) {
			MBGameState current = stateStack.Pop();
			current.StopState();
		}
		
		stateStack.Peek().ResumeState();
	}

	public void RestartState() {
		if ( stateStack.Count > 1 ) {
			MBGameState current = stateStack.Peek();

			// pop off states until we find a gameplay state
			while (current as MBGameBase == null) {
				stateStack.Pop();
				current.StopState();

				current = stateStack.Peek();
			}
			// Stop then start on the same game state so it restarts from its initial values.
			current.StopState();
			current.StartState();
		}
	}

	public MBGameState GetCurrentState() {
		if ( stateStack.Count > 0 ) 
			return stateStack.Peek(); 
		return null;
	}
	
	public static SpriteManager GetSpriteManager( int index ) {
		// Set up lazily on first use; needs an object tagged "GameManager" with this component.
		if (instance == null) SetupInstance();
		
		if (index >= 0 && index < instance.spriteManagers.Length)
			return instance.spriteManagerComponents[index];
		else
			return null;
	}
	
	/// <summary>
	/// Null until GetSpriteManager has been called once, since only SetupInstance assigns it.
	/// </summary>
	public static MBGameManager Instance() {
		return instance;
	}
	
	protected static void SetupInstance() {
		GameObject gameMgr = GameObject.FindGameObjectWithTag("GameManager");
		instance = gameMgr.GetComponent<MBGameManager>();
		instance.SetupSpriteManagers();
	}
	
	protected void SetupSpriteManagers() {
		spriteManagerComponents = new SpriteManager[spriteManagers.Length];
		for (int i = 0; i < spriteManagers.Length; ++i) {
			spriteManagerComponents[i] = spriteManagers[i].GetComponent<SpriteManager>();
		}
	}
	
	public void MuteAudio( bool mute ) {
		// disable the game's camera audio listener if the game has been muted
		GameObject cameraObject = Camera.main.gameObject;
		AudioListener listener = cameraObject.GetComponent<AudioListener>();
		if (listener != null) listener.enabled = !mute;
	}
}
