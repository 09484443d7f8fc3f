/*
 * Drives the example game through text commands such as "frames", "click", "touch", "key" and
 * "axis", then checks the active scene, UI objects, saved PlayerPrefs values and audio mixer
 * values that result. Each test calls Start first, which points PlayerPrefs at this instance's
 * temp file before the game starts. xUnit builds a new JobTests for every test, so each test
 * begins with no saved progress, and a second Start within one test reloads what the first saved.
 * The helpers find objects by walking the scene hierarchy from Engine.Roots, capture console
 * output, or run the example as a separate process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each job of ../shared/JOBS.md played through the example's scenes and commands, from a fresh
/// start with its own PlayerPrefs file; then the rules that the jobs rest on.
/// </summary>
public class JobTests
{
    /// <summary>
    /// The GUID gives each test instance its own prefs file. A second Start within the same test
    /// reuses this file, which is how the tests check that progress survives a restart.
    /// </summary>
    readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");

    /// <summary>
    /// The path must be set before Example.Start, so that loading at startup reads this test's file
    /// and saves go to it.
    /// </summary>
    void Start(bool mobile = false, bool devMode = false) {
        PlayerPrefs.path = prefs;
        Example.Start(mobile, devMode);
    }

    // What the prefs file holds, read anew from disk.
    string Saved(string key) {
        // The path is set again before reading, so the lookup uses this test's file whatever path
        // was set last.
        PlayerPrefs.path = prefs;
        return PlayerPrefs.GetString(key);
    }

    static void Run(params string[] lines) {
        foreach (var line in lines) {
            Example.Do(line);
        }
    }

    /// <summary>
    /// The tests pass four crossings to move through one ring, and twelve to finish normal mode's
    /// three rings.
    /// </summary>
    static void Laps(int crossings) {
        for (int i = 0; i < crossings; i++) {
            Run("touch FinishLine");
        }
    }

    static GameObject Named(string name) {
        // This is a depth-first walk with an explicit stack, so it also reaches inactive objects.
        // When two objects share a name, a later child is pushed last and popped first, so that
        // one wins. Returns null when nothing matches.
        var open = new Stack<Transform>(Engine.Roots().Select(g => g.transform));
        while (open.Count > 0) {
            var t = open.Pop();
            if (t.gameObject.name == name) {
                return t.gameObject;
            }
            for (int i = 0; i < t.childCount; i++) {
                open.Push(t.GetChild(i));
            }
        }
        return null;
    }

    /// <summary>
    /// A missing object counts as not shown. activeInHierarchy is false when any ancestor is
    /// inactive, not only the object itself.
    /// </summary>
    static bool Shown(string name) => Named(name)?.activeInHierarchy ?? false;
    /// <summary>
    /// Throws if the object is missing or has no TextMeshProUGUI, so a wrong name fails the test
    /// instead of returning empty text.
    /// </summary>
    static string Text(string name) => Named(name).GetComponent<TextMeshProUGUI>().text;
    static string Scene => SceneManager.GetActiveScene().name;
    static GlobalStats Stats => GlobalStats.instance;
    /// <summary>
    /// Checks Car0 to Car6 and returns the active ones in index order. Exactly one is expected
    /// while a car is on show.
    /// </summary>
    static string[] ActiveCars() => Enumerable.Range(0, 7).Select(i => "Car" + i).Where(Shown).ToArray();

    /// <summary>
    /// The bool from GetFloat is ignored, so only parameters the mixers expose give meaningful
    /// values. The tests expect -80 for a muted mixer and 0 for full volume.
    /// </summary>
    static float Mixer(AudioMixer mixer, string name) {
        mixer.GetFloat(name, out float value);
        return value;
    }

    /// <summary>
    /// Swaps Console.Out for a StringWriter and restores it in finally, so a throwing action does
    /// not leave later tests printing into this capture.
    /// </summary>
    static string Printed(Action action) {
        var before = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try {
            action();
        } finally {
            Console.SetOut(before);
        }
        return output.ToString();
    }

    // The example launched as a program of its own, in a new folder, fed these lines.
    static string Launched(params string[] lines) {
        // Runs the built Example.dll with dotnet in a fresh empty folder, so anything it writes
        // relative to its working directory starts out empty.
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll")) {
            WorkingDirectory = Directory.CreateTempSubdirectory().FullName,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        using var example = Process.Start(start);
        // Closing stdin ends the input, so the program can finish after the last line. Reading
        // stdout to the end before WaitForExit avoids a deadlock on a full output pipe.
        example.StandardInput.Write(string.Join("\n", lines) + "\n");
        example.StandardInput.Close();
        string output = example.StandardOutput.ReadToEnd();
        example.WaitForExit();
        return output;
    }

    [Fact]
    public void SavedProgressIsWrittenOnTheFirstRunAndFoundByTheNext() {
        // The first run writes defaults: "1" for the achievement list and "-1" for the best death
        // count. The second Start reads the 12 back, and one frame lets the menu show it.
        Start();
        Assert.Equal("1", Saved("achievementUnlockedStates"));
        Assert.Equal("-1", Saved("minDeathsNormal"));
        Stats.maxScoreEndless = 12;
        Stats.SaveData();
        Start();
        Run("frames 1");
        Assert.Equal("Score: 12", Text("MaxScoreEndless"));
    }

    [Fact]
    public void MainMenuShowsAfterTwoAndAHalfSecondsWithBestResultsAndDevMode() {
        Start(devMode: true);
        // 150 frames keep the menu hidden and the 151st shows it. At sixty frames a second, that
        // is just past two and a half seconds.
        Run("frames 150");
        Assert.False(Shown("MainPanel"));
        Run("frames 1");
        Assert.True(Shown("MainPanel"));
        Assert.Equal("Deaths: -1", Text("MinDeathsNormal"));
        Assert.Equal("Score: 0", Text("MaxScoreEndless"));
        Assert.True(Shown("UnlockAllCars"));
        Assert.Contains("Dev Mode", Text("Info"));
        // The first menu after a launch, where GlobalStats has loaded before MenuUI subscribed.
        Assert.Contains("MinDeathsNormal \"Deaths: -1\"", Launched("frames 151", "show"));
    }

    [Fact]
    public void CarSelectionWrapsAndShowsWhatALockedCarNeeds() {
        Start();
        // lastCar from car 0 wraps to 6. Four nextCar clicks then go 0, 1, 2, 3, and car 3 is
        // locked.
        Run("frames 151", "click MenuUI.lastCar");
        Assert.Equal(6, Stats.getCar());
        Assert.True(Shown("NormalMode"));
        Assert.False(Shown("Locked"));
        Assert.False(Shown("WatchAdToUnlock"));
        Run("click MenuUI.nextCar", "click MenuUI.nextCar", "click MenuUI.nextCar", "click MenuUI.nextCar");
        Assert.Equal(new[] { "Car3" }, ActiveCars());
        Assert.False(Shown("NormalMode"));
        Assert.False(Shown("EndlessMode"));
        Assert.True(Shown("Locked"));
        Assert.Equal("Get 30 score or more in endless", Text("AchievementDescription"));
        // Going back to car 2, which is unlocked, and starting normal mode puts Car2 on show after
        // one frame.
        Run("click MenuUI.lastCar", "click MenuUI.normalMode", "frames 1");
        Assert.Equal(new[] { "Car2" }, ActiveCars());
    }

    [Fact]
    public void RewardedAdUnlocksTheSelectedCarOnMobile() {
        Start(mobile: true);
        Run("frames 151");
        // Five nextCar clicks from car 0 select car 5, a locked car that offers an ad.
        for (int i = 0; i < 5; i++) {
            Run("click MenuUI.nextCar");
        }
        Run("frames 1");
        Assert.True(Shown("Locked"));
        Assert.True(Shown("WatchAdToUnlock"));
        Assert.True(Named("WatchAdToUnlock").GetComponent<Button>().interactable);
        Run("click MenuUI.UnlockCarWithVideoAd");
        Assert.True(Shown("RewardBanner"));
        Assert.False(Shown("Locked"));
        Assert.False(Shown("WatchAdToUnlock"));
        // Unlocking car 5 pads the saved list to six entries, with the first and sixth set.
        Assert.Equal("100001", Saved("achievementUnlockedStates"));
        // The banner is gone after 181 frames.
        Run("frames 181");
        Assert.False(Shown("RewardBanner"));
    }

    [Fact]
    public void SettingsToggleMusicAndSoundSaveThemAndSetTheMixers() {
        Start();
        Run("click MenuUI.OpenSettingsPanel");
        Assert.True(Shown("SettingsPanel"));
        Assert.Equal("MUSIC ON", Text("MusicText"));
        Assert.Equal("SOUND ON", Text("SoundText"));
        // Both toggles save "0" and mute the music mixer to -80.
        Run("click MenuUI.turnMusic", "click MenuUI.turnSound", "frames 1");
        Assert.Equal("MUSIC OFF", Text("MusicText"));
        Assert.Equal("SOUND OFF", Text("SoundText"));
        Assert.Equal("0", Saved("music"));
        Assert.Equal("0", Saved("sound"));
        Assert.Equal(-80f, Mixer(Scenes.musicMixer, "volume"));
        // Music is switched back on before normal mode starts. The sound mixer stays at -80, so
        // the settings carry into the Game scene.
        Run("click MenuUI.turnMusic", "click MenuUI.normalMode", "frames 1");
        Assert.Equal(0f, Mixer(Scenes.musicMixer, "volume"));
        Assert.Equal(-80f, Mixer(Scenes.soundMixer, "volume"));
    }

    [Fact]
    public void EraseDataResetsProgressAndDevModeUnlocksEveryCar() {
        Start(devMode: true);
        // Three nextCar clicks reach car 3, which is locked in
        // CarSelectionWrapsAndShowsWhatALockedCarNeeds, yet NormalMode is shown here after
        // UnlockEverything.
        Run("frames 151", "click MenuUI.UnlockEverything", "click MenuUI.nextCar", "click MenuUI.nextCar", "click MenuUI.nextCar");
        Assert.True(Shown("NormalMode"));
        Stats.maxScoreEndless = 50;
        Stats.SaveData();
        Run("click MenuUI.OpenEraseDataPanel");
        Assert.True(Shown("EraseDataPanel"));
        // Erasing resets the saved list to one entry and the endless best to 0, even though 50 was
        // saved just before.
        Run("click MenuUI.EraseData");
        Assert.False(Shown("EraseDataPanel"));
        Assert.Equal("Score: 0", Text("MaxScoreEndless"));
        Assert.Equal("1", Saved("achievementUnlockedStates"));
        Assert.Equal("0", Saved("maxScoreEndless"));
    }

    [Fact]
    public void NormalModeRunsTheTutorialThenThreeLapsARingThenEnds() {
        Start();
        // Stale deaths and checkpoint values are set first, so the test shows that normal mode
        // resets them.
        Stats.deaths = 5;
        Stats.checkpoint = 2;
        Run("click MenuUI.normalMode", "frames 2");
        Assert.Equal("Game", Scene);
        Assert.Equal(0, Stats.deaths);
        Assert.Equal("Ring0(Clone)", Torus.instance.gameObject.name);
        Assert.True(Shown("Controls"));
        // Frame timing: 180 frames of controls, then 60 frames for each countdown step. That puts
        // the race start about 362 frames in, which is why other tests skip 370.
        Run("frames 180");
        Assert.False(Shown("Controls"));
        Assert.Equal("3...", Text("Countdown"));
        Run("frames 60");
        Assert.Equal("2...", Text("Countdown"));
        Run("frames 60");
        Assert.Equal("1...", Text("Countdown"));
        Run("frames 60");
        Assert.False(Shown("Countdown"));
        Assert.Equal("Ring1(Clone)", Torus.instance.gameObject.name);
        // Three crossings leave Ring1 in place and the fourth brings Ring2. Eight more finish
        // Ring2 and Ring3 and load End.
        Laps(3);
        Assert.Equal("Ring1(Clone)", Torus.instance.gameObject.name);
        Laps(1);
        Assert.Equal("Ring2(Clone)", Torus.instance.gameObject.name);
        Laps(8);
        Assert.Equal("End", Scene);
    }

    [Fact]
    public void EndlessModeScoresLapsUnlocksCarsAndLoopsOverShuffledRings() {
        Start();
        Run("click MenuUI.endlessMode", "frames 1");
        Assert.Equal("Ring0(Clone)", Torus.instance.gameObject.name);
        // Worked numbers: each ring is 4 crossings and scores 3, so 24 rings give 72. Achievement
        // 3 unlocks at ring 10 (score 30), and achievement 4 at ring 24 (score 72).
        Run("frames 370");
        var rings = new List<string>();
        for (int ring = 1; ring <= 24; ring++) {
            rings.Add(Torus.instance.gameObject.name);
            Laps(4);
            Assert.Equal(ring >= 10, Stats.AchievementExistsAndUnlocked(3));
            Assert.Equal(ring >= 24, Stats.AchievementExistsAndUnlocked(4));
        }
        Assert.Equal("Score: 72", Text("Stats"));
        Assert.Equal("72", Saved("maxScoreEndless"));
        // Each run of three rings holds Ring1, Ring2 and Ring3 once, in any order. Sorting each
        // chunk allows for the shuffle while still catching a repeat.
        foreach (var pass in rings.Chunk(3)) {
            Assert.Equal(new[] { "Ring1(Clone)", "Ring2(Clone)", "Ring3(Clone)" }, pass.Order());
        }
    }

    [Fact]
    public void DrivingTurnsRoundTheRingAndAJumpLandsBackOnTheTrack() {
        Start();
        Run("click MenuUI.normalMode", "frames 1", "axis Horizontal 1", "frames 30");
        var player = PlayerMove.instance.transform;
        // The player stays on a circle of radius 5 while turning. The camera follows at 0.8 times
        // the player's height.
        Assert.True(player.position.y < -1);
        Assert.Equal(5f, player.position.magnitude, 3);
        Assert.Equal(player.position.y * 0.8f, CameraMove.instance.transform.position.y, 3);
        Assert.True(PlayerMove.instance.GetComponent<Animator>().GetFloat("horizontal") > 0.9f);
        // One frame of Vertical starts a jump. After 10 frames the player is beyond radius 5.5,
        // and 60 more frames bring it back to 5.
        Run("axis Horizontal 0", "axis Vertical 1", "frames 1", "axis Vertical 0", "frames 10");
        Assert.True(player.position.magnitude > 5.5f);
        Run("frames 60");
        Assert.Equal(5f, player.position.magnitude, 3);
    }

    [Fact]
    public void CountedLapsPlayTheSoundSpeedUpTheRingAndCycleParticlesPitchAndView() {
        Start();
        Run("click MenuUI.normalMode", "frames 370");
        var particles = PlayerParticles.instance;
        // Splitting on the marker gives one more piece than there are matches, so subtracting one
        // counts the lap sounds.
        Assert.Equal(2, Printed(() => Laps(2)).Split("sound: LapSound").Length - 1);
        Assert.Equal(-60f, Torus.instance.targetRotation);
        Assert.True(particles.midParticles.isPlaying);
        Assert.Equal(1.2f, Mixer(Scenes.musicMixer, "pitch"));
        Run("frames 60");
        Assert.Equal(70f, CameraMove.instance.GetComponent<Camera>().fieldOfView, 1);
        // Third crossing: fast particles and pitch 1.4. Fourth: the next ring, with no particles
        // and pitch 1. Three crossings into that ring bring 1.4 back, and the menu resets the
        // pitch.
        Laps(1);
        Assert.False(particles.midParticles.isPlaying);
        Assert.True(particles.fastParticles.isPlaying);
        Assert.Equal(1.4f, Mixer(Scenes.musicMixer, "pitch"));
        Laps(1);
        Assert.False(particles.fastParticles.isPlaying);
        Assert.Equal(1f, Mixer(Scenes.musicMixer, "pitch"));
        Laps(3);
        Assert.Equal(1.4f, Mixer(Scenes.musicMixer, "pitch"));
        Run("click UI.Menu");
        Assert.Equal(1f, Mixer(Scenes.musicMixer, "pitch"));
    }

    [Fact]
    public void AnObstacleKillsThePlayerAndSubmitRestartsAtTheCheckpointRing() {
        Start();
        Run("click MenuUI.normalMode", "frames 370", "touch TouchNKill");
        Assert.False(Shown("Player"));
        Assert.True(Shown("GameOver"));
        Assert.False(Shown("GameOverMobile"));
        Assert.Equal("Deaths: 1", Text("Stats"));
        // The best score is set after the death, so the "9" on disk shows the save happens on the
        // following frame.
        Stats.maxScoreEndless = 9;
        Run("frames 1");
        Assert.True(Shown("CrashedCar(Clone)"));
        Assert.Equal("9", Saved("maxScoreEndless"));
        var ring = Torus.instance.transform;
        // After 600 frames the ring has settled, so its rotation stays the same over the next 60
        // frames.
        Run("frames 600");
        float resting = ring.rotation.y;
        Run("frames 60");
        Assert.Equal(resting, ring.rotation.y, 4);
        // Submit restarts at Ring1, the checkpoint, and the death count is kept.
        Run("key Submit", "frames 2");
        Assert.Equal("Ring1(Clone)", Torus.instance.gameObject.name);
        Assert.True(Shown("Player"));
        Assert.Equal("Deaths: 1", Text("Stats"));
    }

    [Fact]
    public void RewardedAdRevivesTheBlinkingPlayerOnlyOnce() {
        Start(mobile: true);
        Run("click MenuUI.normalMode", "frames 190", "touch TouchNKill", "frames 600");
        Assert.True(Shown("GameOverMobile"));
        Assert.True(Named("Revive").GetComponent<Button>().interactable);
        var ring = Torus.instance.transform;
        float resting = ring.rotation.y;
        // The revive takes back the death, so Deaths drops to 0.
        Run("click UI.AdToResurrect");
        Assert.True(Shown("Player"));
        Assert.False(Shown("GameOverMobile"));
        Assert.False(Shown("CrashedCar(Clone)"));
        Assert.Equal("Deaths: 0", Text("Stats"));
        bool visible = Shown("CarContainer");
        // The car's visibility changes after a frame and the obstacle does not kill. This shows
        // the blinking keeps the player alive for a while.
        Run("frames 1", "touch TouchNKill");
        Assert.NotEqual(visible, Shown("CarContainer"));
        Assert.True(Shown("Player"));
        // After 180 frames the car is steadily visible, and driving has turned the ring away from
        // its resting angle.
        Run("axis Horizontal 1", "frames 180", "axis Horizontal 0");
        Assert.True(Shown("CarContainer"));
        Assert.NotEqual(resting, ring.rotation.y, 2);
        // The second death leaves the crash at the player's position and hides Revive, so the ad
        // works only once per run.
        Run("touch TouchNKill");
        Assert.False(Shown("Player"));
        Assert.Equal(PlayerMove.instance.transform.position, Named("CrashedCar(Clone)").transform.position);
        Assert.True(Shown("GameOverMobile"));
        Assert.False(Shown("Revive"));
    }

    [Fact]
    public void PauseStopsTimeAndSavesAndMenuReturnsWithTimeRunning() {
        Start();
        Run("click MenuUI.normalMode", "frames 1");
        Stats.maxScoreEndless = 4;
        // Pausing sets timeScale to 0 and saves the best score. Even 400 frames then leave the
        // tutorial ring in place.
        Run("key Escape", "frames 1");
        Assert.True(Shown("PauseMenu"));
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("4", Saved("maxScoreEndless"));
        Run("frames 400");
        Assert.Equal("Ring0(Clone)", Torus.instance.gameObject.name);
        // UI.Pause toggles, and Resume, Restart and Menu each leave time running at 1.
        Run("click UI.Pause");
        Assert.False(Shown("PauseMenu"));
        Assert.Equal(1f, Time.timeScale);
        Run("click UI.Pause", "click UI.Resume");
        Assert.False(Shown("PauseMenu"));
        Assert.Equal(1f, Time.timeScale);
        Run("click UI.Pause", "click UI.Restart", "frames 1");
        Assert.Equal("Game", Scene);
        Assert.Equal(1f, Time.timeScale);
        Run("click UI.Pause", "click UI.Menu");
        Assert.Equal("Menu", Scene);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void FinishingWithNoDeathsUnlocksCarsOneAndTwoAndShowsTheEndScreen() {
        Start();
        Run("frames 151", "click MenuUI.normalMode", "frames 370");
        // Twelve crossings with no deaths finish the race. A frame later the End scene unlocks
        // achievements 1 and 2.
        Laps(12);
        Run("frames 1");
        Assert.Equal("End", Scene);
        Assert.Equal("DEATHS: 0", Text("Deaths"));
        Assert.True(Shown("RewardBanner"));
        Assert.True(Stats.AchievementExistsAndUnlocked(1));
        Assert.True(Stats.AchievementExistsAndUnlocked(2));
        Run("click EndUI.BackToMenu", "frames 1");
        Assert.Equal("Menu", Scene);
        Assert.Equal("Deaths: 0", Text("MinDeathsNormal"));
    }

    [Fact]
    public void SmallPartsSpinOpenTheAddressLoadTheSceneAndQuit() {
        Start();
        Run("frames 60");
        // A quaternion y of 0.2588 is sin 15°, so the models have turned 30 degrees about y in 60
        // frames.
        Assert.Equal(0.2588f, CarModels.instance.transform.rotation.y, 3);
        Assert.Contains("open https://example.com/", Printed(() => Run("click OpenUrl.openUrl")));
        SceneManager.LoadScene("End");
        // From End, GoToScene leads to Menu.
        Run("frames 1", "click GoToScene.go");
        Assert.Equal("Menu", Scene);
        Run("click MenuUI.Quit");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void TheBestDeathCountIsKeptAndOnlyAZeroBestUnlocksCarTwo() {
        Start();
        // Each tuple pairs a death count with the best expected after it. 3 is kept over 5, then 1
        // replaces it, and since no finish had zero deaths, achievement 2 stays locked.
        foreach (var (deaths, best) in new[] { (3, 3f), (5, 3f), (1, 1f) }) {
            Stats.deaths = deaths;
            SceneManager.LoadScene("End");
            Run("frames 2");
            Assert.Equal(best, Stats.minDeathsNormal);
        }
        Assert.True(Stats.AchievementExistsAndUnlocked(1));
        Assert.False(Stats.AchievementExistsAndUnlocked(2));
    }

    [Fact]
    public void UnlockingPadsAShortSavedListShowsTheBannerOnceAndReadsBack() {
        Start();
        // Unlocking index 4 pads the list to five entries, with entry 0 set by default.
        Achievements.instance.unlockAchievement(4);
        Assert.Equal(new[] { true, false, false, false, true }, Stats.achievementUnlockedStates);
        Assert.True(Shown("RewardBanner"));
        Run("frames 181");
        // Unlocking an achievement that is already unlocked does not bring the banner back.
        // Indexes -1 and 5 are out of range and read as locked.
        Achievements.instance.unlockAchievement(4);
        Assert.False(Shown("RewardBanner"));
        Assert.False(Stats.AchievementExistsAndUnlocked(-1));
        Assert.False(Stats.AchievementExistsAndUnlocked(5));
        Start();
        Assert.Equal(new[] { true, false, false, false, true }, Stats.achievementUnlockedStates);
    }

    [Fact]
    public void AnAdThatDidNotFinishOrWasNeverSetUpGivesNoReward() {
        Start();
        // Off mobile, the ad click gives no reward. On mobile, a Skipped result leaves car 6
        // locked and shows no banner.
        Run("frames 1", "click MenuUI.lastCar", "click MenuUI.UnlockCarWithVideoAd");
        Assert.False(Stats.AchievementExistsAndUnlocked(6));
        Start(mobile: true);
        Run("frames 1", "click MenuUI.lastCar");
        AdManager.instance.OnUnityAdsDidFinish("Rewarded_Android", ShowResult.Skipped);
        Assert.False(Stats.AchievementExistsAndUnlocked(6));
        Assert.False(Shown("RewardBanner"));
    }
}
