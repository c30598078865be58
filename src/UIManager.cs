/*
 * Exposes the fall button and the loading, results and end-of-trial panels through one static
 * instance; later copies destroy only their own component.
 */
using UnityEngine;

public class UIManager : MonoBehaviour
{
    public GameObject FallButton;
    public GameObject LoadingPanel;
    public GameObject ResultsPanel;
    public GameObject NotificationEndTrial;

    public static UIManager instance;
    void Awake() {
        if (instance == null) {
            instance = this;
        }
        else {
            Destroy(this);
        }
    }
}
