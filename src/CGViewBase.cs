/*
 * Lets CGViewPanel set a sprite on either a fixed or a scrollable view without knowing which
 * prefab it made.
 */
using UnityEngine;

public abstract class CGViewBase : MonoBehaviour
{
	public abstract void SetImage(Sprite sprite);
}
