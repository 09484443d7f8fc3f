// The host's part, in place of Unity's scene files: builds the Menu, Game and End scenes from the
// classes of src/ and fills their inspector fields, private ones too, as Unity's loader does.
// Art is a blank placeholder: a car, a button or a panel is an empty object with a name.
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// These are static because the scene builders take no arguments; each builder reads the flags
    /// whenever its scene is built.
    /// </summary>
    public static bool mobile, devMode;
    public static AudioMixer musicMixer, soundMixer;

    public static void Register(bool mobile, bool devMode) {
        Scenes.mobile = mobile;
        Scenes.devMode = devMode;
        // New mixers are made at every fresh start, so values set in an earlier run are not
        // carried over. Example.Show prints them.
        musicMixer = new AudioMixer { name = "MusicMixer" };
        soundMixer = new AudioMixer { name = "SoundMixer" };
        // A builder runs again at each load of its scene, so returning to Menu builds its objects
        // afresh.
        Engine.AddScene("Menu", Menu);
        Engine.AddScene("Game", Game);
        Engine.AddScene("End", End);
    }

    // GlobalStats comes first, so that it loads and raises OnDataLoaded before MenuUI subscribes.
    static void Menu() {
        // Fields come in name, value pairs. GlobalStats gets both flags, a list with one unlocked
        // achievement and a default player name.
        Add<GlobalStats>(Obj("GlobalStats"), "mobile", mobile, "devMode", devMode,
            "achievementUnlockedStates", new List<bool> { true }, "playerName", "Nameless");
        var canvas = Obj("MenuUI");
        // The panels and overlays are built inactive, so they and their children stay asleep until
        // something activates them.
        var main = Obj("MainPanel", canvas, false);
        var settings = Obj("SettingsPanel", canvas, false);
        Add<MenuUI>(canvas,
            "mainPanel", main,
            "infoText", Text("Info", main),
            "minDeathsNormalText", Text("MinDeathsNormal", main),
            "maxScoreEndlessText", Text("MaxScoreEndless", main),
            "achievementDescriptionText", Text("AchievementDescription", main),
            "normalModeButton", Button("NormalMode", main),
            "endlessModeButton", Button("EndlessMode", main),
            "lockedImage", Obj("Locked", main, false),
            "watchAdToUnlockButton", AdButton("WatchAdToUnlock", main, false),
            "unlockAllCarsButton", Button("UnlockAllCars", main),
            "exitButton", Button("Exit", main),
            "settingsPanel", settings,
            "MusicText", Text("MusicText", settings),
            "SoundText", Text("SoundText", settings),
            "EraseDataPanel", Obj("EraseDataPanel", canvas, false));
        Add<Achievements>(Obj("Achievements"));
        Add<AdManager>(Obj("AdManager"));
        Add<Music>(Obj("Music"), "musicAudioMixer", musicMixer);
        var turntable = Obj("Turntable");
        Add<Rotator>(turntable, "rotationSpeed", new Vector3(0, 30, 0));
        // Rotator and CarModels sit on the same object, whose seven car objects are its children.
        Add<CarModels>(turntable, "cars", Cars(turntable));
        AchievementBanner();
        // With no parent, the website button is a root object of its own.
        Add<OpenUrl>(Button("Website", null), "url", "https://example.com/");
    }

    static void Game() {
        var rings = new GameObject[4];
        // The rings are prefabs and never wake or update. Only copies made with Instantiate join
        // the play world, and their references are remapped to the copy's own parts.
        rings[0] = Engine.Prefab("Ring0");
        Add<Torus>(rings[0]);
        // Only the first ring gets the tutorial script, and it has no finish line or obstacle.
        Add<TutorialTorus>(rings[0]);
        for (int i = 1; i < rings.Length; i++) {
            rings[i] = Engine.Prefab("Ring" + i);
            Add<Torus>(rings[i]);
            // Add returns the script, so the Collider goes on that same FinishLine object; the
            // obstacle gets its Collider the same way.
            Add<FinishLine>(Obj("FinishLine", rings[i])).gameObject.AddComponent<Collider>();
            Add<TouchNKill>(Obj("Obstacle", rings[i])).gameObject.AddComponent<Collider>();
        }
        Add<Director>(Obj("Director"), "Toruses", rings);

        // Like the rings, the crashed car is a prefab, handed to PlayerDeath to copy.
        var corpse = Engine.Prefab("CrashedCar");
        Add<CarDestroyed>(corpse);
        var player = Obj("Player");
        var container = Obj("CarContainer", player);
        Add<CarModels>(container, "cars", Cars(container));
        // Numbers are given as floats (2f) because SetValue only accepts a boxed value that
        // matches the field's type.
        Add<PlayerMove>(player, "speed", 2f, "distance", 5f, "jumpForce", 6f, "gravity", 25f,
            "turnAcceleration", 10f, "animator", player.AddComponent<Animator>());
        Add<PlayerDeath>(player, "carContainer", container, "corpsePrefab", corpse);
        Add<PlayerParticles>(player, "midParticles", Obj("MidParticles", player).AddComponent<ParticleSystem>(),
            "fastParticles", Obj("FastParticles", player).AddComponent<ParticleSystem>());
        // This Collider is what Example.Touch passes to a trigger.
        player.AddComponent<Collider>();

        var camera = Obj("Camera");
        camera.transform.position = new Vector3(-10, 0, 0);
        // The camera starts at x = -10. CameraMove gets its own Camera component and three
        // field-of-view values.
        Add<CameraMove>(camera, "distance", 4f, "cam", camera.AddComponent<Camera>(), "fovs", new float[] { 60, 70, 80 });

        var ui = Obj("UI");
        var gameOverMobile = Obj("GameOverMobile", ui, false);
        Add<UI>(ui,
            "controls", Text("Controls", ui, "Left/Right turn, Up jumps", false).gameObject,
            "text", Text("Countdown", ui, "", false),
            "stats", Text("Stats", ui),
            "gameOver", Text("GameOver", ui, "GAME OVER: Submit restarts", false).gameObject,
            "gameOverMobile", gameOverMobile,
            "mobileResurrectButton", AdButton("Revive", gameOverMobile, true),
            "menu", Obj("PauseMenu", ui, false),
            "TouchButtons", new[] { Button("Left", ui), Button("Right", ui), Button("Jump", ui) },
            "pauseButton", Button("Pause", ui));
        var sounds = Obj("Sounds");
        Add<Sounds>(sounds, "lapSound", Obj("LapSound", sounds).AddComponent<AudioSource>(), "soundAudioMixer", soundMixer);
        AchievementBanner();
    }

    static void End() {
        var end = Obj("EndUI");
        Add<EndUI>(end, "deathsText", Text("Deaths", end));
        Add<NormalModeEnd>(end);
        AchievementBanner();
        Add<GoToScene>(Button("BackToMenu", null), "scene", "Menu");
    }

    static GameObject Obj(string name, GameObject parent = null, bool active = true) {
        var g = new GameObject(name);
        // A null parent leaves the object at the root.
        g.transform.parent = parent?.transform;
        // While a scene is being built, SetActive only records the flag. The new root objects wake
        // after the builder returns, and an object set inactive here stays asleep along with its
        // children.
        g.SetActive(active);
        return g;
    }

    static TextMeshProUGUI Text(string name, GameObject parent, string text = "", bool active = true) {
        var label = Obj(name, parent, active).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    static GameObject Button(string name, GameObject parent, bool active = true) {
        var g = Obj(name, parent, active);
        g.AddComponent<Button>();
        return g;
    }

    /// <summary>
    /// The button starts not interactable, and the AdDeactivateButton on the same object is given
    /// that Button.
    /// </summary>
    static GameObject AdButton(string name, GameObject parent, bool active) {
        var g = Obj(name, parent, active);
        var button = g.AddComponent<Button>();
        button.interactable = false;
        Add<AdDeactivateButton>(g, "btnAdDeactivate", button);
        return g;
    }

    static GameObject[] Cars(GameObject parent) {
        var cars = new GameObject[7];
        for (int i = 0; i < cars.Length; i++) {
            // The cars are named Car0 to Car6.
            cars[i] = Obj("Car" + i, parent);
        }
        return cars;
    }

    static void AchievementBanner() {
        var ui = Obj("AchievementUI");
        var banner = Obj("RewardBanner", ui, false);
        Text("Title", banner, "NEW CAR UNLOCKED!");
        Add<AchievementUI>(ui, "uiAchievementReward", banner);
    }

    /// <summary>Adds a script and fills its inspector fields from name, value pairs.</summary>
    static T Add<T>(GameObject g, params object[] fields) where T : Component, new() {
        var component = g.AddComponent<T>();
        // Fields are set right after AddComponent and before the object wakes, so Awake already
        // sees them. Each name must exactly match a field declared on T or a public inherited one;
        // private fields of base classes are not found.
        for (int i = 0; i < fields.Length; i += 2) {
            typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .SetValue(component, fields[i + 1]);
        }
        return component;
    }
}
