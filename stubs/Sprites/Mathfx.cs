// Stand-in for the Mathfx interpolation helpers (not the original code): eased interpolation from
// start to end by a fraction that is clamped to [0, 1].
using UnityEngine;

public static class Mathfx
{
	/// <summary>Eases in and out: smoothstep of the fraction.</summary>
	public static float Hermite(float start, float end, float value)
	{
		return Mathf.Lerp(start, end, value * value * (3.0f - 2.0f * value));
	}

	/// <summary>Eases out: fast at the start, slow at the end.</summary>
	public static float Sinerp(float start, float end, float value)
	{
		return Mathf.Lerp(start, end, Mathf.Sin(Mathf.Clamp01(value) * Mathf.PI * 0.5f));
	}

	/// <summary>Eases in: slow at the start, fast at the end.</summary>
	public static float Coserp(float start, float end, float value)
	{
		return Mathf.Lerp(start, end, 1.0f - Mathf.Cos(Mathf.Clamp01(value) * Mathf.PI * 0.5f));
	}
}
