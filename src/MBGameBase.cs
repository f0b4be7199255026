/*
 * Runs a wave-based round. An act is an array of waves, each wave holds alternative command
 * strings, and one string is picked at random and read character by character to fire items from
 * launchers and insert pauses. Launched items are tracked in waveItems until a cut or drop message
 * removes them, so DoAct moves on only when the string is done and the list is empty, or a timeout
 * passes. StartState subscribes to those messages and takes UI input; StopState undoes this and
 * recycles leftover items.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Collections;


public class MBGameBase : MBGameState
{
	public GameObject[]			dbgLauncher;
	
	/// <summary>
	/// Filled in Awake with the MBLauncher of each dbgLauncher entry, index for index.
	/// </summary>
	protected MBLauncher[]		launcherData;
	
	public GameObject[]			ammoList;
	public GameObject			whammyObject;
	
	/// <summary>
	/// Indexed as [wave][option]; DoWave picks one option per wave.
	/// </summary>
	protected string[][]		curActCmds;
		
	protected List<GameObject>	waveItems;
	protected int				curWave;
	/// <summary>
	/// numRootItems counts ammo picks in the current command string, and numItemsCut counts
	/// non-root cut messages; both reset when a string starts.
	/// </summary>
	protected int				numRootItems;
	protected int				numItemsCut;
	
	public GameObject			resultsScreenObj;
	protected MBScreenResults	resultsScreen;
	
	public GameObject			pauseBtnObj;
	protected PVUIElementSpriteButton pauseBtn;
		
	public GameObject[]			mutatorList;
	protected MBMutator[]		mutatorComponentList;
		
	/// <summary>
	/// Command characters read by ProcessCommandString. The four pause characters map to the four
	/// pause lengths below, and a digit fires a specific launcher.
	/// </summary>
	const char					tinyPauseChar = ' ';
	const char					shortPauseChar = ',';
	const char					medPauseChar = ';';
	const char					longPauseChar = '.';
	const char					spawnWhammyChar = 'X';
	const char					spawnAtRandomLauncherChar = '#';
	const char 					spawnAnyChar = '%';

	public float 				tinyPause = 0.25f;
	public float				shortPause = 0.3333f;
	public float				medPause = 0.5f;
	public float				longPause = 0.75f;

	public float				wavePause = 1.5f;
	public float 				initialPause = 0.5f;

	public string				highScoreName;
	
	protected const float		highScoreWidth = 100;
	protected const float		highScoreHeight = 30;
	protected Rect				highScoreRect;
	
	protected int				prevHighScore = -1;	
	
	protected const float		timeoutLength = 3.5f;
	/// <summary>
	/// Stays at infinity while a command string is still running, and is set timeoutLength seconds
	/// past its end, so a wave can only time out after every item has been launched.
	/// </summary>
	protected float				timeoutDeadline;
	protected bool				useTimeout;

	protected int[]				achievementThresholds;
			
	protected bool				wavePending;
	protected bool				isBonusWave;
	
	protected void Awake()
	{
		base.Awake();
		
		// create launcher data
		launcherData = new MBLauncher[dbgLauncher.Length];
		for( int ii = 0; ii < dbgLauncher.Length; ii++ )
		{
			launcherData[ ii ] = dbgLauncher[ ii ].GetComponent<MBLauncher>();
		}
		
		// cache results screen
		resultsScreen = resultsScreenObj.GetComponent<MBScreenResults>();
		
		// cache PAUSE button
		pauseBtn = pauseBtnObj.GetComponent<PVUIElementSpriteButton>();
		
		// init item container
		waveItems = new List<GameObject>( 8 );
		
		// init mutator container
		// objects without a mutator are left out, so the list holds no empty slot
		List<MBMutator> mutators = new List<MBMutator>( mutatorList.Length );
		for( int ii = 0; ii < mutatorList.Length; ii++ )
		{
			MBMutator mutator = mutatorList[ ii ].GetComponent<MBMutator>();
			
			if( mutator != null )
			{
				mutators.Add( mutator );
			}
		}
		mutatorComponentList = mutators.ToArray();
	}
	
	public override void StartState()
	{
		base.StartState();
		
		curWave = 0;
		
		wavePending = true;
		
		// get notification of dropped items, extra pts, etc.
		MBMessageSystem.Subscribe<MBMessageObjectDropped>( new PVMessageHandler<MBMessageObjectDropped>( OnObjectDropped ) );
		MBMessageSystem.Subscribe<MBMessageCut>( new PVMessageHandler<MBMessageCut>( OnObjectCut ) );
		
		// start any mutators flagged to start ASAP
		foreach( MBMutator mutator in mutatorComponentList )
		{
			if( mutator.startImmediately )
			{
				mutator._Start();
			}
		}
		
		// unpause game and begin handling input
		MBGameManager.Instance().audio.Play();
				
		// UIHandler takes input while this state runs; StopState pops it.
		PVUIManager.Instance().PushOnPushDelegate( UIHandler );
		
		pauseBtnObj.active = true;
		pauseBtn.Display();
	}
	
	public override void StopState()
	{	
		base.StopState();
		
		Cleanup();
		
		// Items still in flight are queued back to the pool so none carry over past this state.
		if( waveItems.Count > 0 )
		{
			foreach( GameObject go in waveItems )
			{
				ObjectPoolManager.QueueDestroyPooled( go );
			}

			waveItems.Clear();
		}
		
		foreach( MBMutator mutator in mutatorComponentList )
		{
			mutator._Stop();
		}
	
		System.GC.Collect();

		PVUIManager.Instance().PopOnPushDelegate();
		
		pauseBtn.Cleanup();		
	}
	
	public override void PauseState()
	{
		pauseBtn.Visible = false;
		
		base.PauseState();
			
		// pause audio
		if( audio.isPlaying )
		{
			audio.Pause();
		}
	}
	
	public override void ResumeState()
	{
		pauseBtn.Visible = true;
		
		base.ResumeState();
			
		// resume audio
		if( audio.clip != null )
		{
			audio.Play();
		}
	}
	
	protected void Cleanup()
	{
		MBMessageSystem.Unsubscribe<MBMessageObjectDropped>( new PVMessageHandler<MBMessageObjectDropped>( OnObjectDropped ) );
		MBMessageSystem.Unsubscribe<MBMessageCut>( new PVMessageHandler<MBMessageCut>( OnObjectCut ) );
	}
	
	/// <summary>
	/// Root cuts end tracking of that item; other cuts only raise numItemsCut.
	/// </summary>
	protected virtual void OnObjectCut( PVMessage msg )
	{
		MBMessageCut cutMsg = msg as MBMessageCut;
		if( cutMsg != null )
		{
			if( cutMsg.IsRoot )
			{
				TrackObjects( cutMsg.Obj );
			}
			else
			{
				numItemsCut++;		
			}
		}
	}
	
	protected virtual void OnObjectDropped( PVMessage msg )
	{
		MBMessageObjectDropped dropMsg = msg as MBMessageObjectDropped;
		if( dropMsg != null )
		{
			// Drops of root items or whammies end tracking; other dropped objects are ignored.
			if (dropMsg.IsRoot || dropMsg.IsWhammy)
			{
				TrackObjects( dropMsg.Obj );
			}
		}
	}
	
	protected void TrackObjects( GameObject obj )
	{
		// Remove returns false when the object was not tracked, for example after a timeout
		// cleared the list; the line printed then gives its name and the remaining count.
		bool objRemoved = waveItems.Remove( obj );
		if( !objRemoved )
			print( string.Format( "**************** {0} {1}", obj.name, waveItems.Count ) );
	}
	
	protected void OnPause()
	{
		gameManager.PushState( "ScreenPause" );
	}
	
	protected void SetLauncherVelocities( float minV, float maxV )
	{
		foreach( GameObject launcherObj in dbgLauncher )
		{
			MBLauncher launcher = launcherObj.GetComponent<MBLauncher>();
			
			launcher.muzzleVelocityMin = minV;
			launcher.muzzleVelocityMax = maxV;
		}
	}
	
	protected void StartGame()
	{
		StartCoroutine( GameSequence() );
	}
	
	// child-specific game sequencer loop
	protected virtual IEnumerator GameSequence()
	{
		yield return null;
	}
	
	// process an act's worth of waves
	protected IEnumerator DoAct( string[][] inActCmds )
	{	
		curActCmds = inActCmds;

		curWave = 0;
		
		print( "===== Act start!" );
		while( curWave < curActCmds.Length )
		{							
			// start and wait for wave completion
			timeoutDeadline = float.PositiveInfinity;
			// StartCoroutine runs ProcessCommandString up to its first yield at once, so
			// wavePending is already true when the loop below first checks it.
			StartCoroutine( DoWave( curWave ) );
			while( wavePending || waveItems.Count > 0 )
			{
				// On timeout, the leftover names are printed and the list is cleared without
				// recycling the items, so the act moves on.
				if( useTimeout && Time.time >= timeoutDeadline )
				{
					print( string.Format( "===== wave timed out.  Items remaining: {0}", waveItems.Count ) );
					foreach( GameObject item in waveItems )
					{
						print( item.name );
					}
					print( "=====" );

					timeoutDeadline = float.PositiveInfinity;
					waveItems.Clear();
					break;
				}
				
				yield return null;
			}
			
			curWave++;
			
			yield return new WaitForSeconds( wavePause );
		}
		
		print( "===== Act end!" );		
	}
	
	protected IEnumerator DoWave( int wave )
	{
		// optional random element for each wave
		string[] curSet = curActCmds[ wave ];
		// Random.Range on ints excludes the top, so any option can be chosen; with three options,
		// index is 0, 1 or 2.
		int index = Random.Range( 0, curSet.Length);		
		
		print( string.Format( "===== DoWave #{0}/{2} ({1})", curWave, curSet[ index ], index ) );
		yield return StartCoroutine( ProcessCommandString( curSet[ index ] ) );
	}
	
	protected IEnumerator ProcessCommandString( string inCmd )
	{					
		wavePending = true;
		isBonusWave = false;
		
		numRootItems = 0;
		numItemsCut = 0;
		
		int cmdPos = 0;
		// Example: "1,2 X" fires launcher 1, waits shortPause, fires launcher 2, waits tinyPause,
		// then fires a whammy from a random launcher.
		while( cmdPos < inCmd.Length )
		{
			char curChar = inCmd[ cmdPos ];
			
			// Digits are one-based, so '3' fires launcherData[2]. waveItems.Count before the add,
			// the item's position in the list, is passed to Fire.
			if( char.IsDigit( curChar ) )
			{
				// NOTE: current launchers are "dressed" from 1-4, but our internal system assumes 0-3
				int launcherNum = (curChar - '0') - 1;
				GameObject launched = launcherData[ launcherNum ].Fire( ChooseAmmoPrefab(), waveItems.Count );

				waveItems.Add( launched );
			}
			else if( curChar == spawnAtRandomLauncherChar )
			{
				int launcherNum = Random.Range( 0, launcherData.Length );
				GameObject launched = launcherData[ launcherNum ].Fire( ChooseAmmoPrefab(), waveItems.Count );
						
				waveItems.Add( launched );
			}
			else if( curChar == spawnWhammyChar )
			{				
				int launcherNum = Random.Range( 0, launcherData.Length );
				GameObject launched = launcherData[ launcherNum ].Fire( whammyObject, waveItems.Count );
	
				waveItems.Add( launched );			
			}
			else if( curChar == spawnAnyChar )
			{
				int launcherNum = Random.Range (0, launcherData.Length );
				// A coin flip between random ammo and the whammy; only the ammo branch raises
				// numRootItems.
				GameObject launched = ( Random.Range(0, 2) == 0 ? 
					launcherData[ launcherNum ].Fire( ChooseAmmoPrefab(), waveItems.Count ) :
					launcherData[ launcherNum ].Fire( whammyObject, waveItems.Count ) );
	
				waveItems.Add( launched );			
			}
			else if( curChar == tinyPauseChar )
			{
				yield return new WaitForSeconds( tinyPause );
			}
			else if( curChar == shortPauseChar )
			{
				yield return new WaitForSeconds( shortPause );
			}
			else if( curChar == medPauseChar )
			{
				yield return new WaitForSeconds( medPause );
			}
			else if( curChar == longPauseChar )
			{
				yield return new WaitForSeconds( longPause );
			}
			else // it's something unknown
			{
				ProcessUnknownCommand( curChar );
			}
			
			cmdPos++;
		}
		
		// wait until ready to move onto the next wave
		wavePending = false;
		// From here DoAct waits only for waveItems to empty, or for this deadline when useTimeout
		// is set.
		timeoutDeadline = Time.time + timeoutLength;		
	}

	/// <summary>
	/// Virtual, so subclasses can give extra characters a meaning; the base only prints them and
	/// moves on.
	/// </summary>
	protected virtual void ProcessUnknownCommand( char c )
	{
		print( string.Format( "unknown character {0}", c ) );
	}

	/// <summary>
	/// Also counts the pick in numRootItems, so each call stands for one launched ammo item.
	/// </summary>
	protected GameObject ChooseAmmoPrefab()
	{
		numRootItems++;
		
		int ammoIndex = Random.Range( 0, ammoList.Length );
				
		return ammoList[ ammoIndex ];
	}
	
	protected void SetMutatorDelegates( MBMutator.OnScoreChange scoreDelegate, MBMutator.OnMutatorEnd endDelegate )
	{
		foreach( MBMutator mutator in mutatorComponentList )
		{
			mutator.SetDelegates( scoreDelegate, endDelegate );
		}
	}
	
	/// <summary>
	/// Matches the mutator's object name and returns the first hit, or null when none matches.
	/// </summary>
	protected MBMutator FindMutator( string inName )
	{
		foreach( MBMutator mutator in mutatorComponentList )
		{
			if( mutator.name == inName )
			{
				return mutator;
			}
		}

		return null;
	}
}
