/*
 * Returns the first TweenBase on a GameObject whose tag matches, or null if none does.
 */
using UnityEngine;
using System.Linq;

public static class TweenPlayExtension
{
	public static TweenBase GetTweenWithTag(this GameObject gameObject, int tag)
	{
		return gameObject.GetComponents<TweenBase>().FirstOrDefault(tween => tween.tag == tag);
	}
}
