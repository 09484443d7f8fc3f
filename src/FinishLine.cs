/*
 * Counts laps when the player crosses the trigger and skips the first crossing. On each counted
 * lap it speeds up the torus and steps particles and camera FOV through a three-lap cycle. It also
 * adds a point to the score, checks the endless score achievements and best score, and then
 * broadcasts the lap number through OnLap.
 */
using UnityEngine;

public class FinishLine : MonoBehaviour
{
    public bool ignoreNext = true;
    private int lap;

    /// <summary>
    /// The empty default delegate lets OnLap be invoked safely even when nothing has subscribed.
    /// </summary>
    public static System.Action<int> OnLap = delegate(int a) {};

    private void OnTriggerEnter(Collider other) {
        if (other.GetComponentInParent<PlayerMove>()) {
            Sounds.instance.LapSound();

            // The first crossing is not counted as a lap.
            if (ignoreNext) {
                ignoreNext = false;
                return;
            }
            
            lap++;

            if (Torus.instance) {
                // The speed-up compounds, so after three laps the target rotation is 1.5³ = 3.375
                // times its starting value.
                Torus.instance.targetRotation *= 1.5f;

                if (PlayerParticles.instance) {
                    // Laps cycle 1 to mid particles, 2 to fast particles and 3 to none, so lap 4
                    // starts again at mid.
                    if (lap %3 == 0) {
                        PlayerParticles.instance.midParticles.Stop();
                        PlayerParticles.instance.fastParticles.Stop();
                    } else if (lap %3 == 1) {
                        PlayerParticles.instance.midParticles.Play();
                        PlayerParticles.instance.fastParticles.Stop();
                    } else if (lap %3 == 2) {
                        PlayerParticles.instance.midParticles.Stop();
                        PlayerParticles.instance.fastParticles.Play();
                    }
                }
            }

            if (CameraMove.instance) {
                CameraMove.instance.setFov(lap);
            }
        
            // Score rises in both modes, but only endless mode uses it for achievements, the best
            // score and the on-screen text.
            GlobalStats.instance.score++;

            if (GlobalStats.instance.endless && GlobalStats.instance.score >= 30) {
                Achievements.instance.unlockAchievement(3);
            }

            if (GlobalStats.instance.endless && GlobalStats.instance.score >= 70) {
                Achievements.instance.unlockAchievement(4);
            }

            // Saving only when the best score is beaten limits writes to new records.
            if (GlobalStats.instance.endless && GlobalStats.instance.score > GlobalStats.instance.maxScoreEndless) {
                GlobalStats.instance.maxScoreEndless = GlobalStats.instance.score;

                GlobalStats.instance.SaveData();
            }

            if (UI.instance) {
                if (GlobalStats.instance.endless) {
                    UI.instance.stats.text = "Score: " + GlobalStats.instance.score.ToString();
                }
            }

            OnLap(lap);
        }
    }
}
