namespace LanmeTia
{
	/// <summary>
	/// The platform settings of the app: the store that billing uses on Android.
	/// </summary>
	public class LanmeTiaSetting
	{
		public enum ANDROID_TYPE
		{
			GOOGLEPLAY
		}

		public ANDROID_TYPE AndroidType = ANDROID_TYPE.GOOGLEPLAY;

		public static LanmeTiaSetting Load()
		{
			return new LanmeTiaSetting();
		}
	}
}
