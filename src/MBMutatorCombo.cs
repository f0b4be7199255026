/*
 * Listens for combo-cut and bacon messages while started. For each combo it spawns a popup chosen
 * by combo size, marks that tier in a bitmask and reports the combo size as score. A bacon message
 * spawns a popup and particles and reports a fixed 10 points.
 */
using UnityEngine;

public class MBMutatorCombo: MBMutator {

    private const  int comboMinCount = 3;
    private const  int makinPointValue = 10;
    /// <summary>
    /// 7 is binary 111, which covers tiers 0, 1 and 2.
    /// </summary>
    protected const  int comboTarget = 7;
	public GameObject[] comboPopupPrefabs;
	public GameObject makinBaconPopupPrefab;
	public GameObject makinBaconParticlePrefab;
	
	protected int comboTally;
	
    public override void _Start()
    {
        base._Start();
        
        MBMessageSystem.Subscribe<MBMessageCutCombo>(OnCombo);
        MBMessageSystem.Subscribe<MBMessageMakinBacon>(OnMakinBacon);
	
        // The tally resets each time the mutator starts, so the tiers must all be reached within
        // one run.
        comboTally = 0;
    }

    public override void _Stop()
    {
        base._Stop();
		
        MBMessageSystem.Unsubscribe<MBMessageCutCombo>(OnCombo);
        MBMessageSystem.Unsubscribe<MBMessageMakinBacon>(OnMakinBacon);		
    }

    private void OnCombo(PVMessage msg)
    {
        MBMessageCutCombo cc = msg as MBMessageCutCombo;
        if( cc == null ) { return; }

        int size = cc.ComboHitCounter;
        // A combo of 3 maps to popup 0. Sizes beyond the last prefab use that last one, so with 4
        // prefabs a combo of 12 uses index 3; sizes below 3 would give a negative index.
        int arrInd = size - comboMinCount;
        if( arrInd >= comboPopupPrefabs.Length )
        {
            arrInd = comboPopupPrefabs.Length - 1;
        }

        ObjectPoolManager.CreatePooled(comboPopupPrefabs[arrInd], cc.Position, Quaternion.identity);

        // One bit per combo tier. Once the bits of comboTarget are all set, tiers 0, 1 and 2 have
        // all been seen during this run, whatever else was seen.
        comboTally |= (1 << arrInd);
        if( (comboTally & comboTarget) == comboTarget )
        {
            // This check passes on every later combo too, so the report is repeated.
            MBStatsManager.GameCenter().ReportAchievementComplete("mb_combomaster");
        }

        if( scoreDelegate != null )
        {
            scoreDelegate(size);
        }
    }

    private void OnMakinBacon(PVMessage msg)
    {
        MBMessageMakinBacon mc = msg as MBMessageMakinBacon;
        if( mc == null ) { return; }
	
        ObjectPoolManager.CreatePooled(makinBaconPopupPrefab, mc.Position, Quaternion.identity);
		// The popup is pooled, but the particles are made with a plain Instantiate.
		GameObject.Instantiate(makinBaconParticlePrefab,  mc.Position, Quaternion.identity);

        if( scoreDelegate != null )
        {
            scoreDelegate(makinPointValue);
        }
    }
}
