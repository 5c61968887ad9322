using System;

namespace LanmeTia
{
	/// <summary>
	/// AlarmManager Implement interface.
	/// </summary>
	public interface IAlarmManagerImpl
	{
		/// <summary>
		/// Register the specified time, title, text and icon.
		/// </summary>
		/// <param name="time">Time.</param>
		/// <param name="title">Title.</param>
		/// <param name="text">Text.</param>
		/// <param name="icon">Icon.</param>
		void Register(DateTime time, string title, string text, string icon, string sound);

		/// <summary>
		/// Un register notification.
		/// </summary>
		void UnRegister();
	}
}
