using System;

namespace LanmeTia
{
	/// <summary>
	/// The value that a CustomEventHandler carries.
	/// </summary>
	public class CustomEventArgs<T> : EventArgs
	{
		public readonly T Value;

		public CustomEventArgs(T value)
		{
			Value = value;
		}
	}
}
