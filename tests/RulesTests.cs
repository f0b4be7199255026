/*
 * Checks in process the building blocks the game rests on: queued messages and depots, object
 * pools, the spawn queue, resource sets, timer text, tiered achievements and their reset on the
 * phone. Each test builds its own objects, but the message system, the pool manager, the prefs and
 * the platform setting are shared. For this reason the last test restores the platform in finally.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// In-process tests of the rules the game rests on: messages, pools, resource sets, timer text, tiered achievements and their reset.
/// </summary>
public class RulesTests
{
	/// <summary>
	/// A message type that has no handler when it is posted.
	/// </summary>
	class UnregisteredMessage : PVMessage { }

	[Fact]
	public void MessagesWaitForProcessingAndReachOnlyCurrentSubscribers()
	{
		List<PVMessage> got = new List<PVMessage>();
		PVMessageHandler<MBMessageCut> handler = msg => got.Add(msg);
		GameObject piece = new GameObject("piece");
		piece.tag = "bacon";

		MBMessageSystem.Subscribe(handler);
		MBMessageSystem.Post(new MBMessageCut(piece, false));
		MBMessageSystem.Post(new UnregisteredMessage());
		MBMessageSystem.Subscribe<UnregisteredMessage>(msg => got.Add(msg));
		Assert.Empty(got);
		MBMessageSystem.Instance.ProcessMessages();
		// Only the cut arrives: the UnregisteredMessage posted before any handler of its type
		// existed is not delivered, though a handler subscribes before processing.
		Assert.Equal("cut bacon", Assert.Single(got).ToString());

		MBMessageSystem.Unsubscribe(handler);
		MBMessageSystem.Post(new MBMessageCut(piece, false));
		MBMessageSystem.Instance.ProcessMessages();
		Assert.Single(got);

		// a depot delivers its queue once, even past its capacity, and drops it with no subscriber
		PVMessageDepot<MBMessageSwipe> depot = new PVMessageDepot<MBMessageSwipe>(1);
		// Trace: a message posted and processed with no subscriber is dropped. With a subscriber,
		// two posts past the capacity of 1 are both delivered in the first processing, and the
		// second processing adds nothing, so the count is 2.
		depot.Post(new MBMessageSwipe(true, 0, 0));
		depot.ProcessMessages();
		int count = 0;
		depot.Subscribe(msg => count++);
		depot.Post(new MBMessageSwipe(true, 0, 0));
		depot.Post(new MBMessageSwipe(false, 0, 2));
		depot.ProcessMessages();
		depot.ProcessMessages();
		Assert.Equal(2, count);
	}

	[Fact]
	public void PoolsRecycleOnceAndReuseTheirObjects()
	{
		GameObject prefab = new GameObject("PoolProbe");
		prefab.AddComponent<BoxCollider>();
		ObjectPoolManager.PreallocPool(prefab, 1);
		// Preallocating for a null prefab must not throw.
		ObjectPoolManager.PreallocPool(null, 3);

		GameObject a = ObjectPoolManager.CreatePooled(prefab, Vector3.one, Quaternion.identity);
		GameObject b = ObjectPoolManager.CreatePooled(prefab, Vector3.zero, Quaternion.identity);
		Assert.True(a.active && b.active);
		Assert.Equal(Vector3.one, a.transform.position);
		Assert.Null(a.transform.parent);

		ObjectPoolManager.QueueDestroyPooled(a);
		// A second queue of the same object before DestroyPending is ignored, and a queued object
		// stays active until DestroyPending runs.
		ObjectPoolManager.QueueDestroyPooled(a);
		Assert.True(a.active);
		ObjectPoolManager.DestroyPending();
		ObjectPoolManager.QueueDestroyPooled(a);
		ObjectPoolManager.DestroyPending();
		Assert.False(a.active);
		ObjectPool pool = a.transform.parent.GetComponent<ObjectPool>();
		// The pool holds a once, though it was queued three times.
		Assert.Equal(1, pool.Count);

		Assert.Same(a, ObjectPoolManager.CreatePooled(prefab, Vector3.zero, Quaternion.identity));
		Assert.Equal(0, pool.Count);

		GameObject stray = new GameObject("stray");
		// An object that is not pooled is destroyed instead, which takes effect after the engine's
		// DestroyPending.
		ObjectPoolManager.QueueDestroyPooled(stray);
		ObjectPoolManager.DestroyPending();
		Engine.DestroyPending();
		Assert.True(stray == null);
	}

	[Fact]
	public void SpawnsQueuedPastTheStoreOrAfterAClearAreAllMade()
	{
		if (PVSpawnManager.Instance() == null) new GameObject("spawns").AddComponent<PVSpawnManager>();
		PVSpawnManager spawns = PVSpawnManager.Instance();
		GameObject piece = new GameObject("SpawnProbe");
		piece.AddComponent<Rigidbody>();
		for (int i = 0; i < 10; i++) spawns.QueueSpawn(piece, Vector3.zero, Quaternion.identity, Vector3.zero, Vector3.zero);
		// The 10 queued before Clear are never made, or the count below would be 27.
		spawns.Clear();
		for (int i = 0; i < 17; i++) spawns.QueueSpawn(piece, Vector3.zero, Quaternion.identity, Vector3.zero, Vector3.zero);
		// Ten updates are enough to make all 17 spawns.
		for (int i = 0; i < 10; i++) Engine.Call(spawns, "Update");
		Assert.Equal(17, Engine.objects.Count(o => o.name == "SpawnProbe(Clone)" && o.active));
	}

	[Fact]
	public void ResourceSetHandsOutEachElementOnceUntilReturned()
	{
		PVResourceSet<string> set = new PVResourceSet<string>(new string[] { "a", "b", "c" });
		HashSet<string> out3 = new HashSet<string> { set.GetRandomElement(), set.GetRandomElement(), set.GetRandomElement() };
		Assert.Equal(3, out3.Count);
		Assert.Null(set.GetRandomElement());

		set.ReturnElement("b");
		set.ReturnElement("b");
		// Returning "b" a second time or returning an element not in the set puts nothing extra
		// back, so only one "b" comes out.
		set.ReturnElement("z");
		Assert.Equal("b", set.GetRandomElement());
		Assert.Null(set.GetRandomElement());

		set.Reset();
		Assert.NotNull(set.GetRandomElement());
	}

	[Fact]
	public void TimerTextIsMinutesAndTwoDigitSeconds()
	{
		PVTimer timer = new GameObject("timer").AddComponent<PVTimer>();
		// Seconds are truncated, not rounded: 125.7 is 2 minutes and 5.7 seconds, giving "2:05",
		// and 59.99 stays "0:59".
		Assert.Equal("2:05", timer.FormatString(125.7f));
		Assert.Equal("0:59", timer.FormatString(59.99f));
		Assert.Equal("1:00", timer.FormatString(60f));
		Assert.Equal("0:00", timer.FormatString(0f));
	}

	[Fact]
	public void TieredAchievementsCompleteEachReachedTierOnce()
	{
		new GameObject("stats").AddComponent<MBStatsManager>();
		PlayerPrefs.DeleteAll();
		int[] tiers = { 10, 100, 1000 };

		// 150 passes the tiers 10 and 100 but not 1000.
		MBStatsManager.CheckTieredAchievements("probe_", 150, tiers);
		MBGameCenterManager gc = MBStatsManager.GameCenter();
		Assert.True(gc.IsAchievementComplete("probe_1"));
		Assert.True(gc.IsAchievementComplete("probe_2"));
		Assert.False(gc.IsAchievementComplete("probe_3"));

		MBStatsManager.CalcTieredAchievementProgress("probe_", 150, tiers);
		// Progress toward the 1000 tier is 150 / 1000 as a percent, which is 15. A reached tier
		// reads 100, and the raw value is saved under the prefix key.
		Assert.Equal(15, gc.GetAchievementProgress("probe_3"));
		Assert.Equal(100, gc.GetAchievementProgress("probe_1"));
		Assert.Equal(150, PlayerPrefs.GetInt("probe_"));

		MBStatsManager.ResetStats();
		Assert.False(gc.IsAchievementComplete("probe_1"));
	}

	[Fact]
	public void ResetScoresOnThePhoneLetsAnAchievementBeEarnedAgain()
	{
		Application.platform = RuntimePlatform.IPhonePlayer;
		GameObject stats = new GameObject("stats");
		try
		{
			stats.AddComponent<MBStatsManager>();
			// sign-in and the loaded achievements arrive on later frames
			for (int i = 0; i < 3; i++) { Time.frameCount++; Engine.RunCoroutines(); }
			MBGameCenterManager gc = MBStatsManager.GameCenter();
			Assert.True(gc.IsOnline());
			gc.ReportAchievementComplete("mb_combomaster");
			Assert.True(gc.IsAchievementComplete("mb_combomaster"));
			MBStatsManager.ResetStats();
			Assert.False(gc.IsAchievementComplete("mb_combomaster"));
		}
		finally
		{
			// The desktop platform is restored and the stats object destroyed so later tests get
			// the desktop manager.
			Application.platform = RuntimePlatform.LinuxPlayer;
			Engine.DestroyNow(stats);
		}
	}
}
