using UnityEngine;
using Bravonex;

/// <summary>
/// Base of the engine's components. Each one belongs to the NovelManager above it in the
/// hierarchy, which is also its image manager.
/// </summary>
public class BravonexBehaviour : MonoBehaviour
{
	public NovelManager Manager
	{
		get
		{
			// Inactive objects count too: a paused thread still belongs to its manager.
			for (var t = transform; t != null; t = t.parent) {
				var manager = t.GetComponent<NovelManager>();
				if (manager != null)
					return manager;
			}
			return null;
		}
	}

	public IImageManager ImageManager {
		get { return Manager; }
	}
}
