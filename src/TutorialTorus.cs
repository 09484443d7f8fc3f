/*
 * Runs the opening sequence as a coroutine. On desktop it first shows the controls panel for three
 * seconds. It then counts down 3, 2, 1, one second apart, hides the text and invokes
 * FinishLine.OnLap with 3.
 */
using UnityEngine;
using System.Collections;

public class TutorialTorus : MonoBehaviour
{
	void Start () 
	{
        StartCoroutine(tutorial());
	}
	
	void Update () 
	{
	}

    IEnumerator tutorial ()
    {
        // On mobile the controls panel is skipped and the countdown starts at once.
        if (!GlobalStats.instance.mobile)
        {
            UI.instance.controls.SetActive(true);
            yield return new WaitForSeconds(3);
            UI.instance.controls.SetActive(false);
        }
        UI.instance.text.gameObject.SetActive(true);
        UI.instance.text.text = ("3...");
        yield return new WaitForSeconds(1);
        UI.instance.text.text = ("2...");
        yield return new WaitForSeconds(1);
        UI.instance.text.text = ("1...");
        yield return new WaitForSeconds(1);
        UI.instance.text.gameObject.SetActive(false);
        // Fires only after the full countdown, so any listeners react once the text is hidden.
        FinishLine.OnLap.Invoke(3);
    }

    
}
