/*
 * Holds the run state (deaths, score, checkpoint, mode) and the persistent player data in one
 * object kept across scenes, and mirrors the persistent fields to PlayerPrefs. LoadData reads each
 * key if it exists and otherwise writes the current default, then raises OnDataLoaded. SaveData
 * writes every key back. The selected car index wraps through CarModels' array, and each change is
 * broadcast through OnCarUpdated.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlobalStats : MonoBehaviour
{
    public static GlobalStats instance;

    public int deaths;
    public int score;
    public int checkpoint;
    public bool endless;
    public bool mobile;
    public bool devMode;
    [SerializeField] private int car;

    [Header("Persistence")]
    [SerializeField] private string playerName; // not used for now
    
    public List<bool> achievementUnlockedStates;
    /// <summary>
    /// -1 means no finished normal run is recorded yet, so the first result always replaces it.
    /// </summary>
    public float minDeathsNormal = -1f;
    public float maxScoreEndless;

    public float music = 1;
    public float sound = 1;

    /// <summary>
    /// Empty default delegates let these events fire with no subscribers.
    /// </summary>
    public static System.Action OnDataLoaded = delegate() {};
    public static System.Action<int> OnCarUpdated = delegate(int car) {};

    void Awake() {
        // singleton
        if (instance && instance != this.gameObject) {
            // A copy that arrives with a later scene is destroyed, so the first object and its
            // loaded data stay.
            Destroy(this.gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(this.gameObject);

        // Loading in Awake fills the data before other objects' Start methods read it.
        LoadData();
    }

    private void LoadData() {

        if (PlayerPrefs.HasKey("playerName")) {
            playerName = PlayerPrefs.GetString("playerName");
        } else {
            PlayerPrefs.SetString("playerName", playerName);
        }

        // The unlocked list is stored as one string through the Utils helpers, and list index i is
        // achievement i.
        if (PlayerPrefs.HasKey("achievementUnlockedStates")) {
            achievementUnlockedStates = Utils.BoolStringToList(PlayerPrefs.GetString("achievementUnlockedStates"));
        } else {
            PlayerPrefs.SetString("achievementUnlockedStates", Utils.boolListToString(achievementUnlockedStates));
        }

        if (PlayerPrefs.HasKey("minDeathsNormal")) {
            minDeathsNormal = PlayerPrefs.GetFloat("minDeathsNormal");
        } else {
            PlayerPrefs.SetFloat("minDeathsNormal", minDeathsNormal);
        }

        if (PlayerPrefs.HasKey("maxScoreEndless")) {
            maxScoreEndless = PlayerPrefs.GetFloat("maxScoreEndless");
        } else {
            PlayerPrefs.SetFloat("maxScoreEndless", maxScoreEndless);
        }

        if (PlayerPrefs.HasKey("music")) {
            music = PlayerPrefs.GetFloat("music");
        } else {
            PlayerPrefs.SetFloat("music", music);
        }

        if (PlayerPrefs.HasKey("sound")) {
            sound = PlayerPrefs.GetFloat("sound");
        } else {
            PlayerPrefs.SetFloat("sound", sound);
        }

        OnDataLoaded();
    }

    public bool AchievementExistsAndUnlocked(int index) {
        // Negative or missing indices count as locked. This covers the -1 that
        // getAchievementIndexByCar returns for an unmapped car, and achievements past the end of a
        // list saved earlier.
        if (index < 0 || index >= achievementUnlockedStates.Count) {
            // index is out of the states list range
            return false;
        }

        return achievementUnlockedStates[index];
    }

    /// <summary>
    /// Deletes every PlayerPrefs key and resets the fields to defaults. LoadData then finds no keys
    /// and writes those defaults back. Entry 0 is set to true, so the first achievement starts
    /// unlocked.
    /// </summary>
    public void EraseData() {
        PlayerPrefs.DeleteAll();

        playerName = "Nameless";

        achievementUnlockedStates = new List<bool>();
        achievementUnlockedStates.Add(true);

        minDeathsNormal = -1;
        maxScoreEndless = 0;

        music = 1;
        sound = 1;

        LoadData();
    }

    public void nextCar() {
        car++;
        // For example, with 7 cars the index goes 6 → 0.
        if (car >= CarModels.instance.cars.Length) {
            car = 0;
        }

        OnCarUpdated(car);
    }

    public void lastCar() {
        car--;
        if (car < 0) {
            car = CarModels.instance.cars.Length-1;
        }

        OnCarUpdated(car);
    }

    /// <summary>
    /// Replaces the list with Achievements.num true entries; it is not saved here.
    /// </summary>
    public void UnlockEverything() {
        achievementUnlockedStates = new List<bool>();

        for (int i = 0; i < Achievements.num; i++) {
            achievementUnlockedStates.Add(true);
        }
    }

    public int getCar() {
        return car;
    }

    /// <summary>
    /// Every persisted key is written on each call, so callers only need to change fields and then
    /// call this.
    /// </summary>
    public void SaveData() {
        PlayerPrefs.SetString("playerName", playerName);
        PlayerPrefs.SetString("achievementUnlockedStates", Utils.boolListToString(achievementUnlockedStates));
        PlayerPrefs.SetFloat("minDeathsNormal", minDeathsNormal);
        PlayerPrefs.SetFloat("maxScoreEndless", maxScoreEndless);
        PlayerPrefs.SetFloat("music", music);
        PlayerPrefs.SetFloat("sound", sound);
    }
}
