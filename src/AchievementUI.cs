/*
 * Shows the achievement reward panel for three seconds each time show is called, using a coroutine
 * on the static instance that Awake sets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AchievementUI : MonoBehaviour
{
    public static AchievementUI instance;

    [SerializeField] private GameObject uiAchievementReward;

    void Awake() {
        instance = this;
    }

    public void show() {
        StartCoroutine(this.showReward());
    }

    private IEnumerator showReward() {
        uiAchievementReward.SetActive(true);
        yield return new WaitForSeconds(3f);
        uiAchievementReward.SetActive(false);
    }

}
