/*
 * Tweens an AudioSource's volume linearly from its level at Begin to a target level.
 */
using UnityEngine;

//
// サウンド音量トゥイーン
//
public class TweenSound : TweenBase
{
	[SerializeField] private float	from;
	[SerializeField] private float	to;

	// トゥイーンアニメ開始
	public static TweenSound Begin(GameObject tweenObject, float duration, float to)
	{
		var tweenSound = tweenObject.AddComponent<TweenSound>();
		tweenSound.duration = duration;
		tweenSound.from     = tweenObject.GetComponent<AudioSource>().volume;
		tweenSound.to       = to;
		return tweenSound;
	}

	protected override bool CancelCondition(bool reverse)
	{
		// Uses exact float equality, so an early finish happens only when the volume already
		// equals the target.
		return (this.GetComponent<AudioSource>().volume == (reverse ? from : to));
	}

	protected override void Finish(bool reverse)
	{
		this.GetComponent<AudioSource>().volume = (reverse ? from : to);
	}

	protected override void Progress(float rate)
	{
		// From 1.0 to 0.0 at rate 0.25 gives 0.75.
		this.GetComponent<AudioSource>().volume = (to-from)*rate + from;
	}
}
