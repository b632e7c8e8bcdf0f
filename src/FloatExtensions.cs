/*
 * Static helpers for floats and for angles in degrees: near-equality, fraction extraction, capped
 * or clamped addition, angle conversion, normalization and difference, a sine pulse and angle
 * clamping.
 */
using UnityEngine;

public static class FloatExtensions
{
		public static float Fraction (this float value)
		{
				// Magnitudes above about 9e18 would overflow the cast to long, so they return 0.
				// Otherwise the cast truncates toward zero: 3.75 gives 0.75 and -3.75 gives -0.75.
				if (value > 9E+18f || value < -9E+18f) {
						return 0f;
				}
				
				return value - (long)value;
		}

		public static bool Approximately (this float value, float other)
		{
				return Mathf.Abs (value - other) < 0.00001f;
		}

		public static float SubtractToMinimum (this float value, float toSubtract, float minimum)
		{
				return Mathf.Max (value - toSubtract, minimum);
		}

		public static float AddToMaximum (this float value, float toAdd, float maximum)
		{
				return Mathf.Min (value + toAdd, maximum);
		}

		public static float AddWithinRange (this float value, float toAdd, float minimum, float maximum)
		{
				return Mathf.Max (Mathf.Min (value + toAdd, maximum), minimum);
		}

		public static float ToAngle (this Vector2 value)
		{
				// Atan2 returns radians, which are converted to degrees; for example (0, 1) gives
				// 90.
				return (float)System.Math.Atan2 (value.y, value.x) / Mathf.PI * 180f;
		}

		public static float GetAngleDifference (this float value, float other)
		{
				// Both angles are normalized and their difference is normalized again, then +180,
				// %360 and -180 keep the result in [-180, 180). For example, 170 and -170 give a
				// difference of 340, which becomes -20.
				return (NormalizeAngle (NormalizeAngle (value) - NormalizeAngle (other)) + 180) % 360 - 180;
		}

		public static float NormalizeAngle (this float value)
		{
				// Going through sin and cos and back maps any angle into (-180, 180]; for example,
				// 270 becomes -90.
				return Mathf.Atan2 (Mathf.Sin (value / 180f * Mathf.PI), Mathf.Cos (value / 180f * Mathf.PI)) * 180f / Mathf.PI;
		}

		public static float Pulse (float frequency, float min, float max, float t)
		{
				// Swings between min and max at frequency cycles per unit of t, starting from the
				// midpoint when t is 0.
				return (Mathf.Sin (frequency * t * Mathf.PI * 2) + 1f) * 0.5f * (max - min) + min;
		}

		public static float ClampAngle (float angle, float min, float max)
		{
				// A single 360 is added or removed before clamping; for example, -370 becomes -10.
				if (angle < -360)
						angle += 360;
				
				if (angle > 360)
						angle -= 360;
				
				return Mathf.Clamp (angle, min, max);
		}
}
