using UnityEngine;

public class Achievements : MonoBehaviour
{
    public static Achievements instance;

    /// <summary>
    /// Sizes the achievement table and the unlock list built by UnlockEverything; an entry added to
    /// Awake needs this raised too, or the array write goes out of range.
    /// </summary>
    public static int num = 7; // EVEN if the achievement data is shuffled, use this constant!!

    [System.Serializable]
    public class AchievementData {
        public string name; // not coded in because this is just for the main menu
        public string description;
        public int carToUnlock;
        public bool unlockWithAd; // true if the user can unlock the item with a rewarded ad (cars only)
    }

    [SerializeField] private AchievementData[] achievementDatas;

    /// <summary>
    /// Keeps one instance across scene loads; a later copy destroys its own GameObject.
    /// </summary>
    void Awake() {
        // singleton
        if (instance && instance != this.gameObject) {
            Destroy(this.gameObject);
        } else {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }

        // --define all achievements here!!!-- //

        achievementDatas = new AchievementData[num];
        achievementDatas[0] = new AchievementData();
        achievementDatas[0].carToUnlock = 0;
        achievementDatas[0].name = "TEST ACHIEVEMENT";
        achievementDatas[0].description = "This achievement is placeholder";

        achievementDatas[1] = new AchievementData();
        achievementDatas[1].carToUnlock = 1;
        achievementDatas[1].name = "FINISH NORMAL MODE";
        achievementDatas[1].description = "Complete Normal Mode";
        
        achievementDatas[2] = new AchievementData();
        achievementDatas[2].carToUnlock = 2;
        achievementDatas[2].name = "FINISH NORMAL MODE NO DEATHS";
        achievementDatas[2].description = "Complete Normal Mode with no deaths";

        achievementDatas[3] = new AchievementData();
        achievementDatas[3].carToUnlock = 3;
        achievementDatas[3].name = "ENDLESS SCORE 30";
        achievementDatas[3].description = "Get 30 score or more in endless";

        achievementDatas[4] = new AchievementData();
        achievementDatas[4].carToUnlock = 4;
        achievementDatas[4].name = "ENDLESS SCORE 70";
        achievementDatas[4].description = "Get 70 score or more in endless";

        // ad unlockable cars

        achievementDatas[5] = new AchievementData();
        achievementDatas[5].carToUnlock = 5;
        achievementDatas[5].name = "WATCH AD";
        achievementDatas[5].description = "watch ad";
        achievementDatas[5].unlockWithAd = true;

        achievementDatas[6] = new AchievementData();
        achievementDatas[6].carToUnlock = 6;
        achievementDatas[6].name = "WATCH AD";
        achievementDatas[6].description = "watch ad";
        achievementDatas[6].unlockWithAd = true;

    }

    /// <summary>
    /// Marks achievement index as unlocked, shows the reward popup and saves at once; repeat calls
    /// for an unlocked index return early, so the popup shows only once.
    /// </summary>
    public void unlockAchievement(int index) {
        // if achievement has already been unlocked, dont do anything
        if (GlobalStats.instance.AchievementExistsAndUnlocked(index)) {
            return;
        }

        // AchievementUI.instance must exist in the current scene, since it is set only in its own
        // Awake.
        AchievementUI.instance.show();

        // get index of the car
        int carIndex = achievementDatas[index].carToUnlock;

        // Pads the saved list with false so that a list saved when there were fewer entries, for
        // example 5, grows to carIndex+1 before the write below.
        while (GlobalStats.instance.achievementUnlockedStates.Count < carIndex+1 ) { // now there are more achievements because cars unlockable with ads, so this loop is needed
            GlobalStats.instance.achievementUnlockedStates.Add(false);
        }

        // Writes by achievement index while the padding above uses the car index; this holds only
        // while every entry has carToUnlock equal to its own index.
        GlobalStats.instance.achievementUnlockedStates[index] = true; // doing this because order has to be maintained in the achievement array declaration
        // and also in both save and load functions of globalstats!!

        GlobalStats.instance.SaveData();
    }

    /// <summary>
    /// Returns the first entry whose carToUnlock matches, or "..." when no achievement unlocks that
    /// car.
    /// </summary>
    public string getUnlockDescription(int car) {
        foreach (var achievement in achievementDatas)
        {
            if (achievement.carToUnlock == car) {
                return achievement.description;
            }
        }

        return "...";
    }

    /// <summary>
    /// Cars with no matching entry count as not ad-unlockable.
    /// </summary>
    public bool isCarUnlockableByAd(int car) {
        foreach (var achievement in achievementDatas)
        {
            if (achievement.carToUnlock == car) {
                return achievement.unlockWithAd;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns -1 when no entry unlocks the car; AchievementExistsAndUnlocked treats -1 as locked.
    /// </summary>
    public int getAchievementIndexByCar(int car) {
        for (int i = 0; i < achievementDatas.Length; i++) {
            if (achievementDatas[i].carToUnlock == car) {
                return i;
            }
        }

        return -1;
    }
}
