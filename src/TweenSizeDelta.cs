/*
 * Tweens a RectTransform's sizeDelta linearly from its value at Begin to a target size.
 */
using UnityEngine;

//
// 拡大縮小トゥイーン
//
public class TweenSizeDelta : TweenBase
{
	[SerializeField] private Vector2 from = Vector2.zero;
	[SerializeField] private Vector2 to = Vector2.zero;

	// トゥイーンアニメ開始
	public static TweenSizeDelta Begin(GameObject tweenObject, float duration, Vector2 to)
	{
		var tweenObj = tweenObject.AddComponent<TweenSizeDelta>();
		tweenObj.duration = duration;
		tweenObj.to       = to;
		tweenObj.from     = tweenObject.GetComponent<RectTransform>().sizeDelta;
		return tweenObj;
	}

	protected override bool CancelCondition(bool reverse)
	{
		// Uses the plain magnitude rather than the squared one, so it stops only within 0.001
		// units, a tighter band than the position tween.
		return (this.GetComponent<RectTransform>().sizeDelta - (reverse ? from : to)).magnitude < 0.001f;
	}

	protected override void Finish(bool reverse)
	{
		GetComponent<RectTransform>().sizeDelta = (reverse ? from : to);
	}

	protected override void Progress(float rate)
	{
		// From (100,50) to (200,50) at rate 0.5 gives (150,50).
		GetComponent<RectTransform>().sizeDelta = (to-from)*rate + from;
	}
}
