using System;
using System.Linq;
using UnityEngine;

namespace LanmeTia.Reflection
{
	public static class ReflectionExtension
	{
		/// <summary>
		/// The runtime type of the value, so a boxed or derived item shows its own fields.
		/// </summary>
		public static Type LUGetType<T>(this T obj)
		{
			return obj.GetType();
		}
	}
}

namespace LanmeTia.GameObjects
{
	public static class GameObjectExtension
	{
		/// <summary>
		/// The component T on the first object named name in this object's hierarchy, or null.
		/// </summary>
		public static T GetComponentInChildren<T>(this GameObject gameObject, string name) where T : Component
		{
			return gameObject.GetComponentsInChildren<T>().FirstOrDefault(c => c.name == name);
		}
	}
}
