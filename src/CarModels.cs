using UnityEngine;

/// <summary>
/// Turns on only the selected car model and follows car changes through GlobalStats.OnCarUpdated.
/// </summary>
public class CarModels : MonoBehaviour
{
    public static CarModels instance;

    public GameObject[] cars;

    void Awake() {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Applies the saved selection on scene start, since OnCarUpdated only fires on later
        // changes.
        updateCar(GlobalStats.instance.getCar());
    }

    void OnEnable() {
        GlobalStats.OnCarUpdated += this.updateCar;
    }

    void OnDisable() {
        GlobalStats.OnCarUpdated -= this.updateCar;
    }

    /// <summary>
    /// carIndex must be inside cars; nextCar and lastCar wrap it to that range.
    /// </summary>
    private void updateCar(int carIndex) {
        for (int i = 0; i < cars.Length; i++)
        {
            cars[i].SetActive(false);
        }

        cars[carIndex].SetActive(true);

        // the achievement with the index that is parameter of the function
        // returns true if already unlocked, otherwise false
        int achievementIndex = Achievements.instance.getAchievementIndexByCar(GlobalStats.instance.getCar());
        var carUnlocked = GlobalStats.instance.AchievementExistsAndUnlocked(achievementIndex);
    }
}
