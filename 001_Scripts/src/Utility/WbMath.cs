using UnityEngine;

public static class WbMath
{
	public static float Abs(float value)
	{
		return Mathf.Abs(value);
	}

	/// <summary>
	/// Midpoints round away from zero, so Round(1.25f, 1) gives 1.3 rather than the 1.2 of banker's
	/// rounding.
	/// </summary>
	public static float Round(float value, int decimals)
	{
		return (float)System.Math.Round(value, decimals, System.MidpointRounding.AwayFromZero);
	}

	public static class Vector3Math
	{
		// dot product of a and b with the component of ignoredAxis left out
		public static float Dot(Vector3 a, Vector3 b, WbAxis ignoredAxis)
		{
			if (ignoredAxis == WbAxis.X) { a.x = 0f; b.x = 0f; }
			if (ignoredAxis == WbAxis.Y) { a.y = 0f; b.y = 0f; }
			if (ignoredAxis == WbAxis.Z) { a.z = 0f; b.z = 0f; }
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}
	}
}
