/*
 * Kill trigger: when a collider whose parents include a PlayerMove enters while the player isn't
 * blinking, it spawns a corpse, stops the torus and shows the game-over panel for the current
 * platform.
 */
using UnityEngine;

public class TouchNKill : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        if (other.GetComponentInParent<PlayerMove>())
        {
            // While blinking, the player passes through with no effect.
            if (!PlayerDeath.instance.isBlinking())
            {
                PlayerDeath.instance.spawnCorpse();
                Torus.instance.Stop();
                if (GlobalStats.instance.mobile)
                {
                    UI.instance.gameOverMobile.SetActive(true);
                    // On mobile, a player who has already been resurrected is shown the game-over
                    // panel without the resurrect button.
                    if (PlayerDeath.instance.hasBeenResurrected())
                        UI.instance.mobileResurrectButton.gameObject.SetActive(false);
                }
                else
                    UI.instance.gameOver.SetActive(true);
            }
        }
    }
}
