/*
 * Fades the alpha of a GameObject. It drives the object's CanvasGroup if there is one, and
 * otherwise the color of its Graphic component. Begin adds the component and captures the current
 * alpha as the start value. TweenBase's Update then calls Progress each frame and Finish at the
 * end.
 */
using UnityEngine;
using UnityEngine.UI;

//
// アルファ（透過度）トゥイーン
//
public class TweenAlpha : TweenBase
{
	[SerializeField] public float	from;
	[SerializeField] public float	to;

	private CanvasGroup canvasGroup;

	// トゥイーンアニメ開始（CanvasGroup用）
	public static TweenAlpha Begin(GameObject tweenObject, float duration, float to)
	{
		var tweenAlpha = tweenObject.AddComponent<TweenAlpha>();
		tweenAlpha.duration = duration;
		// AddComponent runs Awake at once on an active object, so canvasGroup is already set when
		// the start alpha is read here.
		tweenAlpha.from     = tweenAlpha.canvasGroup == null ? tweenObject.GetComponent<Graphic>().color.a : tweenAlpha.canvasGroup.alpha;
		tweenAlpha.to       = to;
		return tweenAlpha;
	}
	// トゥイーンアニメ開始（CanvasGroup用, 待機時間付き）
	public static TweenAlpha Begin(GameObject tweenObject, float duration, float to, float wait)
	{
		var tweenAlpha = TweenAlpha.Begin(tweenObject, duration, to);
		tweenAlpha.wait = wait;
		return tweenAlpha;
	}

	private void Awake()
	{
		canvasGroup = GetComponent<CanvasGroup>();
	}

	protected override bool CancelCondition(bool reverse)
	{
		// Uses exact float comparison, so the tween ends early only when alpha already equals the
		// target.
		return (canvasGroup == null ? GetComponent<Graphic>().color.a : canvasGroup.alpha) == (reverse ? from : to);
	}

	protected override void Finish(bool reverse)
	{
		if (canvasGroup != null)
		{
			canvasGroup.alpha = reverse ? from : to;
		}
		else
		{
			var color = GetComponent<Graphic>().color;
			color.a = reverse ? from : to;
			GetComponent<Graphic>().color = color;
		}
	}

	protected override void Progress(float rate)
	{
		if (canvasGroup != null)
		{
			// From 0.2 to 1.0 at rate 0.5 gives 0.6.
			canvasGroup.alpha = (to-from)*rate + from;
		}
		else
		{
			var color = GetComponent<Graphic>().color;
			color.a = ((to-from)*rate + from);
			GetComponent<Graphic>().color = color;
		}
	}
}
