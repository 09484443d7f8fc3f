using UnityEngine;

public class NormalModeEnd : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // A negative best means no earlier finish, so the first finish always becomes the best.
        if (GlobalStats.instance.minDeathsNormal < 0) {
            GlobalStats.instance.minDeathsNormal = GlobalStats.instance.deaths;
        } else if (GlobalStats.instance.deaths < GlobalStats.instance.minDeathsNormal) {
            GlobalStats.instance.minDeathsNormal = GlobalStats.instance.deaths;
        }

        Achievements.instance.unlockAchievement(1); // car with index 1 to be unlocked

        // Checks the best record, not this run, so a zero-death record from any earlier run also
        // grants it.
        if (GlobalStats.instance.minDeathsNormal == 0) {
            Achievements.instance.unlockAchievement(2); // car with index 2 to be unlocked
        }

        GlobalStats.instance.SaveData();
    }
}
