/*
 * Tweens local scale from its value at Begin to a target. Begin reads the start value through
 * RectTransform, so the object needs one.
 */
using UnityEngine;

//
// 拡大縮小トゥイーン
//
public class TweenScale : TweenBase
{
	[SerializeField] private Vector3	from = Vector3.zero;
	[SerializeField] private Vector3	to   = Vector3.zero;

	// トゥイーンアニメ開始
	public static TweenScale Begin(GameObject tweenObject, float duration, Vector3 to)
	{
		var tweenScale = tweenObject.AddComponent<TweenScale>();
		tweenScale.duration = duration;
		tweenScale.from     = tweenObject.GetComponent<RectTransform>().localScale;
		tweenScale.to       = to;
		return tweenScale;
	}

	protected override bool CancelCondition(bool reverse)
	{
		return (this.transform.localScale - (reverse ? from : to)).sqrMagnitude < 0.001f;
	}

	protected override void Finish(bool reverse)
	{
		this.transform.localScale = reverse ? from : to;
	}

	protected override void Progress(float rate)
	{
		// Linear blend: from (1,1,1) to (2,2,2) at rate 0.25 gives (1.25,1.25,1.25).
		this.transform.localScale = (to-from)*rate + from;
	}
}
