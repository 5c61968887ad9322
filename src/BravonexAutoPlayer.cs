/*
 * Runs a callback once a set number of real-time seconds have passed, gated by two flags: the
 * logical flag is set by _Start and Cancel, and the system flag by Play and Stop. The component is
 * enabled only when both flags are true. The timer restarts each time enabled turns from false to
 * true. Update feeds the elapsed check into the Callback, and the callback's action calls onFinish
 * and clears the logical flag.
 */
using System;
using UnityEngine;
using Bravonex.Helper;

/// <summary>
/// 時間経過後に指定した処理を実行させるUpdaterです。
/// </summary>
public class BravonexAutoPlayer : BravonexBehaviour
{
	/// <summary>
	/// 秒オーダーでの実行までの時間を設定。
	/// </summary>
	public float duration;
	
	float time;
	Callback callback;

	/// <summary>
	/// The logical enabled.論理内でのステータスを変更する事が想定される。
	/// </summary>
	bool logicalEnabled;
	bool LogicalEnabled
	{
		set
		{
			logicalEnabled = value;
			Enabled = logicalEnabled && systemEnabled;
		}
	}

	/// <summary>
	/// The system enabled. システムの入力によって実行可能になる事が想定される。
	/// </summary>
	bool systemEnabled;
	public bool SystemEnabled
	{
		get { return systemEnabled; }
		private set
		{
			systemEnabled = value;
			Enabled = logicalEnabled && systemEnabled;
		}
	}

	bool Enabled
	{
		set {
			// The timer resets only on a false-to-true change, so Stop followed by Play waits the
			// full duration again.
			if (!enabled && value)
			{
				time = Time.realtimeSinceStartup;
			}

			enabled = value;
		}
	}

	/// <summary>
	/// メッセージシステムから呼び出されたときの、autoの制限はメッセージ側で行う。
	/// </summary>
	/// <param name="onFinish">Action.</param>
	public void _Start(Action onFinish)
	{
		callback = new Callback();
		callback.AddAction(() =>
		{
			onFinish.Call();
			
			LogicalEnabled = false;
		});
		
		LogicalEnabled = true;
		
		// 論理内で行われるので、SystemEnabled=trueはすぐ設定しない。
	}
	
	/// <summary>
	/// 強制的に無効化。
	/// </summary>
	public void Cancel()
	{
		LogicalEnabled = false;
	}
	
	/// <summary>
	/// リスタートさせるために使用する。
	/// CancelをAutoPlayerに対して実行後に呼び出す事は、リスタートを意味する。フラグIsAutoModeの再確認必須。
	/// </summary>
	public void Play()
	{
		SystemEnabled = true;
	}
	
	public void Stop()
	{
		SystemEnabled = false;
	}

	void Awake()
	{
		enabled = false;
		logicalEnabled = false;
		systemEnabled = false;
	}
	
	void Update()
	{
		// Real time is used, so Time.timeScale does not slow the countdown.
		callback.Status = Time.realtimeSinceStartup - time > duration;
	}
}
