/*
 * Tweens the transform's local Euler angles from their value at Begin to a target, interpolating
 * each axis separately.
 */
using UnityEngine;

//
// 回転トゥイーン
//
public class TweenRotation : TweenBase
{
	[SerializeField] private Vector3	from = Vector3.zero;
	[SerializeField] private Vector3	to   = Vector3.zero;

	// トゥイーンアニメ開始
	public static TweenRotation Begin(GameObject tweenObject, float duration, Vector3 to)
	{
		var tweenRotation = tweenObject.AddComponent<TweenRotation>();
		tweenRotation.duration = duration;
		tweenRotation.to       = to;
		tweenRotation.from     = tweenObject.transform.localEulerAngles;
		return tweenRotation;
	}

	protected override bool CancelCondition(bool reverse)
	{
		// Ends early when the squared difference of the read-back angles is below 0.001.
		return (this.transform.localEulerAngles - (reverse ? from : to)).sqrMagnitude < 0.001f;
	}

	protected override void Finish(bool reverse)
	{
		this.transform.localEulerAngles = (reverse ? from : to);
	}

	protected override void Progress(float rate)
	{
		// Per-axis linear blend: from (0,0,0) to (0,0,90) at rate 0.5 gives (0,0,45).
		this.transform.localEulerAngles = (to-from)*rate + from;
	}
}
