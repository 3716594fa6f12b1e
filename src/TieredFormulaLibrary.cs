using UnityEngine;

[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
public static class TieredFormulaLibrary
{
	/// <summary>
	/// Scales baseValue by a per-level decay that weakens in bands: the full decayRate for levels
	/// up to 20, a twentieth of it for levels 21–200, and a fiftieth beyond that. For example,
	/// baseValue 100, decayRate 0.1 and level 30 give 100 × 0.9^20 × 0.995^10 ≈ 11.56.
	/// </summary>
	public static float TieredDecayFactor(float baseValue, float decayRate, int level)
	{
		float value = baseValue;
		if (level > 20)
		{
			value *= Mathf.Pow(1f - decayRate, 20f);
		}
		else
		{
			value *= Mathf.Pow(1f - decayRate, (float)level);
			return value;
		}
		if (level > 200)
		{
			value *= Mathf.Pow(1f - decayRate / 20f, 180f);
		}
		else
		{
			value *= Mathf.Pow(1f - decayRate / 20f, (float)(level - 20));
			return value;
		}
		if (level >= 500)
		{
			value *= Mathf.Pow(1f - decayRate / 50f, 300f);
		}
		else
		{
			value *= Mathf.Pow(1f - decayRate / 50f, (float)(level - 200));
			return value;
		}
		value *= Mathf.Pow(1f - decayRate / 50f, (float)(level - 500));
		value /= 2f;
		return value;
	}

	/// <summary>
	/// Adds TieredDecayFactor for levels 0 through count−1 in closed form, summing one geometric
	/// series per band.
	/// </summary>
	public static float TieredGeometricSum(float baseValue, float decayRate, int count)
	{
		if (count <= 0)
		{
			return 0f;
		}
		float sum = 0f;
		float ratio1 = 1f - decayRate;
		float ratio2 = 1f - decayRate / 20f;
		float ratio3 = 1f - decayRate / 50f;
		int terms1 = Mathf.Min(count, 20);
		if (terms1 > 0)
		{
			// A ratio near 1 would make the series formula divide by almost zero, so the terms are
			// counted directly instead.
			if (Mathf.Abs(ratio1 - 1f) < 0.0001f)
			{
				sum += baseValue * (float)terms1;
			}
			else
			{
				sum += baseValue * (1f - Mathf.Pow(ratio1, terms1)) / (1f - ratio1);
			}
		}
		if (count <= 20)
		{
			return sum;
		}
		float start2 = baseValue * Mathf.Pow(ratio1, 20f);
		int terms2 = Mathf.Min(count - 20, 180);
		if (terms2 > 0)
		{
			if (Mathf.Abs(ratio2 - 1f) < 0.0001f)
			{
				sum += start2 * (float)terms2;
			}
			else
			{
				sum += start2 * (1f - Mathf.Pow(ratio2, terms2)) / (1f - ratio2);
			}
		}
		if (count <= 200)
		{
			return sum;
		}
		float start3 = start2 * Mathf.Pow(ratio2, 180f);
		int terms3 = Mathf.Min(count - 200, 300);
		if (terms3 > 0)
		{
			if (Mathf.Abs(ratio3 - 1f) < 0.0001f)
			{
				sum += start3 * (float)terms3;
			}
			else
			{
				sum += start3 * (1f - Mathf.Pow(ratio3, terms3)) / (1f - ratio3);
			}
		}
		if (count <= 500)
		{
			return sum;
		}
		// Halving here matches the one-time halving TieredDecayFactor applies from level 500.
		float start4 = start3 * Mathf.Pow(ratio3, 300f) / 2f;
		int terms4 = count - 500;
		if (terms4 > 0)
		{
			if (Mathf.Abs(ratio3 - 1f) < 0.0001f)
			{
				sum += start4 * (float)terms4;
			}
			else
			{
				sum += start4 * (1f - Mathf.Pow(ratio3, terms4)) / (1f - ratio3);
			}
		}
		return sum;
	}
}
