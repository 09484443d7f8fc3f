/*
 * Handles the player's death and revive. spawnCorpse leaves a corpse at the player's pose, counts
 * a death and hides the player. Resurrect hides the corpse, takes that death back and makes the
 * car blink for three seconds. The on-screen deaths count refreshes after each change, except in
 * endless mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerDeath : MonoBehaviour
{
    [SerializeField] private GameObject carContainer;
    [SerializeField] private GameObject corpsePrefab;

    private GameObject spawnedCorpse;

    private bool blinking;

    public static PlayerDeath instance;

    private bool resurrected;

    void Awake() {
        instance = this;
    }

    void Start() {
        UpdateDeaths();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void spawnCorpse() {
        // Only one corpse object exists; later deaths move and reactivate it.
        if (spawnedCorpse) {
            spawnedCorpse.SetActive(true);
            spawnedCorpse.transform.position = transform.position;
            spawnedCorpse.transform.rotation = transform.rotation;
        } else {
            spawnedCorpse = GameObject.Instantiate(corpsePrefab, transform.position, transform.rotation); //FIRST TIME
            // Scale is copied only when the corpse is first created.
            spawnedCorpse.transform.localScale = transform.localScale;
        }

        GlobalStats.instance.deaths++;
        UpdateDeaths();
        gameObject.SetActive(false);
    }

    public void Resurrect() {
        resurrected = true;
        // Resurrect needs spawnCorpse to have run first so that the corpse exists.
        spawnedCorpse.SetActive(false);
        
        // The revive undoes the death just counted, so the shown total is unchanged by it.
        GlobalStats.instance.deaths--;
        UpdateDeaths();

        // make the capsule blink for a few seconds

        blink();
    }

    private void UpdateDeaths() {
        // if endless mode is active
        if (GlobalStats.instance && GlobalStats.instance.endless) {
            return;
        }

        if (UI.instance) {
            UI.instance.stats.text = "Deaths: " + GlobalStats.instance.deaths.ToString();
        }
    }

    public bool hasBeenResurrected() {
        return resurrected;
    }

    public void blink() { // is called coroutine
        StartCoroutine(_blink());
    }

    private IEnumerator _blink() {
        blinking = true;
        float time = 3f;
        while (time > 0f) {
            time -= Time.deltaTime;

            // Visibility flips every frame, so the blink rate follows the frame rate.
            carContainer.SetActive(!carContainer.activeSelf);

            yield return null;
        }
        // The loop can end on a hidden frame, so the car is shown again explicitly.
        carContainer.SetActive(true);
        blinking = false;
    }

    public bool isBlinking() {
        return blinking;
    }
}
