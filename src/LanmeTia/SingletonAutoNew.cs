using UnityEngine;

namespace LanmeTia
{
	/// <summary>
	/// The scene's instance of T; when there is none, a new GameObject carrying T is made.
	/// </summary>
	public static class SingletonAutoNew<T> where T : MonoBehaviour
	{
		static T instance;

		public static T Instance
		{
			get
			{
				if (instance == null)
					instance = (T)Object.FindObjectOfType(typeof(T)) ?? new GameObject(typeof(T).Name).AddComponent<T>();
				return instance;
			}
		}
	}
}
