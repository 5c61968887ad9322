/*
 * Reports how far this rect moves each frame through OnScroll and keeps it tall enough to scroll.
 * Whenever an unfixed edge comes within 2500 units, that side grows by 1250. FixEdge stretches one
 * side to a given edge position and stops further growth on that side.
 */
using UnityEngine;

public class BackLogDummyTransformer : MonoBehaviour 
{
	public System.Action<Vector2> OnScroll = position => {};
	
	RectTransform rectTransform;

	bool upperEdgeFixed = false;
	bool lowerEdgeFixed = false;

	Vector2 previousAnchoredPosition;

	void Start()
	{
		rectTransform = GetComponent<RectTransform>();
		rectTransform.sizeDelta = new Vector2(0f, 5000f);
		previousAnchoredPosition = rectTransform.anchoredPosition;
	}

	void Stretch(float up, float down)
	{
		var currentH = rectTransform.rect.height * rectTransform.pivot.y;

		var newSizeDelta = rectTransform.sizeDelta;
		newSizeDelta.y += up + down;
		rectTransform.sizeDelta = newSizeDelta;

		// The pivot keeps its distance from the bottom, so growth lands on the chosen sides: with
		// height 5000 and pivot 0.5, Stretch(0, 1250) gives height 6250 and pivot 0.6.
		rectTransform.pivot = new Vector2(0.5f, (currentH + down) / newSizeDelta.y);
	}

	public void FixEdge(bool isUpperSide, float edgeInParentTransform)
	{
		if((isUpperSide && upperEdgeFixed) || (!isUpperSide && lowerEdgeFixed))
			return;

		if(isUpperSide)
		{
			Stretch(edgeInParentTransform - rectTransform.Edges().top, 0f);
			upperEdgeFixed = true;
		}
		else
		{
			Stretch(0f, -edgeInParentTransform + rectTransform.Edges().bottom);
			lowerEdgeFixed = true;
		}
	}

	void Update()
	{
		var current = rectTransform.anchoredPosition;
		OnScroll(current-previousAnchoredPosition);
		previousAnchoredPosition = current;

		if(!upperEdgeFixed && rectTransform.Edges().top < 2500f)
		{
			Stretch(1250f, 0f);
		}

		if(!lowerEdgeFixed && rectTransform.Edges().bottom > -2500f)
		{
			Stretch(0f, 1250f);
		}
	}
}
