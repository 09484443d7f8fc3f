/*
 * Singleton that plays the lap sound on request and, every frame, sets the mixer's exposed volume
 * parameter from the global sound setting.
 */
using UnityEngine;
using UnityEngine.Audio;

public class Sounds : MonoBehaviour 
{
	public static Sounds instance;

	void Awake ()
	{
		instance = this;
	}

	[SerializeField]
	AudioSource lapSound;

	[SerializeField]
	AudioMixer soundAudioMixer;

	public void LapSound ()
	{
		lapSound.Play();
	}

	void Update ()
	{
		// Any positive sound setting gives 0 dB, and zero or below gives -80 dB.
		if (GlobalStats.instance.sound > 0)
			soundAudioMixer.SetFloat("volume", 0);
		else
			soundAudioMixer.SetFloat("volume", -80f);
	}
}
