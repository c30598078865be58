/*
 * Fills the results images with DataOutputManager's statokinesigrams, six conditions by three
 * trial slots, through one static instance; a later copy destroys only its own component.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultsStatokinesigram : MonoBehaviour
{
    // Three per condition: [condition * 3 + trial].
    public RawImage[] Statokinesigrams;

    public static ResultsStatokinesigram instance;
    void Awake() {
        if (instance == null) {
            instance = this;
        }
        else {
            Destroy(this);
        }
    }

    public void DisplayStatokinesigram() {
        for (int i = 0; i < 6; i++) {
            for (int j = 0; j < 3; j++) {
                if (j < Variables.Instance.TrialNumber) {
                    Statokinesigrams[i * 3 + j].texture = DataOutputManager.instance.GetStatokinesigram(i, j);
                }
                else {
                    // Unused trial slots hide their parent object: with TrialNumber 2, slots 2, 5,
                    // 8, 11, 14 and 17 are hidden.
                    Statokinesigrams[i * 3 + j].transform.parent.gameObject.SetActive(false);
                }
            }
        }
    }
}
