/*
 * Base for time-driven value tweens. Subclasses supply Progress to apply an interpolated rate,
 * Finish to snap to an end value, and CancelCondition to stop early. Update measures wall-clock
 * time since OnEnable, minus wait, and maps it through curve. On completion it calls Finish, then
 * OnFinish, then disables the component.
 */
using UnityEngine;
using System;

//
// トゥイーンアニメーションの基底クラス
//
public abstract class TweenBase : MonoBehaviour
{
	[SerializeField] protected float	duration;	// アニメーションの所要時間
	[SerializeField] protected float	wait;		// 待機時間
	public int			tag;		// 再生中のトゥイーンアニメーションを判別する際に使用
	public	AnimationCurve	curve;		// 変位用のAnimationCurve

	private DateTime	startingDate;	// トゥイーンを開始した日時
	private bool		isReverse;		// 効果値を逆方向に補間するかどうか

	// トゥイーン終了時に呼ばれるコールバック関数
	public Action		OnFinish;

	protected abstract bool CancelCondition(bool reverse);
	protected abstract void Finish (bool reverse);
	protected abstract void Progress (float rate);

	protected TweenBase()
	{
	}

	protected void OnEnable()
	{
		this.startingDate = DateTime.Now;
	}

	// トゥイーン逆方向再生開始
	public void StartReverse()
	{
		this.Finish(false);
		this.isReverse	= true;
		this.enabled	= true;
	}

	// トゥイーン開始
	public void Start()
	{
		this.Finish(true);
		this.isReverse	= false;
		this.enabled	= true;
	}

	private void Update()
	{
		// 日付と経過時間を確認
		if (DateTime.Now < this.startingDate)
		{
			return;
		}

		// トゥイーン促進
		float elapsedTime = (float)((DateTime.Now - this.startingDate).TotalSeconds - this.wait);
		if (elapsedTime < 0)
		{
			return;
		}
		if (elapsedTime > this.duration || this.CancelCondition(this.isReverse))
		{
			this.Finish(this.isReverse);
			if (this.OnFinish != null)
			{
				this.OnFinish();
			}
			this.enabled	= false;
			this.isReverse	= false;
		}
		else
		{
			this.Progress(this.CurveValue(this.isReverse ? 1.0f-(elapsedTime/this.duration) : elapsedTime/this.duration));
		}
	}

	// シェイプ値を求める
	private float CurveValue(float timeRate)
	{
		if (this.curve == null)
		{
			return timeRate;
		}
		return this.curve.Evaluate(timeRate);
	}
}
