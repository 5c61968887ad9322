/*
 * Fades the Image on the GameObject made by ralviRenTouchBlockScreen.Create. The configuration
 * methods return this so calls can be chained, ending with FadeIn or FadeOut. A fade starts a
 * TweenAlpha and a coroutine that calls Finish after the duration. Finish destroys the object
 * after a fade-in, or leaves it opaque after a fade-out, and then runs the callback.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

//
// フェードイン・フェードアウトを行う
//
namespace ralviRen
{
public class ralviRenScreenFading : MonoBehaviour
{
	private Action onFadingFinish;
	private bool isFadeIn;
	private bool isFinished;

	// 作成
	public static ralviRenScreenFading Create(GameObject rootObject)
	{
		var gameObject = ralviRenTouchBlockScreen.Create(rootObject);
		return gameObject.AddComponent<ralviRenScreenFading>();
	}

	// 背景色を指定
	public ralviRenScreenFading ScreenColor(Color screenColor)
	{
		this.GetComponent<Image>().color = screenColor;
		return this;
	}

	// フェード終了時のコールバック関数を登録
	public ralviRenScreenFading OnFadingFinish(Action onFinish)
	{
		this.onFadingFinish = onFinish;
		return this;
	}

	// 画面クリックでスキップ可能にする
	public ralviRenScreenFading SkipOnClick()
	{
		// A click calls Finish before the scheduled one, which then does nothing.
		this.GetComponent<ralviRenTouchBlockScreen>().OnClick.AddListener(() => this.Finish());
		return this;
	}

	// 触れているGameObjectにInputイベントを渡す
	public ralviRenScreenFading ThroughRaycast()
	{
		Destroy(this.GetComponent<Button>());
		// Once this CanvasGroup is present, a TweenAlpha started afterwards drives the group's
		// alpha instead of the Image color.
		this.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
		return this;
	}

	// フェードイン実行
	public void FadeIn(float duration)
	{
		this.isFadeIn = true;
		this.StartFading(duration);
	}

	// フェードアウト実行
	public void FadeOut(float duration)
	{
		this.isFadeIn = false;
		this.StartFading(duration);
	}

	// フェードを開始
	private void StartFading(float duration)
	{
		var color = this.GetComponent<Image>().color;
		// Fade-in starts opaque and tweens to clear; fade-out starts clear and tweens to opaque.
		color.a = isFadeIn ? 1.0f : 0.0f;
		this.GetComponent<Image>().color = color;

		TweenAlpha.Begin(this.gameObject, duration, isFadeIn ? 0.0f : 1.0f);
		this.StartCoroutine(this.Schedule(duration));
	}

	// フェード終了の予約設定
	private IEnumerator Schedule(float duration)
	{
		// WaitForSeconds counts scaled game time, while TweenAlpha counts wall-clock time.
		yield return new WaitForSeconds(duration);
		this.Finish();
	}

	// フェードイン・アウトの終了処理
	private void Finish()
	{
		if (this.isFinished)
		{
			return;
		}
		this.isFinished = true;
		if (this.isFadeIn)
		{
			// Destroy takes effect at the end of the frame, so the callback below still runs.
			Destroy(this.gameObject);
		}
		else
		{
			var color = this.GetComponent<Image>().color;
			color.a = 1.0f;
			this.GetComponent<Image>().color = color;
		}

		// The callback runs once, on the first Finish call, whether from a skip click or the schedule.
		if (onFadingFinish != null){
			onFadingFinish();
		}
	}
}
}
