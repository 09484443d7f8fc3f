/*
 * Keeps one music controller across scenes. Each frame it sets the mixer's exposed volume to 0 or
 * -80 dB from GlobalStats.music. It raises the pitch on laps 1 and 2 of FinishLine's count and
 * resets it to 1 whenever the active scene changes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;

public class Music : MonoBehaviour
{
    public static Music instance;

    [SerializeField] private AudioMixer musicAudioMixer;

    private float pitch;

    void Awake() {
        if (instance && instance != this.gameObject) {
            Destroy(this.gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(this.gameObject);
    }

    void OnEnable()
    {
        FinishLine.OnLap += OnLap;
        SceneManager.activeSceneChanged += sceneLoaded;
    }

    void OnDisable()
    {
        FinishLine.OnLap -= OnLap;
        SceneManager.activeSceneChanged -= sceneLoaded;
    }

    // Update is called once per frame
    void Update()
    {
        if (GlobalStats.instance.music > 0)
        {
            // 0 dB is full level and -80 dB is the mixer's floor, which silences the music.
            musicAudioMixer.SetFloat("volume", 0);
        } else {
            musicAudioMixer.SetFloat("volume", -80f);
        }
    }

    /// <summary>
    /// Runs on every active-scene change, so a reload after a death also restores normal pitch.
    /// </summary>
    void sceneLoaded(Scene current, Scene next) {
        // for the end music to have back the original pitch
        musicAudioMixer.SetFloat("pitch", 1);
    }

    /// <summary>
    /// Lap 1 gives pitch 1.2 and lap 2 gives 1.4; lap 3 and every later lap fall back to 1.
    /// </summary>
    void OnLap(int lap) {
        if (lap == 1) {
            musicAudioMixer.SetFloat("pitch", 1.2f);
            Debug.Log("FAST!");
        } else if (lap == 2) {
            musicAudioMixer.SetFloat("pitch", 1.4f);
            Debug.Log("FAST!");
        } else {
            musicAudioMixer.SetFloat("pitch", 1);
        }
    }
}
