// Stand-ins for the Unity packages that src/ uses, each written from what src/ calls:
// UnityEngine.Audio (the audio mixer), UnityEngine.UI (uGUI's Button), TMPro (TextMeshPro's text),
// UnityEngine.Advertisements (the Unity Ads service: no video, no network, every ad plays to the end)
// and UnityStandardAssets.CrossPlatformInput (Standard Assets' input, read from the same axes as Input).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.Audio
{
    /// <summary>Keeps the exposed parameters that were set; nothing is heard.</summary>
    public class AudioMixer : Object
    {
        readonly SortedDictionary<string, float> values = new SortedDictionary<string, float>();

        public bool SetFloat(string name, float value) {
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);

        public override string ToString() => string.Join(" ", values.Select(v => v.Key + "=" + v.Value));
    }
}

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public bool interactable = true;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : Component
    {
        public string text = "";
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public interface IUnityAdsListener
    {
        void OnUnityAdsReady(string placementId);
        void OnUnityAdsDidError(string message);
        void OnUnityAdsDidStart(string placementId);
        void OnUnityAdsDidFinish(string placementId, ShowResult showResult);
    }

    /// <summary>Once initialized every placement is ready, and Show plays an ad to the end at once.</summary>
    public static class Advertisement
    {
        static readonly List<IUnityAdsListener> listeners = new List<IUnityAdsListener>();

        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId) => isInitialized = true;

        public static void AddListener(IUnityAdsListener listener) => listeners.Add(listener);

        public static bool IsReady(string placementId) => isInitialized;

        public static void Show(string placementId) {
            foreach (var listener in listeners.ToList()) {
                listener.OnUnityAdsDidStart(placementId);
            }
            foreach (var listener in listeners.ToList()) {
                listener.OnUnityAdsDidFinish(placementId, ShowResult.Finished);
            }
        }

        internal static void Reset() {
            isInitialized = false;
            listeners.Clear();
        }
    }
}

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        public static float GetAxis(string name) => Input.GetAxisRaw(name);
        public static float GetAxisRaw(string name) => Input.GetAxisRaw(name);
    }
}
