using UnityEngine;

/// <summary>
/// The sides of a rect in its parent's space.
/// </summary>
public struct RectEdges
{
	public float top, bottom, left, right;
}

public static class RectTransformExtension
{
	public static RectEdges Edges(this RectTransform rectTransform)
	{
		Vector2 position = rectTransform.localPosition;
		Rect rect = rectTransform.rect;
		return new RectEdges { top = position.y + rect.yMax, bottom = position.y + rect.yMin, left = position.x + rect.xMin, right = position.x + rect.xMax };
	}

	public static Vector2 Center(this RectTransform rectTransform)
	{
		return (Vector2)rectTransform.localPosition + rectTransform.rect.center;
	}

	/// <summary>
	/// Moves the pivot and shifts the position by as much, so the rect stays where it is.
	/// </summary>
	public static void ChangePivot(this RectTransform rectTransform, Vector2 pivot)
	{
		Vector2 size = rectTransform.rect.size;
		Vector2 shift = pivot - rectTransform.pivot;
		rectTransform.pivot = pivot;
		rectTransform.anchoredPosition += new Vector2(shift.x * size.x, shift.y * size.y);
	}
}
