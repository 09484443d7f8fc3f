using UnityEngine;

/// <summary>
/// Shows the death count kept in GlobalStats on the end screen.
/// </summary>
public class EndUI : MonoBehaviour
{
    [SerializeField] private TMPro.TextMeshProUGUI deathsText;

    // Start is called before the first frame update
    void Start()
    {
        if (GlobalStats.instance) {
            deathsText.text = "DEATHS: " + GlobalStats.instance.deaths.ToString();
        }
    }

    public void BackToMenu() {
        UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
    }

}
