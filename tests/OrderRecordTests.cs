/*
 * Runs the order record MBOrder as a tally. Init starts it from an order, OnDroppedDecrement
 * lowers the field whose tag matches a dropped plain piece, and CompareTo, IsOrderComplete and
 * ToString read the five fields. A second class checks that stats turn root cuts into tiered
 * counts.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>The order record, in process.</summary>
public class OrderRecordTests
{
	/// <summary>
	/// Fields are given in the order ham, sausage, bacon, wholeegg, friedegg.
	/// </summary>
	static MBOrder Order(int ham, int sausage, int bacon, int wholeegg, int friedegg)
	{
		MBOrder o = new MBOrder();
		o.ham = ham; o.sausage = sausage; o.bacon = bacon; o.wholeegg = wholeegg; o.friedegg = friedegg;
		return o;
	}

	/// <summary>
	/// An MBCutable is added only for roots or cats, so a plain piece has none.
	/// </summary>
	static void Drop(MBOrder tally, string tag, bool root = false, bool cat = false)
	{
		GameObject go = new GameObject(tag);
		go.tag = tag;
		if (root || cat)
		{
			MBCutable cutable = go.AddComponent<MBCutable>();
			cutable.isRoot = root;
			cutable.isWhammy = cat;
		}
		tally.OnDroppedDecrement(new MBMessageObjectDropped(go));
	}

	[Fact]
	public void TallyFallsWithMatchingPiecesAndIsCompleteAtZeroOrBelow()
	{
		MBOrder tally = new MBOrder();
		tally.Init(Order(1, 1, 2, 1, 0));
		Drop(tally, "bacon");
		Drop(tally, "bacon", root: true);
		Drop(tally, "bacon", cat: true);
		Drop(tally, "pig");
		// Trace: bacon 2 falls to 1 with the plain drop. The root and cat bacon drops and the
		// untracked pig change nothing.
		Assert.Equal(0, Order(1, 1, 1, 1, 0).CompareTo(tally));
		Assert.False(tally.IsOrderComplete());

		// The "whole_egg" tag lowers wholeegg.
		foreach (string tag in new[] { "ham", "sausage", "bacon", "whole_egg" }) Drop(tally, tag);
		Assert.True(tally.IsOrderComplete());
		Drop(tally, "fried_egg");
		Drop(tally, "sausage");
		// Fried egg and sausage go to -1, and the order still counts as complete.
		Assert.Equal(0, Order(0, -1, 0, 0, -1).CompareTo(tally));
		Assert.True(tally.IsOrderComplete());
	}

	[Fact]
	public void ComparisonAndTextFollowTheFields()
	{
		// the first field that is smaller gives its difference; else 1 when any is larger, 0 when all match
		Assert.Equal(-3, Order(2, 0, 0, 0, 0).CompareTo(Order(1, 3, 0, 0, 0)));
		// In the first case ham is larger, but sausage is the first smaller field, giving 0 - 3 =
		// -3. Here friedegg gives 1 - 2 = -1.
		Assert.Equal(-1, Order(0, 0, 0, 0, 1).CompareTo(Order(0, 0, 0, 0, 2)));
		Assert.Equal(1, Order(0, 0, 1, 0, 0).CompareTo(Order(0, 0, 0, 0, 0)));
		Assert.Equal(0, Order(1, 2, 3, 4, 5).CompareTo(Order(1, 2, 3, 4, 5)));
		Assert.Equal(1, Order(0, 0, 0, 0, 0).CompareTo(null));

		// Zero and negative fields are left out, and wholeegg prints as "whole egg" while friedegg
		// keeps its name.
		Assert.Equal("ham: 1\nbacon: 2\nwhole egg: 3\nfriedegg: 4\n", Order(1, 0, 2, 3, 4).ToString());
		Assert.Equal("sausage: 5\n", Order(-1, 5, 0, 0, 0).ToString());
	}
}

/// <summary>The tiered achievements that stats rest on, in process, with the desktop manager.</summary>
public class TieredAchievementTests
{
	[Fact]
	public void RootCutsCountAsCrittersOrRoachesFromTheSavedCounts()
	{
		PlayerPrefs.DeleteAll();
		// Saved counts of 99 and 9 become 100 and 10 after one critter cut and one roach cut.
		PlayerPrefs.SetInt("mb_critters_", 99);
		PlayerPrefs.SetInt("mb_roaches_", 9);
		MBStatsManager stats = new GameObject("Stats").AddComponent<MBStatsManager>();
		try
		{
			// layer 8 counts as a critter, any other root as a roach, a piece not at all
			foreach (int layer in new[] { 8, 9, 10 })
			{
				GameObject go = new GameObject("Cut");
				go.layer = layer;
				MBMessageSystem.Post(new MBMessageCut(go, layer != 10));
			}
			MBMessageSystem.Instance.ProcessMessages();
			Assert.Equal(100f, PlayerPrefs.GetFloat("mb_critters_1"));
			Assert.Equal(100f, PlayerPrefs.GetFloat("mb_roaches_1"));
			// Only the first tier of each count is written.
			Assert.False(PlayerPrefs.HasKey("mb_critters_2"));
		}
		finally
		{
			// The delegate is built from this manager and its method name, so the message system
			// drops this manager's subscription and later cuts don't reach it.
			MBMessageSystem.Unsubscribe((PVMessageHandler<MBMessageCut>)Delegate.CreateDelegate(typeof(PVMessageHandler<MBMessageCut>), stats, "OnObjectCut"));
		}
	}
}
