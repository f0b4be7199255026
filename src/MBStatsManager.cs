using UnityEngine;


public class MBStatsManager : MonoBehaviour {
    
    /// <summary>
    /// Each list must be ascending, because the check stops at the first threshold not yet reached.
    /// </summary>
    private int[] critterCountThresholds = { 100, 500, 1000, 5000 };
    private int[] roachCountThresholds = { 10, 100, 1000, 53596 };
    
    private static MBGameCenterManager gameCenter;
    private int numCrittersCut;
    private int numRoachesCut;

    // counters
    private const string critterCounterKey = "mb_critters_";
    private const string roachCounterKey = "mb_roaches_";
    
    private static MBStatsManager instance = null;
    
    
    public static void OnGameOver(){
        instance._OnGameOver();
    }
    
    void Awake() {
        if (instance == null){
            instance = this;   
        }
        // Each instance adds its own manager and overwrites the static one, even if it is not the
        // stored instance. On the phone it is the Game Center one.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            gameCenter = gameObject.AddComponent<MBGameCenterManagerIOS>();
        else
            gameCenter = gameObject.AddComponent<MBGameCenterManager>();
    
        // listen for cut events
        MBMessageSystem.Subscribe<MBMessageCut>(OnObjectCut);
        // Counts continue from the stored progress, so totals build up across sessions.
        numCrittersCut = gameCenter.GetAchievementProgress(critterCounterKey);
        numRoachesCut = gameCenter.GetAchievementProgress(roachCounterKey);
        DontDestroyOnLoad(gameObject);
    }
    
    // PVMessage callback
    private void OnObjectCut(PVMessage msg)
    {
        MBMessageCut m = (MBMessageCut)msg;
        if (m != null && m.IsRoot)
        {
            // The critter layer counts as a critter; every other root cut counts as a roach.
            if (m.Obj.layer == MBGameManager.critterLayer){
                numCrittersCut++;
                CheckTieredAchievements(critterCounterKey, numCrittersCut, critterCountThresholds);
            }else{
                numRoachesCut++;
                CheckTieredAchievements(roachCounterKey, numRoachesCut, roachCountThresholds);
            }
        }
    }
    
    // tiered achivements are suffixed, starting at one
    // ex: MyStat1, MyStat2, etc
    // this looks to see if if the thresholds' new value is above the threshold (e.g., num cut > 10)
    // and then checks if the achievement has already been unlocked, if not does so.
    public static void CheckTieredAchievements(string category, int curValue, int[] thresholds){
        // With thresholds 10 and 100 and a value of 150, tiers 1 and 2 are reported and the loop
        // stops after the last tier.
        for(var i = 0; i < thresholds.Length; i++){
            if (curValue >= thresholds[i]){
                string achID = string.Format("{0}{1}", category, i + 1);
                if (!gameCenter.IsAchievementComplete(achID)){
                    gameCenter.ReportAchievementComplete(achID);
                }
            }else{
                break;
            }
        }
    }
    
    // stores the value and reports the percent progress of each tiered achievement not yet complete
    public static void CalcTieredAchievementProgress(string category, int curValue, int[] thresholds){
        PlayerPrefs.SetInt(category, curValue);
        for(var i = 0; i < thresholds.Length; i++){
            string achID = string.Format("{0}{1}", category, i + 1);
            // This is a percentage: 50 cuts against a threshold of 100 gives 50.
            float curprogress = 100.0f * curValue;
            if (!gameCenter.IsAchievementComplete(achID)){
                float progress = curprogress / thresholds[i]; 
                gameCenter.ReportAchievementProgress(achID, progress);
            }
        }
        
    }
    
    public static void ResetStats(){
        // This wipes every PlayerPrefs key, not only these counters.
        PlayerPrefs.DeleteAll();
        instance.numCrittersCut = 0;
        instance.numRoachesCut = 0;
        gameCenter.ResetStats();
    }
    
    public static MBGameCenterManager GameCenter(){
        return gameCenter;
    }
    
    private void _OnGameOver(){
        
        
        PlayerPrefs.SetInt(critterCounterKey, numCrittersCut);
        CalcTieredAchievementProgress(critterCounterKey, numCrittersCut, critterCountThresholds);
    
        PlayerPrefs.SetInt(roachCounterKey, numRoachesCut);
        CalcTieredAchievementProgress(roachCounterKey, numRoachesCut, roachCountThresholds);
    }
}
