/*
 * Shows the polar result images in a grid of six conditions by up to three trials. Awake gathers
 * the six inspector arrays into PolarContainer and shows a title only for trials in use.
 * DisplayPolars fills each used cell with the texture from DataOutputManager, hides the parent of
 * unused cells and labels each time-scale axis.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultsPolars : MonoBehaviour
{
    public GameObject[] Titles;
    public RawImage[] PolarCond1;
    public RawImage[] PolarCond2;
    public RawImage[] PolarCond3;
    public RawImage[] PolarCond4;
    public RawImage[] PolarCond5;
    public RawImage[] PolarCond6;

    public RawImage[][] PolarContainer;
    public Transform[] HorizontalTimeScales;

    public static ResultsPolars instance;
    void Awake() {
        if (instance == null) {
            instance = this;
        }
        else {
            Destroy(this);
        }

        PolarContainer = new RawImage[6][];
        PolarContainer[0] = PolarCond1;
        PolarContainer[1] = PolarCond2;
        PolarContainer[2] = PolarCond3;
        PolarContainer[3] = PolarCond4;
        PolarContainer[4] = PolarCond5;
        PolarContainer[5] = PolarCond6;

        for (int i = 0; i < 3; i++) {
            Titles[i].SetActive(i < Variables.Instance.TrialNumber);
        }
    }

    public void DisplayPolars() {
        for(int i = 0; i < 6; i++) {
            for(int j = 0; j < 3; j++) {
                // Each condition array needs at least three entries, since every column index up
                // to 2 is touched, either to fill it or to hide it.
                if (j < Variables.Instance.TrialNumber) {
                    PolarContainer[i][j].texture = DataOutputManager.instance.GetPolar(i, j);
                }
                else {
                    PolarContainer[i][j].transform.parent.gameObject.SetActive(false);
                }
            }
        }
        foreach (Transform ts in HorizontalTimeScales) {
            for (int i = 0; i < ts.childCount; i++) {
                // The 1f makes the division floating point; integer division would give 0 for
                // every child but the last. With 5 children and a 40 s duration, the labels read
                // 0s, 10s, 20s, 30s, 40s.
                ts.GetChild(i).GetComponent<Text>().text = (Variables.Instance.ConditionDuration * (i/(ts.childCount - 1f))).ToString("F0") + "s";
            }
        }
    }
}
