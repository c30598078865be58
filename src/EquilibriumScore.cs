/*
 * A singleton computes a per-trial equilibrium score from the extreme values recorded by
 * DataOutputManager and writes the score back to DataOutputManager.
 */
using UnityEngine;

public class EquilibriumScore : MonoBehaviour
{
    public static EquilibriumScore instance;

    void Awake()
    {
        if (instance == null)
            instance = this;
        else
            Destroy(this);
    }

    public void SetEquilibriumScore(int condition, int trial)
    {
        if (DataOutputManager.instance.HasFallen(condition, trial))
        {
            DataOutputManager.instance.SetEquilibrium(0, condition, trial);
        }

        // The max and min values are turned into positions so their straight-line distance can be
        // converted into a sway angle.
        Vector2 maxValue = DataOutputManager.instance.ValueToPosition(DataOutputManager.instance.GetMaxValues(condition, trial));
        Vector2 minValue = DataOutputManager.instance.ValueToPosition(DataOutputManager.instance.GetMinValues(condition, trial));

        float distance = Vector2.Distance(maxValue, minValue);

        // The score is the unused share of a 12.5 angle, times 100: an angle of 0 gives 100 and 5
        // gives 60. Anything above 12.5 yields a negative score, since no clamp is applied.
        DataOutputManager.instance.SetEquilibrium((12.5f - DataOutputManager.instance.SwayAngleFromDistance(distance)) / 12.5f * 100f, condition, trial);
    }

    public void SetEquilibriumScorToZero(int condition, int trial)
    {
        DataOutputManager.instance.SetEquilibrium(0, condition, trial);
    }
}
