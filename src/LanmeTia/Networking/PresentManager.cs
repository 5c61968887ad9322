using System;

namespace LanmeTia.Networking
{
	/// <summary>
	/// Holds the listener told of each present the user gets, by its product id.
	/// </summary>
	public class PresentManager
	{
		public static readonly PresentManager Instance = new PresentManager();

		public Action<string> onPresentGot;
	}
}
