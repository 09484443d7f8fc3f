using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class AdDeactivateButton : MonoBehaviour
{
    [SerializeField] private Button btnAdDeactivate;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Polled every frame, so the button turns on as soon as the rewarded placement has loaded
        // and off while it is not ready.
        btnAdDeactivate.interactable = Advertisement.isInitialized && Advertisement.IsReady("Rewarded_Android");
    }
}
