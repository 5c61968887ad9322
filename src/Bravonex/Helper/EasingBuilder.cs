using System;

namespace Bravonex.Helper
{
	/// <summary>
	/// Easing curves: functions from time 0..1 to progress, with 0 at 0 and 1 at 1.
	/// </summary>
	public static class EasingBuilder
	{
		public static Func<float, float> Linear()
		{
			return t => t;
		}

		/// <summary>
		/// The curve that starts with slope gradStart and ends with slope gradEnd. When
		/// gradStart + gradEnd = 2 it is a parabola; the defaults 2 and 0 give 2t - t², which starts
		/// fast and slows to a stop.
		/// </summary>
		public static Func<float, float> Parabolic(float gradStart, float gradEnd)
		{
			float a = gradStart + gradEnd - 2f;
			float b = 3f - 2f * gradStart - gradEnd;
			return t => ((a * t + b) * t + gradStart) * t;
		}
	}
}
