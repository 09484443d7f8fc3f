/*
 * Drives the main menu. It shows the best results, lets the player cycle cars, and hides the play
 * buttons for cars whose achievement is still locked. It listens to GlobalStats for data and car
 * changes, and to AdManager for a finished rewarded ad, which unlocks the current car's
 * achievement and refreshes the car panel. The mode buttons reset the GlobalStats run fields
 * before loading the Game scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class MenuUI : MonoBehaviour
{
    public static MenuUI instance;

    [SerializeField] private GameObject mainPanel;
    [SerializeField] private TextMeshProUGUI infoText;
    [SerializeField] private GameObject normalModeButton;
    [SerializeField] private GameObject endlessModeButton;
    [SerializeField] private GameObject lockedImage;
    [SerializeField] private GameObject exitButton;
    [SerializeField] private GameObject watchAdToUnlockButton;
    [SerializeField] private GameObject unlockAllCarsButton;
    [SerializeField] private TextMeshProUGUI minDeathsNormalText;
    [SerializeField] private TextMeshProUGUI maxScoreEndlessText;
    [SerializeField] private TextMeshProUGUI achievementDescriptionText;

    [SerializeField] private GameObject settingsPanel;
    [SerializeField] private GameObject EraseDataPanel;
    [SerializeField] private TextMeshProUGUI MusicText;
    [SerializeField] private TextMeshProUGUI SoundText;

    void Awake() {
        instance = this;
    }

    void OnEnable() {
        GlobalStats.OnDataLoaded += onDataLoaded;
        GlobalStats.OnCarUpdated += updateCarUI;

        AdManager.rewardedAdClaimed += OnRewardedAdClaimed;
    }
    void OnDisable() {
        GlobalStats.OnDataLoaded -= onDataLoaded;
        GlobalStats.OnCarUpdated -= updateCarUI;

        AdManager.rewardedAdClaimed -= OnRewardedAdClaimed;
    }

    // Start is called before the first frame update
    IEnumerator Start() {
        // GlobalStats.Awake may fire OnDataLoaded before this subscribes, on the first load as on
        // later ones, so the texts are refreshed here every time.
        onDataLoaded();

        // The unlock-all button only appears in dev mode.
        unlockAllCarsButton.SetActive(GlobalStats.instance.devMode); // for testing!

        // The main panel appears after a 2.5 second delay.
        yield return new WaitForSeconds(2.5f);

        mainPanel.SetActive(true);

        if (GlobalStats.instance.devMode) {
            infoText.text += "Dev Mode \n"; // for testing!
        }
    }

    void onDataLoaded()
    {
        minDeathsNormalText.text = "Deaths: " + GlobalStats.instance.minDeathsNormal.ToString();
        maxScoreEndlessText.text = "Score: " + GlobalStats.instance.maxScoreEndless.ToString();
    }

    private void updateCarUI(int car)
    {
        // The lookup uses GlobalStats' current car. nextCar and lastCar pass that same value, so
        // it matches the parameter.
        int achievementIndex = Achievements.instance.getAchievementIndexByCar(GlobalStats.instance.getCar());
        // A car with no achievement gives index -1, which reads as locked.
        var carUnlocked = GlobalStats.instance.AchievementExistsAndUnlocked(achievementIndex);

        bool carUnlockableByAd = Achievements.instance.isCarUnlockableByAd(car);

        instance.setLockedState(!carUnlocked);
        instance.setAchievementDescription(Achievements.instance.getUnlockDescription(car));


        // Ad-unlockable cars show the ad button while locked on mobile. On other platforms the
        // earlier lock is overridden, so they are always playable.
        if (carUnlockableByAd) {
            if (GlobalStats.instance.mobile) {
                instance.setAdButtonState(!carUnlocked); // isn't unlocked so show the add button
            } else {
                instance.setLockedState(false); // its a race car! so it should appear on the carpark because is unlocked outside the game... on a tournament
            }
        } else {
            instance.setAdButtonState(false); // can't be unlocked by ad
        }
        }

    public void nextCar() {
        GlobalStats.instance.nextCar();
    }

    public void lastCar() {
        GlobalStats.instance.lastCar();
    }

    private void setLockedState(bool locked) {
        normalModeButton.SetActive(!locked);
        endlessModeButton.SetActive(!locked);
        this.lockedImage.SetActive(locked);
    }

    public void setAdButtonState(bool state) {
        this.watchAdToUnlockButton.SetActive(state);
    }

    public void normalMode()
    {
        // Checkpoint 0 makes Director start from its inspector stage instead of a saved one.
        GlobalStats.instance.deaths = 0;
        GlobalStats.instance.endless = false;
        GlobalStats.instance.checkpoint = 0;
        SceneManager.LoadScene("Game");
    }

    public void endlessMode()
    {
        // Endless mode resets score rather than deaths; the deaths text is not shown in endless
        // mode.
        GlobalStats.instance.score = 0;
        GlobalStats.instance.endless = true;
        GlobalStats.instance.checkpoint = 0;
        SceneManager.LoadScene("Game");
    }

    public void UnlockCarWithVideoAd() {
        AdManager.instance.playRewardedAd();
    }

    /// <summary>
    /// unlockAchievement already shows the reward panel and saves, so only the car panel needs
    /// refreshing here.
    /// </summary>
    public void OnRewardedAdClaimed() {

        int carIndex = GlobalStats.instance.getCar();
        Achievements.instance.unlockAchievement(Achievements.instance.getAchievementIndexByCar(carIndex)); // unlock the car with the index variable which holds its index position
        
        this.updateCarUI(carIndex);
    }

    public void Quit() {
        Application.Quit();
    }

    public void setAchievementDescription(string descripton) {
        this.achievementDescriptionText.text = descripton;
    }

     public void EraseData()
    {
        GlobalStats.instance.EraseData();
        EraseDataPanel.SetActive(false);
    }

    public void UnlockEverything() {
        GlobalStats.instance.UnlockEverything();
    }

    public void OpenSettingsPanel()
    {
        settingsPanel.SetActive(true);
        updateMusicSoundTexts();
    }
    
    public void CloseSettingsPanel()
    {
        settingsPanel.SetActive(false);
    }

    public void OpenEraseDataPanel()
    {
        EraseDataPanel.SetActive(true);
    }
    
    public void CloseEraseDataPanel()
    {
        EraseDataPanel.SetActive(false);
    }

    public void turnMusic()
    {
         // Any nonzero value counts as on and becomes 0; 0 becomes 1.
         if (GlobalStats.instance.music == 0)
        {
            GlobalStats.instance.music = 1;
        }
        else
        {
            GlobalStats.instance.music = 0;
        }
    
        // Saving at once keeps the toggle across restarts.
        GlobalStats.instance.SaveData();
        updateMusicSoundTexts();

    }

    public void turnSound()
    {
        if (GlobalStats.instance.sound == 0)
        {
            GlobalStats.instance.sound = 1;
        }
        else
        {
            GlobalStats.instance.sound = 0;
        }
        
        GlobalStats.instance.SaveData();
        updateMusicSoundTexts();
    }

    private void updateMusicSoundTexts() {
        // Any value above zero reads as on, matching the check in Music.
        if (GlobalStats.instance.music > 0)
        {
            MusicText.text = "MUSIC ON";
        } else {
            MusicText.text = "MUSIC OFF";
        }
        if (GlobalStats.instance.sound > 0)
        {
            SoundText.text = "SOUND ON";
        } else {
            SoundText.text = "SOUND OFF";
        }
    }
}
