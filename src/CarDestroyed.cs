using UnityEngine;

public class CarDestroyed : MonoBehaviour
{
    public static CarDestroyed instance;

    private void Awake() {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Saves progress as soon as the crashed-car object appears.
        GlobalStats.instance.SaveData();
    }
}
