// Stand-in for the Android local notification plug-in, written for this repository and built with
// the game like a plug-in script: scheduled notifications are kept in a list, cancelling empties
// it; nothing is shown.
using System.Collections.Generic;

public class AndroidNotificationBuilder
{
	public readonly int Id;
	public readonly string Title;
	public readonly string Text;
	public readonly int DelaySeconds;
	public string SoundName;

	public AndroidNotificationBuilder(int id, string title, string text, int delaySeconds)
	{
		Id = id;
		Title = title;
		Text = text;
		DelaySeconds = delaySeconds;
	}

	public void SetSoundName(string soundName)
	{
		SoundName = soundName;
	}
}

public class AndroidNotificationManager
{
	public static readonly AndroidNotificationManager Instance = new AndroidNotificationManager();

	public readonly List<AndroidNotificationBuilder> Scheduled = new List<AndroidNotificationBuilder>();

	public void ScheduleLocalNotification(AndroidNotificationBuilder notification)
	{
		Scheduled.Add(notification);
	}

	public void CancelAllLocalNotifications()
	{
		Scheduled.Clear();
	}
}
