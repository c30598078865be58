/*
 * Holds the shared ratios used for the headset centre-of-gravity estimate and three age-banded
 * NormativeValues tables. Its lookups pick a table either from a given age or from the age stored
 * in Variables.Instance.
 */
using UnityEngine;

public static class Constant
{
    //
    // Sway Objects Constant
    //
    public const float gravityCenterRatio = 0.5527f;
    public const float averageEyeHeight = 0.9380094f;

    //
    // Differents standards
    //

    public static readonly NormativeValues Normative2059 = new NormativeValues(20, 59, new float[] { 93.991f, 92.045f, 91.494f, 82.451f, 69.196f, 67.185f, 79.787f });
    public static readonly NormativeValues Normative6069 = new NormativeValues(60, 69, new float[] { 93.679f, 91.025f, 88.895f, 85.185f, 65.25f, 64.731f });
    public static readonly NormativeValues Normative7079 = new NormativeValues(70, 79, new float[] { 89.483f, 85.799f, 88.202f, 77.679f, 61.631f, 53.03f });


    /// <summary>
    /// Ages below 60, including those under 20, get Normative2059, ages 70 and above get
    /// Normative7079, and ages 60 to 69 get Normative6069. For example, age 65 fails both tests and
    /// lands in the else branch.
    /// </summary>
    public static NormativeValues GetNormativeValues(int age)
    {
        if (age < 60)
            return Normative2059;
        else if (age >= 70)
            return Normative7079;
        else
            return Normative6069;
    }

    public static NormativeValues GetNormativeValues()
    {
        return GetNormativeValues(Variables.Instance.Age);
    }
}
