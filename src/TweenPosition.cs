/*
 * Tweens a RectTransform's anchoredPosition linearly from its value at Begin to a target. from and
 * to are protected so that TweenBezierPosition can reuse them.
 */
using UnityEngine;

//
// 位置トゥイーン
//
public class TweenPosition : TweenBase
{
	[SerializeField] protected Vector2	from = Vector2.zero;
	[SerializeField] protected Vector2	to   = Vector2.zero;

	// トゥイーンアニメ開始
	public static TweenPosition Begin(GameObject tweenObject, float duration, Vector2 to)
	{
		var tweenPosition = tweenObject.AddComponent<TweenPosition>();
		tweenPosition.duration = duration;
		tweenPosition.to       = to;
		tweenPosition.from     = tweenObject.GetComponent<RectTransform>().anchoredPosition;
		return tweenPosition;
	}

	protected override bool CancelCondition(bool reverse)
	{
		// Stops early once within about 0.0316 units of the end point, because 0.001 is compared
		// with the squared distance.
		return (this.GetComponent<RectTransform>().anchoredPosition - (reverse ? from : to)).sqrMagnitude < 0.001f;
	}

	protected override void Finish(bool reverse)
	{
		GetComponent<RectTransform>().anchoredPosition = (reverse ? from : to);
	}

	protected override void Progress(float rate)
	{
		GetComponent<RectTransform>().anchoredPosition = (to-from)*rate + from;
	}
}
