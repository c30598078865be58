/*
 * Fills paired AP and ML wavelet images from DataOutputManager, six conditions by three trial
 * slots each, through one static instance; a later copy destroys only its own component.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultsWavelets : MonoBehaviour
{
    // Three per condition: [condition * 3 + trial].
    public RawImage[] WaveletsAP;
    public RawImage[] WaveletsML;

    public static ResultsWavelets instance;
    void Awake() {
        if (instance == null) {
            instance = this;
        }
        else {
            Destroy(this);
        }
    }

    public void DisplayWavelets() {
        for (int i = 0; i < 6; i++) {
            for (int j = 0; j < 3; j++) {
                if (j < Variables.Instance.TrialNumber) {
                    WaveletsAP[i * 3 + j].texture = DataOutputManager.instance.GetWaveletAP(i, j);
                    WaveletsML[i * 3 + j].texture = DataOutputManager.instance.GetWaveletML(i, j);
                }
                else {
                    // Both images of a trial at or past TrialNumber hide their parents, so with
                    // TrialNumber 1 only slots 0, 3, 6, 9, 12 and 15 stay shown in each array.
                    WaveletsAP[i * 3 + j].transform.parent.gameObject.SetActive(false);
                    WaveletsML[i * 3 + j].transform.parent.gameObject.SetActive(false);
                }
            }
        }
    }
}
