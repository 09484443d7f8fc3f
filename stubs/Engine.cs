// Stand-in for the Unity engine's player loop and scene loading (UnityEngine.SceneManagement).
// A host registers a builder for each scene name, loads the first scene and calls Step once a frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float frameTime = 1f / 60f;

        /// <summary>Set by Application.Quit: play has ended.</summary>
        public static bool quit;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string nextScene;
        internal static Scene active;
        internal static int frameCount;
        internal static bool building;

        /// <summary>The builder creates the scene's objects; they wake once it has returned.</summary>
        public static void AddScene(string name, Action build) => scenes[name] = build;

        /// <summary>An object kept out of the scene, to be copied by Instantiate: it never wakes or updates.</summary>
        public static GameObject Prefab(string name) => new GameObject(name) { prefab = true };

        /// <summary>The root objects of the play world, in the order they were made.</summary>
        public static List<GameObject> Roots() => objects.Where(g => g.transform.parent is null && !g.prefab).ToList();

        /// <summary>One frame: time moves on, then Start, Update and coroutines run, then EndFrame.</summary>
        public static void Step() {
            frameCount++;
            Time.deltaTime = frameTime * Time.timeScale;
            Time.now += Time.deltaTime;
            foreach (var behaviour in Running()) {
                if (!behaviour.started && behaviour.running) {
                    behaviour.started = true;
                    if (behaviour.Message("Start") is System.Collections.IEnumerator routine) {
                        behaviour.StartCoroutine(routine);
                    }
                }
            }
            foreach (var behaviour in Running()) {
                if (behaviour.started && behaviour.running) {
                    behaviour.Message("Update");
                }
            }
            foreach (var behaviour in Running()) {
                behaviour.RunCoroutines();
            }
            Input.EndFrame();
            EndFrame();
        }

        /// <summary>Carries out what was asked during the frame: destruction, then a scene change.</summary>
        public static void EndFrame() {
            Reap();
            if (nextScene is null) {
                return;
            }
            var previous = active;
            active = new Scene(nextScene);
            nextScene = null;
            foreach (var g in Roots()) {
                if (!g.kept) {
                    g.Kill();
                }
            }
            int first = objects.Count;
            building = true;
            scenes[active.name]();
            building = false;
            foreach (var g in objects.Skip(first).ToList()) {
                if (g.transform.parent is null && g.live && g.activeSelf) {
                    g.Enable();
                }
            }
            SceneManager.Changed(previous, active);
            Reap();
        }

        /// <summary>Destroys every object and forgets the scenes, input and ads: a fresh start.</summary>
        public static void Reset() {
            foreach (var g in objects.Where(g => g.transform.parent is null).ToList()) {
                g.Kill();
            }
            objects.Clear();
            doomed.Clear();
            scenes.Clear();
            nextScene = null;
            active = default;
            frameCount = 0;
            quit = false;
            Time.now = 0;
            Time.deltaTime = 0;
            Time.timeScale = 1;
            Input.Clear();
            Advertisement.Reset();
        }

        static List<MonoBehaviour> Running() =>
            objects.Where(g => g.live && g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.awoken).ToList();

        static void Reap() {
            foreach (var g in doomed.ToList()) {
                g.Kill();
            }
            doomed.Clear();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; }

        internal Scene(string name) {
            this.name = name;
        }
    }

    public static class SceneManager
    {
        public static event Action<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() => Engine.active;

        /// <summary>The scene is swapped at the end of the frame; an unknown name is logged and ignored.</summary>
        public static void LoadScene(string sceneName) {
            if (Engine.scenes.ContainsKey(sceneName)) {
                Engine.nextScene = sceneName;
            } else {
                Console.Error.WriteLine("Scene '" + sceneName + "' couldn't be loaded");
            }
        }

        internal static void Changed(Scene previous, Scene next) => activeSceneChanged?.Invoke(previous, next);
    }
}
