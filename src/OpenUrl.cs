/*
 * Opens the url set in the inspector with the system's default handler when openUrl is called.
 */
using UnityEngine;

public class OpenUrl : MonoBehaviour
{
    [SerializeField] private string url;

    public void openUrl() {
        Application.OpenURL(url);
    }
}
