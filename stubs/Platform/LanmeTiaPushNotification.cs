// Stand-in for the push notification plug-in, written for this repository and built with the game
// like a plug-in script: Register is counted; no device ever answers, so OnRegisterCompleted is
// never raised.
using System;

public class LanmeTiaPushNotification
{
	public static readonly LanmeTiaPushNotification Instance = new LanmeTiaPushNotification();

	public event Action<string> OnRegisterCompleted;

	public int RegisterCalls;

	public void Register()
	{
		RegisterCalls++;
	}
}
