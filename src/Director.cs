/*
 * Runs the race loop. It spawns the torus prefab for the current stage and moves to the next stage
 * after three laps reported by FinishLine.OnLap. At the end of the list, normal mode loads the End
 * scene, while endless mode reshuffles and starts again from stage 1. A GlobalStats checkpoint
 * above zero picks the starting stage, so reloading the scene after a death resumes from there.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Director : MonoBehaviour
{
    [SerializeField] private GameObject[] Toruses;
    [SerializeField] private int currentTorus;

    void OnEnable() {
        FinishLine.OnLap += OnLap;
    }
    void OnDisable() {
        FinishLine.OnLap -= OnLap;
    }

    // Start is called before the first frame update
    void Start()
    {
        // A checkpoint of 0 keeps the currentTorus value set in the inspector.
        if (GlobalStats.instance.checkpoint > 0) {
            currentTorus = GlobalStats.instance.checkpoint;
        }

        if (GlobalStats.instance.endless) {
            GlobalStats.instance.score = 0;
            shuffleToruses();
        }

        GameObject.Instantiate(Toruses[currentTorus]);
    }

    // Update is called once per frame
    void Update()
    {
        // Restart is only possible once the player object is gone; the same scene reloads and
        // Start picks up the checkpoint.
        if (Input.GetButtonDown("Submit") || UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxisRaw("Vertical") > 0) {
            if (!PlayerMove.instance) {
                UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            }
        }
    }

    private void OnLap(int lap) {
        if (lap >= 3) {
            Destroy(Torus.instance.gameObject);
            
            // In endless mode the checkpoint stays at 1, because the shuffled order is not kept
            // across a reload.
            if (GlobalStats.instance.endless) {
                GlobalStats.instance.checkpoint = 1;
            } else {
                GlobalStats.instance.checkpoint++;
            }

            if (currentTorus < Toruses.Length-1) {
                currentTorus++;
                GameObject.Instantiate(Toruses[currentTorus]);
            } else {
                // Stage 0 is skipped on an endless restart; after reshuffling, stage 1 holds a
                // random non-first prefab.
                if (GlobalStats.instance.endless) {
                    currentTorus = 1;
                    GlobalStats.instance.checkpoint = 1;
                    shuffleToruses();
                    GameObject.Instantiate(Toruses[currentTorus]);

                } else {
                    UnityEngine.SceneManagement.SceneManager.LoadScene("End");
                }
            }
        }
    }

    /// <summary>
    /// Keeps the first prefab in place and appends the rest in random order. Random.Range with ints
    /// excludes the upper bound, so index 0 is never picked and the loop ends when only that entry
    /// is left. For example, [A,B,C] can become [A,C,B].
    /// </summary>
    public void shuffleToruses() {
        List<GameObject> originalList = new List<GameObject>(Toruses);
        List<GameObject> newList = new List<GameObject>();

        newList.Add(Toruses[0]);

        while (originalList.Count > 1) {
            int randomizedIndex = Random.Range(1, originalList.Count);
            GameObject randomTorus = originalList[randomizedIndex];
            
            originalList.RemoveAt(randomizedIndex);
            newList.Add(randomTorus);
        }

        Toruses = newList.ToArray();
    }
}
