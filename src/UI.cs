/*
 * Singleton controller for the in-game UI. It shows the touch and pause buttons only on mobile,
 * toggles a pause menu by freezing timeScale, reloads the scene or returns to the menu, and
 * resurrects the player. Resurrection comes through an ad: AdToResurrect starts the rewarded ad,
 * and the AdManager event, subscribed only while this component is enabled, calls Resurrect.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class UI : MonoBehaviour
{
    public static UI instance;

    void Awake()
    {
        instance = this;
    }

    public GameObject controls;
    public TextMeshProUGUI text;

    public GameObject gameOver;
    public GameObject gameOverMobile;
    public GameObject mobileResurrectButton;
    public TextMeshProUGUI stats;
    [SerializeField]
    private GameObject menu;
    [Header("Mobile")]
    [SerializeField]
    private GameObject[] TouchButtons;
    [SerializeField]
    private GameObject pauseButton;

    void OnEnable()
    {
        // Paired with the removal in OnDisable so that a disabled or destroyed UI is not called
        // when the reward arrives.
        AdManager.rewardedAdClaimed += OnRewardedAdClaimed;
    }

    void OnDisable()
    {
        AdManager.rewardedAdClaimed -= OnRewardedAdClaimed;
    }

    void Start()
    {
        foreach (GameObject g in TouchButtons)
            g.SetActive(GlobalStats.instance.mobile);
        pauseButton.SetActive(GlobalStats.instance.mobile);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            Pause();


        // GetButton is true on every frame the button is held. Restart only happens once
        // CarDestroyed.instance is set and not destroyed.
        if (Input.GetButton("Submit") && CarDestroyed.instance)
            Restart();
    }

    public void Restart()
    {
        // Reset as in Menu, in case the pause menu left it at 0.
        Time.timeScale = 1;
        // Reloads the active scene by its name, so the whole run starts over.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void Resume()
    {
        menu.SetActive(false);
        Time.timeScale = 1;
    }

    public void Menu()
    {
        // Set before loading, since a paused game leaves timeScale at 0.
        Time.timeScale = 1;
        SceneManager.LoadScene("Menu");
    }

    public void AdToResurrect ()
    {
        AdManager.instance.playRewardedAd();
    }


    /// <summary>
    /// Undoes a death: restarts the torus spin, hides both game-over panels, reactivates the player
    /// object and hands the rest to PlayerDeath.Resurrect.
    /// </summary>
    public void Resurrect ()
    {
        Debug.Log("Resurrection!");
        Torus.instance.Continue();
        gameOver.SetActive(false);
        gameOverMobile.SetActive(false);
        PlayerMove.instance.gameObject.SetActive(true);
        PlayerDeath.instance.Resurrect();
    }

    public void Pause ()
    {
        // Toggles the pause menu. Escape and the pause button both land here.
        if (menu.activeSelf)
        {
            menu.SetActive(false);
            Time.timeScale = 1;
        }
        else
        {
            menu.SetActive(true);
            Time.timeScale = 0;
            // Data is saved each time the game is paused.
            GlobalStats.instance.SaveData();
        }
    }

    public void OnRewardedAdClaimed()
    {
        Resurrect();
    }
}
