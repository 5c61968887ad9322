/*
 * Schedules and cancels local notifications through AndroidNotificationManager.
 */
using UnityEngine;

namespace LanmeTia {
	using System.Text.RegularExpressions;

	public class AndroidAlarm : IAlarmManagerImpl {
	
		public AndroidAlarm ()
		{
		}

		public void Register(System.DateTime time, string title, string text, string icon, string sound) {
			// Strips a trailing extension, so "bell.wav" becomes "bell".
			sound = Regex.Replace(sound, @"\.[a-zA-Z0-9]*$", string.Empty);
			// The delay is the time from now until the alarm, cut to whole seconds by the cast:
			// 90.7 seconds ahead becomes 90.
			var notification = new AndroidNotificationBuilder(0, title, text, (int)(time - System.DateTime.Now).TotalSeconds);
			notification.SetSoundName(sound);
			AndroidNotificationManager.Instance.ScheduleLocalNotification(notification);
		}
		
		public void UnRegister() {
			// Cancels every scheduled local notification, not only the one Register added.
			AndroidNotificationManager.Instance.CancelAllLocalNotifications();
		}

	}
}
