using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A gallery tab's panel; it tells the scene once its content is laid out, so the scene can size
/// the page around it.
/// </summary>
public class GalleryPanelBase : MonoBehaviour
{
	public Action onSizeFixed;

	void Start()
	{
		FixSize();
	}

	/// <summary>
	/// Reports after a frame, when the layout has sized the new content.
	/// </summary>
	protected void FixSize()
	{
		StartCoroutine(ReportSize());
	}

	IEnumerator ReportSize()
	{
		yield return null;
		onSizeFixed.Call();
	}
}
