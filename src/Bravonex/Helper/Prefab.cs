using UnityEngine;

namespace Bravonex.Helper
{
	public static class Prefab<T> where T : Component
	{
		public static T Create(string name)
		{
			return Create(name, null);
		}

		public static T Create(string name, GameObject parent)
		{
			return Create(name, parent, Vector3.zero);
		}

		/// <summary>
		/// A new GameObject under the parent with T added, so T's Awake has run; then
		/// Prefabable.OnCreate.
		/// </summary>
		public static T Create(string name, GameObject parent, Vector3 localPosition)
		{
			var go = new GameObject(name);
			if(parent != null)
			{
				go.transform.SetParent(parent.transform, false);
			}
			go.transform.localPosition = localPosition;

			T component = go.AddComponent<T>();
			var prefabable = component as Prefabable;
			if(prefabable != null)
			{
				prefabable.OnCreate();
			}
			return component;
		}
	}
}
