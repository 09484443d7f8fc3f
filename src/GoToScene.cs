/*
 * Loads the scene named in the scene field whenever go is called.
 */
using UnityEngine;

public class GoToScene : MonoBehaviour
{
    public string scene;
    
    public void go() {
        UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
    }
}
