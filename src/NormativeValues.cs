/*
 * Stores per-condition scores and derives a single score scaled to a fraction, their mean, and
 * ratios of chosen entries, returning 100 in place of any ratio whose divisor is zero.
 */
using UnityEngine;

public class NormativeValues : MonoBehaviour
{
	private int ageMin;

	private int ageMax;

	private float[] ConditionScores;

	public NormativeValues(int minAge, int maxAge, float[] conditionScores)
	{
		ageMin = minAge;
		ageMax = maxAge;
		ConditionScores = conditionScores;
	}

	public float GetConditionScore(int condition)
	{
		// Scales to a fraction, e.g. a stored 85 returns 0.85.
		return ConditionScores[condition] / 100f;
	}

	public float GetAverage()
	{
		float sum = 0f;
		for (int i = 0; i < ConditionScores.Length; i++)
		{
			sum += ConditionScores[i];
		}
		// An empty array gives 0/0, which is NaN.
		return sum / ConditionScores.Length;
	}

	public float GetSomatosensory()
	{
		if (ConditionScores[0] == 0f)
		{
			return 100f;
		}
		// With entry 0 at 80 and entry 1 at 60, this returns 60/80 = 0.75.
		return ConditionScores[1] / ConditionScores[0];
	}

	public float GetVisual()
	{
		if (ConditionScores[0] == 0f)
		{
			return 100f;
		}
		return ConditionScores[3] / ConditionScores[0];
	}

	public float GetVestibular()
	{
		if (ConditionScores[0] == 0f)
		{
			return 100f;
		}
		return ConditionScores[4] / ConditionScores[0];
	}

	public float GetVisualDependance()
	{
		if (ConditionScores[1] + ConditionScores[4] == 0f)
		{
			return 100f;
		}
		// With entries 2 and 5 at 70 and 50 and entries 1 and 4 at 60 and 40, this returns
		// (70+50)/(60+40) = 1.2.
		return (ConditionScores[2] + ConditionScores[5]) / (ConditionScores[1] + ConditionScores[4]);
	}
}
