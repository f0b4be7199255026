/*
 * Builds the scenes for two levels in code. Main keeps the last command-line argument that does
 * not start with "--" as the starting state, then passes BuildSplash and BuildGame to Player.Run.
 * BuildGame assembles the manager object, the sprite managers, two cameras, the prefabs, the scene
 * objects, the mutators, the screens and the game modes, and ends by giving the game manager its
 * ordered list of states. Prefabs are recorded both with Player.AddResource and in the prefabs
 * dictionary, and later steps look them up there by path, so a prefab must be registered before
 * anything that names it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The program's start: builds the two levels the scripts expect (0: the splash, 1: the game) and hands
/// them to the player. Its one argument is MBGameManager.initialState (e.g. ScreenDeveloper).
/// Art and sound are blank placeholders; sprites are looked up in Resources/SpriteMap.txt.
/// </summary>
public static class GameStart
{
	/// <summary>
	/// Layer of every object made through Sprite and Text, the sprite managers and the other GUI
	/// objects here. The main camera's culling mask leaves it out and the GUI camera's mask takes
	/// it in.
	/// </summary>
	const int guiLayer = 12;
	/// <summary>
	/// Used only by the trigger sphere under the cat.
	/// </summary>
	const int repulsorLayer = 11;

	/// <summary>
	/// Set by Main before Player.Run and copied into the game manager when BuildGame runs. It stays
	/// empty if every argument starts with "--".
	/// </summary>
	static string initialState = "";
	/// <summary>
	/// Keyed by Resources path. Lookups use the indexer, so asking for a path that is not yet
	/// registered throws KeyNotFoundException. Registering a path twice keeps the later object.
	/// </summary>
	static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

	static int Main(string[] args)
	{
		foreach (string arg in args)
		{
			// Arguments starting with "--" are skipped here, and each other one overwrites the one
			// before, so "--flag ScreenTitle ScreenDeveloper" leaves initialState as
			// "ScreenDeveloper".
			if (!arg.StartsWith("--")) initialState = arg;
		}
		// All arguments, the state included, still go to Player.Run, and its result becomes Main's
		// return value.
		return Player.Run(args, BuildSplash, BuildGame);
	}

	static void BuildSplash()
	{
		// The splash level holds just this one object, at the origin on layer 0.
		Obj("Splash", null, 0, 0).AddComponent<MBScreenPVSplash>().loadTexture = new Texture2D(960, 640);
	}

	//	Helpers

	static GameObject Obj(string name, Transform parent, float x, float y, float z = 0f, int layer = 0)
	{
		GameObject go = new GameObject(name);
		go.layer = layer;
		go.transform.parent = parent;
		// The position is set after the parent, so x, y and z are world coordinates even for a
		// child object.
		go.transform.position = new Vector3(x, y, z);
		return go;
	}

	static AudioClip Clip(string name, float length)
	{
		return new AudioClip(name, length);
	}

	static AudioSource Audio(GameObject go, AudioClip clip)
	{
		// The clip may be null; the drop mutator and the results screen get a source without one.
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = clip;
		return source;
	}

	static T Sprite<T>(string name, Transform parent, string spriteName, float x, float y, float w, float h) where T : MBGuiSprite
	{
		// Every sprite goes on guiLayer at z 0, so only the GUI camera draws it.
		T sprite = Obj(name, parent, x, y, 0f, guiLayer).AddComponent<T>();
		sprite.spriteName = spriteName;
		sprite.sizeW = w;
		sprite.sizeH = h;
		return sprite;
	}

	static GameObject Button(string label, Transform parent, string pushMessage, string spriteName, float x, float y, float w = 0.4f, float h = 0.1f)
	{
		// Buttons start on PVUIManager.guiElementNoInputLayer, one of the three layers hidden from
		// the main camera.
		GameObject go = Obj(label, parent, x, y, 0f, PVUIManager.guiElementNoInputLayer);
		PVUIElementSpriteButton button = go.AddComponent<PVUIElementSpriteButton>();
		button.pushMessage = pushMessage;
		// The same sprite fills all four state slots, so the button looks alike in every state.
		button.stateSprites = new string[] { spriteName, spriteName, spriteName, spriteName };
		button.sizeW = w;
		button.sizeH = h;
		button.buttonCollider = PVUIElementSpriteButton.ColliderShape.Rectangle;
		return go;
	}

	static GameObject Prefab(string path, GameObject go)
	{
		// Recorded in both places: in Player's resources under the path, and in the local
		// dictionary used by the lookups below.
		Player.AddResource(path, go);
		prefabs[path] = go;
		return go;
	}

	static GameObject Body(string name, int layer, string tag, float radius)
	{
		// Bodies start at the origin with no parent. The sphere collider and a default Rigidbody
		// make them take part in physics.
		GameObject go = Obj(name, null, 0, 0, 0, layer);
		go.tag = tag;
		go.AddComponent<SphereCollider>().radius = radius;
		go.AddComponent<Rigidbody>();
		return go;
	}

	static MBCutable Cutable(GameObject go, int points, string deathEffect)
	{
		MBCutable cutable = go.AddComponent<MBCutable>();
		cutable.pointValue = points;
		// The effect name is joined to "Prefabs/Particles/", so "Particle Globs" gives
		// "Prefabs/Particles/Particle Globs", which Particle must already have registered.
		cutable.deathEffect = prefabs["Prefabs/Particles/" + deathEffect];
		return cutable;
	}

	static GameObject Piece(string path, string tag, int points)
	{
		// Substring(8) drops "Prefabs/", so "Prefabs/Bacon" names the object "Bacon". Pieces are
		// smaller bodies (radius 0.5) on the meat layer, and each dies with the meat particle.
		GameObject go = Body(path.Substring(8), MBGameManager.meatLayer, tag, 0.5f);
		Cutable(go, points, "ParticleSpriteMeat");
		return Prefab(path, go);
	}

	static GameObject Critter(string path, string tag, string effect, string left, string right)
	{
		// Critters get radius 0.8 on the critter layer and score no points themselves. They are
		// marked as roots whose spawn list names a left and a right piece; both pieces must
		// already be registered, because Spawn looks them up.
		GameObject go = Body(path.Substring(8), MBGameManager.critterLayer, tag, 0.8f);
		MBCutable cutable = Cutable(go, 0, effect);
		cutable.isRoot = true;
		cutable.spawnList = new MBSpawnData[] { Spawn("left", left), Spawn("right", right) };
		return Prefab(path, go);
	}

	static MBSpawnData Spawn(string hardpoint, string path)
	{
		MBSpawnData data = new MBSpawnData();
		data.hardpoint = hardpoint;
		data.prefab = prefabs[path];
		return data;
	}

	static void Popup(string path, string spriteName, bool rotate)
	{
		// Substring(12) drops "Prefabs/GUI/", so "Prefabs/GUI/Popup3" gives "Popup3". Every popup
		// is 0.15 by 0.1.
		MBGUIPopUpIcon popup = Sprite<MBGUIPopUpIcon>(path.Substring(12), null, spriteName, 0, 0, 0.15f, 0.1f);
		popup.rotateWhenOutOfBounds = rotate;
		Prefab(path, popup.gameObject);
	}

	static void Particle(string path, string spriteName)
	{
		// Substring(18) drops "Prefabs/Particles/", so "Prefabs/Particles/Particle Stars" gives
		// "Particle Stars".
		MBGuiSpriteAnimated anim = Sprite<MBGuiSpriteAnimated>(path.Substring(18), null, spriteName, 0, 0, 0.1f, 0.1f);
		// A single row of four frames at 30 per second, so one pass over the four frames takes
		// 4/30, about 0.13 seconds.
		anim.framerate = 30f;
		anim.rows = 1;
		anim.columns = 4;
		anim.numFrames = 4;
		anim.cycles = 1;
		Prefab(path, anim.gameObject);
	}

	static void Shell(MBScreenShell shell, string headerSprite, params GameObject[] buttons)
	{
		Transform t = shell.transform;
		// Header and footer hang under the shell. The buttons keep the order given, which matters
		// where an index is read: the title screen's waggleButton takes element 0.
		shell.header = Sprite<MBGuiSprite>("Header", t, headerSprite, 0.75f, 1.125f, 1.0f, 0.25f).gameObject;
		shell.footer = Sprite<MBGuiSprite>("Footer", t, "footer", 0.75f, -0.05f, 1.5f, 0.1f).gameObject;
		shell.buttonList = buttons;
	}

	static MBScoreBoard ScoreBoard(string name, float y, GameObject font)
	{
		GameObject board = Obj(name, null, 0.14f, y, 0f, guiLayer);
		// Only the name "BestScore" gets the best icon; any other name gets the score icon. Icon
		// and text sit at the board's own position, x 0.14 and the given y.
		Sprite<MBGuiPulseSprite>("Icon", board.transform, name == "BestScore" ? "best_icon" : "score_icon", 0.14f, y, 0.06f, 0.06f);
		Text("Text", board.transform, font, 0.14f, y);
		return board.AddComponent<MBScoreBoard>();
	}

	static PVSpriteText Text(string name, Transform parent, GameObject font, float x, float y)
	{
		PVSpriteText text = Obj(name, parent, x, y, 0f, guiLayer).AddComponent<PVSpriteText>();
		text.fontObj = font;
		return text;
	}

	//	Level 1

	static void BuildGame()
	{
		// project physics setting: fresh pieces (layer 0) are not cut by the blade
		Physics.IgnoreLayerCollision(0, MBGameManager.sliceLayer);

		// Only three short clips and the music are made here. The single "sound" clip is reused
		// below for many effects.
		AudioClip music = Clip("music", 120f), click = Clip("click", 0.1f), sound = Clip("sound", 0.5f);
		AudioClip[] sounds = new AudioClip[] { sound };

		GameObject manager = Obj("GameManager", null, 0, 0);
		// Tagged "GameManager". This one object carries the resolution, UI, game, stats, spawn and
		// player components, plus an AudioSource with the click sound.
		manager.tag = "GameManager";
		MBResolutionManager resolution = manager.AddComponent<MBResolutionManager>();
		manager.AddComponent<PVUIManager>();
		MBGameManager gameManager = manager.AddComponent<MBGameManager>();
		manager.AddComponent<MBStatsManager>();
		manager.AddComponent<PVSpawnManager>();
		MBPlayer player = manager.AddComponent<MBPlayer>();
		Audio(manager, click);
		gameManager.initialState = initialState;
		// This skin is also given to the order mode's timer.
		gameManager.skin = new GUISkin();

		GameObject[] spriteManagers = new GameObject[5];
		// Five managers, each with its own material and 1024×1024 texture. The same array goes to
		// both the game manager and the resolution manager, and the score font uses element 0.
		for (int i = 0; i < spriteManagers.Length; i++)
		{
			spriteManagers[i] = Obj("SpriteManager" + i, null, 0, 0, 0, guiLayer);
			Material atlas = new Material();
			atlas.mainTexture = new Texture2D(1024, 1024);
			spriteManagers[i].AddComponent<PVMappedSpriteManager>().material = atlas;
		}
		gameManager.spriteManagers = spriteManagers;
		resolution.spriteManagerObjs = spriteManagers;

		GameObject mainCam = Obj("Main Camera", null, 0, 0, 0);
		mainCam.tag = "MainCamera";
		Camera cam = mainCam.AddComponent<Camera>();
		cam.orthographic = true;
		cam.orthographicSize = 10f;
		// The main camera sees every layer except guiLayer and the two PVUIManager GUI element
		// layers.
		cam.cullingMask = ~((1 << guiLayer) | (1 << PVUIManager.guiElementInputLayer) | (1 << PVUIManager.guiElementNoInputLayer));
		mainCam.AddComponent<AudioListener>();
		GameObject guiCam = Obj("GUICamera", null, 0.75f, 0.5f, -10f);
		Camera gcam = guiCam.AddComponent<Camera>();
		gcam.orthographic = true;
		// An orthographic size of 0.5 is half the view height, so with the camera at y 0.5 it sees
		// y from 0 to 1. On a 3:2 screen such as 960×640 its width is 1.5, centred on x 0.75, so x
		// runs from 0 to 1.5, the range the GUI positions below use.
		gcam.orthographicSize = 0.5f;
		// Read back after the main mask is set. Its complement is exactly those three GUI layers,
		// so no layer is drawn by both cameras.
		gcam.cullingMask = ~mainCam.camera.cullingMask;
		gameManager.guiCamObj = guiCam;

		// Art placeholders the hi-res paths load
		Player.AddResource("Sprites@2x/AchievementBanner@2x", new Texture2D(512, 64));
		Player.AddResource("Sprites@2x/TutorialChef@2x", new Texture2D(256, 256));
		Font chefFont = new Font();
		chefFont.name = "TutorialFont";
		// The font is named TutorialFont, the same name given to the tutorial text's font further
		// down.
		Player.AddResource("Sprites@2x/TutorialFont@2x", chefFont);

		// Prefabs, registered under their Resources paths
		Particle("Prefabs/Particles/Particle Globs", "particle_globs");
		Particle("Prefabs/Particles/ParticleSpritePig", "particle_pig");
		Particle("Prefabs/Particles/ParticleSpriteChicken", "particle_chicken");
		Particle("Prefabs/Particles/ParticleSpriteMeat", "particle_meat");
		Particle("Prefabs/Particles/Particle Stars", "particle_stars");
		// Pieces come after the particles because Cutable looks up their meat death effect. They
		// come before the critters because Spawn looks up each piece by path.
		Piece("Prefabs/Sausage01", "sausage", 2);
		Piece("Prefabs/Bacon", "bacon", 1);
		Piece("Prefabs/Egg", "whole_egg", 2);
		Piece("Prefabs/Egg_Broken", "fried_egg", 1);
		// Pig and chicken are kept as locals because every game mode's ammo list holds them. A
		// pig's left and right hardpoints spawn sausage and bacon; a chicken's spawn a whole egg
		// and a broken one.
		GameObject pig = Critter("Prefabs/Pig01", "pig", "ParticleSpritePig", "Prefabs/Sausage01", "Prefabs/Bacon");
		GameObject chicken = Critter("Prefabs/Chicken", "chicken", "ParticleSpriteChicken", "Prefabs/Egg", "Prefabs/Egg_Broken");

		// The cat is built by hand rather than with Critter, so it has no spawn list and is not a
		// root, but it is marked as the whammy.
		GameObject cat = Body("Cat", MBGameManager.critterLayer, "cat", 0.8f);
		// The repulsor is a child on repulsorLayer at the cat's position. Its trigger sphere of
		// radius 2 reaches well beyond the cat's own collider of 0.8.
		GameObject repulsor = Obj("Repulsor", cat.transform, 0, 0, 0, repulsorLayer);
		SphereCollider field = repulsor.AddComponent<SphereCollider>();
		field.isTrigger = true;
		field.radius = 2f;
		repulsor.AddComponent<MBWhammyRepulsor>();
		Cutable(cat, 0, "Particle Globs").isWhammy = true;
		Prefab("Prefabs/Cat", cat);

		// Only the drop arrow and the whammy marker rotate when out of bounds; the combo popups do
		// not.
		Popup("Prefabs/GUI/DropArrow", "drop_arrow", true);
		Popup("Prefabs/GUI/WhammyMarker", "whammy_marker", true);
		Popup("Prefabs/GUI/Popup3", "popup_3", false);
		Popup("Prefabs/GUI/Popup4", "popup_4", false);
		Popup("Prefabs/GUI/Popup5", "popup_5", false);
		Popup("Prefabs/GUI/PopupMax", "popup_max", false);
		Popup("Prefabs/GUI/PopupMakinBacon", "popup_bacon", false);
		Prefab("Prefabs/GUI/SliceBasic", Sprite<MBGuiSpriteSlice>("SliceBasic", null, "slice", 0, 0, 0.2f, 0.05f).gameObject);
		Prefab("Prefabs/GUI/Splatter01", Sprite<MBGuiSplatter>("Splatter01", null, "splatter", 0, 0, 0.2f, 0.2f).gameObject);

		GameObject roach = Body("Roach", MBGameManager.roachLayer, "roach", 0.8f);
		// Kinematic and without gravity, the roach is not moved by the physics engine.
		roach.rigidbody.isKinematic = true;
		roach.rigidbody.useGravity = false;
		Cutable(roach, 0, "Particle Globs").isRoot = true;
		roach.AddComponent<Animation>();
		// Three empty clips, registered under the names idle, popup and popdown.
		foreach (string clip in new string[] { "idle", "popup", "popdown" }) roach.animation.AddClip(new AnimationClip(), clip);
		roach.AddComponent<MBBehaviorRoach>().missClips = sounds;
		Prefab("Prefabs/Roach", roach);

		GameObject audioSource = Obj("AudioSource", null, 0, 0);
		audioSource.AddComponent<MBAudioSource>();
		// Kept both as a registered prefab and as the game manager's audio source prefab.
		gameManager.audioSourcePrefab = Prefab("Prefabs/AudioSource", audioSource);

		GameObject swipe = Obj("Swipe", null, 0, 0, 0, MBGameManager.sliceLayer);
		MBSwipe blade = swipe.AddComponent<MBSwipe>();
		blade.sliceImg = prefabs["Prefabs/GUI/SliceBasic"];
		blade.audioClips = new AudioClip[] { Clip("knife", 0.2f) };
		// A kinematic rigidbody lets the swipe be moved from code while its trigger still reports
		// overlaps with other colliders. The box is 1 by 1 and 20 deep along z.
		swipe.AddComponent<Rigidbody>().isKinematic = true;
		BoxCollider edge = swipe.AddComponent<BoxCollider>();
		edge.isTrigger = true;
		edge.size = new Vector3(1f, 1f, 20f);
		player.swipePrefab = Prefab("Prefabs/Swipe", swipe);

		GameObject creditsLine = Obj("CreditsLine", null, 0, 0, 0, guiLayer);
		creditsLine.AddComponent<GUIText>();
		// Registered under the path with MBResolutionManager.highresSuffix appended.
		Prefab("Prefabs/GUI/CreditsLine" + MBResolutionManager.highresSuffix, creditsLine);

		// Scene objects the scripts look up
		GameObject notifier = Obj("AchievementNotification", null, 0.5f, -0.05f, 0f, guiLayer);
		notifier.AddComponent<GUIText>();
		notifier.AddComponent<GUITexture>().texture = new Texture2D(256, 32);
		// The texture names match the resource names registered above: AchievementBanner here,
		// TutorialChef and TutorialFont below.
		notifier.guiTexture.texture.name = "AchievementBanner";
		notifier.AddComponent<MBAchievementNotification>();

		GameObject chef = Obj("TutorialChef", null, -0.3f, 0.3f, 0f, guiLayer);
		chef.AddComponent<GUITexture>().texture = new Texture2D(128, 128);
		chef.guiTexture.texture.name = "TutorialChef";
		GameObject chefText = Obj("TutorialText", chef.transform, -0.2f, 0.45f, 0f, guiLayer);
		chefText.AddComponent<GUIText>().font = new Font();
		chefText.guiText.font.name = "TutorialFont";
		chef.AddComponent<MBTutorialChef>().textObj = chefText;
		// Deactivated together with its text child, so the chef starts hidden. The tutorial
		// mutators keep references to both.
		chef.SetActiveRecursively(false);

		GameObject font = Obj("ScoreFont", null, 0, 0, 0, guiLayer);
		PVSpriteFont spriteFont = font.AddComponent<PVSpriteFont>();
		spriteFont.spriteManagerObj = spriteManagers[0];
		spriteFont.fontPrefix = "font_";

		GameObject[] launchers = new GameObject[7];
		for (int i = 0; i < launchers.Length; i++)
		{
			// Seven launchers spaced 3 apart at y -9.5 and z 21: x = -9 + 3i gives -9, -6, up to
			// 9.
			launchers[i] = Obj("Launcher" + (i + 1), null, -9f + 3f * i, -9.5f, 21f);
			launchers[i].AddComponent<MBLauncher>();
		}
		GameObject[] roachLaunchers = new GameObject[6];
		for (int i = 0; i < roachLaunchers.Length; i++)
		{
			// Six bare positions with no component. x = -10 + 4i runs from -10 to 10, and y is 4
			// for even i and -2 for odd i, so i = 3 gives (2, -2, 20).
			roachLaunchers[i] = Obj("RoachLauncher" + (i + 1), null, -10f + 4f * i, i % 2 == 0 ? 4f : -2f, 20f);
		}
		GameObject region = Obj("CleanupRegion", null, 0f, 10f, 25f);
		BoxCollider regionBox = region.AddComponent<BoxCollider>();
		regionBox.isTrigger = true;
		// Centred at (0, 10, 25), the box spans x -40 to 40, y -11 to 31 and z 5 to 45, which
		// holds every launcher and roach launcher above.
		regionBox.size = new Vector3(80f, 42f, 40f);
		region.AddComponent<MBCleanupRegion>();

		MBScoreBoard scoreBoard = ScoreBoard("ScoreBoard", 0.98f, font);
		MBScoreBoard bestScore = ScoreBoard("BestScore", 0.9f, font);
		GameObject pauseBtn = Button("Pause", null, "OnPause", "btn_pause", 0.06f, 0.8f, 0.08f, 0.08f);
		// The pause button starts inactive.
		pauseBtn.active = false;

		// Mutators, found by name
		GameObject dropObj = Obj("MutatorDrop", null, 1.48f, 0.98f, 0f, guiLayer);
		MBMutatorDrop drop = dropObj.AddComponent<MBMutatorDrop>();
		Audio(dropObj, null);
		drop.dropArrow = prefabs["Prefabs/GUI/DropArrow"];
		drop.whammyMarker = prefabs["Prefabs/GUI/WhammyMarker"];
		// One clip serves for strike, recovery and no strikes.
		drop.strikeSound = drop.recoverySound = drop.noStrikesSound = sound;
		drop.strikeObjs = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			// Three strike sprites, all at the GUI origin, each switching between an off sprite
			// and an on sprite.
			MBGuiPulseSprite strike = Sprite<MBGuiPulseSprite>("Strike" + i, null, "strike_off", 0, 0, 0.08f, 0.08f);
			strike.stateSprites = new string[] { "strike_off", "strike_on" };
			drop.strikeObjs[i] = strike.gameObject;
		}

		MBMutatorCombo combo = Obj("MutatorCombo", null, 0, 0).AddComponent<MBMutatorCombo>();
		// Popups in the order 3, 4, 5 and max.
		combo.comboPopupPrefabs = new GameObject[] { prefabs["Prefabs/GUI/Popup3"], prefabs["Prefabs/GUI/Popup4"], prefabs["Prefabs/GUI/Popup5"], prefabs["Prefabs/GUI/PopupMax"] };
		combo.makinBaconPopupPrefab = prefabs["Prefabs/GUI/PopupMakinBacon"];
		combo.makinBaconParticlePrefab = prefabs["Prefabs/Particles/Particle Stars"];

		// Two roach managers: the strike one belongs to the classic mutators, and the counting one
		// is used only by the roach mode. Both share the roach prefab, the six roach launchers,
		// the splatter and every clip list.
		MBRoachManager strikeRoaches = Obj("RoachManager2", null, 0, 0).AddComponent<MBRoachManagerStrike>();
		MBRoachManagerInspector roachCounter = Obj("RoachManager", null, 0, 0).AddComponent<MBRoachManagerInspector>();
		roachCounter.startImmediately = false;
		foreach (MBRoachManager roaches in new MBRoachManager[] { strikeRoaches, roachCounter })
		{
			roaches.roachPrefab = roach;
			roaches.launchers = roachLaunchers;
			roaches.splatterPrefabs = new GameObject[] { prefabs["Prefabs/GUI/Splatter01"] };
			roaches.splatterClips = roaches.onScreenClipsNormal = roaches.onScreenClipsWorried = roaches.onScreenClipsAlarmed = sounds;
		}

		// The four arrays are read by index: entry i gives the object name, the text and the
		// component type. Entry 1, the slice tutorial, later gets a second text.
		string[] tutorialNames = { "MutatorTutorialDone", "MutatorTutorialSlice", "MutatorTutorialRoach", "MutatorTutorialWhammy" };
		string[] tutorialTexts = { "", "Slice the critters!", "", "Don't cut the cats!\nLet them drop." };
		System.Type[] tutorialTypes = { typeof(MBMutatorTutorial), typeof(MBMutatorTutorialSlice), typeof(MBMutatorTutorialRoach), typeof(MBMutatorTutorialWhammy) };
		GameObject[] tutorialMutators = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			tutorialMutators[i] = Obj(tutorialNames[i], null, 0, 0);
			// AddComponent with a Type returns a Component, so each listed type must derive from
			// MBMutatorTutorial for this cast to succeed.
			MBMutatorTutorial tutorial = (MBMutatorTutorial)tutorialMutators[i].AddComponent(tutorialTypes[i]);
			tutorial.startImmediately = false;
			tutorial.tutorialChar = chef;
			tutorial.tutorialGuiTextObj = chefText;
			tutorial.tutorialText = tutorialTexts[i];
		}
		((MBMutatorTutorialSlice)tutorialMutators[1].GetComponent<MBMutatorTutorial>()).secondText = "Now slice the pieces!";

		GameObject[] classicMutators = { dropObj, combo.gameObject, strikeRoaches.gameObject };
		// Every mutator starts inactive, the roach counter included. The game modes receive them
		// through their mutator lists.
		foreach (GameObject mutator in classicMutators) mutator.active = false;
		roachCounter.gameObject.active = false;
		foreach (GameObject mutator in tutorialMutators) mutator.active = false;

		// The states, named as they are pushed
		GameObject title = Obj("ScreenTitle", null, 0, 0);
		GameObject titleMusic = Obj("TitleMusic", null, 0, 0);
		// The title music loops and is also shared as musicObj with the new game screen.
		Audio(titleMusic, music).loop = true;
		MBScreenTitle titleScreen = title.AddComponent<MBScreenTitle>();
		titleScreen.musicObj = titleMusic;
		Shell(titleScreen, "title_header",
			Button("New Game", title.transform, "OnNewGame", "btn_newgame", 0.75f, 0.62f),
			Button("Achievements", title.transform, "OnAchievements", "btn_achievements", 0.3f, 0.22f),
			Button("Leaderboards", title.transform, "OnLeaderboards", "btn_leaderboards", 1.2f, 0.22f),
			Button("Tutorial", title.transform, "OnTutorial", "btn_tutorial", 0.75f, 0.5f),
			Button("Credits", title.transform, "OnPV", "btn_credits", 0.75f, 0.38f),
			Button("Facebook", title.transform, "OnFacebook", "btn_facebook", 0.08f, 0.2f, 0.1f, 0.1f),
			Button("Twitter", title.transform, "OnTwitter", "btn_twitter", 1.42f, 0.2f, 0.1f, 0.1f));
		// This is the first button given to Shell, New Game.
		titleScreen.waggleButton = titleScreen.buttonList[0];

		GameObject newGame = Obj("ScreenNewGame", null, 0, 0);
		MBScreenNewGame newGameScreen = newGame.AddComponent<MBScreenNewGame>();
		newGameScreen.musicObj = titleMusic;
		Shell(newGameScreen, "newgame_header",
			Button("Classic", newGame.transform, "OnClassicGame", "btn_classic", 0.75f, 0.6f),
			Button("Coming Soon", newGame.transform, "OnTBA", "btn_soon", 0.75f, 0.45f),
			Button("Back", newGame.transform, "OnBack", "btn_back", 0.15f, 0.2f, 0.2f, 0.1f));

		GameObject credits = Obj("ScreenCredits", null, 0, 0);
		MBScreenCredits creditsScreen = credits.AddComponent<MBScreenCredits>();
		// An explicit cast of a null result is null, so a missing Credits asset leaves creditsTxt
		// null rather than throwing.
		creditsScreen.creditsTxt = (TextAsset)Resources.Load("Credits", typeof(TextAsset));
		creditsScreen.prefabName = "Prefabs/GUI/CreditsLine";
		Shell(creditsScreen, "credits_header",
			Button("Back", credits.transform, "OnBack", "btn_back", 0.15f, 0.2f, 0.2f, 0.1f),
			Button("Studio", credits.transform, "OnPV", "btn_studio", 1.35f, 0.2f, 0.2f, 0.1f));

		GameObject developer = Obj("ScreenDeveloper", null, 0, 0);
		developer.AddComponent<MBScreenDeveloper>();

		// Made before the game modes, which point at it; its components are added further down.
		GameObject resultsObj = Obj("ScreenResults", null, 0, 0);

		// Game modes share the launchers, the HUD and the mutators
		System.Func<string, System.Type, GameObject[], MBGameBase> mode = (name, type, mutators) =>
		{
			// Each mode object gets its own AudioSource with the music and a game component of the
			// given type, disabled until started. All modes share the launchers, pig and chicken
			// as ammo, the cat, the results screen and the pause button.
			GameObject go = Obj(name, null, 0, 0);
			Audio(go, music);
			MBGameBase game = (MBGameBase)go.AddComponent(type);
			game.dbgLauncher = launchers;
			game.ammoList = new GameObject[] { pig, chicken };
			game.whammyObject = prefabs["Prefabs/Cat"];
			game.resultsScreenObj = resultsObj;
			game.pauseBtnObj = pauseBtn;
			game.mutatorList = mutators;
			// The key is "mb_" plus the object name, such as "mb_RoachGameMode". The classic and
			// tutorial modes overwrite theirs with "mb_classic", so both carry the same name.
			game.highScoreName = "mb_" + name;
			game.enabled = false;
			// Only modes whose component is an MBGameInfinite, or derives from it, get the score
			// board and the best-score board.
			MBGameInfinite infinite = game as MBGameInfinite;
			if (infinite != null)
			{
				infinite.scoreBoardObj = scoreBoard.gameObject;
				infinite.bestScoreObj = bestScore.gameObject;
			}
			return game;
		};

		MBGameBase classic = mode("NormalGameMode", typeof(MBGameInfinite), classicMutators);
		classic.highScoreName = "mb_classic";
		List<GameObject> tutorialList = new List<GameObject>(classicMutators);
		// The tutorial mode gets the three classic mutators followed by the four tutorial ones,
		// seven in all.
		tutorialList.AddRange(tutorialMutators);
		MBGameInfiniteTutorial tutorialMode = (MBGameInfiniteTutorial)mode("NormalGameTutorial", typeof(MBGameInfiniteTutorial), tutorialList.ToArray());
		tutorialMode.highScoreName = "mb_classic";
		tutorialMode.yayAudio = tutorialMode.booAudio = tutorialMode.recoverAudio = sound;

		MBGameOrder1 order = (MBGameOrder1)mode("OrderGameMode", typeof(MBGameOrder1), new GameObject[0]);
		order.infoBox = new Rect(760, 60, 180, 120);
		// The counts are sausage, bacon, whole egg and fried egg, in Order's argument order, so
		// "Bacon and Eggs" asks for 2 bacon and 2 fried eggs.
		order.orders = new MBOrder[] { Order("Breakfast Plate", 2, 0, 1, 0), Order("Bacon and Eggs", 0, 2, 0, 2), Order("Farmer's Special", 1, 1, 1, 1) };
		PVTimer timer = order.gameObject.AddComponent<PVTimer>();
		timer.rect = new Rect(440, 10, 80, 40);
		// A 60-second timer, drawn in a pixel rectangle with the shared GUI skin.
		timer.timeLimit = 60f;
		timer.skin = gameManager.skin;

		MBGameBase roachMode = mode("RoachGameMode", typeof(MBGameRoach), new GameObject[] { roachCounter.gameObject });
		MBGameBase debugMode = mode("DebugGameMode", typeof(MBGameDebug), new GameObject[] { combo.gameObject });
		MBGameBase spawnDebug = mode("DebugGameMode2", typeof(MBGameDebug2), classicMutators);

		GameObject pause = Obj("ScreenPause", null, 0, 0);
		MBGuiSprite pauseBoard = Sprite<MBGuiSprite>("PauseBoard", pause.transform, "pause_board", 0.75f, 0.5f, 0.8f, 0.7f);
		MBScreenPause pauseScreen = pause.AddComponent<MBScreenPause>();
		// The pause buttons are set directly, without Shell, so this screen has no header or
		// footer; they hang under the board sprite.
		pauseScreen.buttonList = new GameObject[] {
			Button("Resume", pauseBoard.transform, "OnResume", "btn_resume", 0.75f, 0.65f),
			Button("Restart", pauseBoard.transform, "OnRestart", "btn_restart", 0.75f, 0.5f),
			Button("Main Menu", pauseBoard.transform, "OnMainMenu", "btn_mainmenu", 0.75f, 0.35f) };

		GameObject gameOver = Obj("ScreenGameOver", null, 0, 0);
		Sprite<MBGuiSprite>("GameOverText", gameOver.transform, "gameover_text", 0.75f, 0.5f, 0.8f, 0.2f);
		gameOver.AddComponent<MBScreenGameOver>();
		Audio(gameOver, sound);

		Transform board = Sprite<MBGuiSprite>("ResultsBoard", resultsObj.transform, "results_board", 0.75f, 0.5f, 1.0f, 0.8f).transform;
		MBScreenResults results = resultsObj.AddComponent<MBScreenResults>();
		Audio(resultsObj, null);
		results.scoreTitleObj = Sprite<MBGuiSprite>("ScoreTitle", board, "score_title", 0.75f, 0.78f, 0.4f, 0.08f).gameObject;
		// The new-high sprite sits at the same spot as the score title.
		results.newHighObj = Sprite<MBGuiPulseSprite>("NewHigh", board, "new_high", 0.75f, 0.78f, 0.4f, 0.08f).gameObject;
		results.scoreTextObj = Text("ScoreText", board, font, 0.65f, 0.66f).gameObject;
		results.bestHeaderObj = Sprite<MBGuiSprite>("BestHeader", board, "best_header", 0.75f, 0.54f, 0.3f, 0.06f).gameObject;
		results.bestTextObj = Text("BestText", board, font, 0.65f, 0.45f).gameObject;
		results.highScoreClip = results.noHighScoreClip = sound;
		results.buttonObjs = new GameObject[] {
			Button("Restart", board, "OnRestart", "btn_restart", 0.5f, 0.28f),
			Button("Main Menu", board, "OnMainMenu", "btn_mainmenu", 1.0f, 0.28f),
			Button("Leaderboard", board, "OnLeaderboard", "btn_leaderboards", 0.75f, 0.16f) };

		GameObject[] screens = { title, newGame, credits, developer, pause, gameOver, resultsObj };
		// A screen wakes with the level, idle; its children appear when it starts
		foreach (GameObject screen in screens)
		{
			// GetComponent finds each screen's state script through its MBGameState base, so every
			// screen must carry one or this line fails on null.
			screen.GetComponent<MBGameState>().enabled = false;
			// Only direct children are walked, but SetActiveRecursively also hides their
			// descendants, such as the buttons under the pause and results boards. The screen
			// object itself stays active.
			foreach (Transform child in screen.transform) child.gameObject.SetActiveRecursively(false);
		}
		// Six game modes sit between developer and pause. They are not in the screens loop because
		// each was disabled when it was made.
		gameManager.gameStates = new GameObject[] { title, newGame, credits, developer, classic.gameObject, tutorialMode.gameObject,
			order.gameObject, roachMode.gameObject, debugMode.gameObject, spawnDebug.gameObject, pause, gameOver, resultsObj };
	}

	static MBOrder Order(string name, int sausage, int bacon, int wholeegg, int friedegg)
	{
		MBOrder order = new MBOrder();
		order.orderName = name;
		order.sausage = sausage;
		order.bacon = bacon;
		order.wholeegg = wholeegg;
		order.friedegg = friedegg;
		return order;
	}
}
