/*
 * Pressing C during condition 2 or 5 recentres the environment root. Its local rotation is zeroed
 * and its local y set to -Size/100 (Size 175 gives -1.75), relative to whatever parent it
 * currently has.
 */
using UnityEngine;

public class InputManager : MonoBehaviour
{
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.C))
        {
            if (SequenceManager.instance.GetCurrentCondition() == 2 || SequenceManager.instance.GetCurrentCondition() == 5)
            {
                CameraEventsManager.instance.EnvironmentRoot.localPosition = new Vector3(0, -Variables.Instance.Size / 100f, 0);
                CameraEventsManager.instance.EnvironmentRoot.localEulerAngles = Vector3.zero;
            }
        }
    }
}
