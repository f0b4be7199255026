/*
 * Builds game-mode components directly in process rather than from the program's start, and checks
 * the rules they keep. Small subclasses expose protected members: Waves for the infinite mode,
 * Orders for the order mode and Rater for the roach inspector. Mode<T> wires a mode while its
 * object is inactive and activates it last. RunUntil advances the engine clock, and Level rebuilds
 * the whole level. The constructor sets the prefs file, and the message system is shared by every
 * test, so several tests process leftover messages before subscribing and unsubscribe in a finally
 * block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The rules the game modes rest on, against the classes themselves.</summary>
public class ModeRulesTests
{
	/// <summary>
	/// Exposes MBGameInfinite's wave items, root count and bonus flag, and records in unknown each
	/// character except '!' and '*' that reaches ProcessUnknownCommand, still passing every one to
	/// the base.
	/// </summary>
	class Waves : MBGameInfinite
	{
		public List<char> unknown = new List<char>();
		/// <summary>
		/// Returns the wave coroutine without running it, so the caller must start it with
		/// StartCoroutine.
		/// </summary>
		public IEnumerator Run(string cmd) { return ProcessCommandString(cmd); }
		public List<GameObject> Items { get { return waveItems; } }
		public int Roots { get { return numRootItems; } }
		public bool Bonus { get { return isBonusWave; } }
		/// <summary>
		/// Hands the cut straight to OnObjectCut, without the message queue, so no ProcessMessages
		/// call is needed for the mode to see it.
		/// </summary>
		public void Cut(GameObject obj, bool root) { OnObjectCut(new MBMessageCut(obj, root)); }
		/// <summary>
		/// The roach mutator must be set before a wave string that launches a roach, as the second
		/// half of WaveCharactersFireLaunchersPauseAndFlag does.
		/// </summary>
		public void SetRoaches(MBRoachManagerStrike roaches) { roachMutator = roaches; }
		public MBMutator Find(string name) { return FindMutator(name); }
		protected override void ProcessUnknownCommand(char c)
		{
			if (c != '!' && c != '*') unknown.Add(c);
			base.ProcessUnknownCommand(c);
		}
	}

	/// <summary>
	/// Exposes MBGameOrder1's order picking, drop handling and its completed count and flag.
	/// </summary>
	class Orders : MBGameOrder1
	{
		public void Pick() { PickRandomOrder(); }
		public void Drop(GameObject obj) { OnDropped(new MBMessageObjectDropped(obj)); }
		public int Done { get { return numOrdersComplete; } }
		public bool Complete { get { return orderComplete; } }
	}

	class Rater : MBRoachManagerInspector
	{
		// Rates a run of hit and miss roaches: the last miss ends it.
		public int Rate(int hit, int miss)
		{
			// Misses start one short of miss because the OnMiss call below delivers the last one.
			// The rating stays -1 unless the rating delegate passed to SetDelegates is called.
			hits = hit;
			misses = miss - 1;
			int rating = -1;
			SetDelegates(null, r => rating = r);
			OnMiss(null);
			return rating;
		}
	}

	/// <summary>
	/// xUnit builds a new instance for each test, so every test in this class writes prefs to the
	/// same temp file.
	/// </summary>
	public ModeRulesTests()
	{
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", Path.Combine(Path.GetTempPath(), "moderules-prefs.txt"));
	}

	/// <summary>
	/// Registers the object under "ModeRules/" plus its name through Player.AddResource, then
	/// returns it as the prefab that modes clone, which gives the "(Clone)" names in the asserts.
	/// </summary>
	static GameObject Prefab(string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		foreach (Type t in components) go.AddComponent(t);
		Player.AddResource("ModeRules/" + name, go);
		return go;
	}

	static GameObject Obj(string name, float x = 0f)
	{
		GameObject go = new GameObject(name);
		go.transform.position = new Vector3(x, 0f, 0f);
		return go;
	}

	// A game mode wired as the start wires one: launchers 1 and 2 at x -5 and 5.
	static T Mode<T>(params GameObject[] mutators) where T : MBGameBase
	{
		// A GameManager-tagged object is made only when none exists, so later calls reuse the
		// first one.
		if (GameObject.FindGameObjectWithTag("GameManager") == null) Obj("GameManager").tag = "GameManager";
		GameObject go = Obj(typeof(T).Name);
		// The mode is added and every field is set while its object is inactive, and the object is
		// activated only at the end, in the same order the start uses.
		go.active = false;
		T mode = go.AddComponent<T>();
		GameObject[] launchers = { Obj("Launcher1", -5f), Obj("Launcher2", 5f) };
		foreach (GameObject launcher in launchers) launcher.AddComponent<MBLauncher>();
		// Index 0 sits at x -5 and index 1 at x 5; the position asserts show that wave character
		// '1' fires the first and '2' the second.
		mode.dbgLauncher = launchers;
		mode.ammoList = new[] { Prefab("Ammo", typeof(Rigidbody)) };
		mode.whammyObject = Prefab("Whammy", typeof(Rigidbody));
		mode.mutatorList = mutators;
		// The results screen and pause button both point at the mode's own object, so no extra
		// objects are needed.
		mode.resultsScreenObj = mode.pauseBtnObj = go;
		if (mode is MBGameInfinite infinite) infinite.scoreBoardObj = infinite.bestScoreObj = go;
		go.active = true;
		return mode;
	}

	/// <summary>
	/// Advances the clock in 0.01 s frames, running coroutines and then invokes in each frame. A
	/// time already passed returns at once, and the clock can overshoot by up to one step.
	/// </summary>
	static void RunUntil(float time)
	{
		while (Time.time < time)
		{
			Time.frameCount++;
			Time.time += 0.01f;
			Engine.RunCoroutines();
			Engine.RunInvokes();
		}
	}

	/// <summary>
	/// A stats manager is created only when none exists. The prefs key of each named achievement is
	/// deleted so a value left by an earlier test can't count.
	/// </summary>
	static MBGameCenterManager GameCenter(params string[] freshAchievements)
	{
		if (MBStatsManager.GameCenter() == null) Obj("Stats").AddComponent<MBStatsManager>();
		foreach (string name in freshAchievements) PlayerPrefs.DeleteKey(name);
		return MBStatsManager.GameCenter();
	}

	[Fact]
	public void WaveCharactersFireLaunchersPauseAndFlag()
	{
		Waves waves = Mode<Waves>();
		float t0 = Time.time;
		waves.StartCoroutine(waves.Run("1 2,1;2.1"));
		// ' ' 0.25 s, ',' 0.3333 s, ';' 0.5 s, '.' 0.75 s
		int[] launched = new[] { 0.24f, 0.3f, 0.57f, 0.64f, 1.07f, 1.14f, 1.82f, 1.89f }.Select(t => { RunUntil(t0 + t); return waves.Items.Count; }).ToArray();
		// Trace: '1' fires at 0, ' ' waits 0.25, '2' fires at 0.25, ',' waits 0.3333, '1' fires at
		// 0.583, ';' waits 0.5, '2' fires at 1.083, '.' waits 0.75, '1' fires at 1.833. Each
		// sample time falls just before or just after one launch, giving 1, 2, 2, 3, 3, 4, 4, 5.
		Assert.Equal(new[] { 1, 2, 2, 3, 3, 4, 4, 5 }, launched);
		Assert.Equal(new[] { -5f, 5f, -5f, 5f, -5f }, waves.Items.Select(item => item.transform.position.x));
		// All five launches count as roots, and a string without '*' is not a bonus wave.
		Assert.Equal(5, waves.Roots);
		Assert.False(waves.Bonus);

		GameObject roachManager = Obj("Roaches");
		roachManager.active = false;
		MBRoachManagerStrike roaches = roachManager.AddComponent<MBRoachManagerStrike>();
		roaches.launchers = new[] { Obj("RoachLauncher", 20f) };
		roaches.roachPrefab = Prefab("Bug");
		roachManager.active = true;
		waves.SetRoaches(roaches);
		// Clearing the items makes the indices below refer only to the next wave.
		waves.Items.Clear();
		// No time is run after this start, so the asserts rely on the whole string being processed
		// in the coroutine's first step.
		waves.StartCoroutine(waves.Run("#X%!*Q"));
		// Item 2 may be either Ammo or Whammy, so it is left out here and checked on its own
		// below.
		Assert.Equal(new[] { "Ammo(Clone)", "Whammy(Clone)", "Bug(Clone)" }, waves.Items.Select(item => item.name).Where((n, i) => i != 2));
		Assert.Contains(waves.Items[2].name, new[] { "Ammo(Clone)", "Whammy(Clone)" });
		// Only ammo counts as a root: the fixed Ammo gives 1, plus 1 more if the random item was
		// Ammo.
		Assert.Equal(waves.Items[2].name == "Ammo(Clone)" ? 2 : 1, waves.Roots);
		Assert.Equal(20f, waves.Items[3].transform.position.x);
		// The '*' in the string marks the wave as a bonus wave, as the "*12" wave of the next test
		// does.
		Assert.True(waves.Bonus);
		// '#', 'X' and '%' are handled by the mode itself, so of the characters the subclass
		// records, only 'Q' reaches ProcessUnknownCommand.
		Assert.Equal(new[] { 'Q' }, waves.unknown);
	}

	[Fact]
	public void OnlyABonusWaveCutToTheLastPieceMakesBacon()
	{
		Waves waves = Mode<Waves>();
		MBGameCenterManager gameCenter = GameCenter("mb_makin_bacon");
		GameObject piece = Obj("Piece");
		List<int> bacon = new List<int>(), seen = new List<int>();
		PVMessageHandler<MBMessageMakinBacon> onBacon = msg => bacon.Add(((MBMessageMakinBacon)msg).NumItems);
		// Processing any queued messages before subscribing keeps leftovers from earlier tests out
		// of bacon.
		MBMessageSystem.Instance.ProcessMessages();
		MBMessageSystem.Subscribe(onBacon);
		try
		{
			foreach (string wave in new[] { "12", "*12" })
			{
				waves.Items.Clear();
				waves.StartCoroutine(waves.Run(wave));
				// ToArray copies the items first, because cutting them empties Items, as the
				// Assert.Empty below shows.
				foreach (GameObject critter in waves.Items.ToArray()) waves.Cut(critter, true);
				for (int i = 0; i < 4; i++)
				{
					waves.Cut(piece, false);
					MBMessageSystem.Instance.ProcessMessages();
					seen.Add(bacon.Count);
				}
			}
		}
		finally { MBMessageSystem.Unsubscribe(onBacon); }
		// Trace: the plain "12" wave records 0 four times. In the "*12" wave the first three piece
		// cuts still give 0, and the fourth posts the only MakinBacon message, with NumItems 4.
		Assert.Equal(new[] { 0, 0, 0, 0, 0, 0, 0, 1 }, seen);
		Assert.Equal(new[] { 4 }, bacon);
		Assert.Empty(waves.Items);
		Assert.True(gameCenter.IsAchievementComplete("mb_makin_bacon"));
	}

	[Fact]
	public void CombosScoreTheirSizeWithAPopupPerTierAndBonusGivesTen()
	{
		MBGameCenterManager gameCenter = GameCenter("mb_combomaster");
		GameObject go = Obj("Combo");
		go.active = false;
		MBMutatorCombo combo = go.AddComponent<MBMutatorCombo>();
		string[] tiers = { "Tier3", "Tier4", "Tier5", "TierMax" };
		combo.comboPopupPrefabs = tiers.Select(name => Prefab(name)).ToArray();
		combo.makinBaconPopupPrefab = Prefab("BaconPopup");
		combo.makinBaconParticlePrefab = Prefab("Stars");
		List<int> points = new List<int>();
		combo.SetDelegates(points.Add, null);
		// Clearing the queue before _Start means only the combos and bacon posted below reach the
		// mutator between _Start and _Stop.
		MBMessageSystem.Instance.ProcessMessages();
		combo._Start();
		// a big combo first: Combo Master still comes once tiers 3, 4 and 5 have been seen
		foreach (int size in new[] { 6, 9, 3, 4, 5 }) MBMessageSystem.Post(new MBMessageCutCombo(0, size, Vector3.zero));
		MBMessageSystem.Post(new MBMessageMakinBacon(10, Vector3.zero));
		MBMessageSystem.Instance.ProcessMessages();
		combo._Stop();
		Assert.Equal(new[] { 6, 9, 3, 4, 5, 10 }, points);
		// Trace: sizes 3, 4 and 5 each spawn their own tier popup, while 6 and 9 both spawn
		// TierMax, giving 1, 1, 1, 2.
		Assert.Equal(new[] { 1, 1, 1, 2 }, tiers.Select(name => Engine.objects.Count(o => o.name == name + "(Clone)")));
		Assert.True(gameCenter.IsAchievementComplete("mb_combomaster"));
	}

	// The game's own level, as the start builds it.
	static MBGameManager Level()
	{
		// Every parentless object is destroyed so no object from an earlier test remains in the
		// new level.
		foreach (GameObject go in Engine.objects.ToArray()) if (go.transform.parent == null) Engine.DestroyNow(go);
		// BuildGame is non-public and static, so it is found by reflection and wrapped as an
		// Action for BuildLevel.
		MethodInfo build = typeof(GameStart).GetMethod("BuildGame", BindingFlags.NonPublic | BindingFlags.Static);
		Engine.BuildLevel((Action)Delegate.CreateDelegate(typeof(Action), build), 1);
		// Starts are run before the GameManager is looked up so its level is fully set up.
		Engine.RunStarts();
		return GameObject.FindGameObjectWithTag("GameManager").GetComponent<MBGameManager>();
	}

	[Fact]
	public void ClassicGameRecoversAStrikeEachHundredPointsAndItsStrikesPulseInTheNextGame()
	{
		MBGameManager gameManager = Level();
		gameManager.PushState("NormalGameMode");
		MBMutatorDrop drop = GameObject.Find("MutatorDrop").GetComponent<MBMutatorDrop>();
		PVMessage strike = new MBMessageWhammy(Obj("Cat"));
		Func<int, PVMessage> points = n => new MBMessageCutCombo(0, n, Vector3.zero);
		// Trace: strike 1, +100 reaches score 100 giving 0, strike 1, +97 is 197 so still 1, +3
		// reaches 200 giving 0, two strikes make 2, and +150 reaches 350, passing 300, giving 1.
		Func<PVMessage, int> strikesAfter = msg => { MBMessageSystem.Post(msg); MBMessageSystem.Instance.ProcessMessages(); return drop.CurStrikes; };
		// score 100, 197, 200, then 350: one strike back at each hundred passed
		Assert.Equal(new[] { 1, 0, 1, 1, 0, 1, 2, 1 },
			new[] { strike, points(100), strike, points(97), points(3), strike, strike, points(150) }.Select(strikesAfter));
		// the game ends while the strike icon pulses; the next game's first strike pulses it again
		gameManager.PopState("ScreenTitle");
		gameManager.PushState("NormalGameMode");
		strikesAfter(strike);
		RunUntil(Time.time + 0.06f);
		// After 0.06 s of frames, Strike2's scale must be above 1.
		Assert.True(GameObject.Find("Strike2").transform.localScale.x > 1f);
		gameManager.PopState("ScreenTitle");

		// a sprite or a button with no state sprites keeps its one look
		GameObject plain = Obj("Plain");
		// The sprite size is set while the object is inactive. The SetStateSprite and Display
		// calls below have no assert, so the test passes only if they finish without throwing.
		plain.active = false;
		MBGuiSprite sprite = plain.AddComponent<MBGuiSprite>();
		sprite.sizeW = sprite.sizeH = 0.1f;
		plain.active = true;
		sprite.SetStateSprite(1);
		plain.AddComponent<PVUIElementSpriteButton>().Display();
	}

	[Fact]
	public void ARoachWithNoOnScreenClipsTakesNoAudioSource()
	{
		Level();
		// Counts the active, parentless objects carrying an MBAudioSource.
		Func<int> freeSources = () => Engine.objects.Count(o => o.active && o.transform.parent == null && o.GetComponent<MBAudioSource>() != null);
		int before = freeSources();
		GameObject roach = ObjectPoolManager.CreatePooled((GameObject)Resources.Load("Prefabs/Roach", typeof(GameObject)), Vector3.zero, Quaternion.identity);
		roach.GetComponent<MBBehaviorRoach>().onscreenClips = new AudioClip[0];
		// past the pop up, into the idle
		RunUntil(Time.time + 1.2f);
		roach.active = false;
		// The count must match the one taken before the roach was made.
		Assert.Equal(before, freeSources());
	}

	[Fact]
	public void AModeFindsItsMutatorsPastASlotWithNone()
	{
		GameObject timer = Obj("Timer");
		MBMutator mutator = timer.AddComponent<MBMutator>();
		// The mutator list has a first slot holding an object with no MBMutator, and Find must
		// still return the Timer's mutator by name.
		Assert.Same(mutator, Mode<Waves>(Obj("NotAMutator"), timer).Find("Timer"));
	}

	[Fact]
	public void RoachTutorialEndsAllCleanHoweverManyBugsAreCut()
	{
		GameObject tutorialObj = Obj("MutatorTutorialRoach");
		tutorialObj.active = false;
		MBMutatorTutorialRoach tutorial = tutorialObj.AddComponent<MBMutatorTutorialRoach>();
		tutorial.tutorialChar = Obj("Chef", 1f);
		tutorial.tutorialGuiTextObj = Obj("ChefText");
		GUIText text = tutorial.tutorialGuiTextObj.AddComponent<GUIText>();
		tutorialObj.active = true;
		tutorial._Start();
		GameObject bug = Obj("Bug");
		// On the roach layer, each root cut of this object counts as a squished bug.
		bug.layer = MBGameManager.roachLayer;
		try
		{
			// All four cuts are posted and processed in one batch, and _Stop runs in finally so a
			// failed assert leaves no tutorial subscribed.
			for (int i = 0; i < 4; i++) MBMessageSystem.Post(new MBMessageCut(bug, true));
			MBMessageSystem.Instance.ProcessMessages();
		}
		finally { tutorial._Stop(); }
		Assert.Equal("All clean!", text.text);
		Assert.False(tutorial.Incomplete);
	}

	[Fact]
	public void RoachRatingsFollowTheHitShare()
	{
		Rater rater = Obj("Rater").AddComponent<Rater>();
		int[] hits = { 30, 29, 28, 26, 25, 22, 21, 15, 14, 0 };
		MBRoachManagerInspector.eRoachRating[] expected = { MBRoachManagerInspector.eRoachRating.RATE_Aplus, MBRoachManagerInspector.eRoachRating.RATE_Aplus,
			MBRoachManagerInspector.eRoachRating.RATE_A, MBRoachManagerInspector.eRoachRating.RATE_A, MBRoachManagerInspector.eRoachRating.RATE_B,
			MBRoachManagerInspector.eRoachRating.RATE_B, MBRoachManagerInspector.eRoachRating.RATE_C, MBRoachManagerInspector.eRoachRating.RATE_C,
			MBRoachManagerInspector.eRoachRating.RATE_F, MBRoachManagerInspector.eRoachRating.RATE_F };
		// Each run totals 30 roaches. Neighbouring pairs mark the grade edges: 29 is A+ but 28 is
		// A, 26 is A but 25 is B, 22 is B but 21 is C, and 15 is C but 14 is F.
		Assert.Equal(expected.Select(r => (int)r), hits.Select(h => rater.Rate(h, 30 - h)));
	}

	[Fact]
	public void OrderCountsOnceWhenFilledByPiecesThenANewOneFollows()
	{
		Orders orders = Mode<Orders>();
		MBOrder order = new MBOrder();
		order.sausage = 1;
		order.bacon = 1;
		orders.orders = new[] { order };
		orders.Pick();
		GameObject critter = Obj("Pig"), cat = Obj("Cat"), sausage = Obj("Sausage"), bacon = Obj("Bacon");
		critter.tag = sausage.tag = "sausage";
		cat.tag = bacon.tag = "bacon";
		// The root critter and the whammy cat carry matching tags, but the Done values show that
		// neither counts toward the order.
		critter.AddComponent<MBCutable>().isRoot = true;
		cat.AddComponent<MBCutable>().isWhammy = true;
		List<int> done = new List<int>();
		foreach (GameObject dropped in new[] { critter, cat, sausage, sausage, bacon, bacon })
		{
			orders.Drop(dropped);
			done.Add(orders.Done);
		}
		// Trace: the critter, the cat and the second sausage leave Done at 0. The first bacon
		// completes the order, and the second bacon leaves it at 1, so the order is counted once.
		Assert.Equal(new[] { 0, 0, 0, 0, 1, 1 }, done);
		Assert.True(orders.Complete);
		// After wavePause the flag clears, and the only order in the list is picked again, so one
		// more sausage and bacon make 2.
		RunUntil(Time.time + orders.wavePause + 0.1f);
		Assert.False(orders.Complete);
		orders.Drop(bacon);
		Assert.Equal(1, orders.Done);
		orders.Drop(sausage);
		Assert.Equal(2, orders.Done);
	}
}
